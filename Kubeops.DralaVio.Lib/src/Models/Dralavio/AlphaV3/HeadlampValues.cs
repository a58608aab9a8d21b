using YamlDotNet.Serialization;

namespace Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV3;

/// <summary>
/// Values for the Headlamp add-on. The node port is nested under "service", not placed at the top
/// level as it is in the OpenSearch dashboards and Keycloak values.
/// </summary>
public class HeadlampValues
{
	/// <summary>
	/// Gets or sets the name of the namespace.
	/// </summary>
	/// <value>
	/// A <see cref="string"/> representing the name of the namespace.
	/// </value>
	[YamlMember(Alias = "namespace")]
	public string? nameSpace { get; set; }
	/// <summary>
	/// Gets or sets the hostname for the Dralavio model.
	/// </summary>
	/// <value>
	/// The hostname.
	/// </value>
	[YamlMember(Alias = "hostname")]
	public string? hostName { get; set; }
	/// <summary>
	/// Gets or sets the node port for the Headlamp service.
	/// </summary>
	/// <value>
	/// The Service.
	/// </value>
	[YamlMember(Alias = "service")]
	public Service? Service { get; set; }
}
/// <summary>
/// Service wrapper that holds only the node port. A null NodePort means the key was absent.
/// </summary>
public class Service
{
	/// <summary>
	/// Gets or sets the node port for the Dralavio model.
	/// </summary>
	/// <value>
	/// The node port.
	/// </value>
	[YamlMember(Alias = "nodePort")]
	public long? NodePort { get; set; }
}
