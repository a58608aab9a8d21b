/*
 * Binds an AlphaV4 user settings YAML document to one flat class of auto-properties: cluster
 * identity and access, registry and network options, node lists, an on/off switch per add-on and a
 * nested options object per add-on. The class holds no logic. Keys absent from the file leave
 * their property at its C# default, so a nullable bool switch tells an omitted key (null) apart
 * from an explicit false.
 */
using YamlDotNet.Serialization;
using Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV4;

namespace Kubeops.DralaVio.Lib.Models.Uservalues.AlphaV4;

/// <summary>
/// AlphaV4 settings model; its keys match AlphaV5 one for one, and only the nested option types
/// differ, coming from the Dralavio AlphaV4 namespace.
/// </summary>
public class UservaluesModel
{
    /// <summary>
    /// User account name, password and mail are optional strings, each null when its key is absent.
    /// </summary>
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
    /// ClusterName and ClusterUser are declared non-nullable but have no initializer, so they are
    /// null when the file omits them; nothing here requires the keys.
    /// </summary>
    [YamlMember(Alias = "clusterName")]
    public string ClusterName { get; set; }
    [YamlMember(Alias = "clusterUser")]
    public string ClusterUser { get; set; }
    [YamlMember(Alias = "kubernetesVersion")]
    public string? KubernetesVersion { get; set; }
    
    /// <summary>
    /// The file key is masterIP, with capital IP; the address stays raw text and is not parsed
    /// here.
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
    /// Debug is a plain bool, as are createCluster and UpdateRegistry, so an absent key and an
    /// explicit false both read as false.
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
    [YamlMember(Alias = "createCluster")]
    public bool createCluster { get; set; }
    [YamlMember(Alias = "updateRegistry")]
    public bool UpdateRegistry { get; set; }
    /// <summary>
    /// Node lists bind YAML sequences to string arrays; a missing key leaves the array null, not
    /// empty.
    /// </summary>
    [YamlMember(Alias = "controlPlaneList")]
    public string[] ControlPlaneList { get; set; }    
    [YamlMember(Alias = "workerList")]
    public string[] WorkerList { get; set; }
    /// <summary>
    /// Add-on switches use hyphenated keys such as rook-ceph, while their options blocks use
    /// camelCase keys such as rookValues.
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
    /// Each options block binds to the same-named AlphaV4 type and is null when its key is missing,
    /// whatever the add-on's switch says.
    /// </summary>
    [YamlMember(Alias = "rookValues")]
    public RookValues? RookValues { get; set; }
    [YamlMember(Alias = "harborValues")]
    public HarborValues? HarborValues { get; set; }
    [YamlMember(Alias = "filebeatValues")]
    public FilebeatValues? FilebeatValues { get; set; }
    /// <summary>
    /// The key is logstashValues while the type is LogtashValues; the type must be referenced by
    /// that spelling.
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
    [YamlMember(Alias = "kubeOpsDashboardValues")]
    public KubeOpsDashboardValues? KubeOpsDashboardValues { get; set; }
    /// <summary>
    /// CertmanValues lacks the nullable marker the other blocks carry, yet still holds null when
    /// certmanValues is omitted.
    /// </summary>
    [YamlMember(Alias = "certmanValues")]
    public CertmanValues CertmanValues {get;set;}
    [YamlMember(Alias = "ingressValues")]
    public IngressValues? IngressValues { get; set; }
    [YamlMember(Alias = "keycloakValues")]
    public KeycloakValues? KeycloakValues { get; set; }
    [YamlMember(Alias = "veleroValues")]
    public VeleroValues? VeleroValues { get; set; }
}
