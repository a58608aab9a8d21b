/*
 * Changes settings of a stored cluster: it toggles audit logging, switches the container runtime,
 * or sets a single config key. The audit-log and runtime paths follow the same sequence. They wipe
 * and recreate the ansible and ansibleRun folders under the storage root, then load the cluster
 * tree from StorageManager and also deserialize clusterStorage.yaml into a typed model. The model
 * feeds vars.yaml (in ansible) and inventory.yaml (in ansibleRun), written through
 * Helper.ModelToFioFile, and then Ansible runs through ContainerManager. The changed value goes
 * into the tree and is saved with SetClusterByName at the end; Config skips files and Ansible and
 * only updates and saves the tree.
 */
using System.Runtime.InteropServices;
using Kubeops.Lima.Lib.Models.Lima.Storage;
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Interface.Logging;
using YamlDotNet.Serialization;

namespace Kubeops.Lima.Lib;

/// <summary>
/// Instances hold only the logger; each public method builds its own StorageManager, so calls share
/// no other state.
/// </summary>
internal class Change
{
    /// <summary>
    /// Channel name passed with every log message written by this class.
    /// </summary>
    private const string logChannel = "lima";
    private ILogging Log;

    public Change(ILogging Log)
    {
        this.Log = Log;
    }

    /// <summary>
    /// Returns 0 after Ansible succeeds and the tree is saved. It returns 1 on a missing cluster,
    /// an unreadable or unchanged flag, a vars failure or an Ansible failure, and -1 when
    /// clusterStorage.yaml cannot be parsed. The folder wipe runs before the cluster lookup, so
    /// even a failed call leaves both folders empty.
    /// </summary>
    public int Auditlog(string clusterName, bool auditLog)
    {
        var storageManager = new StorageManager(Log);
        var pathToAnsiblefolder = Path.Combine(storageManager.limaroot, "ansible");
        var pathToAnsibleRunfolder = Path.Combine(storageManager.limaroot, "ansibleRun");
        // Recursive delete then recreate means no vars or inventory file from an earlier run is
        // left behind in either folder.
        if (Directory.Exists(pathToAnsiblefolder)) Directory.Delete(pathToAnsiblefolder, true);
        Directory.CreateDirectory(pathToAnsiblefolder);
        if (Directory.Exists(pathToAnsibleRunfolder)) Directory.Delete(pathToAnsibleRunfolder, true);
        Directory.CreateDirectory(pathToAnsibleRunfolder);

        // The tree is what gets read for config values and saved back at the end; the typed model
        // below is read separately from the yaml file.
        var clusterTree = storageManager.GetClusterByName(clusterName);
        if (clusterTree == null)
        {
            Log.Error(logChannel, "Cluster " + clusterName + " was not found.");
            return 1;
        }

        // The typed model is used only to build vars.yaml and inventory.yaml; changes made to the
        // tree are not reflected in it.
        var clusterStorage = new ClusterStorageModel();
        var path = Path.Combine(storageManager.limaroot, clusterName, "clusterStorage.yaml");
        var deserializer = new DeserializerBuilder().Build();
        try
        {
            using (var reader = new StreamReader(path))
            {
                clusterStorage = deserializer.Deserialize<ClusterStorageModel>(reader);
            }
        }
        catch (Exception)
        {
            Log.Error(logChannel, "Error at parsing file given file " + path + ".");
            return -1;
        }

        //change AuditLog
        if (!bool.TryParse((string)clusterTree.GetElement("config.auditLog"), out var auditLogArgBool))
        {
            Log.Error(logChannel, "Can't get auditLog from clusterStorage.yaml.");
            return 1;
        }

        // Asking for the state already stored returns 1, not 0, so callers see the request as not
        // carried out.
        if (auditLog == auditLogArgBool)
        {
            Log.Warning(logChannel, $"AuditLog already set to {auditLogArgBool} in clusterStorage.yaml, nothing to change!");
            return 1;
        }

        // The tree is only written back through SetClusterByName after Ansible succeeds, so any
        // failure below leaves the saved flag as it was.
        clusterTree.SetElement("config.auditLog", auditLog);
        //generate vars.yaml
        if (!generateAuditLogVars(clusterStorage, storageManager, auditLog))
        {
            Log.Error(logChannel, "Can't create vars.yaml.");
            return 1;
        }

        //generate inventory.yaml in Ansible folder
        var inventoryModel = genInventoryYamlForAuditLog(clusterStorage, storageManager, auditLog);
        var helper = new Helper(Log);
        var file = helper.ModelToFioFile(inventoryModel);
        var inventoryPath = Path.Combine(pathToAnsibleRunfolder, "inventory.yaml");
        file.Writer.Write(inventoryPath, file.Tree);
        Log.Info(logChannel, "inventory.yaml written to " + inventoryPath);

        //run ansible
        var containerManager = new ContainerManager(Log);
        // Ansible parameters come from the tree, not from the parsed model used for the files.
        string masterUser = clusterTree.GetElement("config.masterUser");
        string registry = clusterTree.GetElement("config.registry");
        string logLevel = clusterTree.GetElement("config.logLevel");
        try
        {
            if (!containerManager.RunAnsible(logLevel, masterUser, registry))
            {
                Log.Error(logChannel, "Error running ansible.");
                return 1;
            }
        }
        catch (Exception e)
        {
            Log.Error(logChannel, e.Message);
            return 1;
        }

        // Reached only after Ansible reported success, so the stored flag matches what was
        // applied.
        storageManager.SetClusterByName(clusterName, clusterTree);
        return 0;
    }

