/*
 * Flat set of cluster variables mapped to YAML keys through YamlMember aliases that repeat each
 * property name. Flags and the serial value are nullable. A key missing from the YAML therefore
 * stays null instead of becoming false or 0, so a reader can tell an unset value from one that is
 * explicitly off.
 */
using System.Collections.Generic;
using YamlDotNet.Serialization;

namespace Kubeops.Lima.Lib.Models.Lima.Storage;

public class VarsModel
{
    [YamlMember(Alias = "apiEndpointIP")]
    public string apiEndpointIP { get; set; }
    [YamlMember(Alias = "apiEndpointPort")]
    public string apiEndpointPort { get; set; }
    /// <summary>
    /// Null means the key was absent; false means it was written as false.
    /// </summary>
    [YamlMember(Alias = "auditLog")]
    public bool? auditLog { get; set; }
    [YamlMember(Alias = "clusterMaster")]
    public string clusterMaster { get; set; }
    [YamlMember(Alias = "containerRuntime")]
    public string containerRuntime { get; set; }
    /// <summary>
    /// Stored separately from containerRuntime, so both values can be held at the same time.
    /// </summary>
    [YamlMember(Alias = "newContainerRuntime")]
    public string newContainerRuntime { get; set; }
    [YamlMember(Alias = "debug")]
    public bool? debug { get; set; }
    [YamlMember(Alias = "enforcing")]
    public string enforcing { get; set; }
    [YamlMember(Alias = "firewall")]
    public string firewall { get; set; }
    [YamlMember(Alias = "goPipePath")]
    public string goPipePath { get; set; }
    [YamlMember(Alias = "ignoreFirewallError")]
    public bool? ignoreFirewallError { get; set; }
    [YamlMember(Alias = "kubernetesVersion")]
    public string kubernetesVersion { get; set; }
    [YamlMember(Alias = "limaRoot")]
    public string limaRoot { get; set; }
    [YamlMember(Alias = "logLevel")]
    public string logLevel { get; set; }
    /// <summary>
    /// A list in YAML, unlike the single clusterMaster string above.
    /// </summary>
    [YamlMember(Alias = "masterIPs")]
    public List<string> masterIPs { get; set; }
    [YamlMember(Alias = "masterUser")]
    public string masterUser { get; set; }
    [YamlMember(Alias = "masterPassword")]
    public string masterPassword { get; set; }
    /// <summary>
    /// The alias keeps the snake_case spelling that Ansible uses for this variable, unlike the
    /// camelCase keys around it.
    /// </summary>
    [YamlMember(Alias = "ansible_become_pass")]
    public string ansible_become_pass { get; set; }
    [YamlMember(Alias = "pluginNetwork")]
    public string pluginNetwork { get; set; }
    [YamlMember(Alias = "weavePassword")]
    public string weavePassword { get; set; }
    [YamlMember(Alias = "podSubnet")]
    public string podSubnet { get; set; }
    [YamlMember(Alias = "registry")]
    public string registry { get; set; }
    [YamlMember(Alias = "serviceSubnet")]
    public string serviceSubnet { get; set; }
    [YamlMember(Alias = "sudo")]
    public bool? sudo { get; set; }
    /// <summary>
    /// The same key names appear in Masters and Workers; here they sit at cluster level.
    /// </summary>
    [YamlMember(Alias = "systemCpu")]
    public string systemCpu { get; set; }
    [YamlMember(Alias = "systemMemory")]
    public string systemMemory { get; set; }
    [YamlMember(Alias = "useInsecureRegistry")]
    public bool? useInsecureRegistry { get; set; }
    /// <summary>
    /// Nullable int: an absent key gives null, not 0.
    /// </summary>
    [YamlMember(Alias = "serialVal")]
    public int? serialVal { get; set; }
    [YamlMember(Alias = "tmpCopyDir")]
    public string tmpCopyDir { get; set; }
    [YamlMember(Alias = "rpmServer")]
    public string rpmServer { get; set; }
    [YamlMember(Alias = "auditLogPath")]
    public string auditLogPath { get; set; }
}
