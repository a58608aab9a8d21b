using Kubeops.Lima.Lib.Models.Lima.Storage;
using KubeOps.Commons.Fio;
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Logging;
using Newtonsoft.Json.Linq;
using YamlDotNet.Serialization;

namespace Kubeops.Lima.Lib;


/// <summary>
/// class of delete methods
/// </summary>
internal class Delete
{
    private LoggingManager Log;
    private const string logChannel = "lima";

    public Delete(LoggingManager Log)
    {
        this.Log = Log;
    }
   
    /// <summary>
    /// Method to remove a node from a cluster.
    /// </summary>
    /// <remarks>This method deletes a specified node from the given cluster. It first ensures that the cluster
    /// exists and is properly configured. If the node or cluster is not found, or if the node is the cluster master,
    /// the method will log an error and return an appropriate status code.</remarks>
    /// <param name="clusterName">The name of the cluster from which the node should be removed.</param>
    /// <param name="node">The name of the node to remove.</param>
    /// <returns>An integer status code indicating the outcome of the operation: <list type="bullet"> <item><description>0:
    /// Success.</description></item> <item><description>1: Cluster not found.</description></item>
    /// <item><description>1: Node not found in the cluster.</description></item> <item><description>1: Cannot delete the
    /// cluster master node.</description></item> <item><description>1: General error occurred (e.g., missing cluster
    /// configuration).</description></item> </list></returns>
    public int Node(string clusterName, string node)
    {
        // Each failed lookup below returns 1 before anything on disk is touched; the ansible work
        // directories are only wiped after the node and master checks pass.
        StorageManager sm = new StorageManager(Log);
        ITree cluster = new KubeOps.Commons.Fio.Tree();
        try
        {
            cluster = sm.GetClusterByName(clusterName);
        }
        catch (Exception)
        {
            Log.Error(logChannel, "Cluster " + clusterName + " not found!");
            return 1;
        }
        IList<string> keys = new List<string>();
        try
        {
            keys = cluster.GetAllKeys();
        }
        catch
        {
            Log.Error(logChannel, "Cluster " + clusterName + " not found!");
            return 1;
        }
        // This is a substring match, so any key containing "nodes" counts as proof that the
        // cluster has a node section.
        var nodeKey = keys.FirstOrDefault(s => s.Contains("nodes"));
        if (nodeKey == null)
        {
            Log.Error(logChannel, "Cluster " + clusterName + " not found!");
            return 1;
        }
        var nodeM = cluster.GetSubTree("nodes.masters");
        // A cluster without workers stores nodes.workers as null.
        var nodeW = cluster.GetElement("nodes.workers") is Newtonsoft.Json.Linq.JObject ? cluster.GetSubTree("nodes.workers") : new KubeOps.Commons.Fio.Tree();
        bool isWorker = false;
        // The masters map is checked first; only when the node is absent there is it treated as a
        // worker, which decides later whether masterIPs is also pruned.
        var targetNode = nodeM.Map[node];
        if (targetNode == null)
        {
            isWorker = true;
            targetNode = nodeW.Map[node];
            if (targetNode == null)
            {
                Log.Error(logChannel, "Can't delete nonexistent node " + node + ".");
                return 1;
            }
        }
        ITree? currentCluster = cluster;
        if (currentCluster == null)
        {
            Log.Error(logChannel, "Cluster " + clusterName + " was not found.");
            return 1;
        }
        string master = currentCluster.GetElement("config.clusterMaster");
        // The cluster master also drives the drain step in the inventory, so it can never be the
        // node being removed.
        if (node == master)
        {
            Log.Error(logChannel, "Can't delete the clustermaster " + master + ".");
            return 1;
        }
        // Both playbook directories are recreated empty so that vars.yaml and inventory.yaml from
        // an earlier run cannot leak into this one.
        string path = Path.Combine(sm.limaroot, "ansible");
        if (Directory.Exists(path))
        {
            Directory.Delete(path, true);
        }
        Directory.CreateDirectory(path);
        path = Path.Combine(sm.limaroot, "ansibleRun");
        if (Directory.Exists(path))
        {
            Directory.Delete(path, true);
        }
        Directory.CreateDirectory(path);
        IDeserializer deserializer = new DeserializerBuilder().Build();
        string clusterDir = Path.Combine(sm.limaroot, clusterName);
        if (!Directory.Exists(clusterDir))
        {
            Log.Error(logChannel, "Cluster " + clusterName + " does not exist");
            return 1;
        }
        string filePath = Path.Combine(clusterDir, "clusterStorage.yaml");
        if (!System.IO.File.Exists(filePath))
        {
            Log.Error(logChannel, "clusterStorage.yaml does not exist.");
            return 1;
        }
        ClusterStorageModel clusterStorageModel = new ClusterStorageModel();

        try
        {
            using (StreamReader reader = new StreamReader(filePath))
            {
                clusterStorageModel = deserializer.Deserialize<ClusterStorageModel>(reader);
            }
        }
        catch (Exception ex)
        {
            Log.Error(logChannel, $"Error parsing file {filePath} - {ex.Message}");
            return 1;
        }
        // vars.yaml must exist before the inventory and the container run, since the playbook
        // reads both files from these directories.
        if (!generateDeleteVars(clusterStorageModel))
        {
            Log.Error(logChannel, "Can't create vars.yaml.");
            return 1;
        }
        sm.GetNodeValues(clusterName, node);
        if (!WriteInventoryYamlForDelete(node, clusterStorageModel, targetNode))
        {
            Log.Error(logChannel, "Can't create inventory.yaml.");
            return 1;
        }
        ContainerManager cm;
        cm = new ContainerManager(Log);
        string? argMasterUser = clusterStorageModel.config.masterUser;
        string registry = clusterStorageModel.config.registry;
        string? logLevel = clusterStorageModel.config.logLevel;
        try
        {
            if (!cm.RunAnsible(logLevel, argMasterUser, registry))
            {
                Log.Error(logChannel, "Error running ansible.");
                return 1;
            }
        }
        catch (Exception ex)
        {
            Log.Error(logChannel, ex.Message);
            return 1;
        }
        // The storage file is read again after the playbook instead of reusing the model parsed
        // before it, so the removal is applied to the file as it stands after the run.
        IFile fioFile = new KubeOps.Commons.Fio.File();
        fioFile.Reader.Read(filePath);

        Helper h = new Helper( Log);
        clusterStorageModel = new ClusterStorageModel();
        clusterStorageModel = h.FioFileToModel<ClusterStorageModel>(fioFile);
        // The stored description only changes after RunAnsible succeeded; any failure above
        // returns 1 and leaves the file as it was.
        if (isWorker)
        {
            clusterStorageModel.nodes.workers.Remove(node);
        }
        else
        {
            clusterStorageModel.config.masterIPs.Remove(node);
            clusterStorageModel.nodes.masters.Remove(node);
        }
        IFile fioStorage = h.ModelToFioFile(clusterStorageModel);
        // The file is written first and the storage manager's in-memory tree second, so both hold
        // the same reduced node lists.
        fioStorage.Writer.Write(Path.Combine(sm.limaroot, clusterName, "clusterStorage.yaml"));
        sm.SetClusterByName(clusterName, fioStorage.Tree);
        return 0;
    }

