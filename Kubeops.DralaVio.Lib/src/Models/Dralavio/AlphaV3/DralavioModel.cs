using YamlDotNet.Serialization;
using Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV4;

/// <summary>
/// Represents the entire Dralavio model.
/// </summary>
namespace Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV3;

public class DralavioModel
{
    /// <summary>
	/// Gets or sets the API version of the DralavioModel.
	/// </summary>
	/// <value>
	/// The API version.
	/// </value>
	[YamlMember(Alias = "apiVersion")]
    public string? ApiVersion { get; set; }
    /// <summary>
	/// Gets or sets the image pull registry for the DralavioModel.
	/// </summary>
	/// <value>
	/// The image pull registry.
	/// </value>
	[YamlMember(Alias = "imagePullRegistry")]
    public string? ImagePullRegistry { get; set; }
    /// <summary>
    /// Gets or sets a value indicating whether the DralavioModel uses a local registry.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance uses a local registry; otherwise, <c>false</c>.
    /// </value>
    [YamlMember(Alias = "localRegistry")]
    public bool? LocalRegistry { get; set; }

	/// <summary>
	/// Gets or sets the name of the cluster.
	/// </summary>
	/// <value>
	/// The name of the cluster.
	/// </value>
	[YamlMember(Alias = "clusterName")]
	public string? ClusterName { get; set; }
	/// <summary>
	/// Gets or sets the user for the Kubernetes cluster.
	/// </summary>
	/// <value>
	/// A <see cref="string"/> representing the Kubernetes cluster user.
	/// </value>
	[YamlMember(Alias = "clusterUser")]
    public string? ClusterUser { get; set; }
	/// <summary>
	/// Gets or sets the version of Kubernetes.
	/// </summary>
	/// <value>
	/// The version of Kubernetes as a <see cref="string"/>.
	/// </value>
	[YamlMember(Alias = "kubernetesVersion")]
    public string? KubernetesVersion { get; set; }
	/// <summary>
	/// Gets or sets the master node's IP address for the Kubernetes cluster.
	/// </summary>
	/// <value>
	/// A <see cref="string"/> representing the master node's IP address.
	/// </value>
	[YamlMember(Alias = "masterIP")]
    public string? MasterIp { get; set; }

	/// <summary>
	/// Gets or sets the firewall settings for the Kubernetes cluster.
	/// </summary>
	/// <value>
	/// A <see cref="string"/> representing the firewall settings.
	/// </value>
	[YamlMember(Alias = "firewall")]
    public string? Firewall { get; set; }

	/// <summary>
	/// Gets or sets the network plugin used by the Kubernetes cluster.
	/// </summary>
	/// <value>
	/// A <see cref="string"/> representing the network plugin.
	/// </value>
	[YamlMember(Alias = "pluginNetwork")]
    public string? PluginNetwork { get; set; }

	/// <summary>
	/// Gets or sets the container runtime used by the Kubernetes cluster.
	/// </summary>
	/// <value>
	/// A <see cref="string"/> representing the container runtime.
	/// </value>
	[YamlMember(Alias = "containerRuntime")]
    public string? ContainerRuntime { get; set; }

	/// <summary>
	/// Gets or sets the root directory for Lima data.
	/// </summary>
	/// <value>
	/// A <see cref="string"/> representing the root directory for Lima data.
	/// </value>
	[YamlMember(Alias = "limaRoot")]
    public string? LimaRoot { get; set; }
	/// <summary>
	/// Gets or sets the root directory for kubeOps data.
	/// </summary>
	/// <value>
	/// A <see cref="string"/> representing the root directory for kubeOps data.
	/// </value>
	[YamlMember(Alias = "kubeOpsRoot")]
    public string? KubeOpsRoot { get; set; }
	/// <summary>
	/// Gets or sets the path to the local registry where the images are stored.
	/// </summary>
	/// <value>
	/// A <see cref="string"/> representing the disptacher root.
	/// </value>
	[YamlMember(Alias = "dispatcherPath")]
    public string? DispatcherPath { get; set; }

	/// <summary>
	/// Gets or sets the operating system for the Kubernetes cluster.
	/// </summary>
	/// <value>
	/// A <see cref="string"/> representing the operating system.
	/// </value>
	[YamlMember(Alias = "clusterOS")]
    public string? ClusterOs { get; set; }

	/// <summary>
	/// Gets or sets the insecure registry settings for the Kubernetes cluster.
	/// </summary>
	/// <value>
	/// A <see cref="string"/> representing the insecure registry settings.
	/// </value>
	[YamlMember(Alias = "useInsecureRegistry")]
    public string? UseInsecureRegistry { get; set; }

