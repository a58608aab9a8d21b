/*
 * Reads and writes cluster state kept as clusterStorage.yaml files under limaroot/<clusterName>,
 * using the fio Tree and Reader/Writer types. GetClusterByName is the common loader: GetNodeValues
 * and GetAllMastersInCluster build on it, and SetClusterByName writes a tree back to the same
 * path. The roots come from SetKubeOpsRoot at construction, and kosiroot is derived from
 * kubeopsroot. Failures are logged and reported as null, false or a silent return rather than
 * thrown; WriteVarsYaml instead writes the cluster's config section to the Ansible vars file.
 */
using YamlDotNet.Serialization.NamingConventions;
using Newtonsoft;
using Newtonsoft.Json.Linq;
using KubeOps.Commons.Interface.Logging;
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Fio;
using Kubeops.DralaVio.Lib.Interfaces;
using Kubeops.DralaVio.Lib;

namespace Kubeops.DralaVio.Lib;

public class StorageManager : IStorageManager
{
    #region Data

    private ILogging Log;
    private const string logChannel = "file";

    public string kubeopsroot { get; private set; }
    public string limaroot { get; private set; }
    public string kosiroot { get; private set; }

    #endregion

    #region Methods

    public StorageManager(ILogging loggingmanager)
    {
        Log = loggingmanager;
        (kubeopsroot, limaroot) = SetKubeOpsRoot.SetKubeopsroot();

        // kosiroot is always the "kosi" folder directly under kubeopsroot.
        kosiroot = Path.Combine(kubeopsroot, "kosi");
    }

    /// <summary>
    /// Returns true when no directory for clusterName exists yet, meaning the name is free to use.
    /// It returns false, after logging, when a directory of that name already exists.
    /// </summary>
    public bool CheckCluster(string clusterName)
    {
        if (Directory.Exists(Path.Combine(limaroot, clusterName)))
        {
            string err = "cluster " + clusterName + " already exists";
            Log.Error(logChannel, "Programm terminated with Error: " + err);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns null when the cluster has no clusterStorage.yaml. Otherwise it returns the whole
    /// file parsed into a fresh Tree.
    /// </summary>
    public ITree GetClusterByName(string clusterName)
    {
        string clusterStorage = Path.Combine(limaroot, clusterName, "clusterStorage.yaml");
        if (!System.IO.File.Exists(clusterStorage))
        {
            string err = "File '" + clusterStorage + "' does not exist";
            Log.Error(logChannel, "Programm terminated with Error: " + err);
            return null;
        }

        IReader reader = new Reader(new Tree());
        return reader.Read(clusterStorage);
    }

    /// <summary>
    /// Searches masters first and workers second. It returns a new single-entry tree keyed by node,
    /// so the caller never holds a reference to the loaded cluster tree itself.
    /// </summary>
    public ITree? GetNodeValues(string clusterName, string node)
    {

        ITree? cluster = GetClusterByName(clusterName);
        if (cluster == null)
        {
            string err = "parameter cluster is nil: can not be stored";
            Log.Error(logChannel, "Programm terminated with Error: " + err);
            return null;
        }

        try
        {

            var masters = cluster.GetSubTree("nodes.masters");
            var workers = cluster.GetSubTree("nodes.workers");

            var nodeValue = masters.Map[node];
            // if it was not a master then try it with workers
            if (nodeValue == null)
            {
                nodeValue = workers.Map[node];
                // if it was not a worker either then the name is false
                if (nodeValue == null)
                {
                    Log.Error(logChannel, "Can't find node " + node + " in cluster storage");
                    return null;
                }
            }
            ITree subTree = new Tree();
            subTree.Map[node] = nodeValue;
            return subTree;
        }
        catch
        {
            string err = $"There is no node '{node}' in the cluster '{clusterName}'";
            Log.Error(logChannel, "Programm terminated with Error: " + err);
            return null;
        }
    }

    /// <summary>
    /// Returns without writing, after logging, when cluster is null or clusterName is empty. It
    /// creates the cluster directory when needed and overwrites any existing file.
    /// </summary>
    public void SetClusterByName(string clusterName, ITree cluster)
    {
        if (cluster == null)
        {
            string err = "parameter cluster is nil: can not be stored";
            Log.Error(logChannel, "Programm terminated with Error: " + err);
            return;
        }
        if (String.IsNullOrEmpty(clusterName))
        {
            string err = "parameter clusterName is empty";
            Log.Error(logChannel, "Programm terminated with Error: " + err);
            return;
        }
        string clusterPath = Path.Combine(limaroot, clusterName);
        if (!Directory.Exists(clusterPath))
        {
            Directory.CreateDirectory(clusterPath);
        }
        try
        {
            IWriter writer = new Writer(cluster);
            writer.Write(Path.Combine(clusterPath,"clusterStorage.yaml"), cluster, "yaml");
        }
        catch (Exception e)
        {
            string err = e.Message;
            Log.Error(logChannel, "Programm terminated with Error: " + err);
            return;
        }
    }

    /// <summary>
    /// Map keys come back as dotted paths, and the text before the last '.' is the master's name.
    /// For example, "master1.ip" and "master1.user" both become "master1", and Distinct leaves a
    /// single entry.
    /// </summary>
    public string[] GetAllMastersInCluster(string clusterName)
    {
        var cluster = GetClusterByName(clusterName);
        if (cluster == null)
        {
            string err = "parameter cluster is nil: can not be stored";
            Log.Error(logChannel, "Programm terminated with Error: " + err);
            return null;
        }
        cluster.GetSubTreeList("nodes.masters");
        IList<string> keylist = cluster.GetSubTree("nodes.masters").GetAllKeys();
        var masters = new List<String>();
        foreach (string o in keylist)
        {
            int lastIndex = o.LastIndexOf('.');
            string substringBeforeLastIndex = o.Substring(0, lastIndex);
            masters.Add(substringBeforeLastIndex);
        }
        return masters.Distinct().ToArray();
    }
    /// <summary>
    /// Writes only the "config" subtree. It returns false on any exception and true otherwise.
    /// </summary>
    public Boolean WriteVarsYaml(ITree clusterStorage)
    {
        try
        {
            Helper helper = new Helper(Log);
            var configTree = clusterStorage.GetSubTree("config");
            IFile fio = new KubeOps.Commons.Fio.File();
            fio.Tree = configTree;

            // The path is built from the KUBEOPSROOT environment variable, not from the
            // kubeopsroot property. If the variable is unset, Path.Combine throws, and the method
            // returns false.
            var varsYamlPath = Path.Combine(System.Environment.GetEnvironmentVariable("KUBEOPSROOT"), "lima", "ansible", "vars.yaml");
            fio.Writer.Write(varsYamlPath);
        }
        catch (Exception e)
        {
            Log.Error(logChannel, e.Message);
            return false;
        }
        return true;
    }
    #endregion
}
