/*
 * Groups master and worker settings into two YAML maps, each keyed by the string given for that
 * node.
 */
using System.Collections.Generic;
using YamlDotNet.Serialization;


namespace Kubeops.Lima.Lib.Models.Lima.Storage;

public class Nodes
{
    [YamlMember(Alias = "masters")]
    public Dictionary<string, Masters> masters { get; set; }
    [YamlMember(Alias = "workers")]
    public Dictionary<string, Workers> workers { get; set; }
}
