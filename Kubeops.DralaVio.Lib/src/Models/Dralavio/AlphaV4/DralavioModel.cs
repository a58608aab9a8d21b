/*
 * Defines the shape of a YAML cluster configuration document for YamlDotNet, with DralavioModel as
 * the root and each nested class mirroring one nested mapping, reached through properties such as
 * Zones, RookValues or HarborValues. Every property carries a YamlMember alias, so the YAML key,
 * not the C# property name, is what a file must match. The classes hold no logic and no shared
 * state; they only carry values between the YAML text and whatever code reads or writes these
 * objects. Nearly every member is nullable, so a key left out of the file stays null, while the
 * few plain bool members fall back to false.
 */
namespace Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV4;

using YamlDotNet.Serialization;

/// <summary>
/// Root mapping of the document. Many top-level settings that read like switches
/// (useInsecureRegistry, ignoreFirewallError, debug, sudo, createCluster, updateRegistry) are typed
/// string, so a YAML value of true arrives as the text "true" and callers compare text. The
/// component switches further down are bool? instead.
/// </summary>
public class DralavioModel
{
    /// <summary>
    /// Kept as plain text; nothing in these classes compares it with the AlphaV4 namespace the
    /// model lives in.
    /// </summary>
    [YamlMember(Alias = "apiVersion")] public string? ApiVersion { get; set; }

    [YamlMember(Alias = "imagePullRegistry")]
    public string? ImagePullRegistry { get; set; }

    /// <summary>
    /// Nullable bool, so there are three states: null when the key is absent, true, or false.
    /// </summary>
    [YamlMember(Alias = "localRegistry")] public bool? LocalRegistry { get; set; }
    [YamlMember(Alias = "clusterName")] public string? ClusterName { get; set; }

    [YamlMember(Alias = "clusterUser")] public string? ClusterUser { get; set; }

    [YamlMember(Alias = "kubernetesVersion")]
    public string? KubernetesVersion { get; set; }

    /// <summary>
    /// The alias keeps the capitals of "masterIP", so a file must use that exact spelling even
    /// though the property is MasterIp.
    /// </summary>
    [YamlMember(Alias = "masterIP")] public string? MasterIp { get; set; }

    [YamlMember(Alias = "firewall")] public string? Firewall { get; set; }

    [YamlMember(Alias = "pluginNetwork")] public string? PluginNetwork { get; set; }

    [YamlMember(Alias = "containerRuntime")]
    public string? ContainerRuntime { get; set; }

    [YamlMember(Alias = "limaRoot")] public string? LimaRoot { get; set; }
    [YamlMember(Alias = "kubeOpsRoot")] public string? KubeOpsRoot { get; set; }

    [YamlMember(Alias = "dispatcherPath")] public string? DispatcherPath { get; set; }

    [YamlMember(Alias = "clusterOS")] public string? ClusterOs { get; set; }

    [YamlMember(Alias = "useInsecureRegistry")]
    public string? UseInsecureRegistry { get; set; }

    [YamlMember(Alias = "ignoreFirewallError")]
    public string? IgnoreFirewallError { get; set; }

    [YamlMember(Alias = "serviceSubnet")] public string? ServiceSubnet { get; set; }

    [YamlMember(Alias = "podSubnet")] public string? PodSubnet { get; set; }

    [YamlMember(Alias = "debug")] public string? Debug { get; set; }

    [YamlMember(Alias = "logLevel")] public string? LogLevel { get; set; }

    [YamlMember(Alias = "systemCpu")] public string? SystemCpu { get; set; }

    [YamlMember(Alias = "systemMemory")] public string? SystemMemory { get; set; }

    [YamlMember(Alias = "sudo")] public string? Sudo { get; set; }
    [YamlMember(Alias = "tmpCopyDir")] public string? TmpCopyDir { get; set; }

    [YamlMember(Alias = "rpmServer")] public string? RpmServer { get; set; }
    /// <summary>
    /// The property starts lower-case unlike its neighbours, but only the alias "createCluster"
    /// decides which YAML key fills it.
    /// </summary>
    [YamlMember(Alias = "createCluster")] public string? createCluster { get; set; }

