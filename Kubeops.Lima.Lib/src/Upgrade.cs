/*
 * Upgrades a stored cluster to a chosen Kubernetes version, and lists the versions it could be
 * upgraded to. UpgradeApply clears and recreates the ansible and ansibleRun folders under the
 * storage root and loads clusterStorage.yaml. It then checks that the target package is present
 * locally and is neither a downgrade nor a jump of more than one step. After that it writes
 * vars.yaml, an images file and inventory.yaml, and runs Ansible through a container manager on
 * Linux. The Ansible result goes to printNodeStatusUpgrade, which writes the new version back to
 * clusterStorage.yaml only when no node failed. UpgradePlan reads the same storage and package
 * list and prints the packages that pass similar version checks as a table.
 */
using System.Runtime.CompilerServices;
using KubeOps.Commons.Fio;
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Logging;
using Kubeops.Lima.Lib.Models.Lima.Storage;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Runtime.InteropServices;
using YamlDotNet.Serialization;
using ConsoleTables;
using Kubeops.Lima.Lib.Models;
using Kubeops.Lima.Lib.Package;
using YamlDotNet.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Kubeops.Lima.Lib;

/// <summary>
/// Holds the logger and the remote list name. Both UpgradeApply and UpgradePlan hand these to
/// PackageManager, and UpgradeApply also hands them to Update.
/// </summary>
public class Upgrade
{
    /// <summary>
    /// Shared logger, also passed to StorageManager, PackageManager, Helper, Update and
    /// ContainerManager.
    /// </summary>
    LoggingManager Log;
    /// <summary>
    /// Channel name passed with every log message this class writes.
    /// </summary>
    private const string logChannel = "lima";
    /// <summary>
    /// Passed unchanged to PackageManager and Update; this class does not read it otherwise.
    /// </summary>
    public string remoteList;

