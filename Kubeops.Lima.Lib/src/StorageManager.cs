/*
 * Stores and reads per-cluster data as YAML files below KUBEOPSROOT/lima, with one folder per
 * cluster holding clusterStorage.yaml. The constructor fixes the root paths from the KUBEOPSROOT
 * environment variable and throws if it is unset, so every other member can rely on limaroot.
 * GetClusterByName is the reader that GetNodeValues and GetAllMastersInCluster build on, and
 * SetClusterByName writes a tree back to the same path. Failures are mostly logged and reported as
 * null, false or a plain return instead of exceptions.
 */
using Kubeops.Lima.Lib;
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Interface.Logging;
using Kubeops.Lima.Lib.Interfaces;
using Kubeops.Lima.Lib.Models.Lima.Storage;

namespace Kubeops.Lima.Lib
{
    public class StorageManager : IStorageManager
    {
        private ILogging Log;
        private const string logChannel = "lima";

        public string kubeopsroot { get; private set; }

        public string limaroot { get; private set; }
        public string kosiroot { get; private set; }

        /// <summary>
        /// Throws when KUBEOPSROOT is null or empty. With KUBEOPSROOT=/opt/k, the roots become
        /// /opt/k/lima and /opt/k/kosi.
        /// </summary>
        public StorageManager(ILogging loggingmanager)
        {
            Log = loggingmanager;

            string? kubeopsroot = Environment.GetEnvironmentVariable("KUBEOPSROOT");
            if (string.IsNullOrEmpty(kubeopsroot))
            {
                string errortxt = $"Environment variable KUBEOPSROOT not set. Please set it manually.";
                Log.Error(logChannel, $"Program terminated with Error: {errortxt}");
                throw new Exception(errortxt);
            }

            this.kubeopsroot = kubeopsroot;
            limaroot = Path.Combine(this.kubeopsroot, "lima");
            kosiroot = Path.Combine(this.kubeopsroot, "kosi");
        }

