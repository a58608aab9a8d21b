/*
 * Defines the nested YAML-mapped classes for the Prometheus, Rook and Keycloak values sections,
 * plus resource shapes and a security toggle used for OpenSearch settings. Each class only carries
 * data bound through YamlDotNet aliases. Limits is the shared leaf wherever a cpu and memory pair
 * appears. Value-typed properties (bool, long) bind their default of false or 0 when a key is
 * omitted, while string and class properties stay null.
 */
using YamlDotNet.Serialization;

namespace Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV2;

/// <summary>
/// requests and limits both use the Limits class, so each takes the same cpu and memory keys.
/// </summary>
public class OpenSearchValuesResources
{
    [YamlMember(Alias = "requests")]
    public Limits? Requests { get; set; }
    [YamlMember(Alias = "limits")]
    public Limits? Limits { get; set; }
}

/// <summary>
/// cpu and memory are strings, so quantities pass through exactly as written. The same class is
/// used for Rook's mgr, mon and osd requests.
/// </summary>
public class Limits
{
    [YamlMember(Alias = "cpu")]
    public string? Cpu { get; set; }
    [YamlMember(Alias = "memory")]
    public string? Memory { get; set; }
}

public class SecurityConfig
{
    /// <summary>
    /// Enabled is a plain bool, so an omitted key reads as false.
    /// </summary>
    [YamlMember(Alias = "enabled")]
    public bool Enabled { get; set; }
}
public class PrometheusValues
{
    [YamlMember(Alias = "namespace")]
    public string? Namespace { get; set; }
    /// <summary>
    /// PrivateRegistry is non-nullable, so leaving it out of the YAML gives false.
    /// </summary>
    [YamlMember(Alias = "privateRegistry")]
    public bool PrivateRegistry { get; set; }
    [YamlMember(Alias = "grafanaUsername")]
    public string? GrafanaUsername { get; set; }
    [YamlMember(Alias = "grafanaPassword")]
    public string? GrafanaPassword { get; set; }
    [YamlMember(Alias = "grafanaResources")]
    public GrafanaResources? GrafanaResources { get; set; }
    [YamlMember(Alias = "prometheusResources")]
    public PrometheusResources? PrometheusResources { get; set; }
}
/// <summary>
/// Besides storage, this block carries Grafana's nodePort and hostname. nodePort is a long that
/// binds 0 when omitted.
/// </summary>
public class GrafanaResources
{
    [YamlMember(Alias = "storageClass")]
    public string? StorageClass { get; set; }
    [YamlMember(Alias = "storage")]
    public string? Storage { get; set; }
    [YamlMember(Alias = "nodePort")]
    public long NodePort { get; set; }
    [YamlMember(Alias = "hostname")]
    public string? hostName { get; set; }
}
public class PrometheusResources
{
    [YamlMember(Alias = "storageClass")]
    public string? StorageClass { get; set; }
    [YamlMember(Alias = "storage")]
    public string? Storage { get; set; }
    /// <summary>
    /// retention and retentionSize are kept as text, so they are not parsed into durations or sizes
    /// here.
    /// </summary>
    [YamlMember(Alias = "retention")]
    public string? Retention { get; set; }
    [YamlMember(Alias = "retentionSize")]
    public string? RetentionSize { get; set; }
    [YamlMember(Alias = "nodePort")]
    public long NodePort { get; set; }
    [YamlMember(Alias = "hostname")]
    public string? hostName { get; set; }
}

/// <summary>
/// Rook settings nest two levels: cluster holds spec, storage and resources, and operator holds
/// data.
/// </summary>
public class RookValues
{
    [YamlMember(Alias = "namespace")]
    public string? Namespace { get; set; }
    [YamlMember(Alias = "nodePort")]
    public long NodePort { get; set; }
    [YamlMember(Alias = "hostname")]
    public string? hostName { get; set; }
    [YamlMember(Alias = "cluster")]
    public Cluster? Cluster { get; set; }
    [YamlMember(Alias = "operator")]
    public Operator? Operator { get; set; }
}
public class Cluster
{
    [YamlMember(Alias = "spec")]
    public Spec? Spec { get; set; }
    /// <summary>
    /// The alias keeps the YAML key removeOSDsIfOutAndSafeToRemove. It binds as a bool, so an
    /// omitted key means false.
    /// </summary>
    [YamlMember(Alias = "removeOSDsIfOutAndSafeToRemove")]
    public bool RemoveOsDsIfOutAndSafeToRemove { get; set; }
    [YamlMember(Alias = "storage")]
    public Storage? Storage { get; set; }
    [YamlMember(Alias = "resources")]
    public ClusterResources? Resources { get; set; }
}
/// <summary>
/// mgr, mon and osd all use the Mgr class, so each accepts only a requests block of cpu and memory.
/// </summary>
public class ClusterResources
{
    [YamlMember(Alias = "mgr")]
    public Mgr? Mgr { get; set; }
    [YamlMember(Alias = "mon")]
    public Mgr? Mon { get; set; }
    [YamlMember(Alias = "osd")]
    public Mgr? Osd { get; set; }
}
public class Mgr
{
    [YamlMember(Alias = "requests")]
    public Limits? Requests { get; set; }
}
public class Spec
{
    [YamlMember(Alias = "dataDirHostPath")]
    public string? DataDirHostPath { get; set; }
}

/// <summary>
/// useAllNodes and useAllDevices default to false when omitted. Each entry in nodes repeats the
/// deviceFilter and config keys at node level and adds an explicit devices list.
/// </summary>
public class Storage
{
    [YamlMember(Alias = "useAllNodes")]
    public bool UseAllNodes { get; set; }
    [YamlMember(Alias = "useAllDevices")]
    public bool UseAllDevices { get; set; }
    [YamlMember(Alias = "deviceFilter")]
    public string? DeviceFilter { get; set; }
    [YamlMember(Alias = "config")]
    public Config? Config { get; set; }
    [YamlMember(Alias = "nodes")]
    public Node[]? Nodes { get; set; }
}
public class Config
{
    [YamlMember(Alias = "metadataDevice")]
    public string? MetadataDevice { get; set; }
}
public class Node
{
    [YamlMember(Alias = "name")]
    public string? Name { get; set; }
    [YamlMember(Alias = "devices")]
    public Device[]? Devices { get; set; }
    [YamlMember(Alias = "deviceFilter")]
    public string? DeviceFilter { get; set; }
    [YamlMember(Alias = "config")]
    public Config? Config { get; set; }
}
public class Device
{
    [YamlMember(Alias = "name")]
    public string? Name { get; set; }
}
public class Operator
{
    [YamlMember(Alias = "data")]
    public Data? Data { get; set; }
}
/// <summary>
/// rookLogLevel is read from operator.data and kept as a string.
/// </summary>
public class Data
{
    [YamlMember(Alias = "rookLogLevel")]
    public string? RookLogLevel { get; set; }
}

/// <summary>
/// nodePort is a string here, unlike the long or int node ports of the other values blocks, so an
/// omitted key leaves null rather than 0.
/// </summary>
public class KeycloakValues
{
    [YamlMember(Alias = "namespace")]
    public string? Namespace { get; set; }
    [YamlMember(Alias = "storageClass")]
    public string? StorageClass { get; set; }
    [YamlMember(Alias = "nodePort")]
    public string? nodePort { get; set; }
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
/// adminPassword and existingSecret are separate keys, and this class does not choose between them.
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

/// <summary>
/// Like KeycloakAuth, this block holds both inline credentials and an existingSecret key, with
/// nothing here deciding which one applies.
/// </summary>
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