    /// <summary>
    ///     Constructor needs 2 parameters.
    /// </summary>
    /// <param name="Log">Log option</param>
    public Upgrade(LoggingManager Log, string remoteList)
    {
        this.Log = Log;
        this.remoteList = remoteList;
    }
    /// <summary>
    /// Returns 0 when every node listed in clusterStorage.yaml reports success. Returns 1 when the
    /// cluster is not found, Ansible fails or throws, or any node fails. Returns -1 (retVal) for a
    /// parse error, no packages, a rejected version, a failed image list or inventory, or a host
    /// that is not Linux.
    /// </summary>
    public int UpgradeApply(string clusterName, string kubernetesVersion, int parallel)
	{
        int retVal = -1;

        var storage = new StorageManager(Log);

        // Both working folders are deleted with their contents and recreated on every run, so no
        // file from an earlier run is left behind. vars.yaml later goes into ansible and
        // inventory.yaml into ansibleRun.
        string ansibleRoot = Path.Combine(storage.limaroot, "ansible");
        string ansibleRun = Path.Combine(storage.limaroot, "ansibleRun");

        if (Directory.Exists(ansibleRoot))
        {
            Directory.Delete(ansibleRoot, true);
        }
        Directory.CreateDirectory(ansibleRoot);

        if (Directory.Exists(ansibleRun))
        {
            Directory.Delete(ansibleRun, true);
        }
        Directory.CreateDirectory(ansibleRun);

        ITree clusterStorageTree = new Tree();
        try
        {
            // A lookup that throws is reported as a missing cluster with code 1. The tree is used
            // for key checks, while the typed model is parsed separately from the file below.
            clusterStorageTree = storage.GetClusterByName(clusterName);
        }
        catch(Exception ex)
        {
            Log.Error(logChannel,"Cluster "+clusterName+" not found!");
            return 1;
        }

        IList<string> clusterKeys = new List<string>();
        try
        {
            // A failure to list the keys is reported the same way, with code 1.
            clusterKeys = clusterStorageTree.GetAllKeys();
        }
        catch
        {
            Log.Error(logChannel, "Cluster "+ clusterName + " not found!");
            return 1;
        }

        // Keys are dotted paths, as the config.* checks in generateUpgradeVars show. A cluster
        // whose keys contain no "nodes" segment is treated as not found.
        if (clusterKeys.FirstOrDefault(s => s.Contains("nodes")) == null)
	    {
            Log.Error(logChannel, "Cluster "+ clusterName + " not found!");
            return 1;
        }

        ClusterStorageModel clusterStor = new ClusterStorageModel();
        // This path is read into the typed model here and is also where addVersionIntoStorage
        // writes the new version after a fully successful run.
        string clusterStoragePath = System.IO.Path.Combine(storage.limaroot, clusterName, "clusterStorage.yaml");
        var deserializer = new DeserializerBuilder()
        .Build();
        try
        {
            using (StreamReader clusterReader = new StreamReader(clusterStoragePath))
            {
                // The deserializer uses YamlDotNet defaults, so a YAML key with no matching model
                // property also fails the parse. Any read or parse error gives -1.
                clusterStor = deserializer.Deserialize<ClusterStorageModel>(clusterReader);
            }
        }
        catch (Exception ex)
        {
            Log.Error(logChannel, "Error at parsing given file " + clusterStoragePath);
            return -1;
        }

        PackageManager packageManager = new PackageManager(Log, remoteList);
        // An empty filter is passed to List; an empty result ends the run with -1.
        List<Package.Package> list = packageManager.List("");
        if (list.Count() <= 0)
        {
             Log.Error(logChannel, "Failed to list available versions.");
             return retVal;
        }
        bool containsRightVersion = false;
        foreach (Package.Package pckg in list)
        {
            string pckgVersion = pckg.version;
            // A package counts only when its name contains "ubernetes", its version string equals
            // the target exactly, and its status is not remote. For example, target 1.24.5 matches
            // a non-remote package with version 1.24.5 but not a remote one with the same version.
            if (pckg.name.Contains("ubernetes") && kubernetesVersion == pckgVersion && pckg.status != PackageStatus.remote)
            {
                containsRightVersion = true;
            }
        }
        if (!containsRightVersion)
        {
             Log.Error(logChannel, "Failed to find local files of desired version.");
             return retVal;
        }

        // The stored config.kubernetesVersion is taken as the cluster's current version.
        string currentKubVersion = clusterStor.config.kubernetesVersion;
        Log.Info(logChannel, "Current Kubernetes version: "+currentKubVersion);
        Log.Info(logChannel, "Target Kubernetes version: "+kubernetesVersion);

        // Both versions are split on dots, and their second and third parts are compared as
        // numbers: 1.23.6 gives 23 and 6. A version with fewer than three parts throws
        // IndexOutOfRangeException here, and a non-numeric part throws FormatException in
        // int.Parse; this method handles neither.
        string currentMajor = currentKubVersion.Split(".")[1];//currentMajor
        string currentMinor = currentKubVersion.Split(".")[2];//currentMinor

        string targetMajor = kubernetesVersion.Split(".")[1];//desiredMajor
        string targetMinor = kubernetesVersion.Split(".")[2];//desiredMinor

        int differenceOfMajor = int.Parse(targetMajor) - int.Parse(currentMajor);

        // This is a substring test on the whole strings, so a current 1.24.5 with target 1.24.5
        // stops here as already up to date.
        if(currentKubVersion.Contains(kubernetesVersion))
        {
            Log.Error(logChannel, "Cluster is already up to date.");
            return retVal;
        }
        // The second part may move forward by at most one. 1.23.6 to 1.24.5 gives 24 - 23 = 1 and
        // passes, while 1.22.x to 1.24.x gives 2 and is rejected.
        if (differenceOfMajor > 1)
        {
            Log.Error(logChannel, "The kubernetes version differs by more than one version.");
            return retVal;
        }

        // Rejects a lower second part, or an equal second part with a lower third part. 1.24.5 to
        // 1.24.3 is refused, while 1.23.6 to 1.24.0 passes, because the third part is compared
        // only when the second parts are equal.
        if (((int.Parse(targetMajor) == int.Parse(currentMajor)) && (int.Parse(targetMinor) < int.Parse(currentMinor))) || (int.Parse(targetMajor) < int.Parse(currentMajor)))
        {
            Log.Error(logChannel, "Kubernetes downgrading is not supported \n");
            return retVal;
        }

        var helper = new Helper(Log);
        VarsModel varsModel = new VarsModel();
        // The vars must be written before the image list is built, because createUpgradeImageList
        // reads the target version back from this model. A missing imagelist.yaml stops the run.
        varsModel = generateUpgradeVars(clusterStorageTree, kubernetesVersion, parallel, clusterStor);
        // Serialises the vars model and writes it into the ansible folder that was recreated at
        // the start.
        IFile varsFile = helper.ModelToFioFile(varsModel);
        string varsPath = Path.Combine(storage.limaroot, "ansible", "vars.yaml");
        varsFile.Writer.Write(varsPath, varsFile.Tree);

        // Any non-zero result from createUpgradeImageList, -1 or 1, ends the run with -1 before
        // Ansible is started.
        if (createUpgradeImageList(varsModel, storage) != 0)
        {
            return retVal;
        }

        //updating the remote var in lima-vars
        Update updater = new Update(Log, remoteList);
        updater.addLimaImage();

        InventoryModel inventoryModel = new InventoryModel();
        // generateUpgradeInventory returns an empty InventoryModel when a node or the master user
        // has no user set, and that ends the run.
        inventoryModel = generateUpgradeInventory(clusterStor, clusterStorageTree);
        if (inventoryModel.all == null)
        {
            return retVal;
        }

        IFile inventoryFile = helper.ModelToFioFile<InventoryModel>(inventoryModel);
        string inventoryPath = Path.Combine(storage.limaroot,"ansibleRun", "inventory.yaml");
        // inventory.yaml goes into ansibleRun, the second folder cleared at the start.
        varsFile.Writer.Write(inventoryPath, inventoryFile.Tree);

        var successfulNodes = new List<string>();
        bool result = false;
        Log.Info(logChannel, "cluster stor cni name: " + clusterStor.config.pluginNetwork);
        // When the stored network plugin name contains calico, retagCNI is called with a fixed
        // image reference before Ansible runs. Other plugins skip this step.
        if (clusterStor.config.pluginNetwork.Contains("calico"))
        {
            updater.retagCNI(clusterStor, storage.limaroot, "kubeops/calicomultus:0.0.5");
        }
        // Ansible runs only on Linux. On any other platform result stays false, and the check
        // below returns -1.
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            try
            {
                var cManager = new ContainerManager(Log);
                // RunAnsible takes the log level, master user and registry from the vars model,
                // not from the stored config. A false result returns 1 before successfulNodes is
                // read.
                result = cManager.RunAnsible(varsModel.logLevel, varsModel.masterUser, varsModel.registry);

                if (!result)
                {
                    Log.Error(logChannel, "Nodes could not be upgraded.");
                    return 1;
                }
                successfulNodes = cManager.successfulNodes;
            }
            catch (Exception ex)
            {
                // Any exception from creating the manager or running Ansible is logged with its
                // message and returns 1.
                Log.Error(logChannel, "Error in container Manager. " + ex.Message);
                return 1;
            }
        }