    /// <summary>
    /// Writes the inventory.yaml to be used by the ansible playbook to delete a node.
    /// </summary>
    /// <param name="node">The node in question.</param>
    /// <param name="clusterStorageModel">The ClusterStorageModel of the node's cluster.</param>
    /// <param name="targetNode">The node as jtoken, to determine if the node is a worker or a master.</param>
    private bool WriteInventoryYamlForDelete(string node, ClusterStorageModel clusterStorageModel, JToken targetNode)
    {
        // The inventory has two groups: drainMaster holds the cluster master with the config
        // credentials, and deleteNode holds the target with its own credentials.
        InventoryModel inventory = new InventoryModel
        {
            all = new allModel
            {
                children = new ChildrenModel
                {
                    deleteNode = new Dictionary<string, Dictionary<string, HostsModel>>(),
                    drainMaster = new Dictionary<string, Dictionary<string, HostsModel>>()
                }
            }
        };
        try
        {
            string? clusterMaster = clusterStorageModel.config.clusterMaster;
            string? clusterMasterPW = clusterStorageModel.config.masterPassword;
            string? clusterMasterUSER = clusterStorageModel.config.masterUser;
            Dictionary<string, HostsModel> masterHosts = new Dictionary<string, HostsModel>();
            HostsModel masterHostsModel = new HostsModel();
            masterHostsModel.ansible_password = clusterMasterPW;
            masterHostsModel.ansible_user = clusterMasterUSER;
            masterHosts.Add(clusterMaster, masterHostsModel);
            inventory.all.children.drainMaster.Add("hosts", masterHosts);
            
            Dictionary<string, HostsModel> hosts = new Dictionary<string, HostsModel>();
            HostsModel hostsModel = new HostsModel();
            // A missing password becomes an empty string and a missing user becomes "root", so the
            // hosts entry always has both fields set.
            string? pw = targetNode.Value<string>("password");
            if (pw == null)
            {
                Log.Info(logChannel, "No ansible password set.");
                hostsModel.ansible_password = string.Empty;
            }
            else
            {
                hostsModel.ansible_password = pw;
            }
            string? user = targetNode.Value<string>("user");
            if (user == null)
            {
                Log.Info(logChannel, "Ansible user set by default: root.");
                hostsModel.ansible_user = "root";
            }
            else
            {
                hostsModel.ansible_user = user;
            }
            hosts.Add(node, hostsModel);
            inventory.all.children.deleteNode.Add("hosts", hosts);
            Helper h = new Helper(Log);
            // The path is built from KUBEOPSROOT plus "lima", not from the storage manager's root,
            // so both must point to the same place for the playbook to find this file.
            string? kubeopsRoot = Environment.GetEnvironmentVariable("KUBEOPSROOT");
            if (string.IsNullOrEmpty(kubeopsRoot))
            {
                string error = "Environment variable KUBEOPSROOT not set. Please set it manually.";
                Log.Error(logChannel,"Program terminated with Error: " + error);
                // This exception is caught below and turned into a false return, so the caller
                // only sees the logged message.
                throw new Exception(error);
            }
            string inventoryPath = System.IO.Path.Combine(kubeopsRoot, "lima", "ansibleRun", "inventory.yaml");
            IFile fileInventory = h.ModelToFioFile(inventory);
            fileInventory.Writer.Write(inventoryPath, fileInventory.Tree);
        }
        catch (Exception ep)
        {
            Log.Error(logChannel, ep.Message);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Takes the config part of clusterStorageModel and write it to vars.yaml to be used by the ansible playbook.
    /// </summary>
    /// <param name="clusterStorageModel">The ClusterStorageModel to be used.</param>
    private bool generateDeleteVars(ClusterStorageModel clusterStorageModel)
    {

        VarsModel varsModel = new VarsModel();
        // The config section is used as the vars model as it is, so every config field, including
        // the master password, ends up in vars.yaml.
        varsModel = clusterStorageModel.config;
        
        Helper h = new Helper( Log);
        IFile file = h.ModelToFioFile(varsModel);
 
        // Unlike in the inventory writer, this exception is not caught here and reaches Node,
        // which does not catch it either.
        string? kubeopsRoot = Environment.GetEnvironmentVariable("KUBEOPSROOT");
        if (string.IsNullOrEmpty(kubeopsRoot))
        {
            string error = "Environment variable KUBEOPSROOT not set. Please set it manually.";
            Log.Error(logChannel,"Program terminated with Error: " + error);
            throw new Exception(error);
        }
        string path = System.IO.Path.Combine(kubeopsRoot, "lima", "ansible", "vars.yaml");
        file.Writer.Write(path, file.Tree);
        return true;
    }

}
