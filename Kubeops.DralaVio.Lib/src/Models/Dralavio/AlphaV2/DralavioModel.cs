/*
 * Defines plain classes that YamlDotNet fills from a cluster configuration document, with
 * DralavioModel as the root and the sections it holds nested below it. The root carries
 * cluster-wide settings, one nullable switch for each optional component, and a values section for
 * each component. Zones nest down to lists of master and worker nodes, and each values class nests
 * down to storage and persistence details. No type holds logic or validation: a property is filled
 * only from the key named in its alias, so any defaults, ranges or cross-field checks belong to
 * the code that reads these objects.
 */
using YamlDotNet.Serialization;

namespace Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV2
{
    /// <summary>
    /// Root of the document. A YAML key fills only the property whose alias matches it exactly, so
    /// the C# name may differ from the key. For example, ClusterOs is read from clusterOS and
    /// MasterIp from masterIP.
    /// </summary>
    public class DralavioModel
    {
        /// <summary>
        /// Kept as free text, and nothing in these classes compares it to any expected value.
        /// </summary>
        [YamlMember(Alias = "apiVersion")]
        public string? ApiVersion { get; set; }

        [YamlMember(Alias = "imagePullRegistry")]
        public string? ImagePullRegistry { get; set; }

        /// <summary>
        /// Nullable, so a missing localRegistry key leaves null rather than false, and readers can
        /// tell an unset value from an explicit false.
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
        /// masterIP sits at the root beside the per-node addresses under zones, and nothing here
        /// ties the two together.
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
            public string? LimaRoot {get; set; }

        [YamlMember(Alias = "kubeOpsRoot")]
        public string? KubeOpsRoot { get; set; }

        [YamlMember(Alias = "dispatcherPath")]
        public string? DispatcherPath { get; set; }

        [YamlMember(Alias = "clusterOS")]
        public string? ClusterOs { get; set; }

        /// <summary>
        /// Held as text rather than bool, like ignoreFirewallError, debug and sudo below. The YAML
        /// scalar is kept as written, and the reader decides what it means as a yes or no.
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
        /// CPU and memory figures are strings, so numbers and units pass through without being
        /// parsed.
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
        /// Each zone groups its own master and worker lists. For example, the YAML path zones,
        /// first item, nodes, master, first item, ipAdress ends up in
        /// Zones[0].Nodes.Master[0].ipAdress. When the zones key is absent this stays null, not an
        /// empty array.
        /// </summary>
        [YamlMember(Alias = "zones")]
        public Zone[]? Zones { get; set; }

        /// <summary>
        /// From here down to keycloak there is one nullable switch per component. Keys such as
        /// rook-ceph and opensearch-dashboards contain hyphens that a C# name cannot, which is why
        /// the alias is needed. A missing key gives null.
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
        public bool? Keycloak { get; set;}

        /// <summary>
        /// These root-level namespace and storageClass values are separate from the namespace and
        /// storage class keys inside each values section; nothing here copies one into the other.
        /// </summary>
        [YamlMember(Alias = "namespace")]
        public string? NameSpace { get; set; }

        [YamlMember(Alias = "storageClass")]
        public string? StorageClass { get; set; }

        /// <summary>
        /// Per-component settings, each named after one of the switches above. Each section is read
        /// on its own, so a values block is filled even when its switch is false or absent.
        /// </summary>
        [YamlMember(Alias = "rookValues")]
        public RookValues? RookValues { get; set; }

        [YamlMember(Alias = "harborValues")]
        public HarborValues? HarborValues { get; set;}
        
        [YamlMember(Alias = "filebeatValues")]
        public FilebeatValues? FilebeatValues {get;set;}

        /// <summary>
        /// The alias is logstashValues while the class is named LogtashValues; only the alias has
        /// to match the YAML.
        /// </summary>
        [YamlMember(Alias = "logstashValues")]
        public LogtashValues? LogstashValues {get;set;}

        [YamlMember(Alias = "openSearchDashboardValues")]
        public OpenSearchDashboardValues? OpenSearchDashboardValues {get;set;}

        [YamlMember(Alias = "openSearchValues")]
        public OpenSearchValues? OpenSearchValues {get;set;}

        [YamlMember(Alias = "prometheusValues")]
        public PrometheusValues? PrometheusValues {get;set;}

        [YamlMember(Alias = "opaValues")]
        public OpaValues? OpaValues {get;set;}

        [YamlMember(Alias = "headlampValues")]
        public HeadlampValues? HeadlampValues {get;set;}

        [YamlMember(Alias = "certmanValues")]
        public CertmanValues? CertmanValues {get;set;}

        [YamlMember(Alias = "ingressValues")]
        public IngressValues? IngressValues {get;set;}

        [YamlMember(Alias = "keycloakValues")]
        public KeycloakValues? KeycloakValues {get;set;}