    /// <summary>
    /// The key is prefixed with "config.", so only entries under config are touched; an unknown key
    /// is added rather than rejected. Values are stored as strings, e.g. key "auditLog", value
    /// "true" sets config.auditLog to "true", which Auditlog later parses. Returns 0 when the value
    /// changed, was already equal, or was added; returns 1 on a missing cluster or a save failure.
    /// </summary>
    public int Config(string clusterName, string key, string value)
    {
        var returncode = 1;
        var storageManager = new StorageManager(Log);

        var clusterTree = storageManager.GetClusterByName(clusterName);
        if (clusterTree == null)
        {
            Log.Error(logChannel, "Cluster " + clusterName + " was not found.");
            return returncode;
        }

        var configKey = "config." + key;
        if (clusterTree.GetAllKeys().Contains(configKey))
        {
            if ((string)clusterTree.GetElement(configKey) != value)
            {
                clusterTree.SetElement(configKey, value);
                Log.Info(logChannel, $"Changing config parameter {key}={value}.");
                returncode = 0;
            }
            else
            {
                Log.Info(logChannel, $"Config parameter is already set to {key}={value}.");
                returncode = 0;
            }
        }
        else
        {
            clusterTree.SetElement(configKey, value);
            Log.Info(logChannel, $"Change config parameter {key}={value}.");
            returncode = 0;
        }

        // The tree is saved even when nothing changed, and a save failure overrides the earlier 0
        // with 1.
        try
        {
            storageManager.SetClusterByName(clusterName, clusterTree);
            Log.Info(logChannel, "Saved cluster storage for " + clusterName + ".");
        }
        catch (Exception e)
        {
            Log.Error(logChannel, $"Error saving cluster storage for {clusterName} - " + e.Message);
            returncode = 1;
        }

        return returncode;
    }

    /// <summary>
    /// Builds an inventory with exactly one group: auditLogClustermaster when enabling and
    /// disableAuditLog when disabling. Each entry of nodes.masters becomes a host keyed by its
    /// name, with user, password and system CPU and memory copied.
    /// </summary>
    private InventoryModel genInventoryYamlForAuditLog(ClusterStorageModel clusterstoragemodel, StorageManager storageManager, bool auditlog)
    {
        var Inventorymodel = new InventoryModel();
        Inventorymodel.all = new allModel();
        Inventorymodel.all.children = new ChildrenModel();
        if (auditlog)
            Inventorymodel.all.children.auditLogClustermaster = new Dictionary<string, Dictionary<string, HostsModel>>();
        else
            Inventorymodel.all.children.disableAuditLog = new Dictionary<string, Dictionary<string, HostsModel>>();

        var hosts = new Dictionary<string, HostsModel>();
        // Masters are listed only when config.masterIPs is non-empty; otherwise the group stays an
        // empty dictionary with no "hosts" entry.
        if (clusterstoragemodel.config.masterIPs.Count != 0)
        {
            foreach (var itMaster in clusterstoragemodel.nodes.masters)
            {
                var master = new HostsModel();
                master.ansible_user = itMaster.Value.user;
                master.ansible_systemCpu = itMaster.Value.systemCpu;
                master.ansible_systemMemory = itMaster.Value.systemMemory;
                master.ansible_password = itMaster.Value.password;
                hosts.Add(itMaster.Key, master);
            }

            if (auditlog)
                Inventorymodel.all.children.auditLogClustermaster.Add("hosts", hosts);
            else
                Inventorymodel.all.children.disableAuditLog.Add("hosts", hosts);
        }

        return Inventorymodel;
    }

