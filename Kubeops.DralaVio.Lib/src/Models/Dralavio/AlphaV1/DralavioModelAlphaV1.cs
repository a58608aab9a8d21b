/*
 * Describes a cluster configuration document as a tree of plain classes whose properties are bound
 * to YAML keys through YamlDotNet's YamlMember aliases. DralavioModel is the root. It holds scalar
 * cluster settings first, then zones that contain master and worker node lists, then one boolean
 * toggle per add-on, then a values block for each add-on. The alias, not the property name, is the
 * key that is matched, so renaming a property keeps existing files working but changing an alias
 * does not. Several leaf shapes are shared between sections, so editing one class changes the keys
 * accepted everywhere it is used.
 */
using YamlDotNet.Serialization;

namespace Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV1;

/// <summary>
/// Every property on the root is nullable, so a key missing from the YAML leaves null rather than a
/// default, and callers can tell an omitted setting from one set to false or empty.
/// </summary>
public class DralavioModel
{
    [YamlMember(Alias = "apiVersion")]
    public string? ApiVersion { get; set; }
    [YamlMember(Alias = "imagePullRegistry")]
    public string? ImagePullRegistry { get; set; }
    /// <summary>
    /// LocalRegistry binds as a boolean, so it needs a YAML boolean value, while
    /// useInsecureRegistry, ignoreFirewallError, debug and sudo below are kept as raw text.
    /// </summary>
    [YamlMember(Alias = "localRegistry")]
    public bool? LocalRegistry { get; set; }
    [YamlMember(Alias = "clusterName")]
    public string? ClusterName { get; set; }
    [YamlMember(Alias = "clusterUser")]
    public string? ClusterUser { get; set; }
    [YamlMember(Alias = "kubernetesVersion")]
    public string? KubernetesVersion { get; set; }
    /// <summary>
    /// The YAML key is masterIP with capital IP; only the alias decides what is matched, not the
    /// property's casing.
    /// </summary>
    [YamlMember(Alias = "masterIP")]
    public string? MasterIp { get; set; }
    [YamlMember(Alias = "firewall")]
    public string? Firewall { get; set; }
    [YamlMember(Alias = "pluginNetwork")]
    public string? PluginNetwork { get; set; }
    [YamlMember(Alias = "containerRuntime")]
    public string? ContainerRuntime { get; set; }
    [YamlMember(Alias = "limaRoot")]
    public string? LimaRoot { get; set; }
    [YamlMember(Alias = "kubeOpsRoot")]
    public string? KubeOpsRoot { get; set; }
    [YamlMember(Alias = "dispatcherPath")]
    public string? DispatcherPath { get; set; }
    [YamlMember(Alias = "clusterOS")]
    public string? ClusterOs { get; set; }
    /// <summary>
    /// These switches are strings, so the text in the YAML is kept exactly as written and any
    /// meaning is left to the code that reads it.
    /// </summary>
    [YamlMember(Alias = "useInsecureRegistry")]
    public string? UseInsecureRegistry { get; set; }
    [YamlMember(Alias = "ignoreFirewallError")]
    public string? IgnoreFirewallError { get; set; }
    [YamlMember(Alias = "serviceSubnet")]
    public string? ServiceSubnet { get; set; }
    [YamlMember(Alias = "podSubnet")]
    public string? PodSubnet { get; set; }
    [YamlMember(Alias = "debug")]
    public string? Debug { get; set; }
    [YamlMember(Alias = "logLevel")]
    public string? LogLevel { get; set; }
    /// <summary>
    /// These are cluster-wide counterparts of the per-node systemCpu and systemMemory keys on
    /// Master and Worker, and they are likewise kept as text, not parsed as numbers.
    /// </summary>
    [YamlMember(Alias = "systemCpu")]
    public string? SystemCpu { get; set; }
    [YamlMember(Alias = "systemMemory")]
    public string? SystemMemory { get; set; }
    [YamlMember(Alias = "sudo")]
    public string? Sudo { get; set; }
    [YamlMember(Alias = "tmpCopyDir")]
    public string? TmpCopyDir { get; set; }
    /// <summary>
    /// A missing zones key leaves null, while an empty YAML list gives an empty array.
    /// </summary>
    [YamlMember(Alias = "zones")]
    public Zone[]? Zones { get; set; }

