using YamlDotNet.Serialization;

namespace Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV3;

/// <summary>
/// Dashboard values. A null NodePort means the key was absent, which is different from 0.
/// </summary>
public class OpenSearchDashboardValues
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