    [YamlMember(Alias = "updateRegistry")] public string? UpdateRegistry { get; set; }

    /// <summary>
    /// Each entry is one Zone with a name and its master and worker node lists; null when the key
    /// is absent.
    /// </summary>
    [YamlMember(Alias = "zones")] public Zone[]? Zones { get; set; }

    /// <summary>
    /// Component switches use hyphenated or lower-case keys such as "rook-ceph", while their
    /// settings blocks use camelCase keys ending in Values, e.g. rook-ceph: true next to
    /// rookValues:.
    /// </summary>
    [YamlMember(Alias = "rook-ceph")] public bool? RookCeph { get; set; }

    [YamlMember(Alias = "harbor")] public bool? Harbor { get; set; }

    [YamlMember(Alias = "opensearch")] public bool? Opensearch { get; set; }

    [YamlMember(Alias = "opensearch-dashboards")]
    public bool? OpensearchDashboards { get; set; }

    [YamlMember(Alias = "logstash")] public bool? Logstash { get; set; }

    [YamlMember(Alias = "filebeat")] public bool? Filebeat { get; set; }

    [YamlMember(Alias = "prometheus")] public bool? Prometheus { get; set; }

    [YamlMember(Alias = "opa")] public bool? Opa { get; set; }

    [YamlMember(Alias = "kubeops-dashboard")]
    public bool? KubeOpsDashboard { get; set; }

    [YamlMember(Alias = "certman")] public bool? Certman { get; set; }

    [YamlMember(Alias = "ingress")] public bool? Ingress { get; set; }

    [YamlMember(Alias = "keycloak")] public bool? Keycloak { get; set; }

    [YamlMember(Alias = "velero")] public bool? Velero { get; set; }
    /// <summary>
    /// Cluster-wide namespace and storage class, separate from the namespace each Values block
    /// carries for its own component.
    /// </summary>
    [YamlMember(Alias = "namespace")] public string? NameSpace { get; set; }
    [YamlMember(Alias = "storageClass")] public string? StorageClass { get; set; }
    [YamlMember(Alias = "rookValues")] public RookValues? RookValues { get; set; }
    [YamlMember(Alias = "harborValues")] public HarborValues? HarborValues { get; set; }
    [YamlMember(Alias = "filebeatValues")] public FilebeatValues? FilebeatValues { get; set; }
    /// <summary>
    /// The key "logstashValues" fills a property of type LogtashValues; the type name and the key
    /// differ in spelling, and only the alias matters for matching.
    /// </summary>
    [YamlMember(Alias = "logstashValues")] public LogtashValues? LogstashValues { get; set; }

    [YamlMember(Alias = "openSearchDashboardValues")]
    public OpenSearchDashboardValues? OpenSearchDashboardValues { get; set; }

    [YamlMember(Alias = "openSearchValues")]
    public OpenSearchValues? OpenSearchValues { get; set; }

    [YamlMember(Alias = "prometheusValues")]
    public PrometheusValues? PrometheusValues { get; set; }

    [YamlMember(Alias = "opaValues")] public OpaValues? OpaValues { get; set; }

    [YamlMember(Alias = "kubeOpsDashboardValues")]
    public KubeOpsDashboardValues? KubeOpsDashboardValues { get; set; }

    [YamlMember(Alias = "certmanValues")] public CertmanValues? CertmanValues { get; set; }
    [YamlMember(Alias = "ingressValues")] public IngressValues? IngressValues { get; set; }

    [YamlMember(Alias = "keycloakValues")] public KeycloakValues? KeycloakValues { get; set; }
    [YamlMember(Alias = "veleroValues")] public VeleroValues? VeleroValues { get; set; }
    [YamlMember(Alias = "auditLogPath")] public string? AuditLogPath { get; set; }
}

/// <summary>
/// One zone: a name plus a Nodes block that splits its machines into master and worker lists.
/// </summary>
public class Zone
{
    [YamlMember(Alias = "name")] public string? Name { get; set; }

    [YamlMember(Alias = "nodes")] public Nodes? Nodes { get; set; }
}