    /// <summary>
    /// Writes vars.yaml into the ansible folder and returns true. It returns false without writing
    /// when auditLog, clusterMaster, masterUser or kubernetesVersion is missing from config.
    /// </summary>
    public bool generateAuditLogVars(ClusterStorageModel clusterStorage, StorageManager storageManager, bool auditLogArg)
    {
        var Varsmodel = new VarsModel();
        // debug and useInsecureRegistry fall back to false when absent.
        if (clusterStorage.config.debug != null)
            Varsmodel.debug = clusterStorage.config.debug;
        else
            Varsmodel.debug = false;
        if (clusterStorage.config.useInsecureRegistry != null)
            Varsmodel.useInsecureRegistry = clusterStorage.config.useInsecureRegistry;
        else
            Varsmodel.useInsecureRegistry = false;
        // The stored flag only has to be present; its value is ignored in favour of auditLogArg.
        var auditLog = clusterStorage.config.auditLog;
        if (auditLog == null)
        {
            Log.Error(logChannel, "Key auditlog not found in clusterStorage.");
            return false;
        }

        Varsmodel.auditLog = auditLogArg;
        var clustermaster = clusterStorage.config.clusterMaster;
        if (clustermaster != null)
            Varsmodel.clusterMaster = clustermaster;
        else
        {
            Log.Error(logChannel, "Key clustermaster not found in clusterStorage.");
            return false;
        }

        var masteruser = clusterStorage.config.masterUser;
        if (masteruser != null)
            Varsmodel.masterUser = masteruser;
        else
        {
            Log.Error(logChannel, "Key masteruser not found in clusterStorage");
            return false;
        }

        // Missing containerRuntime or sudo is only logged, and the VarsModel field is left unset.
        var containerRuntime = clusterStorage.config.containerRuntime;
        if (containerRuntime != null)
            Varsmodel.containerRuntime = containerRuntime;
        else
            Log.Info(logChannel, "No container runtime found. Assuming docker... \n");
        var sudo = clusterStorage.config.sudo;
        if (sudo != null)
            Varsmodel.sudo = sudo;
        else
            Log.Info(logChannel, "No container sudo value found. Assuming false... \n");
        var kubernetesVersion = clusterStorage.config.kubernetesVersion;
        if (kubernetesVersion != null)
            Varsmodel.kubernetesVersion = kubernetesVersion;
        else
        {
            Log.Error(logChannel, "Key masteruser not found in clusterStorage");
            return false;
        }

        // goPipePath is a fixed path; auditLogPath is copied as-is, even when null.
        Varsmodel.goPipePath = "/ansibleRun/goPipe";
        Varsmodel.auditLogPath = clusterStorage.config.auditLogPath;
        var helper = new Helper(Log);
        var file = helper.ModelToFioFile(Varsmodel);
        var path = Path.Combine(storageManager.limaroot, "ansible", "vars.yaml");
        file.Writer.Write(path, file.Tree);
        return true;
    }

