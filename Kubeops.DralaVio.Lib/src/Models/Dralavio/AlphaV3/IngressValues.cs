using YamlDotNet.Serialization;

namespace Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV3;

/// <summary>
/// externalIPs is a list of address strings. It may be null or empty, and duplicates are not
/// removed.
/// </summary>
public class IngressValues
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
	/// Gets or sets the external IPs for the Dralavio model.
	/// </summary>
	/// <value>
	/// The external IPs.
	/// </value>
	[YamlMember(Alias = "externalIPs")]
	public string[]? externalIPs { get; set; }
}
