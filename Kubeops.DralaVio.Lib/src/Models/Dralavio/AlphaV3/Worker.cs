using YamlDotNet.Serialization;

namespace Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV3;

/// <summary>
/// Represents a worker node in a Kubernetes cluster.
/// </summary>
public class Worker
{
    /// <summary>
    /// Gets or sets the name of the worker node.
    /// </summary>
    /// <value>
    /// A <see cref="string"/> representing the name of the worker node.
    /// </value>
    [YamlMember(Alias = "name")]
    public string? Name { get; set; }
    /// <summary>
    /// Gets or sets the IP address of the worker node.
    /// </summary>
    /// <value>
    /// A <see cref="string"/> representing the IP address of the worker node.
    /// </value>
    [YamlMember(Alias = "ipAdress")]
    public string? ipAdress { get; set; }
    /// <summary>
	/// Gets or sets the user of the worker node.
	/// </summary>
	/// <value>
	/// A <see cref="string"/> representing the user of the worker node.
	/// </value>
    [YamlMember(Alias = "user")]
    public string? User { get; set; }
    /// <summary>
	/// Gets or sets the password of the worker node.
	/// </summary>
	/// <value>
	/// A <see cref="string"/> representing the password of the worker node.
	/// </value>
    [YamlMember(Alias = "password")]
    public string? Password { get; set; }
    /// <summary>
	/// Gets or sets the version of Kubernetes used in the worker node.
	/// </summary>
	/// <value>
	/// A <see cref="string"/> representing the version of Kubernetes used in the worker node.
	/// </value>
    [YamlMember(Alias = "kubeversion")]
    public string? Kubeversion { get; set; }
    /// <summary>
	/// Gets or sets the status of the worker node.
	/// </summary>
	/// <value>
	/// A <see cref="string"/> representing the status of the worker node.
	/// </value>
    [YamlMember(Alias = "status")]
    public string? Status { get; set; }
    /// <summary>
	/// Gets or sets the memory size of the system.
	/// </summary>
	/// <value>
	/// A <see cref="string"/> representing the memory size of the system.
	/// </value>
    [YamlMember(Alias = "systemMemory")]
    public string? systemMemory { get; set; }

    /// <summary>
	/// Gets or sets the CPU size of the system.
	/// </summary>
	/// <value>
	/// A <see cref="string"/> representing the CPU size of the system.
	/// </value>
    [YamlMember(Alias = "systemCpu")]
    public string? systemCPU { get; set; }
}
