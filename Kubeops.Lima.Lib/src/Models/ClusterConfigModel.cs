/*
 * Describes a cluster configuration document as nested property bags that YamlDotNet can read and
 * write, and gives a static accessor for the matching JSON schema text, which is read from an
 * embedded resource. The spec holds cluster identity, network, registry, runtime and master-login
 * settings. It also holds an optional plugin network section with its own parameters. Most members
 * are nullable, so an absent key can be told apart from a value that was set.
 */
using Kubeops.Lima.Lib.EmbeddedResources;
using System.Diagnostics.CodeAnalysis;
using YamlDotNet.Serialization;

namespace Kubeops.Lima.Lib.Models;

public class ClusterConfigModel
{
    /// <summary>
    /// Each access opens the embedded resource anew and returns its whole text; the using
    /// declaration disposes the reader when the getter returns.
    /// </summary>
    public static string GetSchema
    {
        get
        {
            using var reader = new StreamReader(new EmbeddedResourceQuery().Read<EmbeddedResourceQuery>(@"Models.Lima.ClusterConfig.V1Alpha2.schema.json"));
            return reader.ReadToEnd();
        }
    }

    public string? apiVersion { get; set; }

    public SpecModel? spec { get; set; }

    public class SpecModel
    {
        public string? clusterName { get; set; }
        public string? kubernetesVersion { get; set; }
        public string? registry { get; set; }
        /// <summary>
        /// Unlike the other flags this bool is not nullable, so a document without the key reads as
        /// false.
        /// </summary>
        public bool useInsecureRegistry { get; set;}
        public bool? debug { get; set; }
        public bool? ignoreFirewallError { get; set; }
        public string? firewall { get; set; }
        public string? apiEndpoint { get; set; }
        public string? serviceSubnet { get; set; }
        public string? containerRuntime { get; set; }
        public string? podSubnet { get; set; }
        public string? systemCpu { get; set; }
        public string? systemMemory { get; set; }
        public string? logLevel { get; set; }
        public string? masterHost { get; set; }
        public string? masterUser { get; set; }
        public string? masterPassword { get; set; }
        public bool? sudo { get; set; }
        public string? tmpCopyDir { get; set; }
        public string? rpmServer { get; set; }
        public PluginNetworkModel? pluginNetwork { get; set; }
        public bool? auditLog { get; set; }
        public bool? seLinuxSupport { get; set; }
        public int? serial { get; set; }
        public string? auditLogPath { get; set; }

        public class PluginNetworkModel
        {
            /// <summary>
            /// The alias binds the YAML key "type" to this property.
            /// </summary>
            [YamlMember(Alias = "type")]
            public string? _type { get; set; }

            public NetworkParameterModel? parameters { get; set; }

            public class NetworkParameterModel
            {
                public string? weavePassword { get; set; }
            }
        }        
    }
}
