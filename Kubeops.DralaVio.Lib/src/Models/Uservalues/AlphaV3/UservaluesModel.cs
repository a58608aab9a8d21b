/*
 * Maps a user-values YAML file onto one flat class through YamlDotNet aliases, covering kubeOps
 * user details, cluster and network settings, host lists, component switches and per-component
 * settings blocks. The settings blocks are typed from Models.Dralavio.AlphaV3, which resolves
 * through the enclosing Kubeops.DralaVio.Lib namespace, so the keys accepted inside each block are
 * defined by those classes. No validation or conversion happens here. Callers get null for absent
 * reference-typed keys, null for absent bool? switches and false for absent plain bool settings.
 */
using YamlDotNet.Serialization;

namespace Kubeops.DralaVio.Lib.Models.Uservalues.AlphaV3
{
    /// <summary>
    /// Every property is a public get/set pair with no initializer, so an instance built by the
    /// deserializer holds only what the YAML supplied.
    /// </summary>
    public class UservaluesModel
    {
        /// <summary>
        /// The user name, password and mail are kept as the raw strings from the YAML.
        /// </summary>
        [YamlMember(Alias ="kubeOpsUser")]
        public string KubeOpsUser {get; set;}

        [YamlMember(Alias ="kubeOpsUserPassword")]
        public string KubeOpsUserPassword {get; set;}

        [YamlMember(Alias ="kubeOpsUserMail")]
        public string KubeOpsUserMail {get; set;}

        [YamlMember(Alias ="imagePullRegistry")]
        public string ImagePullRegistry {get; set;}

        [YamlMember(Alias ="localRegistry")]
        public bool? LocalRegistry {get; set;}

        [YamlMember(Alias ="clusterName")]
        public string ClusterName {get; set;}

        [YamlMember(Alias ="clusterUser")]
        public string ClusterUser {get; set;}

        [YamlMember(Alias ="kubernetesVersion")]
        public string KubernetesVersion {get; set;}

        [YamlMember(Alias ="masterIP")]
        public string MasterIp {get; set;}

        [YamlMember(Alias ="firewall")]
        public string Firewall {get; set;}

        [YamlMember(Alias ="pluginNetwork")]
        public string PluginNetwork {get; set;}

        [YamlMember(Alias ="containerRuntime")]
        public string ContainerRuntime {get; set;}

        [YamlMember(Alias ="limaRoot")]
        public string LimaRoot {get; set;}

        [YamlMember(Alias ="kubeOpsRoot")]
        public string KubeOpsRoot {get; set;}

        [YamlMember(Alias ="clusterOS")]
        public string ClusterOs {get; set;}

        /// <summary>
        /// This is bool?, so null means the key was left out, which differs from an explicit false.
        /// </summary>
        [YamlMember(Alias ="useInsecureRegistry")]
        public bool? UseInsecureRegistry {get; set;}

        [YamlMember(Alias ="ignoreFirewallError")]
        public bool? IgnoreFirewallError {get; set;}

        [YamlMember(Alias ="serviceSubnet")]
        public string ServiceSubnet {get; set;}

        [YamlMember(Alias ="podSubnet")]
        public string PodSubnet {get; set;}

        /// <summary>
        /// Plain bool: a missing debug key gives false.
        /// </summary>
        [YamlMember(Alias ="debug")]
        public bool Debug {get; set;}

        [YamlMember(Alias ="logLevel")]
        public string LogLevel {get; set;}

        [YamlMember(Alias ="systemCpu")]
        public string SystemCpu {get; set;}

        [YamlMember(Alias ="systemMemory")]
        public string SystemMemory {get; set;}

        [YamlMember(Alias ="sudo")]
        public bool? Sudo {get; set;}

        [YamlMember(Alias ="tmpCopyDir")]
        public string TmpCopyDir {get; set;}

        /// <summary>
        /// createCluster and UpdateRegistry are plain bools, so omitting either key reads as false.
        /// Unlike with the bool? switches, a caller cannot tell an omitted key from an explicit
        /// false. The lower-case property name is used as it stands.
        /// </summary>
        [YamlMember(Alias ="createCluster")]
        public bool createCluster {get; set;}

        [YamlMember(Alias ="updateRegistry")]
        public bool UpdateRegistry {get; set;}

