/*
 * Maps a stored cluster record onto properties through explicit YAML aliases, so renaming a
 * property does not change the keys apiVersion, config, nodes or singlenode.
 */
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Interface.Logging;
using YamlDotNet.Serialization;

namespace Kubeops.Lima.Lib.Models.Lima.Storage;

public class ClusterStorageModel
{    
    [YamlMember(Alias = "apiVersion")]
    public string? apiVersion { get; set; }

    [YamlMember(Alias = "config")]
    public VarsModel? config { get; set; }

    [YamlMember(Alias = "nodes")]
    public Nodes? nodes { get; set; }

    [YamlMember(Alias = "singlenode")]
    public string? singlenode { get; set; }
}
