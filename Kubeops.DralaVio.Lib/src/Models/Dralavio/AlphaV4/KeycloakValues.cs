using YamlDotNet.Serialization;

namespace Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV4;

/// <summary>
/// Keycloak values are declared in the AlphaV4 namespace but used by the AlphaV3 root model.
/// nodePort is nullable, so null means unset. The keycloak and postgresql keys each nest an auth
/// block that holds credentials.
/// </summary>
public class KeycloakValues
{
    /// <summary>
    /// Gets or sets the name of the namespace.
    /// </summary>
    /// <value>
    /// A <see cref="string"/> representing the name of the namespace.
    /// </value>
    [YamlMember(Alias = "namespace")]
    public string? Namespace { get; set; }
    /// <summary>
	/// Gets or sets the storage class.
	/// </summary>
	/// <value>
	/// The storage class.
	/// </value>
	[YamlMember(Alias = "storageClass")]
    public string? StorageClass { get; set; }
    /// <summary>
    /// Gets or sets the node port for the Dralavio model.
    /// </summary>
    /// <value>
    /// The node port.
    /// </value>
    [YamlMember(Alias = "nodePort")]
    public long? nodePort { get; set; }
    /// <summary>
    /// Gets or sets the hostname for the Dralavio model.
    /// </summary>
    /// <value>
    /// The hostname.
    /// </value>
    [YamlMember(Alias = "hostname")]
    public string? hostName { get; set; }
    /// <summary>
    /// Gets or sets the Keycloak user for the Dralavio model.
    /// </summary>
    /// <value>
    /// The Keycloak user.
    /// </value>
	[YamlMember(Alias = "keycloak")]
	public Keycloak? Keycloak { get; set; }
    /// <summary>
    /// Gets or sets the Postgres instance for the Dralavio model.
    /// </summary>
    /// <value>
    /// The Postgres instance.
    /// </value>
    [YamlMember(Alias = "postgresql")]
    public Postgresql? Postgresql { get; set; }
}

/// <summary>
/// A wrapper matching the nesting keycloak, then auth, in the YAML.
/// </summary>
public class Keycloak
{
    /// <summary>
    /// Gets or sets the Keycloak auth configuration for the Dralavio model.
    /// </summary>
    /// <value>
    /// The Keycloak auth configuration.
    /// </value>
    [YamlMember(Alias = "auth")]
    public KeycloakAuth? Auth { get; set; }
}
/// <summary>
/// Keycloak admin credentials. Either an admin password or the name of an existing secret can be
/// supplied. Nothing here enforces that only one of them is set.
/// </summary>
public class KeycloakAuth
{
    /// <summary>
    /// Gets or sets the Admin user for the Postgres instance.
    /// </summary>
    /// <value>
    /// The Admin user.
    /// </value>
    [YamlMember(Alias = "adminUser")]
    public string? AdminUser { get; set; }
    /// <summary>
    /// Gets or sets the Admin password for the Postgres instance.
    /// </summary>
    /// <value>
    /// The Admin password.
    /// </value>
    [YamlMember(Alias = "adminPassword")]
    public string? AdminPassword { get; set; }
    /// <summary>
    /// Gets or sets the existing secret for the Postgres instance.
    /// </summary>
    /// <value>
    /// The existing secret.
    /// </value>
    [YamlMember(Alias = "existingSecret")]
    public string? ExistingSecret { get; set; }
}
/// <summary>
/// A wrapper matching the nesting postgresql, then auth, in the YAML.
/// </summary>
public class Postgresql
{
    /// <summary>
    /// Gets or sets the auth configuration for the Postgres instance.
    /// </summary>
    /// <value>
    /// The auth configuration.
    /// </value>
    [YamlMember(Alias = "auth")]
    public PostgresqlAuth? Auth { get; set; }
}
/// <summary>
/// Database credentials for Keycloak's Postgres. All of them are optional strings, and
/// existingSecret can take their place.
/// </summary>
public class PostgresqlAuth
{
    /// <summary>
    /// Gets or sets the Postgres password for the Postgres instance.
    /// </summary>
    /// <value>
    /// The Postgres password.
    /// </value>
    [YamlMember(Alias = "postgresPassword")]
    public string? PostgresPassword { get; set; }
    /// <summary>
    /// Gets or sets the username for the Postgres instance.
    /// </summary>
    /// <value>
    /// The username.
    /// </value>
    [YamlMember(Alias = "username")]
    public string? Username { get; set; }
    /// <summary>
    /// Gets or sets the password for the Postgres instance.
    /// </summary>
    /// <value>
    /// The password.
    /// </value>
    [YamlMember(Alias = "password")]
    public string? Password { get; set; }
    /// <summary>
    /// Gets or sets the database for the Postgres instance.
    /// </summary>
    /// <value>
    /// The database.
    /// </value>
    [YamlMember(Alias = "database")]
    public string? Database { get; set; }
    /// <summary>
    /// Gets or sets the existing secret for the Postgres instance.
    /// </summary>
    /// <value>
    /// The existing secret.
    /// </value>
    [YamlMember(Alias = "existingSecret")]
    public string? ExistingSecret { get; set; }
}
