using YamlDotNet.Serialization;

namespace Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV3;

/// <summary>
/// One control-plane node entry inside a zone. It has the same YAML keys as Worker, so node lists
/// can be edited in the same way for both roles. The key for the address is spelled "ipAdress"
/// exactly as the alias gives it, and files must use that spelling. Memory and CPU are free-form
/// strings.
/// </summary>
public class Master
{
    /// <summary>
    /// The key is "name"; it has no documentation comment and may be null.
    /// </summary>
    [YamlMember(Alias = "name")]
    public string? Name { get; set; }
    /// <summary>
    /// Gets or sets the IP address of the master node.
    /// </summary>
    /// <value>
    /// A <see cref="string"/> representing the IP address of the master node.
    /// </value>
    [YamlMember(Alias = "ipAdress")]
    public string? ipAdress { get; set; }

    /// <summary>
    /// Gets or sets the user for the master node.
    /// </summary>
    /// <value>
    /// A <see cref="string"/> representing the user for the master node.
    /// </value>
    [YamlMember(Alias = "user")]
    public string? User { get; set; }

    /// <summary>
    /// Gets or sets the password for the master node.
    /// </summary>
    /// <value>
    /// A <see cref="string"/> representing the password for the master node.
    /// </value>
    [YamlMember(Alias = "password")]
    public string? Password { get; set; }
    /// <summary>
    /// Gets or sets the Kubernetes version of the master node.
    /// </summary>
    /// <value>
    /// A <see cref="string"/> representing the Kubernetes version of the master node.
    /// </value>
    [YamlMember(Alias = "kubeversion")]
    public string? Kubeversion { get; set; }
    /// <summary>
    /// Gets or sets the status of the master node.
    /// </summary>
    /// <value>
    /// A <see cref="string"/> representing the status of the master node.
    /// </value>
    [YamlMember(Alias = "status")]
    public string? Status { get; set; }
    /// <summary>
    /// Gets or sets the memory of the system.
    /// </summary>
    /// <value>
    /// A <see cref="string"/> representing the memory of the system.
    /// </value>
    [YamlMember(Alias = "systemMemory")]
    public string? systemMemory { get; set; }

    /// <summary>
    /// Gets or sets the CPU of the system.
    /// </summary>
    /// <value>
    /// A <see cref="string"/> representing the CPU of the system.
    /// </value>
    [YamlMember(Alias = "systemCpu")]
    public string? systemCPU { get; set; }
}