	/// <summary>
	/// Gets or sets a value indicating whether firewall errors should be ignored.
	/// </summary>
	/// <value>
	/// A <see cref="string"/> indicating whether firewall errors should be ignored.
	/// </value>
	[YamlMember(Alias = "ignoreFirewallError")]
    public string? IgnoreFirewallError { get; set; }
	
	/// <summary>
	/// Gets or sets the service subnet for the Kubernetes cluster.
	/// </summary>
	/// <value>
	/// A <see cref="string"/> representing the service subnet.
	/// </value>
	[YamlMember(Alias = "serviceSubnet")]
    public string? ServiceSubnet { get; set; }
	/// <summary>
	/// Gets or sets the pod subnet for the Kubernetes cluster.
	/// </summary>
	/// <value>
	/// A <see cref="string"/> representing the pod subnet.
	/// </value>
	[YamlMember(Alias = "podSubnet")]
    public string? PodSubnet { get; set; }
	
	/// <summary>
	/// Gets or sets the debug mode setting for the Kubernetes cluster.
	/// </summary>
	/// <value>
	/// A <see cref="string"/> representing the debug mode setting.
	/// </value>
	[YamlMember(Alias = "debug")]
    public string? Debug { get; set; }

	/// <summary>
	/// Gets or sets the logging level for the Kubernetes cluster.
	/// </summary>
	/// <value>
	/// A <see cref="string"/> representing the logging level.
	/// </value>
	[YamlMember(Alias = "logLevel")]
    public string? LogLevel { get; set; }
	/// <summary>
	/// Gets or sets the CPU settings for the system in the Kubernetes cluster.
	/// </summary>
	/// <value>
	/// A <see cref="string"/> representing the CPU settings for the system.
	/// </value>
	[YamlMember(Alias = "systemCpu")]
    public string? SystemCpu { get; set; }

	/// <summary>
	/// Gets or sets the memory settings for the system in the Kubernetes cluster.
	/// </summary>
	/// <value>
	/// A <see cref="string"/> representing the memory settings for the system.
	/// </value>
	[YamlMember(Alias = "systemMemory")]
    public string? SystemMemory { get; set; }

	/// <summary>
	/// Gets or sets the sudo settings for the Kubernetes cluster.
	/// </summary>
	/// <value>
	/// A <see cref="string"/> representing the sudo settings.
	/// </value>
	[YamlMember(Alias = "sudo")]
    public string? Sudo { get; set; }

	/// <summary>
	/// Gets or sets the temporary copy directory for the Kubernetes cluster.
	/// </summary>
	/// <value>
	/// A <see cref="string"/> representing the temporary copy directory.
	/// </value>
	[YamlMember(Alias = "tmpCopyDir")]
    public string? TmpCopyDir { get; set; }
	/// <summary>
	/// Gets or sets the flag indicating whether to create the Kubernetes cluster.
	/// </summary>
	/// <value>
	/// A <see cref="string"/> indicating whether to create the Kubernetes cluster.
	/// </value>
	[YamlMember(Alias = "createCluster")]
    public string? createCluster { get; set; }
	/// <summary>
	/// Gets or sets the flag indicating whether to update the registry for the Kubernetes cluster.
	/// </summary>
	/// <value>
	/// A <see cref="string"/> indicating whether to update the registry.
	/// </value>
	[YamlMember(Alias = "updateRegistry")]
    public string? UpdateRegistry { get; set; }
	/// <summary>
	/// Gets or sets the an array that represent the zones in the Kubernetes cluster.
	/// </summary>
	/// <value>
	/// A <see cref="Zone"/> array that represent the the zones in the Kubernetes cluster. 
	/// </value>
	[YamlMember(Alias = "zones")]
	public Zone[]? Zones { get; set; }
	