        /// <summary>
        /// Returns true when the name is free, meaning no folder limaroot/clusterName exists.
        /// Returns false with a logged error when the name is already taken.
        /// </summary>
        public bool CheckCluster(string clusterName)
        {
            if (Directory.Exists(Path.Combine(limaroot, clusterName)))
            {
                string errortxt = $"Cluster {clusterName} already exists.";
                Log.Error(logChannel, $"Program terminated with Error: {errortxt}");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the parsed tree of limaroot/clusterName/clusterStorage.yaml, or null with a
        /// logged error when that file does not exist.
        /// </summary>
        public ITree? GetClusterByName(string clusterName)
        {
            string clusterPath = Path.Combine(limaroot, clusterName, "clusterStorage.yaml");
            if (File.Exists(clusterPath))
            {
                var file = new KubeOps.Commons.Fio.File();
                file.Reader.Read(clusterPath);
                return file.Tree;
            }
            else
            {
                string errortxt = $"File '{clusterPath}' does not exist.";
                Log.Error(logChannel, $"Program terminated with Error: {errortxt}");

                return null;
            }
        }
        public ITree? GetNodeValues(string clusterName, string node)
        {
            ITree? cluster = GetClusterByName(clusterName);
            if (cluster == null)
            {
                string errortxt = $"Parameter cluster is nil: can not be stored.";
                Log.Error(logChannel, $"Program terminated with Error: {errortxt}");
                return null;
            }

            try
            {
                // A node is looked up in the masters first and only then in the workers, so a name
                // present in both resolves to the master entry.
                var masters = cluster.GetSubTree("nodes.masters");
                var workers = cluster.GetSubTree("nodes.workers");
                var nodeValue = masters.Map[node];
                if (nodeValue == null)
                {
                    nodeValue = workers.Map[node];
                }
                if (nodeValue == null)
                {
                    Log.Error(logChannel, $"Can't find node {node} in clusterStorage.");
                    return null;
                }
                // The result is a fresh tree holding just one entry, keyed by the node name, with
                // the value that was found.
                var nodeTree = new KubeOps.Commons.Fio.Tree();
                nodeTree.Map[node] = nodeValue;
                return nodeTree;
            }
            catch
            {
                // Any exception from the subtree lookups or the indexers ends up here and is
                // reported as a missing node with a null result.
                string errortxt = $"There is no node '{node}' in the cluster '{clusterName}'.";
                Log.Error(logChannel, $"Program terminated with Error: {errortxt}");

                return null;
            }
        }

        /// <summary>
        /// A null cluster or an empty name is logged, and the method returns without writing. Write
        /// errors are logged but not rethrown, so callers get no signal of failure.
        /// </summary>
        public void SetClusterByName(string clusterName, ITree cluster)
        {
            if (cluster == null)
            {
                string errortxt = $"Parameter cluster is nil: can not be stored.";
                Log.Error(logChannel, $"Program terminated with Error: {errortxt}");
                return;
            }
            if (String.IsNullOrEmpty(clusterName))
            {
                string errortxt = $"Parameter clusterName is empty.";
                Log.Error(logChannel, $"Program terminated with Error: {errortxt}");
                return;
            }
            // The cluster folder is created on demand, so this method also stores a cluster that
            // has no folder yet.
            string pathToCluster = Path.Combine(limaroot, clusterName);
            if (!Directory.Exists(pathToCluster)) {
                Directory.CreateDirectory(pathToCluster);
            }
            try
            {
                var writer = new KubeOps.Commons.Fio.Writer(cluster);
                writer.Write(
                    Path.Combine(pathToCluster, "clusterStorage.yaml"),
                    cluster,
                    "yaml"
                );
            }
            catch (Exception ex)
            {
                string errortxt = $"{ex.Message}";
                Log.Error(logChannel, $"Program terminated with Error: {errortxt}");
            }
        }
        /// <summary>
        /// Returns the distinct first parts of the keys under nodes.masters, cut at the last dot;
        /// for keys m1.user, m1.ip and m2.user it returns m1 and m2. Returns null when the cluster
        /// file is missing.
        /// </summary>
        public string[] GetAllMastersInCluster(string clusterName)
        {
            var cluster = GetClusterByName(clusterName);
            if (cluster == null)
            {
                string errortxt = $"Parameter cluster is nil: can not be stored.";
                Log.Error(logChannel, $"Program terminated with Error: {errortxt}");
                return null;
            }

            var clusterMasters = cluster.GetSubTreeList("nodes.masters");
            var keys = cluster.GetSubTree("nodes.masters").GetAllKeys();
            var masters = new List<string>();
            foreach (var key in keys)
            {
                // Each key is expected to contain a dot. Without one, LastIndexOf gives -1 and
                // Substring throws, and nothing here catches that.
                int lastIndex = key.LastIndexOf('.');
                string truncPart = key.Substring(0, lastIndex);
                masters.Add(truncPart);
            }
            return masters.Distinct().ToArray();
        }
        /// <summary>
        /// Writes only the config subtree through the Fio writer to
        /// KUBEOPSROOT/lima/ansible/vars.yaml, the same target renewCert uses. Any exception,
        /// including the null argument Path.Combine gets when KUBEOPSROOT is unset, is logged and
        /// returns false.
        /// </summary>
        public bool WriteVarsYaml(ITree clusterStorage)
        {
            try
            {
                ITree? varsTree = clusterStorage.GetSubTree("config");
                var file = new KubeOps.Commons.Fio.File();
                file.Tree = varsTree;

                string writeFilePath = Path.Combine(Environment.GetEnvironmentVariable("KUBEOPSROOT"), "lima", "ansible", "vars.yaml");

                file.Writer.Write(writeFilePath);

                return true;
            }
            catch (Exception ex)
            {
                Log.Error(logChannel, ex.Message);
                return false;
            }
        }
    }
}