    /// <summary>
    /// Returns 0 after Ansible succeeds. On platforms other than Linux, Ansible is skipped and 0 is
    /// still returned once the files are written.
    /// </summary>
    public int Runtime(string clusterName, string containerRuntime, int parallel)
    {
        // returnCode is never changed, so success always yields 0. It returns -1 when the cluster,
        // its Map or clusterStorage.yaml is unusable, and 1 when the runtime is unchanged or file
        // generation or Ansible fails.
        var returnCode = 0;
        var storageManager = new StorageManager(Log);
        var pathToAnsiblefolder = Path.Combine(storageManager.limaroot, "ansible");
        var pathToAnsibleRunfolder = Path.Combine(storageManager.limaroot, "ansibleRun");
        if (Directory.Exists(pathToAnsiblefolder)) Directory.Delete(pathToAnsiblefolder, true);
        Directory.CreateDirectory(pathToAnsiblefolder);
        if (Directory.Exists(pathToAnsibleRunfolder)) Directory.Delete(pathToAnsibleRunfolder, true);
        Directory.CreateDirectory(pathToAnsibleRunfolder);
        // Cluster lookup happens after the folders are wiped, so a missing cluster still leaves
        // both folders empty.
        var cluster = storageManager.GetClusterByName(clusterName);
        if (cluster == null || cluster.Map == null)
        {
            Log.Error(logChannel, "clusterStorage not found.");
            return -1;
        }

        var clusterStorage = new ClusterStorageModel();
        var path = Path.Combine(storageManager.limaroot, clusterName, "clusterStorage.yaml");
        var deserializer = new DeserializerBuilder().Build();
        try
        {
            using (var reader = new StreamReader(path))
            {
                clusterStorage = deserializer.Deserialize<ClusterStorageModel>(reader);
            }
        }
        catch (Exception)
        {
            Log.Error(logChannel, "Error at parsing file given file " + path + ".");
            return -1;
        }

        // string.Equals here is ordinal and case-sensitive, so "Containerd" against a stored
        // "containerd" counts as a change.
        if (string.Equals(clusterStorage.config.containerRuntime, containerRuntime))
        {
            Log.Error(logChannel, "Runtime already running on cluster.");
            return 1;
        }

        var helper = new Helper(Log);

        var varsModel = new VarsModel();
        try
        {
            // varsModel is kept after writing because its logLevel, masterUser and registry are
            // passed to RunAnsible.
            varsModel = generateRuntimeVars(clusterStorage, parallel, containerRuntime);
            var file = helper.ModelToFioFile(varsModel);
            var varsPath = Path.Combine(storageManager.limaroot, "ansible", "vars.yaml");
            file.Writer.Write(varsPath, file.Tree);
        }
        catch (Exception e)
        {
            Log.Error(logChannel, "Error in generateRuntimeVars() call " + e.Message);
            return 1;
        }

        var inventoryModel = new InventoryModel();
        try
        {
            inventoryModel = generateRuntimeInventory(clusterStorage);
            var file = helper.ModelToFioFile(inventoryModel);
            var inventoryPath = Path.Combine(pathToAnsibleRunfolder, "inventory.yaml");
            // inventory.yaml is written with an extra "yaml" argument to the writer, unlike
            // vars.yaml.
            file.Writer.Write(inventoryPath, file.Tree, "yaml");
        }
        catch (Exception e)
        {
            Log.Error(logChannel, "Error in generateRuntimeInventory() call " + e.Message);
            return 1;
        }

        // The new runtime is saved on both branches, so on other platforms the store records it
        // without Ansible having touched the nodes.
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            try
            {
                var containerManager = new ContainerManager(Log);
                if (!containerManager.RunAnsible(varsModel.logLevel, varsModel.masterUser, varsModel.registry))
                {
                    Log.Error(logChannel, "Error, cluster could not be created!");
                    return 1;
                }
            }
            catch (Exception e)
            {
                Log.Error(logChannel, "Error in container Manager " + e.Message);
                return 1;
            }

        // Only reached after Ansible succeeded or was skipped, so a failed run leaves the stored
        // runtime unchanged.
        cluster.SetElement("config.containerRuntime", containerRuntime);
        storageManager.SetClusterByName(clusterName, cluster);
        return returnCode;
    }

    /// <summary>
    /// flagSerial is the parallel argument from Runtime; values below 1 become 1 (0 gives 1, 5
    /// stays 5). containerRuntime holds the current runtime, defaulting to "containerd", and
    /// newContainerRuntime holds the requested one.
    /// </summary>
    public VarsModel generateRuntimeVars(ClusterStorageModel storage, int flagSerial, string containerRuntime)
    {
        var Varsmodel = new VarsModel();
        if (storage.config.debug != null)
            Varsmodel.debug = storage.config.debug;
        else
            Varsmodel.debug = false;
        if (storage.config.useInsecureRegistry != null)
            Varsmodel.useInsecureRegistry = storage.config.useInsecureRegistry;
        else
            Varsmodel.useInsecureRegistry = false;
        if (flagSerial < 1)
        {
            Varsmodel.serialVal = 1;
            Log.Error(logChannel, "Value of serial below 1, set by default: 1 ");
        }
        else
        {
            Varsmodel.serialVal = flagSerial;
        }

        // clusterMaster, logLevel and registry default to empty strings so RunAnsible receives
        // non-null text; masterUser gets no default and may stay null.
        var clustermaster = string.Empty;
        if (storage.config.clusterMaster != null) clustermaster = storage.config.clusterMaster;
        Varsmodel.clusterMaster = clustermaster;
        if (storage.config.masterUser != null) Varsmodel.masterUser = storage.config.masterUser;
        var containerRuntimeVar = storage.config.containerRuntime;
        if (containerRuntimeVar == null)
        {
            Log.Error(logChannel, "No container runtime found. Assuming containerd...");
            containerRuntimeVar = "containerd";
        }

        Varsmodel.containerRuntime = containerRuntimeVar;
        Varsmodel.newContainerRuntime = containerRuntime;
        var logLevel = string.Empty;
        if (storage.config.logLevel != null) logLevel = storage.config.logLevel;
        Varsmodel.logLevel = logLevel;

        var registry = string.Empty;
        if (storage.config.registry != null) registry = storage.config.registry;
        Varsmodel.registry = registry;
        // sudo and kubernetesVersion are copied as-is, including null, unlike
        // generateAuditLogVars, which rejects a missing kubernetesVersion.
        Varsmodel.sudo = storage.config.sudo;
        Varsmodel.goPipePath = "/ansibleRun/goPipe";
        Varsmodel.kubernetesVersion = storage.config.kubernetesVersion;
        return Varsmodel;
    }