    /// <summary>
    /// The add-on toggles start here, and each of the twelve has a matching values block further
    /// down, for example rook-ceph with rookValues and harbor with harborValues. Hyphenated keys
    /// such as rook-ceph and opensearch-dashboards need an alias because a C# identifier cannot
    /// contain a hyphen.
    /// </summary>
    [YamlMember(Alias = "rook-ceph")]
    public bool? RookCeph { get; set; }
    [YamlMember(Alias = "harbor")]
    public bool? Harbor { get; set; }
    [YamlMember(Alias = "opensearch")]
    public bool? Opensearch { get; set; }
    [YamlMember(Alias = "opensearch-dashboards")]
    public bool? OpensearchDashboards { get; set; }
    [YamlMember(Alias = "logstash")]
    public bool? Logstash { get; set; }
    [YamlMember(Alias = "filebeat")]
    public bool? Filebeat { get; set; }
    [YamlMember(Alias = "prometheus")]
    public bool? Prometheus { get; set; }
    [YamlMember(Alias = "opa")]
    public bool? Opa { get; set; }
    [YamlMember(Alias = "headlamp")]
    public bool? Headlamp { get; set; }
    [YamlMember(Alias = "certman")]
    public bool? Certman { get; set; }
    [YamlMember(Alias = "ingress")]
    public bool? Ingress { get; set; }
    [YamlMember(Alias = "keycloak")]
    public bool? Keycloak { get; set; }

    /// <summary>
    /// This namespace is root-level, and most add-on values blocks carry their own namespace key
    /// besides it.
    /// </summary>
    [YamlMember(Alias = "namespace")]
    public string? NameSpace { get; set; }
    [YamlMember(Alias = "storageClass")]
    public string? StorageClass { get; set; }
    [YamlMember(Alias = "rookValues")]
    public RookValues? RookValues { get; set; }
    [YamlMember(Alias = "postgrespass")]
    public string? Postgrespass { get; set; }
    [YamlMember(Alias = "postgres")]
    public Postgres? Postgres { get; set; }
    [YamlMember(Alias = "redispass")]
    public string? Redispass { get; set; }
    /// <summary>
    /// The redis key binds to RedisValues, which has a volume-claim shape. It does not bind to the
    /// Redis class below, which is Harbor's size and storageClass pair.
    /// </summary>
    [YamlMember(Alias = "redis")]
    public RedisValues? Redis { get; set; }
    [YamlMember(Alias = "harborValues")]
    public HarborValues? HarborValues { get; set; }
    [YamlMember(Alias = "filebeatValues")]
    public FilebeatValues? FilebeatValues { get; set; }
    /// <summary>
    /// This key binds to the LogtashValues class, whose volumeClaimTemplate reuses the Postgres
    /// claim shape.
    /// </summary>
    [YamlMember(Alias = "logstashValues")]
    public LogtashValues? LogstashValues { get; set; }
    [YamlMember(Alias = "openSearchDashboardValues")]
    public OpenSearchDashboardValues? OpenSearchDashboardValues { get; set; }
    [YamlMember(Alias = "openSearchValues")]
    public OpenSearchValues? OpenSearchValues { get; set; }
    [YamlMember(Alias = "prometheusValues")]
    public PrometheusValues? PrometheusValues { get; set; }
    [YamlMember(Alias = "opaValues")]
    public OpaValues? OpaValues { get; set; }
    [YamlMember(Alias = "headlampValues")]
    public HeadlampValues? HeadlampValues { get; set; }
    [YamlMember(Alias = "certmanValues")]
    public CertmanValues? CertmanValues { get; set; }
    [YamlMember(Alias = "ingressValues")]
    public IngressValues? IngressValues { get; set; }
    [YamlMember(Alias = "keycloakValues")]
    public KeycloakValues? KeycloakValues { get; set; }
    [YamlMember(Alias = "auditLogPath")]
    public string? AuditLogPath { get; set; }
}

/// <summary>
/// A zone holds one Nodes block, and masters and workers sit one level further down under nodes.
/// </summary>
public class Zone
{
    [YamlMember(Alias = "name")]
    public string? Name { get; set; }
    [YamlMember(Alias = "nodes")]
    public Nodes? Nodes { get; set; }
}
/// <summary>
/// Master and Worker have identical keys, so a node entry moved between the two lists keeps all its
/// fields.
/// </summary>
public class Nodes
{
    [YamlMember(Alias = "master")]
    public Master[]? Master { get; set; }
    [YamlMember(Alias = "worker")]
    public Worker[]? Worker { get; set; }
}