        if (!result)
        {
            Log.Error(logChannel, "runAnsible was not successful.");
            return retVal;
        }

        IList<string> nodeList = new List<string>();
        // nodeList collects the key of every master, then every worker. Each of these names must
        // appear in successfulNodes for the upgrade to count as complete.
        if(clusterStor.nodes.masters != null)
        {
            foreach (var item in clusterStor.nodes.masters)
            {
                nodeList.Add(item.Key.ToString());
            }
        }

        if(clusterStor.nodes.workers != null)
        {
            foreach (var item in clusterStor.nodes.workers)
            {
                nodeList.Add(item.Key.ToString());
            }
        }
        // A true result from printNodeStatusUpgrade has already written the target version into
        // clusterStorage.yaml.
        retVal = printNodeStatusUpgrade(successfulNodes, nodeList, inventoryModel, clusterStor, kubernetesVersion, clusterStoragePath) ? 0 : 1;
        return retVal;
    }

    /// <summary>
    /// Prints node info.
    /// </summary>
    /// <param name="successfulNodes">List with the node names which were upgraded successfully.</param>
    /// <param name="nodeList">List of all nodes.</param>
    /// <param name="inventoryModel">InventoryModel made from repository.</param>
    /// <param name="clusterStorageModel">Modelobject containing information of the cluster storage</param>
    /// <param name="kubernetesVersion">Version for upgrade.</param>
    /// <param name="clusterStoragePath">Path to the cluster storage.</param>
    /// <returns>true if successful.</returns>
    public bool printNodeStatusUpgrade(IList<string> successfulNodes, IList<string> nodeList, InventoryModel inventoryModel, ClusterStorageModel clusterStorageModel, string kubernetesVersion, string clusterStoragePath)
    {
        // The stored kubernetesVersion is only updated when every node in nodeList appears in
        // successfulNodes. If even one node fails, clusterStorage.yaml keeps the old version, so a
        // later run still sees the old version as current. The method returns false then.
        if (successfulNodes.Count() > 0)
        {
            // Successful nodes are logged first, then the failed ones.
            Log.Info(logChannel, "Nodes that successfully upgraded: ");
            foreach (string node in successfulNodes)
            {
                Log.Info(logChannel, "\n"+node+"\n");
            }
        }
        // Names are compared as exact strings, so a clusterStorage key must match the name the
        // container manager reported. For masters m1 and m2, worker w1, and successfulNodes m1 and
        // w1, failedNodes becomes m2.
        IList<string> failedNodes = new List<string>();
        foreach (string node in nodeList)
        {
            if (!(successfulNodes.Contains(node)))
            {
                failedNodes.Add(node);
            }
        }
        if (failedNodes.Count > 0)
        {
            Log.Info(logChannel, "\nNodes that failed to upgrade: ");
            foreach (string node in failedNodes)
            {
                Log.Info(logChannel, "\n"+node+"\n");
            }
            Log.Info(logChannel, "For more information check the docker logs.");
        }
        else
        {
            Log.Info(logChannel, "All nodes upgraded successfully.");
            // The storage write happens only on this branch. The method's return value depends
            // only on failedNodes, not on the result of the write.
            addVersionIntoStorage(inventoryModel, successfulNodes, clusterStorageModel, kubernetesVersion, clusterStoragePath);
        }
        // With an empty nodeList nothing can fail, so the result is true and the version has been
        // written.
        return failedNodes.Count == 0;
    }
    /// <summary>
    /// Generates the vars used for the ansible setup.
    /// </summary>
    /// <param name="storageTree">The tree built from the given clusterstorage yaml-file.</param>
    /// <param name="kubernetesVersion">The upgrade version.</param>
    /// <returns>A VarsModel with all necessary data.</returns>
    private VarsModel generateUpgradeVars(ITree storageTree, string kubernetesVersion, int parallel, ClusterStorageModel clusterStorageModel)
    {
        // Each field is copied from the typed model only when some tree key contains
        // "config.<name>" as a substring. Otherwise the field keeps VarsModel's own initial value,
        // unless an else branch below sets a fixed fallback. Fallbacks exist for debug, logLevel,
        // masterPassword, ansible_become_pass, pluginNetwork, weavePassword, systemCpu,
        // systemMemory, useInsecureRegistry and serialVal.
        VarsModel varsModel = new VarsModel();

        IList<string> keys = storageTree.GetAllKeys();

        if (keys.FirstOrDefault(s => s.Contains("config.apiEndpointIP")) != null)
        {
            varsModel.apiEndpointIP = clusterStorageModel.config.apiEndpointIP;
        }
        if (keys.FirstOrDefault(s => s.Contains("config.apiEndpointPort")) != null)
        {
            varsModel.apiEndpointPort = clusterStorageModel.config.apiEndpointPort;
        }
        if (keys.FirstOrDefault(s => s.Contains("config.auditLog")) != null)
        {
            varsModel.auditLog = clusterStorageModel.config.auditLog;
        }
        if (keys.FirstOrDefault(s => s.Contains("config.clusterMaster")) != null)
        {
            varsModel.clusterMaster = clusterStorageModel.config.clusterMaster;
        }
        if (keys.FirstOrDefault(s => s.Contains("config.containerRuntime")) != null)
        {
            varsModel.containerRuntime = clusterStorageModel.config.containerRuntime;
        }
        if (keys.FirstOrDefault(s => s.Contains("config.debug")) != null)
        {
            varsModel.debug = clusterStorageModel.config.debug;
        }
        else
        {
            varsModel.debug = false;
        }
        if (keys.FirstOrDefault(s => s.Contains("config.enforcing")) != null)
        {
            varsModel.enforcing = clusterStorageModel.config.enforcing;
        }
        if (keys.FirstOrDefault(s => s.Contains("config.ignoreFirewallError")) != null)
        {
            varsModel.ignoreFirewallError = clusterStorageModel.config.ignoreFirewallError;
        }
        if (keys.FirstOrDefault(s => s.Contains("config.goPipePath")) != null)
        {
            varsModel.goPipePath = clusterStorageModel.config.goPipePath;
        }
        if (keys.FirstOrDefault(s => s.Contains("config.kubernetesVersion")) != null)
        {
            // Only this field takes its value from the argument rather than the stored config, so
            // vars.yaml carries the target version. If no key contains config.kubernetesVersion,
            // it is not set here, and createUpgradeImageList builds its file path from whatever
            // the model holds.
            varsModel.kubernetesVersion = kubernetesVersion;
        }
        if (keys.FirstOrDefault(s => s.Contains("config.limaRoot")) != null)
        {
            varsModel.limaRoot = clusterStorageModel.config.limaRoot;
        }
        if (keys.FirstOrDefault(s => s.Contains("config.logLevel")) != null)
        {
            varsModel.logLevel = clusterStorageModel.config.logLevel;
        }
        else
        {
            // The fallback is "vvvvv", and UpgradeApply passes this value on to RunAnsible.
            varsModel.logLevel = "vvvvv";
        }
        if (keys.FirstOrDefault(s => s.Contains("config.masterIPs")) != null)
        {
            // A new list is filled item by item, so the vars list is separate from the stored
            // config list. A null stored list throws in the foreach.
            varsModel.masterIPs = new List<string>();
            foreach (string masterIP in clusterStorageModel.config.masterIPs)
            {
                varsModel.masterIPs.Add(masterIP);
            }
        }
        if (keys.FirstOrDefault(s => s.Contains("config.masterUser")) != null)
        {
            varsModel.masterUser = clusterStorageModel.config.masterUser;
        }
        if (keys.FirstOrDefault(s => s.Contains("config.masterPassword")) != null)
        {
            varsModel.masterPassword = clusterStorageModel.config.masterPassword;
        }
        else
        {
            varsModel.masterPassword = "";
        }
        if (keys.FirstOrDefault(s => s.Contains("config.ansible_become_pass")) != null)
        {
            varsModel.ansible_become_pass = clusterStorageModel.config.ansible_become_pass;
        }
        else
        {
            varsModel.ansible_become_pass = "";
        }
        if (keys.FirstOrDefault(s => s.Contains("config.pluginNetwork")) != null)
        {
            varsModel.pluginNetwork = clusterStorageModel.config.pluginNetwork;
        }
        else
        {
            // calico is also the name that triggers the retag in UpgradeApply, but that check
            // reads the stored config, not this value.
            varsModel.pluginNetwork = "calico";
        }
        if (keys.FirstOrDefault(s => s.Contains("config.weavePassword")) != null)
        {
            varsModel.weavePassword = clusterStorageModel.config.weavePassword;
        }
        else
        {
            varsModel.weavePassword = "";
        }
        if (keys.FirstOrDefault(s => s.Contains("config.podSubnet")) != null)
        {
            varsModel.podSubnet = clusterStorageModel.config.podSubnet;
        }
        if (keys.FirstOrDefault(s => s.Contains("config.registry")) != null)
        {
            varsModel.registry = clusterStorageModel.config.registry;
        }
        if (keys.FirstOrDefault(s => s.Contains("config.serviceSubnet")) != null)
        {
            varsModel.serviceSubnet = clusterStorageModel.config.serviceSubnet;
        }
        if (keys.FirstOrDefault(s => s.Contains("config.sudo")) != null)
        {
            varsModel.sudo = clusterStorageModel.config.sudo;
        }
        if (keys.FirstOrDefault(s => s.Contains("config.systemCpu")) != null)
        {
            varsModel.systemCpu = clusterStorageModel.config.systemCpu;
        }
        else
        {
            // The CPU and memory fallbacks are 200m and 200Mi.
            varsModel.systemCpu = "200m";
        }
        if (keys.FirstOrDefault(s => s.Contains("config.systemMemory")) != null)
        {
            varsModel.systemMemory = clusterStorageModel.config.systemMemory;
        }
        else
        {
            varsModel.systemMemory = "200Mi";
        }
        if (keys.FirstOrDefault(s => s.Contains("config.useInsecureRegistry")) != null)
        {
            varsModel.useInsecureRegistry = clusterStorageModel.config.useInsecureRegistry;
        }
        else
        {
            varsModel.useInsecureRegistry = false;
        }
        if (keys.FirstOrDefault(s => s.Contains("config.serialVal")) != null)
        {
            varsModel.serialVal = clusterStorageModel.config.serialVal;
        }
        else
        {
            // serialVal falls back to 1 when no key contains config.serialVal.
            varsModel.serialVal = 1;
        }
        if (keys.FirstOrDefault(s => s.Contains("config.tmpCopyDir")) != null)
        {
            varsModel.tmpCopyDir = clusterStorageModel.config.tmpCopyDir;
        }
        if (keys.FirstOrDefault(s => s.Contains("config.rpmServer")) != null)
        {
            varsModel.rpmServer = clusterStorageModel.config.rpmServer;
        }

        return varsModel;
    }
    /// <summary>
    /// Generates the inventory used for the ansible setup for upgrade.
    /// </summary>
    /// <param name="clusterStor">A clusterStorageModel.</param>
    /// <param name="storageTree">The tree built from the given clusterstorage yaml-file.</param>
    /// <returns>An InventoryModel with all necessary data.</returns>
    private InventoryModel generateUpgradeInventory(ClusterStorageModel clusterStor, ITree storageTree)
    {
        // Builds four host groups: copyLBImage with every master and worker, upgradeClustermaster
        // with the configured cluster master, upgradeMasters with the remaining masters, and
        // upgradeWorkers with the workers. It returns a fresh empty InventoryModel as soon as any
        // master or worker has no user, or when config.masterUser is null.
        InventoryModel inventory = new InventoryModel();
        inventory.all = new allModel();
        inventory.all.children = new ChildrenModel();
        Dictionary<string, Masters> masters = new Dictionary<string, Masters>();
        Dictionary<string, Workers> workers = new Dictionary<string, Workers>();
        masters = clusterStor.nodes.masters;
        workers = clusterStor.nodes.workers;
        Dictionary<string, HostsModel> copyLBInventoryHosts = new Dictionary<string, HostsModel>();
        Dictionary<string, HostsModel> hosts = new Dictionary<string, HostsModel>();
        inventory.all.children.copyLBImage = new Dictionary<string, Dictionary<string, HostsModel>>();
        // Every copyLBImage entry uses config.masterPassword, whatever the node's own password
        // field holds. A name present in both masters and workers makes Add throw
        // ArgumentException.
        if (masters != null)
        {
            foreach (var master in masters)
            {
                string masterUser = string.Empty;
                if (master.Value.user == null)
                {
                    Log.Error(logChannel, "User of node " + master.Key + "  not found in  clusterConfig.");
                    return new InventoryModel();
                }
                masterUser = master.Value.user;
                string masterPassword = string.Empty;
                masterPassword = clusterStor.config.masterPassword;
                HostsModel copyLBInventoryMasterModel = new HostsModel()
                {
                    ansible_password = masterPassword,
                    ansible_user = masterUser,
                };

                copyLBInventoryHosts.Add(master.Key,copyLBInventoryMasterModel);
            }
        }

        if (workers != null)
        {
            foreach (var worker in workers)
            {
                string workerUser = string.Empty;
                if (worker.Value.user == null)
                {
                    Log.Error(logChannel, "User of node " + worker.Key + "  not found in  clusterConfig.");
                    return new InventoryModel();
                }
                workerUser = worker.Value.user;
                string workerPassword = string.Empty;
                workerPassword = clusterStor.config.masterPassword;
                HostsModel copyLBInventoryWorkerModel = new HostsModel()
                {
                    ansible_password = workerPassword,
                    ansible_user = workerUser,
                };

                copyLBInventoryHosts.Add(worker.Key,copyLBInventoryWorkerModel);
            }
        }

        // The "hosts" wrapper is added only when at least one node dictionary exists. For a
        // cluster with neither, copyLBImage stays an empty dictionary.
        if (masters != null || workers != null)
        {
            inventory.all.children.copyLBImage.Add("hosts", copyLBInventoryHosts);
        }

        string clusterMaster = string.Empty;
        clusterMaster = clusterStor.config.clusterMaster;

        string masterPwd = clusterStor.config.masterPassword;
        string clusterMasterUser = clusterStor.config.masterUser;
        // A missing cluster master or master password only logs a warning, but a missing
        // masterUser ends with the empty model.
        if (clusterStor.config.clusterMaster == null)
        {
            Log.Warning(logChannel, "Key config.clusterMaster not found in clusterStorage.");
        }
        if (clusterStor.config.masterUser == null)
        {
            Log.Error(logChannel, "Key config.masterUser not found in clusterStorage.");
            return new InventoryModel(); 
        }
        clusterMasterUser = clusterStor.config.masterUser;
        if (clusterStor.config.masterPassword == null)
        {
            Log.Warning(logChannel, "Key config.masterPassword not found in clusterStorage.");
        }
        masterPwd = clusterStor.config.masterPassword;
        hosts = new Dictionary<string, HostsModel>();
        HostsModel clusterMasterHM = new HostsModel();
        // A null singlenode is turned into empty, and empty enables every group. A value
        // containing "master" or "worker" drops the cluster master group and keeps only the
        // matching master or worker group.
        if (clusterStor.singlenode == null)
        {
            clusterStor.singlenode = string.Empty;
        }
        if (clusterStor.singlenode == string.Empty && clusterStor.config.clusterMaster != null)
        {
            inventory.all.children.upgradeClustermaster = new Dictionary<string, Dictionary<string, HostsModel>>();
            clusterMasterHM = new HostsModel();
            hosts = new Dictionary<string, HostsModel>();
            clusterMasterHM.ansible_user = clusterMasterUser;
            clusterMasterHM.ansible_password = masterPwd;
            clusterMasterHM.ansible_systemCpu = clusterStor.config.systemCpu;
            clusterMasterHM.ansible_systemMemory = clusterStor.config.systemMemory;
            // The host is keyed by config.clusterMaster, the same name the masters loop below
            // skips.
            hosts.Add(clusterMaster, clusterMasterHM);
            inventory.all.children.upgradeClustermaster.Add("hosts", hosts);
        }
        IList<string>? clusterKeys = storageTree.GetAllKeys();
        ITree? mastersSubtree = new Tree();
        ITree? workersSubtree = new Tree();
        if (clusterKeys.FirstOrDefault(s => s.Contains("config.nodes.masters")) != null)
        {
            mastersSubtree = storageTree.GetSubTree("config.nodes.masters");
        }
        if (clusterKeys.FirstOrDefault(s => s.Contains("config.nodes.workers")) != null)
        {
            workersSubtree = storageTree.GetSubTree("config.nodes.workers");
        }
        if (clusterStor.singlenode == string.Empty || (clusterStor.singlenode).Contains("master"))
        {
            Dictionary<string, Masters> mastersDictionary = clusterStor.nodes.masters;
            if (mastersDictionary != null)
            {
                inventory.all.children.upgradeMasters = new Dictionary<string, Dictionary<string, HostsModel>>();
                hosts = new Dictionary<string, HostsModel>();
                foreach (var master in mastersDictionary)
                {
                    // The cluster master is excluded from upgradeMasters because it is upgraded in
                    // its own group.
                    if (master.Key != clusterMaster)
                    {
                        HostsModel hostsModel = new HostsModel();
                        hostsModel.ansible_user = master.Value.user;
                        // Unlike the copyLBImage entries, each remaining master uses its own
                        // password, with null or empty written as "", plus its own systemCpu and
                        // systemMemory.
                        if (string.IsNullOrEmpty(master.Value.password))
                            hostsModel.ansible_password = "";
                        else
                            hostsModel.ansible_password = master.Value.password;
                        hostsModel.ansible_systemCpu = master.Value.systemCpu;
                        hostsModel.ansible_systemMemory = master.Value.systemMemory;
                        hosts.Add(master.Key, hostsModel);
                    }
                }
                inventory.all.children.upgradeMasters.Add("hosts", hosts);
            }
        }
        if (clusterStor.singlenode == string.Empty || clusterStor.singlenode.Contains("worker"))
        {
            Dictionary<string, Workers>? workersDictionary = clusterStor.nodes.workers;
            if (workersDictionary != null)
            {
                inventory.all.children.upgradeWorkers = new Dictionary<string, Dictionary<string, HostsModel>>();
                hosts = new Dictionary<string, HostsModel>();
                foreach (var worker in workersDictionary)
                {
                    HostsModel hostsModel = new HostsModel();
                    hostsModel.ansible_user = worker.Value.user;
                    // Workers get config.ansible_become_pass as their password, not a per-node
                    // value, and no CPU or memory settings.
                    hostsModel.ansible_password = clusterStor.config.ansible_become_pass;
                    hosts.Add(worker.Key, hostsModel);
                }
                inventory.all.children.upgradeWorkers.Add("hosts", hosts);
            }
        }
        return inventory;
    }

    /// <summary>
    /// Adds the version and version configuraiton into the storage.
    /// </summary>
    /// <param name="inventoryModel">InventoryModel made from repository.</param>
    /// <param name="successfulNodes">List with the node names which were upgraded successfully.</param>
    /// <param name="clusterStorageModel"></param>
    /// <param name="kubernetesVersion">Version for upgrade.</param>
    /// <param name="clusterStoragePath">Path to the cluster storage.</param>
    /// <returns></returns>
    private bool addVersionIntoStorage(InventoryModel inventoryModel, IList<string> successfulNodes, ClusterStorageModel clusterStorageModel, string kubernetesVersion, string clusterStoragePath)
    {
        // Changes the caller's model, then serialises the whole model over clusterStoragePath as
        // YAML. Every other field in clusterStorage.yaml is therefore rewritten from the model as
        // it was parsed. The method returns true after the write.
        clusterStorageModel.config.kubernetesVersion = kubernetesVersion;
        var helper = new Helper(Log);
        IFile storageFile = new KubeOps.Commons.Fio.File();
        IFile updatedClusterStorage = helper.ModelToFioFile(clusterStorageModel);
        storageFile.Writer.Write(clusterStoragePath, updatedClusterStorage.Tree, "yaml");
        return true;
    }

    /// <summary>
    /// Run upgrade in plan mode.
    /// </summary>
    /// <returns></returns>
    public int UpgradePlan(string clusterName)
    {
        // Returns -1 when the cluster tree or its map is null, or when the storage file cannot be
        // read or parsed. Otherwise it returns 0, even when no package qualifies and the table is
        // empty.
        var storage = new StorageManager(Log);

        var clusterTree = storage.GetClusterByName(clusterName);
        if (clusterTree?.Map == null)
        {
            Log.Error(logChannel, "clusterstorage not found");
            return -1;
        }
        ClusterStorageModel clusterStor = new ClusterStorageModel();
        string clusterStoragePath = System.IO.Path.Combine(storage.limaroot, clusterName, "clusterStorage.yaml");
        var deserializer = new DeserializerBuilder()
        .Build();
        try
        {
            using (StreamReader clusterReader = new StreamReader(clusterStoragePath))
            {
                clusterStor = deserializer.Deserialize<ClusterStorageModel>(clusterReader);
            }
        }
        catch (Exception ex)
        {
            Log.Error(logChannel, "Error at parsing file given file " + clusterStoragePath);
            return -1;
        }

        PackageManager packageManager = new PackageManager(Log, remoteList);
        // Unlike UpgradeApply, an empty package list is not an error here; it just produces an
        // empty table.
        List<Package.Package> list = packageManager.List("");
        List<Package.Package> upgradablePackages = new List<Package.Package>();
        string currentKubVersion = string.Empty;//1.23.6
        currentKubVersion = clusterStor.config.kubernetesVersion;
        foreach (Package.Package packageItem in list)
        {
            bool delete = false;
            string packageItemVersion = packageItem.version;//1.24.5
            // Only kubernetes packages with a three-part version are compared; an only-local
            // package has no version.
            if (!packageItem.name.Contains("kubernetes") || packageItemVersion.Split(".").Length < 3)
            {
                continue;
            }
            // The current version is split again for every package. A stored version with fewer
            // than three parts throws here.
            string[] tokens = currentKubVersion.Split(".");
            string currentMajor = tokens[1];//currentMajor
            string currentMinor = tokens[2];//currentMinor
            tokens = packageItemVersion.Split(".");
            string desiredMajor = tokens[1];//desiredMajor
            string desiredMinor = tokens[2];//desiredMinor
            int differenceOfMajor = int.Parse(desiredMajor) - int.Parse(currentMajor);
            if (packageItem.name.Contains("kubernetes"))
            {
                // Only packages typed upgrade or unknown are considered. A package is dropped when
                // the current version string contains its version, when its second part is two or
                // more ahead, when its second part is lower, or when the second parts match and
                // its third part is lower. For current 1.23.6, 1.24.5 and 1.23.7 are kept, while
                // 1.25.0 and 1.23.4 are dropped.
                if (packageItem.type == PackageType.upgrade || packageItem.type == PackageType.unknown)
                {
                    if (currentKubVersion.Contains(packageItemVersion))
                        delete = true;
                    if (differenceOfMajor >= 2)
                        delete = true;
                    if (int.Parse(desiredMajor) < int.Parse(currentMajor))
                        delete = true;
                    if (desiredMajor.Contains(currentMajor) && int.Parse(desiredMinor) < int.Parse(currentMinor))
                        delete = true;
                    if (!delete)
                    {
                        upgradablePackages.Add(packageItem);
                    }
                }
            }
        }
        var table = new ConsoleTable("SOFTWARE", "VERSION", "STATUS", "SOFTWAREPACKAGE", "TYPE");
        foreach (Package.Package item in upgradablePackages)
        {
            table.AddRow(item.name, item.version, item.status, item.packageName, item.type);
        }
        // The table's columns are name, version, status, package name and type, and it is written
        // in Markdown format.
        table.Write(Format.MarkDown);
        return 0;
    }

    /// <summary>
    /// Creates the file with the image names of the upgrade version..
    /// </summary>
    /// <param name="varsmodel">Models containing the vars.</param>
    /// <param name="storage">Models containing information to the storage.</param>
    /// <returns>It returns the exit code (0: succeded, everything else: error).</returns>
    private int createUpgradeImageList(VarsModel varsmodel, StorageManager storage)
    {
        // Reads packages/kubernetes-<version>/imagelist.yaml for the version held in varsmodel and
        // writes one name:tag line per image to limaroot/images. The old images file is deleted
        // first, so after any error no images file exists. Returns -1 if the file cannot be read,
        // 1 if it cannot be parsed, and 0 otherwise.
        var limaRootPath = storage.limaroot;

        if (System.IO.File.Exists(Path.Combine(limaRootPath, "images")))
        {
            System.IO.File.Delete(Path.Combine(limaRootPath, "images"));
        }
        IFile imagefile = new KubeOps.Commons.Fio.File();
        string kubernetesVersion = string.Empty;
        kubernetesVersion = varsmodel.kubernetesVersion;
        string imageFilePath = limaRootPath + "/packages/kubernetes-" + kubernetesVersion + "/imagelist.yaml";
        try
        {
            // A failed read through the Fio reader gives -1. The same file is then read again and
            // parsed with YamlDotNet, and a failure there gives 1.
            imagefile.Reader.Read(imageFilePath);
        }
        catch (Exception ex)
        {
            Log.Error(logChannel, "Cannot read imagelist.yaml of kubernetes version.");
            return -1;
        }
        var deserializer = new DeserializerBuilder()
            .Build();
        ImageListModel imageListModel = new ImageListModel();
        try
        {
            using (StreamReader reader = new StreamReader(imageFilePath))
            {
                imageListModel = deserializer.Deserialize<ImageListModel>(reader);
            }
        }
        catch (Exception ex)
        {
            Log.Error(logChannel, "Error at parsing imageList given file " + imageFilePath);
            Log.Error(logChannel, "stacktrace: " + ex.Message);
            return 1;
        }
        List<string>? imagelist = new List<string>();
        // A parsed model whose image list is null throws here.
        foreach (ImageListModel.ImageModel image in imageListModel.image)
        {
            string imageName = string.Empty;
            imageName = image.image;
            string imageTag = string.Empty;
            imageTag = image.tag;
            // Entries missing a name or a tag are skipped. Only the text after the last slash is
            // kept, so image a/b/kube-apiserver with tag v1.24.5 becomes kube-apiserver:v1.24.5.
            if (imageName != null && imageTag != null)
            {
                imageName = imageName.Split("/").Last();
                string imageOutput = string.Empty;
                imageOutput = imageName + ":" + imageTag;
                imagelist.Add(imageOutput);
                Log.Info(logChannel, "k8s image name: " + imageName);
            }
        }
        // The file is created anew. An image list with no usable entries still produces an empty
        // images file and a return of 0.
        using (StreamWriter tw = new StreamWriter(Path.Combine(limaRootPath, "images")))
        {
            foreach (string s in imagelist)
            {
                tw.WriteLine(s);
            }
        }

        return 0;
    }
}