/// <summary>
/// Master and worker lists are separate arrays; a missing key leaves null, which differs from an
/// empty YAML list that yields an empty array.
/// </summary>
public class Nodes
{
    [YamlMember(Alias = "master")] public Master[]? Master { get; set; }

    [YamlMember(Alias = "worker")] public Worker[]? Worker { get; set; }
}

/// <summary>
/// Per-node entry for a control-plane machine. The address key is "ipAdress" exactly as in the
/// alias, so files must use that spelling. The per-node systemMemory and systemCpu sit beside the
/// same-named top-level settings.
/// </summary>
public class Master
{
    [YamlMember(Alias = "name")] public string? Name { get; set; }

    [YamlMember(Alias = "ipAdress")] public string? ipAdress { get; set; }

    [YamlMember(Alias = "user")] public string? User { get; set; }

    [YamlMember(Alias = "password")] public string? Password { get; set; }

    [YamlMember(Alias = "kubeversion")] public string? Kubeversion { get; set; }

    [YamlMember(Alias = "status")] public string? Status { get; set; }
    [YamlMember(Alias = "systemMemory")] public string? systemMemory { get; set; }
    [YamlMember(Alias = "systemCpu")] public string? systemCPU { get; set; }
}

/// <summary>
/// Same keys as Master but a separate type, so a field added to one has to be added to the other to
/// keep both lists readable alike.
/// </summary>
public class Worker
{
    [YamlMember(Alias = "name")] public string? Name { get; set; }

    [YamlMember(Alias = "ipAdress")] public string? ipAdress { get; set; }

    [YamlMember(Alias = "user")] public string? User { get; set; }

    [YamlMember(Alias = "password")] public string? Password { get; set; }

    [YamlMember(Alias = "kubeversion")] public string? Kubeversion { get; set; }

    [YamlMember(Alias = "status")] public string? Status { get; set; }
    [YamlMember(Alias = "systemMemory")] public string? systemMemory { get; set; }
    [YamlMember(Alias = "systemCpu")] public string? systemCPU { get; set; }
}

/// <summary>
/// replicaCount and logLevel are long?, so the YAML must give integer scalars; a non-numeric value
/// fails conversion instead of being kept as text.
/// </summary>
public class CertmanValues
{
    [YamlMember(Alias = "namespace")] public string? Namespace { get; set; }

    [YamlMember(Alias = "replicaCount")] public long? ReplicaCount { get; set; }

    [YamlMember(Alias = "logLevel")] public long? LogLevel { get; set; }

    [YamlMember(Alias = "secretName")] public string? secretName { get; set; }
}

public class OpaValues
{
    [YamlMember(Alias = "namespace")] public string? Namespace { get; set; }
}

public class IngressValues
{
    [YamlMember(Alias = "namespace")] public string? Namespace { get; set; }

    /// <summary>
    /// List of addresses kept as strings; null when the key is absent.
    /// </summary>
    [YamlMember(Alias = "externalIPs")] public string[]? externalIPs { get; set; }
}

public class FilebeatValues
{
    [YamlMember(Alias = "namespace")] public string? Namespace { get; set; }
}

/// <summary>
/// Reuses PostgresResources for resources.requests.storage, but its class key is "storageClassName"
/// whereas Postgres uses "storageClass".
/// </summary>
public class RedisValues
{
    [YamlMember(Alias = "resources")] public PostgresResources? Resources { get; set; }

    [YamlMember(Alias = "accessModes")] public string[]? AccessModes { get; set; }

    [YamlMember(Alias = "storageClassName")]
    public string? StorageClassName { get; set; }

    [YamlMember(Alias = "volumeMode")] public string? VolumeMode { get; set; }
}

/// <summary>
/// Harbor settings. nodePort must be an integer, while hostname and externalURL are free text.
/// Storage sizing sits in harborPersistence.
/// </summary>
public class HarborValues
{
    [YamlMember(Alias = "namespace")] public string? Namespace { get; set; }

    [YamlMember(Alias = "harborpass")] public string? Harborpass { get; set; }

