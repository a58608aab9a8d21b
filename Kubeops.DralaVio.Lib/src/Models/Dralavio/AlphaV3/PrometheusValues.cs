using YamlDotNet.Serialization;

namespace Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV3;

/// <summary>
/// Values for the Prometheus add-on. PrivateRegistry is non-nullable, so it defaults to false.
/// Grafana credentials are stored in plain text.
/// </summary>
public class PrometheusValues
{
	/// <summary>
	/// Gets or sets the name of the namespace.
	/// </summary>
	/// <value>
	/// A <see cref="string"/> representing the name of the namespace.
	/// </value>
	[YamlMember(Alias = "namespace")]
	public string? Namespace { get; set; }
	/// <summary>
	/// Gets or sets a flag indicating whether the private registry is enabled for the Dralavio model.
	/// </summary>
	/// <value>
	/// The private registry flag.
	/// </value>
	[YamlMember(Alias = "privateRegistry")]
	public bool PrivateRegistry { get; set; }
	/// <summary>
	/// Gets or sets the grafana username for the Dralavio model.
	/// </summary>
	/// <value>
	/// The grafana username.
	/// </value>
	[YamlMember(Alias = "grafanaUsername")]
	public string? GrafanaUsername { get; set; }
	/// <summary>
	/// Gets or sets the grafana password for the Dralavio model.
	/// </summary>
	/// <value>
	/// The grafana password.
	/// </value>
	[YamlMember(Alias = "grafanaPassword")]
	public string? GrafanaPassword { get; set; }
	/// <summary>
	/// Gets or sets the grafana resources for the Dralavio model.
	/// </summary>
	/// <value>
	/// The grafana resources.
	/// </value>
	[YamlMember(Alias = "grafanaResources")]
	public GrafanaResources? GrafanaResources { get; set; }
	/// <summary>
	/// Gets or sets the prometheus resources for the Dralavio model.
	/// </summary>
	/// <value>
	/// The prometheus resources.
	/// </value>
	[YamlMember(Alias = "prometheusResources")]
	public PrometheusResources? PrometheusResources { get; set; }
	
}
/// <summary>
/// Grafana storage and exposure. A null NodePort means it is unset.
/// </summary>
public class GrafanaResources
{
	/// <summary>
	/// Gets or sets the storage class for the Grafana storage configuration in the Dralavio model.
	/// </summary>
	/// <value>
	/// The storage class for the Grafana storage configuration.
	/// </value>
	[YamlMember(Alias = "storageClass")]
	public string? StorageClass { get; set; }

	/// <summary>
	/// Gets or sets the storage size for the Grafana storage configuration in the Dralavio model.
	/// </summary>
	/// <value>
	/// The storage size for the Grafana storage configuration.
	/// </value>
	[YamlMember(Alias = "storage")]
	public string? Storage { get; set; }

	/// <summary>
	/// Gets or sets the node port for the Dralavio model.
	/// </summary>
	/// <value>
	/// The node port.
	/// </value>
	[YamlMember(Alias = "nodePort")]
	public long? NodePort { get; set; }

	/// <summary>
	/// Gets or sets the hostname for the Dralavio model.
	/// </summary>
	/// <value>
	/// The hostname.
	/// </value>
	[YamlMember(Alias = "hostname")]
	public string? hostName { get; set; }
}
/// <summary>
/// Retention and retentionSize are unparsed strings passed along as written.
/// </summary>
public class PrometheusResources
{
	/// <summary>
	/// Gets or sets the storage class for the Prometheus storage configuration in the Dralavio model.
	/// </summary>
	/// <value>
	/// The storage class for the Prometheus storage configuration.
	/// </value>
	[YamlMember(Alias = "storageClass")]
	public string? StorageClass { get; set; }

	/// <summary>
	/// Gets or sets the storage size for the Prometheus storage configuration in the Dralavio model.
	/// </summary>
	/// <value>
	/// The storage size for the Prometheus storage configuration.
	/// </value>
	[YamlMember(Alias = "storage")]
	public string? Storage { get; set; }

	/// <summary>
	/// Gets or sets the retention period for the Prometheus storage configuration in the Dralavio model.
	/// </summary>
	/// <value>
	/// The retention period for the Prometheus storage configuration.
	/// </value>
	[YamlMember(Alias = "retention")]
	public string? Retention { get; set; }

	/// <summary>
	/// Gets or sets the retention size for the Prometheus storage configuration in the Dralavio model.
	/// </summary>
	/// <value>
	/// The retention size for the Prometheus storage configuration.
	/// </value>
	[YamlMember(Alias = "retentionSize")]
	public string? RetentionSize { get; set; }

	/// <summary>
	/// Gets or sets the node port for the Dralavio model.
	/// </summary>
	/// <value>
	/// The node port.
	/// </value>
	[YamlMember(Alias = "nodePort")]
	public long? NodePort { get; set; }

	/// <summary>
	/// Gets or sets the hostname for the Dralavio model.
	/// </summary>
	/// <value>
	/// The hostname.
	/// </value>
	[YamlMember(Alias = "hostname")]
	public string? hostName { get; set; }
}
