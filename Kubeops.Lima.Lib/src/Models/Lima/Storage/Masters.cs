/*
 * Per-master settings read from or written to YAML: login user and password plus system CPU and
 * memory, all kept as strings.
 */
using YamlDotNet.Serialization;

namespace Kubeops.Lima.Lib.Models.Lima.Storage;

public class Masters
{
    [YamlMember(Alias = "user")]
    public string user { get; set; }
    [YamlMember(Alias = "systemCpu")]
    public string systemCpu { get; set; }
    [YamlMember(Alias = "systemMemory")]
    public string systemMemory { get; set; }
    [YamlMember(Alias = "password")]
    public string password { get; set; }
}