    [YamlMember(Alias = "databasePassword")]
    public string? databasePassword { get; set; }

    [YamlMember(Alias = "redisPassword")] public string? redisPassword { get; set; }

    [YamlMember(Alias = "externalURL")] public string? ExternalUrl { get; set; }

    [YamlMember(Alias = "nodePort")] public long? NodePort { get; set; }

    [YamlMember(Alias = "hostname")] public string? hostName { get; set; }

    [YamlMember(Alias = "harborPersistence")]
    public HarborPersistence? HarborPersistence { get; set; }
}

/// <summary>
/// Wraps persistentVolumeClaim so the YAML nests
/// harborPersistence.persistentVolumeClaim.&lt;volume&gt;.
/// </summary>
public class HarborPersistence
{
    [YamlMember(Alias = "persistentVolumeClaim")]
    public PersistentVolumeClaim? PersistentVolumeClaim { get; set; }
}

/// <summary>
/// Five volumes: registry, database, redis and trivy each hold size and storageClass directly,
/// while jobservice nests two more such pairs.
/// </summary>
public class PersistentVolumeClaim
{
    [YamlMember(Alias = "registry")] public Registry? Registry { get; set; }

    [YamlMember(Alias = "jobservice")] public Jobservice? Jobservice { get; set; }

    [YamlMember(Alias = "database")] public Database? Database { get; set; }

    [YamlMember(Alias = "redis")] public Redis? Redis { get; set; }

    [YamlMember(Alias = "trivy")] public Trivy? Trivy { get; set; }
}

/// <summary>
/// Size is text, e.g. "40Gi" is carried unchanged; no unit parsing happens here.
/// </summary>
public class Registry
{
    [YamlMember(Alias = "size")] public string? Size { get; set; }

    [YamlMember(Alias = "storageClass")] public string? StorageClass { get; set; }
}

/// <summary>
/// Properties are lower-case here, but the aliases "jobLog" and "scanDataExports" are what the YAML
/// must use.
/// </summary>
public class Jobservice
{
    [YamlMember(Alias = "jobLog")] public JobLog? jobLog { get; set; }

    [YamlMember(Alias = "scanDataExports")]
    public ScanDataExports? scanDataExports { get; set; }
}

public class JobLog
{
    [YamlMember(Alias = "size")] public string? Size { get; set; }

    [YamlMember(Alias = "storageClass")] public string? StorageClass { get; set; }
}

public class ScanDataExports
{
    [YamlMember(Alias = "size")] public string? Size { get; set; }

    [YamlMember(Alias = "storageClass")] public string? StorageClass { get; set; }
}

public class Database
{
    [YamlMember(Alias = "size")] public string? Size { get; set; }

    [YamlMember(Alias = "storageClass")] public string? StorageClass { get; set; }
}

public class Redis
{
    [YamlMember(Alias = "size")] public string? Size { get; set; }

    [YamlMember(Alias = "storageClass")] public string? StorageClass { get; set; }
}

public class Trivy
{
    [YamlMember(Alias = "size")] public string? Size { get; set; }

    [YamlMember(Alias = "storageClass")] public string? StorageClass { get; set; }
}

/// <summary>
/// Unlike OpenSearchDashboardValues, nodePort here sits one level down under service, so the YAML
/// path is kubeOpsDashboardValues.service.nodePort.
/// </summary>
public class KubeOpsDashboardValues
{
    [YamlMember(Alias = "namespace")] public string? nameSpace { get; set; }

    [YamlMember(Alias = "hostname")] public string? hostName { get; set; }

    [YamlMember(Alias = "service")] public Service? Service { get; set; }
}

public class Service
{
    [YamlMember(Alias = "nodePort")] public long? NodePort { get; set; }
}

/// <summary>
/// volumeClaimTemplate is read through the Postgres type, so its shape is
/// resources.requests.storage, accessModes, storageClass and volumeMode.
/// </summary>
public class LogtashValues
{
    [YamlMember(Alias = "namespace")] public string? Namespace { get; set; }

    [YamlMember(Alias = "volumeClaimTemplate")]
    public Postgres? VolumeClaimTemplate { get; set; }
}

