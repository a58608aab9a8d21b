/*
 * Describes one YAML configuration document as a tree of plain classes that YamlDotNet fills or
 * writes through the YamlMember aliases, so the YAML key names, not the C# property names, are
 * what the file must match. The root DralavioModel holds cluster-wide settings, one switch per
 * component with a matching optional values block, and an array of Zone entries. Each Zone holds a
 * Nodes object whose Master and Worker arrays list the machines. There is no logic or validation
 * here: a missing key leaves its property null or at its default, and any checks or conversions
 * fall to the code that reads the model.
 */
using YamlDotNet.Serialization;

namespace Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV5
{
    /// <summary>
    /// Root of the document. No property has an initializer, so a property whose key is absent
    /// stays null. That includes ApiVersion and Zones, which are declared without a question mark,
    /// so readers should test them before use.
    /// </summary>
    public class DralavioModel
    {
        [YamlMember(Alias = "apiVersion")]
        public string ApiVersion {get; set;}

        [YamlMember(Alias = "imagePullRegistry")]
        public string? ImagePullRegistry {get; set;}

        [YamlMember(Alias = "localRegistry")]
        public bool? LocalRegistry {get; set;}

        [YamlMember(Alias = "clusterName")]
        public string? ClusterName {get; set;}

        [YamlMember(Alias = "clusterUser")]
        public string? ClusterUser {get; set;}

        [YamlMember(Alias = "kubernetesVersion")]
        public string? KubernetesVersion {get; set;}

        /// <summary>
        /// The property name and the key differ in case (MasterIp versus masterIP). Renaming the
        /// property changes nothing in the YAML, but changing the alias changes which key is read.
        /// </summary>
        [YamlMember(Alias = "masterIP")]
        public string? MasterIp {get; set;}

        [YamlMember(Alias = "firewall")]
        public string? Firewall {get; set;}

        [YamlMember(Alias = "pluginNetwork")]
        public string? PluginNetwork {get; set;}

        [YamlMember(Alias = "containerRuntime")]
        public string? ContainerRuntime {get; set;}

        [YamlMember(Alias = "limaRoot")]
        public string? LimaRoot {get; set;}

        [YamlMember(Alias = "kubeOpsRoot")]
        public string? KubeOpsRoot {get; set;}

        [YamlMember(Alias = "dispatcherPath")]
        public string? DispatcherPath {get; set;}

        [YamlMember(Alias = "clusterOS")]
        public string? ClusterOs {get; set;}

        /// <summary>
        /// This setting is typed as string, as are Debug, Sudo, createCluster and the other
        /// flag-like settings in this block. A YAML true or false therefore arrives as the text of
        /// the scalar, and whoever reads it must interpret that text.
        /// </summary>
        [YamlMember(Alias = "useInsecureRegistry")]
        public string? UseInsecureRegistry {get; set;}

        [YamlMember(Alias = "ignoreFirewallError")]
        public string? IgnoreFirewallError {get; set;}

        [YamlMember(Alias = "serviceSubnet")]
        public string? ServiceSubnet {get; set;}

        [YamlMember(Alias = "podSubnet")]
        public string? PodSubnet {get; set;}

        [YamlMember(Alias = "debug")]
        public string? Debug {get; set;}

        [YamlMember(Alias = "logLevel")]
        public string? LogLevel {get; set;}

        [YamlMember(Alias = "systemCpu")]
        public string? SystemCpu {get; set;}

        [YamlMember(Alias = "systemMemory")]
        public string? SystemMemory {get; set;}

        [YamlMember(Alias = "sudo")]
        public string? Sudo {get; set;}

        [YamlMember(Alias = "tmpCopyDir")]
        public string? TmpCopyDir {get; set;}

        [YamlMember(Alias = "rpmServer")]
        public string? RpmServer {get; set;}

        [YamlMember(Alias = "createCluster")]
        public string? createCluster {get; set;}

        [YamlMember(Alias = "updateRegistry")]
        public string? UpdateRegistry {get; set;}

        /// <summary>
        /// Each Zone names a group and carries its master and worker machines. The array is null
        /// when the zones key is absent.
        /// </summary>
        [YamlMember(Alias = "zones")]
        public Zone[] Zones {get; set;}

        /// <summary>
        /// Component switches are bool?, so an absent key gives null, which callers can tell apart
        /// from an explicit false. A hyphenated key such as rook-ceph cannot be a C# identifier, so
        /// the alias carries the real key.
        /// </summary>
        [YamlMember(Alias = "rook-ceph")]
        public bool? RookCeph {get; set;}

        [YamlMember(Alias = "harbor")]
        public bool? Harbor {get; set;}

        [YamlMember(Alias = "opensearch")]
        public bool? Opensearch {get; set;}

