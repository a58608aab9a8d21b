/*
 * Mirrors the JSON of a Kubernetes node list. Each item carries a spec with pod CIDR and taints,
 * and a status with addresses and node info. No mapping attributes are used, so property names
 * must match the JSON keys exactly, and those keys already use these camelCase spellings.
 */
using System.Collections.Generic;

namespace Kubeops.Lima.Lib.Models.Kubernetes.Nodes.V1;

public class NodeModel
{
    public string apiVersion { get; set; }
    public List<NodeItemModel> items { get; set; }

    public class NodeItemModel
    {
        public string apiVersion { get; set; }
        public string kind { get; set; }
        public NodeStatusModel status { get; set; }
        public NodeSpecModel spec { get; set; }
        
        public class NodeSpecModel
        {
            public string podCIDR { get; set; }
            /// <summary>
            /// Null, not empty, when the input has no taints key.
            /// </summary>
            public List<TaintsModel> taints { get; set; }
            
            public class TaintsModel
            {
                public string effect { get; set; }
                public string key { get; set; }
            }
        }
        public class NodeStatusModel
        {
            public NodeInfoModel nodeInfo { get; set; }
            /// <summary>
            /// Each entry pairs an address with its type, so one node can list several kinds of
            /// address.
            /// </summary>
            public List<AddressModel> addresses { get; set; }
        
            public class AddressModel
            {
                public string address { get; set; }
                public string type { get; set; }
            }
        
            public class NodeInfoModel
            {
                public string architecture { get; set; }
                public string bootID { get; set; }
                public string containerRuntimeVersion { get; set; }
                public string kernelVersion { get; set; }
                public string kubeProxyVersion { get; set; }
                /// <summary>
                /// Version fields keep the raw reported strings, with no parsing.
                /// </summary>
                public string kubeletVersion { get; set; }
                public string machineID { get; set; }
                public string operatingSystem { get; set; }
                public string osImage { get; set; }
                public string systemUUID { get; set; }
            }
        }
    }
}