/// <summary>
/// Shared claim-template shape; used here for Logstash through LogtashValues.VolumeClaimTemplate.
/// </summary>
public class Postgres
{
    [YamlMember(Alias = "resources")] public PostgresResources? Resources { get; set; }

    [YamlMember(Alias = "accessModes")] public string[]? AccessModes { get; set; }

    [YamlMember(Alias = "storageClass")] public string? StorageClass { get; set; }

    [YamlMember(Alias = "volumeMode")] public string? VolumeMode { get; set; }
}

/// <summary>
/// Shared by Postgres and RedisValues; only requests.storage is mapped, as text such as "1Gi".
/// </summary>
public class PostgresResources
{
    [YamlMember(Alias = "requests")] public Requests? Requests { get; set; }
}

public class Requests
{
    [YamlMember(Alias = "storage")] public string? Storage { get; set; }
}


public class OpenSearchDashboardValues
{
    [YamlMember(Alias = "namespace")] public string? Namespace { get; set; }
    [YamlMember(Alias = "nodePort")] public long? NodePort { get; set; }

    [YamlMember(Alias = "hostname")] public string? hostName { get; set; }
}

public class OpenSearchValues
{
    [YamlMember(Alias = "namespace")] public string? Namespace { get; set; }

    [YamlMember(Alias = "opensearchJavaOpts")]
    public string? OpensearchJavaOpts { get; set; }

    /// <summary>
    /// Typed string, so a number like 3 in YAML arrives as the text "3".
    /// </summary>
    [YamlMember(Alias = "replicas")] public string? replicas { get; set; }

    [YamlMember(Alias = "resources")] public OpenSearchValuesResources? Resources { get; set; }

    [YamlMember(Alias = "persistence")] public Persistence? Persistence { get; set; }

    [YamlMember(Alias = "securityConfig")] public SecurityConfig? SecurityConfig { get; set; }
}

/// <summary>
/// Enabled and EnableInitChown are plain bool, so an absent key reads as false and cannot be told
/// apart from an explicit false, unlike the bool? switches on the root.
/// </summary>
public class Persistence
{
    [YamlMember(Alias = "size")] public string? Size { get; set; }
    [YamlMember(Alias = "enabled")] public bool Enabled { get; set; }
    [YamlMember(Alias = "enableInitChown")] public bool EnableInitChown { get; set; }
    [YamlMember(Alias = "labels")] public Labels? Labels { get; set; }

    [YamlMember(Alias = "storageClass")] public string? StorageClass { get; set; }

    [YamlMember(Alias = "accessModes")] public string[]? AccessModes { get; set; }
}

public class Labels
{
    [YamlMember(Alias = "enabled")] public bool Enabled { get; set; }
}

/// <summary>
/// Both requests and limits use the Limits type, each with cpu and memory as text, e.g. cpu "500m"
/// and memory "2Gi".
/// </summary>
public class OpenSearchValuesResources
{
    [YamlMember(Alias = "requests")] public Limits? Requests { get; set; }

    [YamlMember(Alias = "limits")] public Limits? Limits { get; set; }
}

public class Limits
{
    [YamlMember(Alias = "cpu")] public string? Cpu { get; set; }

    [YamlMember(Alias = "memory")] public string? Memory { get; set; }
}

public class SecurityConfig
{
    [YamlMember(Alias = "enabled")] public bool Enabled { get; set; }
}

public class PrometheusValues
{
    [YamlMember(Alias = "namespace")] public string? Namespace { get; set; }

    /// <summary>
    /// Plain bool, so it reads false when the key is left out.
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
/// Grafana storage as text, plus its own nodePort (integer) and hostname.
/// </summary>
public class GrafanaResources
{
    [YamlMember(Alias = "storageClass")] public string? StorageClass { get; set; }

    [YamlMember(Alias = "storage")] public string? Storage { get; set; }
    [YamlMember(Alias = "nodePort")] public long? NodePort { get; set; }

    [YamlMember(Alias = "hostname")] public string? hostName { get; set; }
}

public class PrometheusResources
{
    [YamlMember(Alias = "storageClass")] public string? StorageClass { get; set; }