/// <summary>
/// The address key must be spelled ipAdress in the YAML for the value to bind, because that alias
/// is what is matched.
/// </summary>
public class Master
{
    [YamlMember(Alias = "name")]
    public string? Name { get; set; }
    [YamlMember(Alias = "ipAdress")]
    public string? IpAdress { get; set; }
    [YamlMember(Alias = "user")]
    public string? User { get; set; }
    [YamlMember(Alias = "password")]
    public string? Password { get; set; }
    [YamlMember(Alias = "kubeversion")]
    public string? Kubeversion { get; set; }
    [YamlMember(Alias = "status")]
    public string? Status { get; set; }
    [YamlMember(Alias = "systemMemory")]
    public string? systemMemory { get; set; }
    /// <summary>
    /// The property is named systemCPU, but the YAML key is systemCpu, the same spelling as the
    /// root-level key.
    /// </summary>
    [YamlMember(Alias = "systemCpu")]
    public string? systemCPU { get; set; }
}
/// <summary>
/// Worker has the same eight keys and types as Master but is a separate class, so a field added to
/// one is not accepted in the other list.
/// </summary>
public class Worker
{
    [YamlMember(Alias = "name")]
    public string? Name { get; set; }
    [YamlMember(Alias = "ipAdress")]
    public string? IpAdress { get; set; }
    [YamlMember(Alias = "user")]
    public string? User { get; set; }
    [YamlMember(Alias = "password")]
    public string? Password { get; set; }
    [YamlMember(Alias = "kubeversion")]
    public string? Kubeversion { get; set; }
    [YamlMember(Alias = "status")]
    public string? Status { get; set; }
    [YamlMember(Alias = "systemMemory")]
    public string? systemMemory { get; set; }
    [YamlMember(Alias = "systemCpu")]
    public string? systemCPU { get; set; }
}


/// <summary>
/// ReplicaCount and LogLevel are non-nullable longs. For example, replicaCount: 2 binds 2, but a
/// block that omits the key binds 0, which cannot be told apart from an explicit 0.
/// </summary>
public class CertmanValues
{
    [YamlMember(Alias = "namespace")]
    public string? Namespace { get; set; }
    [YamlMember(Alias = "replicaCount")]
    public long ReplicaCount { get; set; }
    [YamlMember(Alias = "logLevel")]
    public long LogLevel { get; set; }
}

public class OpaValues
{
    [YamlMember(Alias = "namespace")]
    public string? Namespace { get; set; }
}
public class IngressValues
{
    [YamlMember(Alias = "namespace")]
    public string? Namespace { get; set; }
    /// <summary>
    /// externalIPs maps to a string array, so it is written as a YAML sequence.
    /// </summary>
    [YamlMember(Alias = "externalIPs")]
    public string[]? externalIPs { get; set; }
}

public class FilebeatValues
{
    [YamlMember(Alias = "namespace")]
    public string? Namespace { get; set; }
}
/// <summary>
/// RedisValues has the same four keys as Postgres and reuses PostgresResources, so the claim size
/// is again set by resources.requests.storage. Because it is a separate class, the two shapes can
/// differ if only one is edited.
/// </summary>
public class RedisValues
{
    [YamlMember(Alias = "resources")]
    public PostgresResources? Resources { get; set; }
    [YamlMember(Alias = "accessModes")]
    public string[]? AccessModes { get; set; }
    [YamlMember(Alias = "storageClassName")]
    public string? StorageClassName { get; set; }
    [YamlMember(Alias = "volumeMode")]
    public string? VolumeMode { get; set; }
}

/// <summary>
/// NodePort is an int here, while most other values blocks use long and KeycloakValues uses a
/// string. An omitted nodePort binds 0.
/// </summary>
public class HarborValues
{
    [YamlMember(Alias = "namespace")]
    public string? Namespace { get; set; }
    [YamlMember(Alias = "harborpass")]
    public string? Harborpass { get; set; }
    [YamlMember(Alias = "externalURL")]
    public string? ExternalUrl { get; set; }
    [YamlMember(Alias = "nodePort")]
    public int NodePort { get; set; }
    [YamlMember(Alias = "hostname")]
    public string? hostName { get; set; }
    [YamlMember(Alias = "harborPersistence")]
    public HarborPersistence? HarborPersistence { get; set; }
}
public class HarborPersistence
{
    [YamlMember(Alias = "persistentVolumeClaim")]
    public PersistentVolumeClaim? PersistentVolumeClaim { get; set; }
}
/// <summary>
/// Registry, chartmuseum, database, redis and trivy each take a size and storageClass directly,
/// while jobservice nests two such pairs.
/// </summary>
public class PersistentVolumeClaim
{
    [YamlMember(Alias = "registry")]
    public Registry? Registry { get; set; }
    [YamlMember(Alias = "chartmuseum")]
    public Chartmuseum? Chartmuseum { get; set; }
    [YamlMember(Alias = "jobservice")]
    public Jobservice? Jobservice { get; set; }
    [YamlMember(Alias = "database")]
    public Database? Database { get; set; }
    [YamlMember(Alias = "redis")]
    public Redis? Redis { get; set; }
    [YamlMember(Alias = "trivy")]
    public Trivy? Trivy { get; set; }
}
public class Registry
{
    [YamlMember(Alias = "size")]
    public string? Size { get; set; }

