/*
 * Per-worker settings for YAML, with the same four string fields and keys as Masters: user,
 * password, system CPU and memory.
 */
using YamlDotNet.Serialization;

namespace Kubeops.Lima.Lib.Models.Lima.Storage;

public class Workers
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
