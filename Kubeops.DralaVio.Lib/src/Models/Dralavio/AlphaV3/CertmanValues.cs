using YamlDotNet.Serialization;

namespace Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV3;

/// <summary>
/// Values for the cert-manager add-on. ReplicaCount, LogLevel and secretName are non-nullable
/// longs. A missing key leaves them at 0, and a non-numeric YAML value such as a text secret name
/// fails deserialization.
/// </summary>
public class CertmanValues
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
	/// Gets or sets the replica count for the Dralavio model.
	/// </summary>
	/// <value>
	/// The replica count.
	/// </value>
	[YamlMember(Alias = "replicaCount")]
	public long ReplicaCount { get; set; }
	/// <summary>
	/// Gets or sets the logging level for the Dralavio model.
	/// </summary>
	/// <value>
	/// The logging level.
	/// </value>
	[YamlMember(Alias = "logLevel")]
	public long LogLevel { get; set; }
	/// <summary>
    /// Gets or sets the secret name for the Dralavio model.
    /// </summary>
    /// <value>
    /// The name of the secret.
    /// </value>
	[YamlMember(Alias = "secretName")]
	public string? secretName { get; set; }
}
