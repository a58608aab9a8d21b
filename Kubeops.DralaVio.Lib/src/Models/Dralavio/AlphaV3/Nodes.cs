using YamlDotNet.Serialization;

namespace Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV3;

/// <summary>
/// Represents a collection of nodes in a Kubernetes cluster.
/// </summary>
public class Nodes
{
	/// <summary>
	/// Gets or sets the master nodes in the Kubernetes cluster.
	/// </summary>
	/// <value>
	/// An array of <see cref="Master"/> objects representing the master nodes in the Kubernetes cluster.
	/// </value>
	[YamlMember(Alias = "master")]
	public Master[]? Master { get; set; }
	/// <summary>
	/// Gets or sets the worker nodes in the Kubernetes cluster.
	/// </summary>
	/// <value>
	/// An array of <see cref="Worker"/> objects representing the worker nodes in the Kubernetes cluster.
	/// </value>
	[YamlMember(Alias = "worker")]
	public Worker[]? Worker { get; set; }
}