        [YamlMember(Alias = "auditLogPath")]
        public string? AuditLogPath { get; set; }

    }

    /// <summary>
    /// Zone names are not checked for uniqueness. Two entries with the same name both land in the
    /// array, in the order they appear in the file.
    /// </summary>
    public class Zone
    {
        [YamlMember(Alias = "name")]
        public string? Name { get; set; }

        [YamlMember(Alias = "nodes")]
        public Nodes? Nodes { get; set; }
    }

    public class Nodes
    {
        [YamlMember(Alias = "master")]
        public Master[]? Master { get; set; }

        [YamlMember(Alias = "worker")]
        public Worker[]? Worker { get; set; }
    }

    /// <summary>
    /// Master and Worker carry the same eight keys, so a node entry is written the same way in
    /// either list. The address key is ipAdress, exactly as spelled in the alias; a key written any
    /// other way does not fill this property. The password is held as a plain string taken from the
    /// document.
    /// </summary>
    public class Master
    {
        [YamlMember(Alias = "name")]
        public string? Name { get; set; }

        [YamlMember(Alias = "ipAdress")]
        public string? ipAdress { get; set; }

        [YamlMember(Alias = "user")]
        public string? User { get; set; }

        [YamlMember(Alias = "password")]
        public string? Password { get; set; }

        [YamlMember(Alias = "kubeversion")]
        public string? Kubeversion { get; set; }

        [YamlMember(Alias = "status")]
        public string? Status { get; set; }

        /// <summary>
        /// Property names here are lower-case and differ from the root's SystemMemory and
        /// SystemCpu, but the YAML keys are the same systemMemory and systemCpu.
        /// </summary>
        [YamlMember(Alias = "systemMemory")]
        public string? systemMemory { get; set; }

        [YamlMember(Alias = "systemCpu")]
        public string? systemCPU { get; set; }
    }

    /// <summary>
    /// Same layout as Master but a separate type, so a change to one does not carry over to the
    /// other.
    /// </summary>
    public class Worker
    {
        [YamlMember(Alias = "name")]
        public string? Name { get; set; }

        [YamlMember(Alias = "ipAdress")]
        public string? ipAdress { get; set; }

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
    /// ReplicaCount and LogLevel are non-nullable long values, so an absent key leaves 0 rather
    /// than null.
    /// </summary>
    public class CertmanValues 
    {
        [YamlMember(Alias = "namespace")]
        public string? Namespace {get;set;}

        [YamlMember(Alias = "replicaCount")]
        public long ReplicaCount {get;set;}

        [YamlMember(Alias = "logLevel")]
        public long LogLevel {get;set;}
    }

    public class OpaValues
    {
        [YamlMember(Alias = "namespace")]
        public string? Namespace {get;set;}
    }

    public class IngressValues
    {
        [YamlMember(Alias = "namespace")]
        public string? Namespace {get;set;}

        /// <summary>
        /// A YAML sequence of address strings; null when the key is missing.
        /// </summary>
        [YamlMember(Alias = "externalIPs")]
        public string[]? externalIPs {get;set;}   
    }

    public class FilebeatValues
    {
        [YamlMember(Alias ="namespace")]
        public string? Namespace{get;set;}
    }

    /// <summary>
    /// Has the same four keys as Postgres below. Its resources key reuses PostgresResources, so the
    /// requested size is written as resources.requests.storage.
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
    /// Harbor section. NodePort is an int, unlike the long node ports in other sections, and it is
    /// non-nullable, so a missing nodePort reads as 0.
    /// </summary>
    public class HarborValues
    {
        [YamlMember(Alias = "namespace")]
        public string? Namespace {get;set;}

        /// <summary>
        /// The three passwords are plain strings read straight from the document.
        /// </summary>
        [YamlMember(Alias = "harborpass")]
        public string? Harborpass { get; set; }

        [YamlMember(Alias = "databasePassword")]
        public string? databasePassword { get; set; }

        [YamlMember(Alias = "redisPassword")]
        public string? redisPassword { get; set;}       

        [YamlMember(Alias = "externalURL")]
        public string? ExternalUrl { get; set; }
        
        [YamlMember(Alias = "nodePort")]
        public int NodePort { get; set; }

        [YamlMember(Alias ="hostname")]
        public string? hostName { get; set; }

        [YamlMember(Alias = "harborPersistence")]
        public HarborPersistence? HarborPersistence { get; set; }
    
    }

    /// <summary>
    /// Only wraps the claim settings one level down, matching the YAML path
    /// harborPersistence.persistentVolumeClaim.
    /// </summary>
    public class HarborPersistence
    {
        [YamlMember(Alias = "persistentVolumeClaim")]
        public PersistentVolumeClaim? PersistentVolumeClaim { get; set; }

        
    }
    /// <summary>
    /// Holds one size and storageClass pair for each Harbor part, except jobservice, which splits
    /// into jobLog and scanDataExports, each with its own pair.
    /// </summary>
    public class PersistentVolumeClaim
    {
        [YamlMember(Alias = "registry")]
        public Registry Registry { get; set; }

