using YamlDotNet.Serialization;

namespace Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV3;

/// <summary>
/// Namespace is non-nullable in its declaration, but it stays null when the key is missing from the
/// YAML.
/// </summary>
public class FilebeatValues
{
	/// <summary>
	/// Gets or sets the name of the namespace.
	/// </summary>
	/// <value>
	/// A <see cref="string"/> representing the name of the namespace.
	/// </value>
	[YamlMember(Alias = "namespace")]
	public string Namespace { get; set; }
}
