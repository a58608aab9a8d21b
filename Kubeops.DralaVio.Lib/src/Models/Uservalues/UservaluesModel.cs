/*
 * Maps the user settings YAML onto flat auto-properties for cluster access, networking, node
 * lists, add-on switches and nested add-on options. Compared with the AlphaV4 and AlphaV5 models,
 * it has headlamp in place of kubeops-dashboard and adds postgres and redis passwords and option
 * blocks. It has no velero, createCluster or updateRegistry keys. Properties missing from the file
 * keep their C# default, which is null for every reference and nullable type.
 */
using YamlDotNet.Serialization;
using Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV1;

namespace Kubeops.DralaVio.Lib.Models.Uservalues;

/// <summary>
/// Settings model read from the user's YAML file; each property binds to the key named in its
/// YamlMember alias, so renaming a property is safe but changing an alias breaks existing files.
/// Nested option types come from the Dralavio AlphaV1 namespace.
/// </summary>
public class UservaluesModel
{
    [YamlMember(Alias = "kubeOpsUser")]
    public string? KubeOpsUser { get; set; }
    [YamlMember(Alias = "kubeOpsUserPassword")]
    public string? KubeOpsUserPassword {get;set;}
    [YamlMember(Alias = "kubeOpsUserMail")]
    public string? KubeOpsUserMail {get;set;}
    [YamlMember(Alias = "imagePullRegistry")]
    public string? ImagePullRegistry {get;set;}
    [YamlMember(Alias = "localRegistry")]
    public bool? LocalRegistry {get;set;}
    /// <summary>
    /// ClusterName and ClusterUser carry no nullable marker and no initializer, so an omitted key
    /// still leaves them null.
    /// </summary>
    [YamlMember(Alias = "clusterName")]
    public string ClusterName { get; set; }
    [YamlMember(Alias = "clusterUser")]
    public string ClusterUser { get; set; }
    [YamlMember(Alias = "kubernetesVersion")]
    public string? KubernetesVersion { get; set; }
    
    /// <summary>
    /// The keys masterIP and clusterOS keep upper-case suffixes that the property names do not; the
    /// values bind as plain text.
    /// </summary>
    [YamlMember(Alias = "masterIP")]
    public string MasterIp {get;set;}
    [YamlMember(Alias = "firewall")]
    public string Firewall { get; set;}    
    [YamlMember(Alias = "pluginNetwork")]
    public string PluginNetwork { get; set; }
    [YamlMember(Alias = "containerRuntime")]
    public string? ContainerRuntime {get;set;}
    [YamlMember(Alias = "limaRoot")]
    public string? LimaRoot {get;set;}
    [YamlMember(Alias = "kubeOpsRoot")]
    public string? KubeOpsRoot {get;set;}
    [YamlMember(Alias = "clusterOS")]
    public string? ClusterOs { get; set; }
    [YamlMember(Alias = "useInsecureRegistry")]
    public bool? UseInsecureRegistry {get;set;}
    [YamlMember(Alias = "ignoreFirewallError")]
    public bool? IgnoreFirewallError { get; set; }
    [YamlMember(Alias = "serviceSubnet")]
    public string? ServiceSubnet { get; set; }
    [YamlMember(Alias = "podSubnet")]
    public string? PodSubnet { get; set; }
    /// <summary>
    /// Debug is the one non-nullable bool in this model, so leaving it out and writing false are
    /// indistinguishable.
    /// </summary>
    [YamlMember(Alias = "debug")]
    public bool Debug { get; set; }
    [YamlMember(Alias = "logLevel")]
    public string LogLevel { get; set; }
    [YamlMember(Alias = "systemCpu")]
    public string? SystemCpu { get; set; }
    [YamlMember(Alias = "systemMemory")]
    public string? SystemMemory { get; set; }
    [YamlMember(Alias = "sudo")]
    public bool? Sudo { get; set; }
    [YamlMember(Alias = "tmpCopyDir")]
    public string? TmpCopyDir { get; set; }
    /// <summary>
    /// Node lists become string arrays, null rather than empty when the key is absent.
    /// </summary>
    [YamlMember(Alias = "controlPlaneList")]
    public string[] ControlPlaneList { get; set; }
    [YamlMember(Alias = "workerList")]
    public string[] WorkerList { get; set; }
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
    /// <summary>
    /// headlamp is this model's dashboard switch, and headlampValues below holds its options.
    /// </summary>
    [YamlMember(Alias = "headlamp")]
    public bool? Headlamp { get; set; }
    [YamlMember(Alias = "certman")]
    public bool? Certman { get; set; }
    [YamlMember(Alias = "ingress")]
    public bool? Ingress { get; set; }
    [YamlMember(Alias = "keycloak")]
    public bool? Keycloak {get; set;}
    [YamlMember(Alias = "namespace")]
    public string? NameSpace { get; set; }
    [YamlMember(Alias = "storageClass")]
    public string? StorageClass { get; set; }
    [YamlMember(Alias = "rookValues")]
    public RookValues? RookValues { get; set; }
    /// <summary>
    /// postgrespass and redispass are plain top-level strings, kept apart from the postgres and
    /// redis option blocks they sit next to.
    /// </summary>
    [YamlMember(Alias = "postgrespass")]
    public string? Postgrespass {get;set;}
    /// <summary>
    /// Postgres is declared non-nullable yet gets no initializer, so it is null when postgres is
    /// omitted.
    /// </summary>
    [YamlMember(Alias = "postgres")]
    public Postgres Postgres {get; set;}
    [YamlMember(Alias = "redispass")]
    public string? Redispass {get;set;}
    /// <summary>
    /// The redis key binds to a property named Redis of type RedisValues, breaking the
    /// Values-suffix naming of the other blocks.
    /// </summary>
    [YamlMember(Alias = "redis")]
    public RedisValues? Redis {get;set;}
    [YamlMember(Alias = "harborValues")]
    public HarborValues? HarborValues { get; set; }
    [YamlMember(Alias = "filebeatValues")]
    public FilebeatValues? FilebeatValues { get; set; }
    /// <summary>
    /// The logstashValues key binds to the type LogtashValues, which must be written with that
    /// spelling.
    /// </summary>
    [YamlMember(Alias = "logstashValues")]
    public LogtashValues? LogstashValues {get; set;}
    [YamlMember(Alias = "openSearchDashboardValues")]
    public OpenSearchDashboardValues? OpenSearchDashboardValues { get; set; }
    [YamlMember(Alias = "openSearchValues")]
    public OpenSearchValues? OpenSearchValues { get; set;}
    [YamlMember(Alias = "prometheusValues")]
    public PrometheusValues? PrometheusValues { get; set; }
    [YamlMember(Alias = "opaValues")]
    public OpaValues? OpaValues { get; set; }
    [YamlMember(Alias = "headlampValues")]
    public HeadlampValues? HeadlampValues { get; set; }
    [YamlMember(Alias = "certmanValues")]
    public CertmanValues CertmanValues {get;set;}
    [YamlMember(Alias = "ingressValues")]
    public IngressValues? IngressValues { get; set; }
    /// <summary>
    /// Like every options block here, keycloakValues binds independently of its keycloak switch and
    /// is null when omitted.
    /// </summary>
    [YamlMember(Alias = "keycloakValues")]
    public KeycloakValues? KeycloakValues { get; set; }
}