        [YamlMember(Alias = "jobservice")]
        public Jobservice Jobservice { get; set; }

        [YamlMember(Alias = "database")]
        public Database Database { get; set; }

        [YamlMember(Alias = "redis")]
        public Redis Redis { get; set; }

        [YamlMember(Alias = "trivy")]
        public Trivy Trivy { get; set; }
    }

    public class Registry
    {
        [YamlMember(Alias = "size")]
        public string? Size { get; set; }

        [YamlMember(Alias = "storageClass")]
        public string? StorageClass { get; set; }
    }

    public class Jobservice
    {
        [YamlMember(Alias = "jobLog")]
        public JobLog? jobLog { get; set; }

        [YamlMember(Alias = "scanDataExports")]
        public ScanDataExports? scanDataExports { get; set; }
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
    /// <summary>
    /// Database, Redis and Trivy repeat the same size and storageClass pair as separate classes.
    /// This Redis class is distinct from RedisValues above.
    /// </summary>
    public class Database
    {
        [YamlMember(Alias = "size")]
        public string? Size { get; set; }

        [YamlMember(Alias = "storageClass")]
        public string? StorageClass { get; set; }
    }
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
    /// The namespace key maps to nameSpace here; only the property's casing differs from other
    /// sections, and the YAML key is the same.
    /// </summary>
    public class HeadlampValues
    {
        [YamlMember(Alias = "namespace")]
        public string? nameSpace {get;set;}

        [YamlMember(Alias ="hostname")]
        public string? hostName { get; set; }

        [YamlMember(Alias = "service")]
        public Service? Service { get; set; }
    }

    /// <summary>
    /// Holds only the node port, as a long that is 0 when the key is absent.
    /// </summary>
    public class Service
    {
        [YamlMember(Alias = "nodePort")]
        public long NodePort { get; set; }
    }

    /// <summary>
    /// volumeClaimTemplate reuses the Postgres shape, so it is written with
    /// resources.requests.storage, accessModes, storageClassName and volumeMode.
    /// </summary>
    public class LogtashValues
    {
        [YamlMember(Alias = "namespace")]
        public string? Namespace {get;set;}

        [YamlMember(Alias = "volumeClaimTemplate")]
        public Postgres? VolumeClaimTemplate { get; set; }

    }
    /// <summary>
    /// Claim-style block used by LogtashValues. For example, storage 10Gi under resources.requests
    /// ends up in VolumeClaimTemplate.Resources.Requests.Storage as the string 10Gi.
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

    public class Requests
    {
        [YamlMember(Alias = "storage")]
        public string? Storage { get; set; }
    }

    public class OpenSearchDashboardValues
    {
        [YamlMember(Alias = "namespace")]
        public string? Namespace {get;set;}

        /// <summary>
        /// A non-nullable long, so the value is 0 if nodePort is left out.
        /// </summary>
        [YamlMember(Alias = "nodePort")]
        public long NodePort { get; set; }

        [YamlMember(Alias ="hostname")]
        public string? hostName { get; set; }
    }

    public class OpenSearchValues
    {
        [YamlMember(Alias = "namespace")]
        public string? Namespace {get;set;}

        [YamlMember(Alias = "opensearchJavaOpts")]
        public string? OpensearchJavaOpts { get; set; }

        /// <summary>
        /// replicas is read as a string, and opensearchJavaOpts is passed through as a single text
        /// value.
        /// </summary>
        [YamlMember(Alias = "replicas")]
        public string? replicas { get; set; }

        [YamlMember(Alias = "resources")]
        public OpenSearchValuesResources? Resources { get; set; }

        [YamlMember(Alias = "persistence")]
        public Persistence? Persistence { get; set; }

        [YamlMember(Alias = "securityConfig")]
        public SecurityConfig? SecurityConfig { get; set; }

    }

    /// <summary>
    /// Enabled and EnableInitChown are plain bools, so leaving either key out gives false rather
    /// than null.
    /// </summary>
    public class Persistence
    {
        [YamlMember(Alias = "size")]
        public string? Size { get; set; }

        [YamlMember(Alias = "enabled")]
        public bool Enabled { get; set; }

        [YamlMember(Alias = "enableInitChown")]
        public bool EnableInitChown { get; set; }

        [YamlMember(Alias = "labels")]
        public Labels? Labels { get; set; }

        [YamlMember(Alias = "storageClass")]
        public string? StorageClass { get; set; }

        [YamlMember(Alias = "accessModes")]
        public string[]? AccessModes { get; set; }
    }

    /// <summary>
    /// Only an enabled flag, which is also false when the key is absent.
    /// </summary>
    public class Labels
    {
        [YamlMember(Alias = "enabled")]
        public bool Enabled { get; set; }
    }
}