	/// <summary>
	/// Gets or sets a value indicating whether Ceph is used in the Kubernetes cluster's Rook setup.
	/// </summary>
	/// <value>
	///   A boolean value indicating whether Ceph is used in the Kubernetes cluster's Rook setup.
	/// </value>
	[YamlMember(Alias = "rook-ceph")]
	public bool? RookCeph { get; set; }
	/// <summary>
	/// Gets or sets a value indicating whether Harbor is being used in the Kubernetes cluster.
	/// </summary>
	/// <value>
	///   A boolean value indicating the status of Harbor usage in the Kubernetes cluster.
	/// </value>
	[YamlMember(Alias = "harbor")]
	public bool? Harbor { get; set; }
	/// <summary>
	/// Gets or sets a value indicating whether OpenSearch is used in the Kubernetes cluster.
	/// </summary>
	/// <value>
	///   A boolean value indicating whether OpenSearch is used in the Kubernetes cluster.
	/// </value>
	[YamlMember(Alias = "opensearch")]
	public bool? Opensearch { get; set; }
	/// <summary>
	/// Gets or sets a value indicating whether OpenSearch Dashboards are used in the Kubernetes cluster.
	/// </summary>
	/// <value>
	///   A boolean value indicating whether OpenSearch Dashboards are used in the Kubernetes cluster.
	/// </value>
	[YamlMember(Alias = "opensearch-dashboards")]
	public bool? OpensearchDashboards { get; set; }
	/// <summary>
	/// Gets or sets a value indicating whether Logstash is being used in the Kubernetes cluster.
	/// </summary>
	/// <value>
	///   A boolean value indicating whether Logstash is used in the Kubernetes cluster.
	/// </value>
	[YamlMember(Alias = "logstash")]
	public bool? Logstash { get; set; }
	/// <summary>
	/// Gets or sets a value indicating whether Filebeat is being used in the Kubernetes cluster.
	/// </summary>
	/// <value>
	///   A boolean value indicating whether Filebeat is being used in the Kubernetes cluster.
	/// </value>
	[YamlMember(Alias = "filebeat")]
	public bool? Filebeat { get; set; }
	/// <summary>
	/// Gets or sets a value indicating whether Prometheus is used in the Kubernetes cluster.
	/// </summary>
	/// <value>
	///   A boolean value indicating whether Prometheus is being used in the Kubernetes cluster.
	/// </value>
	[YamlMember(Alias = "prometheus")]
	public bool? Prometheus { get; set; }

	/// <summary>
	/// Gets or sets a value indicating whether OPA (Open Policy Agent) is used in the Kubernetes cluster.
	/// </summary>
	/// <value>
	///   A boolean value indicating whether OPA (Open Policy Agent) is used in the Kubernetes cluster.
	/// </value>
	[YamlMember(Alias = "opa")]
	public bool? Opa { get; set; }
	/// <summary>
	/// Gets or sets a value indicating whether Headlamp is used in the Kubernetes cluster.
	/// </summary>
	/// <value>
	///   A boolean value indicating whether Headlamp is used in the Kubernetes cluster.
	/// </value>
	[YamlMember(Alias = "headlamp")]
	public bool? Headlamp { get; set; }
	/// <summary>
	/// Gets or sets a value indicating whether Certman is used in the Kubernetes cluster.
	/// </summary>
	/// <value>
	///   A boolean value indicating whether Certman is used in the Kubernetes cluster.
	/// </value>
	[YamlMember(Alias = "certman")]
	public bool? Certman { get; set; }
	/// <summary>
	/// Gets or sets a value indicating whether the ingress is enabled in the Kubernetes cluster.
	/// </summary>
	/// <value>
	///   A boolean value indicating whether the ingress is enabled in the Kubernetes cluster.
	/// </value>
	[YamlMember(Alias = "ingress")]
	public bool? Ingress { get; set; }
	/// <summary>
	/// Gets or sets a value indicating whether keycloak is enabled in the Kubernetes cluster.
	/// </summary>
	/// <value>
	///   A boolean value indicating whether keycloak is enabled in the Kubernetes cluster.
	/// </value>
	[YamlMember(Alias = "keycloak")]
	public bool? Keycloak { get; set; }
	/// <summary>
	/// Gets or sets a value indicating whether velero is enabled in the Kubernetes cluster.
	/// </summary>
	/// <value>
	///   A boolean value indicating whether velero is enabled in the Kubernetes cluster.
	/// </value>
	[YamlMember(Alias = "velero")]
	public bool? Velero { get; set; }

	/// <summary>
	/// Gets or sets the namespace of the Kubernetes cluster.
	/// </summary>
	/// <value>
	/// A <see cref="string"/> representing the namespace of the Kubernetes cluster.
	/// </value>
	[YamlMember(Alias = "namespace")]
    public string? NameSpace { get; set; }
	/// <summary>
	/// Gets or sets the storage class for the Kubernetes cluster.
	/// </summary>
	/// <value>
	/// A <see cref="string"/> representing the storage class.
	/// </value>
	[YamlMember(Alias = "storageClass")]
    public string? StorageClass { get; set; }