    [YamlMember(Alias = "storageClass")]
    public string? StorageClass { get; set; }
}
public class Chartmuseum
{
    [YamlMember(Alias = "size")]
    public string? Size { get; set; }

    [YamlMember(Alias = "storageClass")]
    public string? StorageClass { get; set; }
}
/// <summary>
/// Jobservice has two volumes, jobLog and scanDataExports, and each has its own size and
/// storageClass.
/// </summary>
public class Jobservice
{
    [YamlMember(Alias = "jobLog")]
    public JobLog? jobLog { get; set; }

    [YamlMember(Alias = "scanDataExports")]
    public ScanDataExports? scanDataExports{ get; set; }
}
public class JobLog
{
    [YamlMember(Alias = "size")]
    public string? Size { get; set; }

    [YamlMember(Alias = "storageClass")]
    public string? StorageClass { get; set; }
}
public class ScanDataExports
{
    [YamlMember(Alias = "size")]
    public string? Size { get; set; }

    [YamlMember(Alias = "storageClass")]
    public string? StorageClass { get; set; }
}
public class Database
{
    [YamlMember(Alias = "size")]
    public string? Size { get; set; }

    [YamlMember(Alias = "storageClass")]
    public string? StorageClass { get; set; }
}
/// <summary>
/// Redis is reached through harborValues.harborPersistence.persistentVolumeClaim.redis and is
/// separate from the root redis key, which binds RedisValues.
/// </summary>
public class Redis
{
    [YamlMember(Alias = "size")]
    public string? Size { get; set; }

    [YamlMember(Alias = "storageClass")]
    public string? StorageClass { get; set; }
}
public class Trivy
{
    [YamlMember(Alias = "size")]
    public string? Size { get; set; }

    [YamlMember(Alias = "storageClass")]
    public string? StorageClass { get; set; }
}
/// <summary>
/// The namespace key binds to the property nameSpace here. The node port is nested under service
/// instead of sitting beside hostname as in OpenSearchDashboardValues.
/// </summary>
public class HeadlampValues
{
    [YamlMember(Alias = "namespace")]
    public string? nameSpace { get; set; }
    [YamlMember(Alias = "hostname")]
    public string? hostName { get; set; }
    [YamlMember(Alias = "service")]
    public Service? Service { get; set; }
}
public class Service
{
    [YamlMember(Alias = "nodePort")]
    public long NodePort { get; set; }
}
/// <summary>
/// volumeClaimTemplate reuses the Postgres class, so Logstash's claim accepts the same resources,
/// accessModes, storageClassName and volumeMode keys as the root postgres block.
/// </summary>
public class LogtashValues{
    [YamlMember(Alias = "namespace")]
    public string? Namespace { get; set; } 
    [YamlMember(Alias = "volumeClaimTemplate")]
    public Postgres? VolumeClaimTemplate { get; set; }
}
/// <summary>
/// This volume-claim shape is shared by the root postgres key and
/// logstashValues.volumeClaimTemplate. Its size sits two levels down, at
/// resources.requests.storage.
/// </summary>
public class Postgres
{
    [YamlMember(Alias = "resources")]
    public PostgresResources? Resources { get; set; }
    [YamlMember(Alias = "accessModes")]
    public string[]? AccessModes { get; set; }
    [YamlMember(Alias = "storageClassName")]
    public string? StorageClassName { get; set; }
    [YamlMember(Alias = "volumeMode")]
    public string? VolumeMode { get; set; }
}

public class PostgresResources
{
    [YamlMember(Alias = "requests")]
    public Requests? Requests { get; set; }
}
/// <summary>
/// Storage is kept as text, not parsed into a number, so the size is passed on exactly as written.
/// </summary>
public class Requests
{
    [YamlMember(Alias = "storage")]
    public string? Storage { get; set; }
}
/// <summary>
/// NodePort is a long that binds 0 when the key is omitted, while hostName stays null.
/// </summary>
public class OpenSearchDashboardValues
{
    [YamlMember(Alias = "namespace")]
    public string? Namespace { get; set; }
    [YamlMember(Alias = "nodePort")]
    public long NodePort { get; set; }
    [YamlMember(Alias = "hostname")]
    public string? hostName { get; set; }
}
