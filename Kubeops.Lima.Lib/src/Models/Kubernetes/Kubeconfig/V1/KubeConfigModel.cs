/*
 * Mirrors a kubeconfig document for Newtonsoft.Json as lists of named clusters, contexts and
 * users, where each context ties a cluster name to a user name. Properties bind to JSON keys by
 * name. JsonProperty attributes map the hyphenated keys, which are not valid C# identifiers.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Kubeops.Lima.Lib.Models.Kubernetes.Kubeconfig.V1
{
    public class KubeConfigModel
    {
        public string apiVersion { get; set; }
        public List<ClustersModel> clusters { get; set; }
        public List<ContextsModel> contexts { get; set; }
        
        /// <summary>
        /// Holds the name of an entry in contexts, not the context itself.
        /// </summary>
        [JsonProperty(PropertyName = "current-context")]
        public string currentContext { get; set; }
        public string kind { get; set; }
        /// <summary>
        /// Typed as object so that any preferences content deserializes without a fixed shape.
        /// </summary>
        public object preferences { get; set; }
        public List<UsersModel> users { get; set; }
        
        public class ClustersModel
        {
            public string name { get; set; }
            public ClusterModel cluster { get; set; }
            
            public class ClusterModel 
            {
                public string server { get; set; }
                
                /// <summary>
                /// Kept as the base64 text found in the file; nothing here decodes it.
                /// </summary>
                [JsonProperty(PropertyName = "certificate-authority-data")]
                public string certificateAuthorityData { get; set; }
            }
        }
        
        public class ContextsModel
        {
            public string name { get; set; }
            public ContextModel context { get; set; }
            
            public class ContextModel
            {
                public string cluster { get; set; }
                public string user { get; set; }
            }
        }
        
        public class UsersModel
        {
            public string name { get; set; }
            public UserModel user { get; set; }
            
            public class UserModel
            {
                [JsonProperty(PropertyName = "client-certificate-data")]
                public string clientCertificateData { get; set; }
                
                [JsonProperty(PropertyName = "client-key-data")]
                public string clientKeyData { get; set; }
            }
        }
    }
}