    [YamlMember(Alias = "storage")] public string? Storage { get; set; }

    /// <summary>
    /// Retention and retentionSize are passed on as text with no checks here.
    /// </summary>
    [YamlMember(Alias = "retention")] public string? Retention { get; set; }

    [YamlMember(Alias = "retentionSize")] public string? RetentionSize { get; set; }
    [YamlMember(Alias = "nodePort")] public long? NodePort { get; set; }

    [YamlMember(Alias = "hostname")] public string? hostName { get; set; }
}

/// <summary>
/// Rook settings: namespace, nodePort and hostname at this level, with cluster and operator blocks
/// below.
/// </summary>
public class RookValues
{
    [YamlMember(Alias = "namespace")] public string? Namespace { get; set; }
    [YamlMember(Alias = "nodePort")] public long? NodePort { get; set; }

    [YamlMember(Alias = "hostname")] public string? hostName { get; set; }

    [YamlMember(Alias = "cluster")] public Cluster? Cluster { get; set; }

    [YamlMember(Alias = "operator")] public Operator? Operator { get; set; }
}

public class Cluster
{
    [YamlMember(Alias = "spec")] public Spec? Spec { get; set; }

    /// <summary>
    /// Alias keeps "OSDs" in capitals while the property name does not; the YAML must match the
    /// alias.
    /// </summary>
    [YamlMember(Alias = "removeOSDsIfOutAndSafeToRemove")]
    public bool RemoveOsDsIfOutAndSafeToRemove { get; set; }

    [YamlMember(Alias = "storage")] public Storage? Storage { get; set; }

    [YamlMember(Alias = "resources")] public ClusterResources? Resources { get; set; }
}

/// <summary>
/// mon and osd reuse the Mgr type, so all three daemons take the same shape: requests with cpu and
/// memory.
/// </summary>
public class ClusterResources
{
    [YamlMember(Alias = "mgr")] public Mgr? Mgr { get; set; }

    [YamlMember(Alias = "mon")] public Mgr? Mon { get; set; }

    [YamlMember(Alias = "osd")] public Mgr? Osd { get; set; }
}

public class Mgr
{
    [YamlMember(Alias = "requests")] public Limits? Requests { get; set; }
}

public class Spec
{
    [YamlMember(Alias = "dataDirHostPath")] public string? DataDirHostPath { get; set; }
}

/// <summary>
/// useAllNodes and useAllDevices are plain bool and default to false when absent; deviceFilter,
/// config and nodes then narrow the storage used.
/// </summary>
public class Storage
{
    [YamlMember(Alias = "useAllNodes")] public bool UseAllNodes { get; set; }

    [YamlMember(Alias = "useAllDevices")] public bool UseAllDevices { get; set; }

    [YamlMember(Alias = "deviceFilter")] public string? DeviceFilter { get; set; }

    [YamlMember(Alias = "config")] public Config? Config { get; set; }

    [YamlMember(Alias = "nodes")] public Node[]? Nodes { get; set; }
}

public class Config
{
    [YamlMember(Alias = "metadataDevice")] public string? MetadataDevice { get; set; }
}

/// <summary>
/// One storage node under cluster.storage.nodes, distinct from the Nodes class used by zones; it
/// can set its own devices, deviceFilter and config.
/// </summary>
public class Node
{
    [YamlMember(Alias = "name")] public string? Name { get; set; }

    [YamlMember(Alias = "devices")] public Device[]? Devices { get; set; }

    [YamlMember(Alias = "deviceFilter")] public string? DeviceFilter { get; set; }

    [YamlMember(Alias = "config")] public Config? Config { get; set; }
}

public class Device
{
    [YamlMember(Alias = "name")] public string? Name { get; set; }
}

/// <summary>
/// Operator settings hold only data.rookLogLevel, kept as text.
/// </summary>
public class Operator
{
    [YamlMember(Alias = "data")] public Data? Data { get; set; }
}

public class Data
{
    [YamlMember(Alias = "rookLogLevel")] public string? RookLogLevel { get; set; }
}
