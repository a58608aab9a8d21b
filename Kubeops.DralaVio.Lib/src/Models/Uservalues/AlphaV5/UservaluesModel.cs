/*
 * Describes the AlphaV5 user settings YAML as a flat property bag that YamlDotNet fills by key:
 * account and registry settings, cluster topology and networking, resource reservations, one
 * switch per add-on and one nested options object per add-on. Nothing is computed or checked here.
 * A key left out of the file leaves its property at null, or at false for the non-nullable bools.
 */
using YamlDotNet.Serialization;
using Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV5;

namespace Kubeops.DralaVio.Lib.Models.Uservalues.AlphaV5;

/// <summary>
/// AlphaV5 settings model; nested option types come from the Dralavio AlphaV5 namespace, so
/// same-named types here are not interchangeable with those of other versions.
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
    /// Though typed as non-nullable string, ClusterName and ClusterUser have no initializer and
    /// remain null if the YAML lacks them.
    /// </summary>
    [YamlMember(Alias = "clusterName")]
    public string ClusterName { get; set; }
    [YamlMember(Alias = "clusterUser")]
    public string ClusterUser { get; set; }
    [YamlMember(Alias = "kubernetesVersion")]
    public string? KubernetesVersion { get; set; }
    
    [YamlMember(Alias = "masterIP")]
    public string MasterIp {get;set;}
    [YamlMember(Alias = "firewall")]
    public string Firewall { get; set;}    
    [YamlMember(Alias = "pluginNetwork")]
    public string PluginNetwork { get; set; }
    /// <summary>
    /// containerRuntime, limaRoot and kubeOpsRoot are optional free-text settings; this class
    /// enforces no allowed values for them.
    /// </summary>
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
    /// <summary>
    /// Subnets are held as raw strings, with no CIDR parsing or overlap check in this class.
    /// </summary>
    [YamlMember(Alias = "serviceSubnet")]
    public string? ServiceSubnet { get; set; }
    [YamlMember(Alias = "podSubnet")]
    public string? PodSubnet { get; set; }
    [YamlMember(Alias = "debug")]
    public bool Debug { get; set; }
    [YamlMember(Alias = "logLevel")]
    public string LogLevel { get; set; }
    /// <summary>
    /// systemCpu and systemMemory are strings, not numbers, so a quantity written with a unit
    /// suffix binds unchanged.
    /// </summary>
    [YamlMember(Alias = "systemCpu")]
    public string? SystemCpu { get; set; }
    [YamlMember(Alias = "systemMemory")]
    public string? SystemMemory { get; set; }
    [YamlMember(Alias = "sudo")]
    public bool? Sudo { get; set; }
    [YamlMember(Alias = "tmpCopyDir")]
    public string? TmpCopyDir { get; set; }
    /// <summary>
    /// createCluster keeps its lowercase member name. Being a plain bool, like Debug and
    /// UpdateRegistry, it reads false whether omitted or set to false.
    /// </summary>
    [YamlMember(Alias = "createCluster")]
    public bool createCluster { get; set; }
    [YamlMember(Alias = "updateRegistry")]
    public bool UpdateRegistry { get; set; }
    /// <summary>
    /// controlPlaneList and workerList take YAML sequences; omitting either yields a null array
    /// rather than an empty one.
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
    /// The dashboard switch uses the hyphenated key kubeops-dashboard, whereas its options block
    /// uses kubeOpsDashboardValues.
    /// </summary>
    [YamlMember(Alias = "kubeops-dashboard")]
    public bool? KubeOpsDashboard { get; set; }
    [YamlMember(Alias = "certman")]
    public bool? Certman { get; set; }
    [YamlMember(Alias = "ingress")]
    public bool? Ingress { get; set; }
    [YamlMember(Alias = "keycloak")]
    public bool? Keycloak {get; set;}
    [YamlMember(Alias = "velero")]
    public bool? Velero {get; set;}
    [YamlMember(Alias = "namespace")]
    public string? NameSpace { get; set; }
    [YamlMember(Alias = "storageClass")]
    public string? StorageClass { get; set; }
    /// <summary>
    /// Options blocks bind to AlphaV5 types and may be present while their switch is false or
    /// absent; the class does not tie the two together.
    /// </summary>
    [YamlMember(Alias = "rookValues")]
    public RookValues? RookValues { get; set; }
    [YamlMember(Alias = "harborValues")]
    public HarborValues? HarborValues { get; set; }
    [YamlMember(Alias = "filebeatValues")]
    public FilebeatValues? FilebeatValues { get; set; }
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
    [YamlMember(Alias = "kubeOpsDashboardValues")]
    public KubeOpsDashboardValues? KubeOpsDashboardValues { get; set; }
    /// <summary>
    /// Unlike its neighbours, CertmanValues is not marked nullable, but an omitted certmanValues
    /// key still leaves it null.
    /// </summary>
    [YamlMember(Alias = "certmanValues")]
    public CertmanValues CertmanValues {get;set;}
    [YamlMember(Alias = "ingressValues")]
    public IngressValues? IngressValues { get; set; }
    [YamlMember(Alias = "keycloakValues")]
    public KeycloakValues? KeycloakValues { get; set; }
    /// <summary>
    /// veleroValues pairs with the velero switch above and, like every block here, defaults to
    /// null.
    /// </summary>
    [YamlMember(Alias = "veleroValues")]
    public VeleroValues? VeleroValues { get; set; }
}
