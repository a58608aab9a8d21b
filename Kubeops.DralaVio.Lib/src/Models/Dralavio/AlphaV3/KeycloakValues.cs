/*
 * Maps the Keycloak values section: namespace, storage class, node port and hostname, plus nested
 * auth blocks for the Keycloak admin account and for its PostgreSQL database.
 */
using YamlDotNet.Serialization;

namespace Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV3;

public class KeycloakValues
{
    [YamlMember(Alias = "namespace")]
    public string? Namespace { get; set; }

    [YamlMember(Alias = "storageClass")]
    public string? StorageClass { get; set; }

    /// <summary>
    /// Nullable, so an omitted nodePort gives null rather than the 0 that HarborValues.NodePort
    /// would hold.
    /// </summary>
    [YamlMember(Alias = "nodePort")]
    public long? nodePort { get; set; }

    [YamlMember(Alias = "hostname")]
    public string? hostName { get; set; }

    [YamlMember(Alias = "keycloak")]
    public Keycloak? Keycloak { get; set; }

    [YamlMember(Alias = "postgresql")]
    public Postgresql? Postgresql { get; set; }
}

public class Keycloak
{
    [YamlMember(Alias = "auth")]
    public KeycloakAuth? Auth { get; set; }
}

/// <summary>
/// Both auth blocks have an existingSecret key alongside literal credentials. These classes keep
/// whatever is given and do not choose between the two.
/// </summary>
public class KeycloakAuth
{
    [YamlMember(Alias = "adminUser")]
    public string? AdminUser { get; set; }

    [YamlMember(Alias = "adminPassword")]
    public string? AdminPassword { get; set; }

    [YamlMember(Alias = "existingSecret")]
    public string? ExistingSecret { get; set; }
}

public class Postgresql
{
    [YamlMember(Alias = "auth")]
    public PostgresqlAuth? Auth { get; set; }
    
}

public class PostgresqlAuth
{
    [YamlMember(Alias = "postgresPassword")]
    public string? PostgresPassword { get; set; }

    [YamlMember(Alias = "username")]
    public string? Username { get; set; }

    [YamlMember(Alias = "password")]
    public string? Password { get; set; }

    [YamlMember(Alias = "database")]
    public string? Database { get; set; }

    [YamlMember(Alias = "existingSecret")]
    public string? ExistingSecret { get; set; }
}
