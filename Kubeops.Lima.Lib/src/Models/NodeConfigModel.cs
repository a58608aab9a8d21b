/*
 * Describes a node configuration document: a cluster name plus lists of master and worker nodes.
 * Each node gives host, login and reserved system CPU and memory.
 */
using Kubeops.Lima.Lib.EmbeddedResources;

namespace Kubeops.Lima.Lib.Models;

public class NodeConfigModel
{
    /// <summary>
    /// Each access builds a new reader over the embedded resource and returns its full text.
    /// </summary>
    public static string GetSchema
    {
        get
        {
            using var reader = new StreamReader(new EmbeddedResourceQuery().Read<EmbeddedResourceQuery>(@"Models.Lima.NodeConfig.V1Alpha1.schema.json"));
            return reader.ReadToEnd();
        }
    }

    public string? apiVersion { get; set; }
    public string? clusterName { get; set; }
    public SpecModel? spec { get; set; }

    public class SpecModel
    {
        public List<NodeModel>? masters { get; set; }
        public List<NodeModel>? workers { get; set; }

        public class NodeModel
        {
            public string? host { get; set; }
            public string? user { get; set; }
            public string? password { get; set; }
            public string? systemCpu { get; set; }
            public string? systemMemory { get; set; }
        }
    }
}
