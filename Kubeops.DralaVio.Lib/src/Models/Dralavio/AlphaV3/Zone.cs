using YamlDotNet.Serialization;

namespace Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV3;

/// <summary>
/// A named group of master and worker nodes. Nodes may be null when a zone is listed without any
/// machines.
/// </summary>
public class Zone
{
	/// <summary>
	/// Gets or sets the name of the zone.
	/// </summary>
	/// <value>
	/// A <see cref="string"/> representing the name of the zone.
	/// </value>
	[YamlMember(Alias = "name")]
	public string? Name { get; set; }

	/// <summary>
	/// Gets or sets he nodes information of the zone.
	/// </summary>
	/// <value>
	/// A <see cref="Nodes"/> representing the nodes of the zone.
	/// </value>
	[YamlMember(Alias = "nodes")]
	public Nodes? Nodes { get; set; }
	
}