    /// <summary>
    /// Builds up to three groups. runtimeClustermaster holds the one host named by
    /// config.clusterMaster, with config.masterUser as its user. runtimeMasters holds the other
    /// masters, and runtimeWorkers holds every worker. Every host gets config.masterPassword as its
    /// password, and node hosts take their user from their own entry.
    /// </summary>
    public InventoryModel generateRuntimeInventory(ClusterStorageModel clusterStorage)
    {
        //init
        var Inventorymodel = new InventoryModel();
        Inventorymodel.all = new allModel();
        Inventorymodel.all.children = new ChildrenModel();
        Inventorymodel.all.children.runtimeClustermaster = new Dictionary<string, Dictionary<string, HostsModel>>();
        var clustermasterHosts = new Dictionary<string, HostsModel>();
        var clustermaster = string.Empty;
        if (clusterStorage.config.clusterMaster != null)
        {
            clustermaster = clusterStorage.config.clusterMaster;
        }
        else
        {
            Log.Error(logChannel, "Clustermaster not found in clusterStorage");
            // A missing clusterMaster returns an inventory with no all section, and Runtime still
            // writes it to inventory.yaml.
            return new InventoryModel();
        }
        var enc_clustermasterpassword = string.Empty;
        if (clusterStorage.config.masterPassword != null) enc_clustermasterpassword = clusterStorage.config.masterPassword;
        var clustermasteruser = string.Empty;
        if (clusterStorage.config.masterUser != null) clustermasteruser = clusterStorage.config.masterUser;

        var clustermasterHost = new HostsModel();
        clustermasterHost.ansible_password = enc_clustermasterpassword;
        clustermasterHost.ansible_user = clustermasteruser;
        clustermasterHosts.Add(clustermaster, clustermasterHost);
        Inventorymodel.all.children.runtimeClustermaster.Add("hosts", clustermasterHosts);

        //Add Masters
        if (clusterStorage.nodes.masters != null)
            if (clusterStorage.nodes.masters.Count > 1)
            {
                Inventorymodel.all.children.runtimeMasters = new Dictionary<string, Dictionary<string, HostsModel>>();
                var masters = new Dictionary<string, HostsModel>();
                foreach (var mastersIterator in clusterStorage.nodes.masters)
                    if (mastersIterator.Key != clustermaster)
                    {
                        //init
                        var host = new HostsModel();
                        var user = string.Empty;
                        // The lookup by the current key returns the same entry as
                        // mastersIterator.Value.
                        clusterStorage.nodes.masters.TryGetValue(mastersIterator.Key, out var master);
                        if (master.user != null) user = master.user;
                        host.ansible_user = user;
                        //is master
                        var enc_masterpassword = string.Empty;
                        if (clusterStorage.config.masterPassword != null)
                            enc_masterpassword = clusterStorage.config.masterPassword;
                        host.ansible_password = enc_masterpassword;
                        masters.Add(mastersIterator.Key.ToString(), host);
                    }

                Inventorymodel.all.children.runtimeMasters.Add("hosts", masters);
            }

        //Add Workers
        if (clusterStorage.nodes.workers != null)
        {
            Inventorymodel.all.children.runtimeWorkers = new Dictionary<string, Dictionary<string, HostsModel>>();
            var workers = new Dictionary<string, HostsModel>();

            foreach (var workersIterator in clusterStorage.nodes.workers)
            {
                //init
                var host = new HostsModel();
                var user = string.Empty;
                clusterStorage.nodes.workers.TryGetValue(workersIterator.Key, out var worker);
                if (worker.user != null) user = worker.user;
                host.ansible_user = user;
                //is worker
                var enc_masterpassword = string.Empty;
                if (clusterStorage.config.masterPassword != null)
                    enc_masterpassword = clusterStorage.config.masterPassword;
                host.ansible_password = enc_masterpassword;
                workers.Add(workersIterator.Key.ToString(), host);
            }

            Inventorymodel.all.children.runtimeWorkers.Add("hosts", workers);
        }


        return Inventorymodel;
    }
}