	/// <summary>
	/// Gets or sets the instance for the rook model.
	/// </summary>
	/// <value>
	/// A <see cref="RookValues"/> representing the rook model. 
	/// </value>
	[YamlMember(Alias = "rookValues")]
    public RookValues? RookValues { get; set; }

	/// <summary>
	/// Gets or sets the instance for the harbor model.
	/// </summary>
	/// <value>
	/// A <see cref="HarborValues"/> representing the harbor model. 
	/// </value>
	[YamlMember(Alias = "harborValues")]
    public HarborValues? HarborValues { get; set; }

	/// <summary>
	/// Gets or sets the instance for the filebeat model.
	/// </summary>
	/// <value>
	/// A <see cref="FilebeatValues"/> representing the filebeat model. 
	/// </value>
	[YamlMember(Alias = "filebeatValues")]
	public FilebeatValues? FilebeatValues { get; set; }

	/// <summary>
	/// Gets or sets the instance for the logstash model.
	/// </summary>
	/// <value>
	/// A <see cref="LogtashValues"/> representing the logstash model. 
	/// </value>
	[YamlMember(Alias = "logstashValues")]
	public LogtashValues? LogstashValues { get; set; }

	/// <summary>
	/// Gets or sets the instance for the open search dashboards model.
	/// </summary>
	/// <value>
	/// A <see cref="OpenSearchDashboardValues"/> representing the open search dashboards model. 
	/// </value>
	[YamlMember(Alias = "openSearchDashboardValues")]
	public OpenSearchDashboardValues? OpenSearchDashboardValues { get; set; }

	/// <summary>
	/// Gets or sets the instance for the open search values model.
	/// </summary>
	/// <value>
	/// A <see cref="OpenSearchValues"/> representing the open search values model. 
	/// </value>
	[YamlMember(Alias = "openSearchValues")]
	public OpenSearchValues? OpenSearchValues { get; set; }

	/// <summary>
	/// Gets or sets the instance for the prometheus values model.
	/// </summary>
	/// <value>
	/// A <see cref="PrometheusValues"/> representing the prometheus values model. 
	/// </value>
	[YamlMember(Alias = "prometheusValues")]
	public PrometheusValues? PrometheusValues { get; set; }

	/// <summary>
	/// Gets or sets the instance for the open policy agent values model.
	/// </summary>
	/// <value>
	/// A <see cref="OpaValues"/> representing the open policy agent model. 
	/// </value>
	[YamlMember(Alias = "opaValues")]
	public OpaValues? OpaValues { get; set; }
	/// <summary>
	/// Gets or sets the instance for the headlamp values model.
	/// </summary>
	/// <value>
	/// A <see cref="HeadlampValues"/> representing the headlamp values model. 
	/// </value>
	[YamlMember(Alias = "headlampValues")]
	public HeadlampValues? HeadlampValues { get; set; }

	/// <summary>
	/// Gets or sets the instance for the certman values model.
	/// </summary>
	/// <value>
	/// A <see cref="CertmanValues"/> representing the certman values model. 
	/// </value>
	[YamlMember(Alias = "certmanValues")]
	public CertmanValues? CertmanValues { get; set; }
	/// <summary>
	/// Gets or sets the instance for the ingress values model.
	/// </summary>
	/// <value>
	/// A <see cref="IngressValues"/> representing the ngress values model. 
	/// </value>
	[YamlMember(Alias = "ingressValues")]
	public IngressValues? IngressValues { get; set; }
	/// <summary>
	/// Gets or sets the instance for the keycloak values model.
	/// </summary>
	/// <value>
	/// A <see cref="KeycloakValues"/> representing the keycloak values model. 
	/// </value>
	[YamlMember(Alias = "keycloakValues")]
	public KeycloakValues? KeycloakValues { get; set; }
	/// <summary>
	/// Gets or sets the instance for the velero values model.
	/// </summary>
	/// <value>
	/// A <see cref="VeleroValues"/> representing the veleroValues values model. 
	/// </value>
	[YamlMember(Alias = "veleroValues")]
	public VeleroValues? VeleroValues { get; set; }

	
	/// <summary>
	/// Gets or sets the instance for the audit log model.
	/// </summary>
	/// <value>
	/// A <see cref="AuditLogPath"/> representing the audit log model. 
	/// </value>
	[YamlMember(Alias = "auditLogPath")]
	public string? AuditLogPath { get; set; }

 
}
