using YamlDotNet.Serialization;

namespace Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV1;

//C# classes defining the keycloak chart.yaml attributes.
/// <summary>
/// Represents the Keycloak configuration values.
/// </summary>
public class KeycloakValues
{
    /// <summary>
    /// Gets or sets the namespace for Keycloak.
    /// </summary>
    [YamlMember(Alias = "namespace")]
    public string? Namespace { get; set; }

    /// <summary>
    /// Gets or sets the storage class for Keycloak.
    /// </summary>
    [YamlMember(Alias = "storageClass")]
    public string? StorageClass { get; set; }

    /// <summary>
    /// Gets or sets the node port for accessing Keycloak.
    /// </summary>
    [YamlMember(Alias = "nodePort")]
    public string? nodePort { get; set; }

    /// <summary>
    /// Gets or sets the hostname for Keycloak.
    /// </summary>
    [YamlMember(Alias = "hostname")]
    public string? hostName { get; set; }

    /// <summary>
    /// Gets or sets the Keycloak configuration details.
    /// </summary>
    [YamlMember(Alias = "keycloak")]
    public Keycloak? Keycloak { get; set; }

    /// <summary>
    /// Gets or sets the PostgreSQL configuration details for Keycloak.
    /// </summary>
    [YamlMember(Alias = "postgresql")]
    public Postgresql? Postgresql { get; set; }
}

/// <summary>
/// Represents the Keycloak configuration details.
/// </summary>
public class Keycloak
{
    /// <summary>
    /// Gets or sets the authentication configuration for Keycloak.
    /// </summary>
    [YamlMember(Alias = "auth")]
    public KeycloakAuth? Auth { get; set; }
}

/// <summary>
/// Represents the authentication configuration for Keycloak.
/// </summary>
public class KeycloakAuth
{
    /// <summary>
    /// Gets or sets the Keycloak admin username.
    /// </summary>
    [YamlMember(Alias = "adminUser")]
    public string? AdminUser { get; set; }

    /// <summary>
    /// Gets or sets the Keycloak admin password.
    /// </summary>
    [YamlMember(Alias = "adminPassword")]
    public string? AdminPassword { get; set; }

    /// <summary>
    /// Gets or sets the name of an existing secret containing Keycloak credentials.
    /// </summary>
    [YamlMember(Alias = "existingSecret")]
    public string? ExistingSecret { get; set; }
}

/// <summary>
/// Represents the PostgreSQL configuration details.
/// </summary>
public class Postgresql
{
    /// <summary>
    /// Gets or sets the authentication configuration for PostgreSQL.
    /// </summary>
    [YamlMember(Alias = "auth")]
    public PostgresqlAuth? Auth { get; set; }
}

/// <summary>
/// Represents the authentication configuration for PostgreSQL.
/// </summary>
public class PostgresqlAuth
{
    /// <summary>
    /// Gets or sets the PostgreSQL password.
    /// </summary>
    [YamlMember(Alias = "postgresPassword")]
    public string? PostgresPassword { get; set; }

    /// <summary>
    /// Gets or sets the PostgreSQL username.
    /// </summary>
    [YamlMember(Alias = "username")]
    public string? Username { get; set; }

    /// <summary>
    /// Gets or sets the password for PostgreSQL.
    /// </summary>
    [YamlMember(Alias = "password")]
    public string? Password { get; set; }

    /// <summary>
    /// Gets or sets the database name for PostgreSQL.
    /// </summary>
    [YamlMember(Alias = "database")]
    public string? Database { get; set; }

    /// <summary>
    /// Gets or sets the name of an existing secret containing PostgreSQL credentials.
    /// </summary>
    [YamlMember(Alias = "existingSecret")]
    public string? ExistingSecret { get; set; }
}