        /// <summary>
        /// Both host lists bind from YAML sequences of scalars, and each array is null, not empty,
        /// when its key is absent.
        /// </summary>
        [YamlMember(Alias ="controlPlaneList")]
        public string[] ControlPlaneList {get; set;}

        [YamlMember(Alias ="workerList")]
        public string[] WorkerList {get; set;}

        /// <summary>
        /// The alias keeps the hyphen of rook-ceph, which no C# identifier can hold.
        /// </summary>
        [YamlMember(Alias ="rook-ceph")]
        public bool? RookCeph {get; set;}

        [YamlMember(Alias ="harbor")]
        public bool? Harbor {get; set;}

        [YamlMember(Alias ="opensearch")]
        public bool? Opensearch {get; set;}

        [YamlMember(Alias ="opensearch-dashboards")]
        public bool? OpensearchDashboards {get; set;}

        [YamlMember(Alias ="logstash")]
        public bool? Logstash {get; set;}

        [YamlMember(Alias ="filebeat")]
        public bool? Filebeat {get; set;}
         
        [YamlMember(Alias ="prometheus")]
        public bool? Prometheus {get; set;}

        [YamlMember(Alias ="opa")]
        public bool? Opa {get; set;}
        
        [YamlMember(Alias ="headlamp")]
        public bool? Headlamp {get; set;}

        [YamlMember(Alias ="certman")]
        public bool? Certman {get; set;}

        [YamlMember(Alias ="ingress")]
        public bool? Ingress {get; set;}

        [YamlMember(Alias ="keycloak")]
        public bool? Keycloak {get; set;}

        /// <summary>
        /// The velero switch pairs with veleroValues at the end of the class, and the model does
        /// not require either one when the other is set.
        /// </summary>
        [YamlMember(Alias ="velero")]
        public bool? Velero {get; set;}

        [YamlMember(Alias ="namespace")]
        public string NameSpace {get; set;}

        [YamlMember(Alias ="storageClass")]
        public string StorageClass {get; set;}

        /// <summary>
        /// Component value blocks come from the Dralavio AlphaV3 namespace, so this model must stay
        /// in step with that schema version.
        /// </summary>
        [YamlMember(Alias ="rookValues")]
        public Models.Dralavio.AlphaV3.RookValues RookValues {get; set;}
        
        [YamlMember(Alias ="harborValues")]
        public Models.Dralavio.AlphaV3.HarborValues HarborValues {get; set;}  

        [YamlMember(Alias ="filebeatValues")]
        public Models.Dralavio.AlphaV3.FilebeatValues FilebeatValues {get; set;}

        [YamlMember(Alias ="logstashValues")]
        public Models.Dralavio.AlphaV3.LogtashValues LogstashValues {get; set;}

        [YamlMember(Alias ="openSearchDashboardValues")]
        public Models.Dralavio.AlphaV3.OpenSearchDashboardValues OpenSearchDashboardValues {get; set;}

        [YamlMember(Alias ="openSearchValues")]
        public Models.Dralavio.AlphaV3.OpenSearchValues OpenSearchValues {get; set;}

        [YamlMember(Alias ="prometheusValues")]
        public Models.Dralavio.AlphaV3.PrometheusValues PrometheusValues{get; set;}

        [YamlMember(Alias ="opaValues")]
        public Models.Dralavio.AlphaV3.OpaValues  OpaValues{get; set;}

        [YamlMember(Alias ="headlampValues")]
        public Models.Dralavio.AlphaV3.HeadlampValues  HeadlampValues{get; set;}

        [YamlMember(Alias ="certmanValues")]
        public Models.Dralavio.AlphaV3.CertmanValues CertmanValues{get; set;}

        [YamlMember(Alias ="ingressValues")]
        public Models.Dralavio.AlphaV3.IngressValues IngressValues{get; set;}

        [YamlMember(Alias ="keycloakValues")]
        public Models.Dralavio.AlphaV3.KeycloakValues KeycloakValues{get; set;}

        /// <summary>
        /// Settings block for velero, filled only when the veleroValues key is present and null
        /// otherwise.
        /// </summary>
        [YamlMember(Alias ="veleroValues")]
        public Models.Dralavio.AlphaV3.VeleroValues VeleroValues{get; set;}
    }
}
