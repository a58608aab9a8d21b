/*
 * Maps a user-values YAML file onto one flat class through YamlDotNet aliases. It covers login
 * details for a kubeOps user, cluster and network settings, control-plane and worker host lists,
 * an on/off switch per component and a typed settings block per component. The blocks reuse
 * classes from Models.Dralavio.AlphaV2, so changing those classes changes which keys this file
 * accepts. Nothing here validates or converts input: absent keys leave reference-typed properties
 * null and value-typed ones at their defaults.
 */
using YamlDotNet.Serialization;

namespace Kubeops.DralaVio.Lib.Models.Uservalues.AlphaV2
{
    /// <summary>
    /// Reference-typed properties have no initializers, so each is null when its key is missing
    /// from the YAML, even where it is declared without a question mark.
    /// </summary>
    public class UservaluesModel
    {
        /// <summary>
        /// The kubeOps user's name, password and mail are read as plain strings with no format
        /// check.
        /// </summary>
        [YamlMember(Alias ="kubeOpsUser")]
        public string KubeOpsUser {get; set;}

        [YamlMember(Alias ="kubeOpsUserPassword")]
        public string KubeOpsUserPassword {get; set;}

        [YamlMember(Alias ="kubeOpsUserMail")]
        public string KubeOpsUserMail {get; set;}

        [YamlMember(Alias ="imagePullRegistry")]
        public string ImagePullRegistry {get; set;}

        /// <summary>
        /// Switches typed bool? come back null when their key is absent, so callers can tell an
        /// unset option from an explicit false.
        /// </summary>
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

        [YamlMember(Alias ="useInsecureRegistry")]
        public bool? UseInsecureRegistry {get; set;}

        [YamlMember(Alias ="ignoreFirewallError")]
        public bool? IgnoreFirewallError {get; set;}

        [YamlMember(Alias ="serviceSubnet")]
        public string ServiceSubnet {get; set;}

        [YamlMember(Alias ="podSubnet")]
        public string PodSubnet {get; set;}

        /// <summary>
        /// Debug is a plain bool, so a missing debug key reads as false rather than null.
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
        /// Both host lists are plain string arrays. Each element is whatever scalar the YAML
        /// sequence holds, and the array is null when its key is absent.
        /// </summary>
        [YamlMember(Alias ="controlPlaneList")]
        public string[] ControlPlaneList {get; set;}

        [YamlMember(Alias ="workerList")]
        public string[] WorkerList {get; set;}

        /// <summary>
        /// The alias keeps the hyphen in rook-ceph, which a C# identifier cannot contain.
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
        
        /// <summary>
        /// The headlamp switch pairs with the headlampValues block further down.
        /// </summary>
        [YamlMember(Alias ="headlamp")]
        public bool? Headlamp {get; set;}

        [YamlMember(Alias ="certman")]
        public bool? Certman {get; set;}

        [YamlMember(Alias ="ingress")]
        public bool? Ingress {get; set;}

        [YamlMember(Alias ="keycloak")]
        public bool? Keycloak {get; set;}

        [YamlMember(Alias ="namespace")]
        public string NameSpace {get; set;}

        [YamlMember(Alias ="storageClass")]
        public string StorageClass {get; set;}

        /// <summary>
        /// Value blocks are typed from the Dralavio AlphaV2 namespace, tying this model to that
        /// schema version.
        /// </summary>
        [YamlMember(Alias ="rookValues")]
        public Models.Dralavio.AlphaV2.RookValues RookValues {get; set;}
        
        /// <summary>
        /// Postgres and redis settings sit at the top level under their own keys, and this model
        /// has no on/off switch for either.
        /// </summary>
        [YamlMember(Alias ="postgres")]
        public Models.Dralavio.AlphaV2.Postgres Postgres {get; set;}

        [YamlMember(Alias ="redis")]
        public Models.Dralavio.AlphaV2.RedisValues Redis {get; set;}
        
        /// <summary>
        /// The partial name Models.Dralavio.AlphaV2 resolves through the enclosing
        /// Kubeops.DralaVio.Lib namespace, so these types are those of
        /// Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV2.
        /// </summary>
        [YamlMember(Alias ="harborValues")]
        public Models.Dralavio.AlphaV2.HarborValues HarborValues {get; set;}  

        [YamlMember(Alias ="filebeatValues")]
        public Models.Dralavio.AlphaV2.FilebeatValues FilebeatValues {get; set;}

        [YamlMember(Alias ="logstashValues")]
        public Models.Dralavio.AlphaV2.LogtashValues LogstashValues {get; set;}

        [YamlMember(Alias ="openSearchDashboardValues")]
        public Models.Dralavio.AlphaV2.OpenSearchDashboardValues OpenSearchDashboardValues {get; set;}

        [YamlMember(Alias ="openSearchValues")]
        public Models.Dralavio.AlphaV2.OpenSearchValues OpenSearchValues {get; set;}

        [YamlMember(Alias ="prometheusValues")]
        public Models.Dralavio.AlphaV2.PrometheusValues PrometheusValues{get; set;}

        [YamlMember(Alias ="opaValues")]
        public Models.Dralavio.AlphaV2.OpaValues  OpaValues{get; set;}

        [YamlMember(Alias ="headlampValues")]
        public Models.Dralavio.AlphaV2.HeadlampValues  HeadlampValues{get; set;}

        [YamlMember(Alias ="certmanValues")]
        public Models.Dralavio.AlphaV2.CertmanValues CertmanValues{get; set;}

        [YamlMember(Alias ="ingressValues")]
        public Models.Dralavio.AlphaV2.IngressValues IngressValues{get; set;}

        [YamlMember(Alias ="keycloakValues")]
        public Models.Dralavio.AlphaV2.KeycloakValues KeycloakValues{get; set;}
    }
}