        [YamlMember(Alias = "opensearch-dashboards")]
        public bool? OpensearchDashboards {get; set;}

        [YamlMember(Alias = "logstash")]
        public bool? Logstash {get; set;}

        [YamlMember(Alias = "filebeat")]
        public bool? Filebeat {get; set;}
         
        [YamlMember(Alias = "prometheus")]
        public bool? Prometheus {get; set;}

        [YamlMember(Alias = "opa")]
        public bool? Opa {get; set;}
        
        [YamlMember(Alias = "kubeops-dashboard")]
        public bool? KubeOpsDashboard {get; set;}

        [YamlMember(Alias = "certman")]
        public bool? Certman {get; set;}

        [YamlMember(Alias = "ingress")]
        public bool? Ingress {get; set;}

        [YamlMember(Alias = "keycloak")]
        public bool? Keycloak {get; set;}

        [YamlMember(Alias = "velero")]
        public bool? Velero {get; set;}

        [YamlMember(Alias = "namespace")]
        public string? NameSpace {get; set;}

        [YamlMember(Alias = "storageClass")]
        public string? StorageClass {get; set;}

        /// <summary>
        /// Each optional settings block pairs by name with one of the switches above. The model
        /// neither requires a block when its switch is true nor ignores one when the switch is
        /// false.
        /// </summary>
        [YamlMember(Alias = "rookValues")]
        public RookValues? RookValues {get; set;}
        
        [YamlMember(Alias = "harborValues")]
        public HarborValues? HarborValues {get; set;}  

        [YamlMember(Alias = "filebeatValues")]
        public FilebeatValues? FilebeatValues {get; set;}

        [YamlMember(Alias = "logstashValues")]
        public LogtashValues? LogstashValues {get; set;}

        [YamlMember(Alias = "openSearchDashboardValues")]
        public OpenSearchDashboardValues? OpenSearchDashboardValues {get; set;}

        [YamlMember(Alias = "openSearchValues")]
        public OpenSearchValues? OpenSearchValues {get; set;}

        [YamlMember(Alias = "prometheusValues")]
        public PrometheusValues? PrometheusValues{get; set;}

        [YamlMember(Alias = "opaValues")]
        public OpaValues?  OpaValues{get; set;}

        [YamlMember(Alias = "kubeOpsDashboardValues")]
        public KubeOpsDashboardValues?  KubeOpsDashboardValues{get; set;}

        [YamlMember(Alias = "certmanValues")]
        public CertmanValues? CertmanValues{get; set;}

        [YamlMember(Alias = "ingressValues")]
        public IngressValues? IngressValues{get; set;}

        [YamlMember(Alias = "keycloakValues")]
        public KeycloakValues? KeycloakValues{get; set;}

        [YamlMember(Alias = "veleroValues")]
        public VeleroValues? VeleroValues{get; set;}

        [YamlMember(Alias = "auditLogPath")]
        public string? AuditLogPath{get; set;}
    }

    /// <summary>
    /// One zone of the cluster. Name and Nodes may each be null when their keys are missing.
    /// </summary>
    public class Zone
    {
        [YamlMember(Alias = "name")]
        public string? Name {get; set;}

        [YamlMember(Alias = "nodes")]
        public Nodes? Nodes {get; set;}
    }

    /// <summary>
    /// Splits a zone's machines by role. Either array is null, not empty, when its key is absent.
    /// </summary>
    public class Nodes
    {
        [YamlMember(Alias = "master")]
        public Master[]? Master {get; set;}

        [YamlMember(Alias = "worker")]
        public Worker[]? Worker {get; set;}
    }

    /// <summary>
    /// Connection and status details for one machine listed under master.
    /// </summary>
    public class Master
    {
        [YamlMember(Alias = "name")]
        public string? Name {get; set;}

        /// <summary>
        /// The key must be written exactly as ipAdress for its value to bind here.
        /// </summary>
        [YamlMember(Alias = "ipAdress")]
        public string? IpAdress {get; set;}

        [YamlMember(Alias = "user")]
        public string? User {get; set;}

        [YamlMember(Alias = "password")]
        public string? Password {get; set;}

        [YamlMember(Alias = "kubeversion")]
        public string? Kubeversion {get; set;}
        
        [YamlMember(Alias = "status")]
        public string? Status {get; set;}

        /// <summary>
        /// The per-node systemMemory and systemCpu reuse the root-level key names but bind only
        /// within this node's mapping. The lower-case property names are used as they stand.
        /// </summary>
        [YamlMember(Alias = "systemMemory")]
        public string? systemMemory {get; set;}

        [YamlMember(Alias = "systemCpu")]
        public string? systemCPU {get; set;}
    }
}
