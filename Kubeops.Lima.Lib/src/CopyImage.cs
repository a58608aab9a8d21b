/*
 * Builds the files for an ansible run that copies a load-balancer image onto a cluster's nodes,
 * then starts that run in a container. runCopyImage is the entry point: it resets two working
 * folders under the lima root and looks up the cluster's storage tree. It then parses the
 * cluster's clusterStorage.yaml and writes an ansible vars file from generateCopyVars and an
 * inventory from genInventory. Last it calls ContainerManager.RunAnsible. The storage tree's keys
 * decide which config values reach the vars file, while the parsed yaml supplies the values and
 * the node users. Setup failures return -1, a failed or skipped container run returns 1, and
 * success returns 0.
 */
using KubeOps.Commons.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using YamlDotNet.Serialization;
using KubeOps.Commons.Fio;
using KubeOps.Commons.Interface.Fio;
using Kubeops.Lima.Lib.Models.Lima.Storage;

namespace Kubeops.Lima.Lib
{
    /// <summary>
    /// Holds only the logger it is given; each runCopyImage call builds its own StorageManager,
    /// Helper and ContainerManager, so no state carries over between calls apart from the files
    /// left on disk.
    /// </summary>
    public class CopyImage
    {
        protected LoggingManager Log;
        /// <summary>
        /// Channel name passed with every error this class logs.
        /// </summary>
        protected const string logChannel = "lima";

        /// <summary>
        /// constructor CopyImage for method runCopyImage
        /// </summary>
        /// <param name="log"></param>
        public CopyImage(LoggingManager log)
        {
            Log = log;
        }

        /// <summary>
        /// Method to run ansible docker image for copying Loadblancerimage on the master and first worker
        /// </summary>
        /// <param name="clusterName"></param>
        /// <param name="parallel"></param>
        /// <returns></returns>
        public int runCopyImage(string clusterName, int parallel)
        {
            // Only set on the success path; every failure returns its code directly instead.
            int exitcode = 0;

            // The StorageManager gives limaroot, the base for both working folders and for the
            // cluster's clusterStorage.yaml.
            StorageManager storageManagerLib = new StorageManager(Log);
            var tmpAnsibleDir = Path.Combine(storageManagerLib.limaroot, "ansible");
            var tmpRunAnsibleDir = Path.Combine(storageManagerLib.limaroot, "ansibleRun");
            // Both folders are deleted with their contents and recreated, so files from an earlier
            // run never reach the new one. This happens before the cluster is looked up, so even a
            // call for an unknown cluster clears them.
            if (Directory.Exists(tmpAnsibleDir))
            {
                Directory.Delete(tmpAnsibleDir, true);
            }
            Directory.CreateDirectory(tmpAnsibleDir);
            if (Directory.Exists(tmpRunAnsibleDir))
            {
                Directory.Delete(tmpRunAnsibleDir, true);
            }
            Directory.CreateDirectory(tmpRunAnsibleDir);

            // get ClusterYaml
            KubeOps.Commons.Interface.Fio.ITree? clusterStorageTree = storageManagerLib.GetClusterByName(clusterName);
            // The tree is used only for its key list in generateCopyVars; a tree without a map is
            // treated the same as a missing cluster.
            if (clusterStorageTree == null || clusterStorageTree.Map == null)
            {
                Log.Error(logChannel, "clusterStorage not found.");
                return -1;
            }
            ClusterStorageModel clusterConfig = new ClusterStorageModel();
            var configFile = Path.Combine(storageManagerLib.limaroot, clusterName, "clusterStorage.yaml");
            // A default YamlDotNet deserializer matches yaml keys to property names as written and
            // throws on keys the model lacks. Such a file ends in the catch below with -1.
            IDeserializer deserializer = new DeserializerBuilder().Build();
            try
            {
                using (StreamReader sr = new StreamReader(configFile))
                {
                    clusterConfig = deserializer.Deserialize<ClusterStorageModel>(sr);
                }
            }
            catch (Exception)
            {
                Log.Error(logChannel, "Error at parsing given file " + configFile);
                return -1;
            }
            Helper helper = new Helper(Log);
            var varsModel = new VarsModel();

            // generate ansible vars yaml
            varsModel = generateCopyVars(clusterStorageTree, parallel, clusterConfig);
            IFile varFile = helper.ModelToFioFile<VarsModel>(varsModel);
            // Same path as tmpAnsibleDir, which was just recreated, so the write has an existing
            // folder.
            string varsAnsible = Path.Combine(storageManagerLib.limaroot, "ansible", "vars.yaml");
            varFile.Writer.Write(varsAnsible, varFile.Tree);

            // generate ansible inventory
            var ansibleInventory = new InventoryModel();
            ansibleInventory = genInventory(clusterConfig, clusterStorageTree);
            // genInventory signals a node without a user by returning a fresh model whose all is
            // null. The vars file is already written at this point, but nothing is run.
            if (ansibleInventory.all == null)
            {
                return -1;
            }
            IFile ansibleInventoryFileTree = helper.ModelToFioFile<InventoryModel>(ansibleInventory);
            string ansibleInventoryFile = Path.Combine(storageManagerLib.limaroot, "ansibleRun", "inventory.yaml");
            // The writer obtained from the vars file also writes the inventory tree, into the
            // ansibleRun folder.
            varFile.Writer.Write(ansibleInventoryFile, ansibleInventoryFileTree.Tree);

            // run ansible Container
            bool couldCopyImage = false;
            // The container is only started on Linux. On other platforms couldCopyImage stays
            // false, and the check below logs an error and returns 1.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                try
                {
                    ContainerManager containerManager = new ContainerManager(Log);
                    // When the cluster config had no logLevel key, generateCopyVars set it to
                    // vvvvv, and that value is passed on here.
                    couldCopyImage = containerManager.RunAnsible(varsModel.logLevel, varsModel.masterUser, varsModel.registry);
                    if (!couldCopyImage)
                    {
                        Log.Error(logChannel, "Images could not be copied.");
                        return 1;
                    }
                }
                catch (Exception e)
                {
                    Log.Error(logChannel, $"Error in container Manager. {e.Message}");
                    return 1;
                }
            }

            // Reached with false only on platforms other than Linux, since on Linux every failure
            // has already returned 1.
            if (!couldCopyImage)
            {
                Log.Error(logChannel, "runAnsible was not successful.");
                return 1;
            }

            exitcode = 0;
            return exitcode;

        }

        /// <summary>
        /// create vars Structure
        /// </summary>
        /// <param name="storageTree"></param>
        /// <param name="parallel"></param>
        /// <param name="clusterStorageModel"></param>
        /// <returns></returns>
        VarsModel generateCopyVars(ITree storageTree, int parallel, ClusterStorageModel clusterStorageModel)
        {
            // Each config value is copied only when some tree key contains its config path. For
            // keys that are absent, the VarsModel default stays, or a fixed fallback is set in the
            // else branch.
            var varsModel = new VarsModel();
            // The match is a case-sensitive substring test, not equality. So a key such as
            // config.debugMode would also count as config.debug, and the value would then come
            // from clusterStorageModel.config.debug.
            IList<string> tmpList = storageTree.GetAllKeys();
            if (tmpList.FirstOrDefault(s => s.Contains("config.apiEndpointIP")) != null)
            {
                varsModel.apiEndpointIP = clusterStorageModel.config.apiEndpointIP;
            }
            if (tmpList.FirstOrDefault(s => s.Contains("config.apiEndpointPort")) != null)
            {
                varsModel.apiEndpointPort = clusterStorageModel.config.apiEndpointPort;
            }
            if (tmpList.FirstOrDefault(s => s.Contains("config.auditLog")) != null)
            {
                varsModel.auditLog = clusterStorageModel.config.auditLog;
            }
            if (tmpList.FirstOrDefault(s => s.Contains("config.clusterMaster")) != null)
            {
                varsModel.clusterMaster = clusterStorageModel.config.clusterMaster;
            }
            if (tmpList.FirstOrDefault(s => s.Contains("config.containerRuntime")) != null)
            {
                varsModel.containerRuntime = clusterStorageModel.config.containerRuntime;
            }
            // Fields with an else branch always get a definite value; for example, a config
            // without config.debug yields debug = false in the vars file.
            if (tmpList.FirstOrDefault(s => s.Contains("config.debug")) != null)
            {
                varsModel.debug = clusterStorageModel.config.debug;
            }
            else
            {
                varsModel.debug = false;
            }
            if (tmpList.FirstOrDefault(s => s.Contains("config.enforcing")) != null)
            {
                varsModel.enforcing = clusterStorageModel.config.enforcing;
            }
            if (tmpList.FirstOrDefault(s => s.Contains("config.ignoreFirewallError")) != null)
            {
                varsModel.ignoreFirewallError = clusterStorageModel.config.ignoreFirewallError;
            }
            if (tmpList.FirstOrDefault(s => s.Contains("config.goPipePath")) != null)
            {
                varsModel.goPipePath = clusterStorageModel.config.goPipePath;
            }
            if (tmpList.FirstOrDefault(s => s.Contains("config.kubernetesVersion")) != null)
            {
                varsModel.kubernetesVersion = clusterStorageModel.config.kubernetesVersion;
            }
            if (tmpList.FirstOrDefault(s => s.Contains("config.limaRoot")) != null)
            {
                varsModel.limaRoot = clusterStorageModel.config.limaRoot;
            }
            if (tmpList.FirstOrDefault(s => s.Contains("config.logLevel")) != null)
            {
                varsModel.logLevel = clusterStorageModel.config.logLevel;
            }
            else
            {
                varsModel.logLevel = "vvvvv";
            }
            // A new list is filled entry by entry, so later changes to the vars list leave
            // clusterStorageModel's list untouched.
            if (tmpList.FirstOrDefault(s => s.Contains("config.masterIPs")) != null)
            {
                varsModel.masterIPs = new List<string>();
                foreach (var masterIP in clusterStorageModel.config.masterIPs)
                {
                    varsModel.masterIPs.Add(masterIP);
                }
            }
            if (tmpList.FirstOrDefault(s => s.Contains("config.masterUser")) != null)
            {
                varsModel.masterUser = clusterStorageModel.config.masterUser;
            }
            if (tmpList.FirstOrDefault(s => s.Contains("config.masterPassword")) != null)
            {
                varsModel.masterPassword = clusterStorageModel.config.masterPassword;
            }
            else
            {
                // Both password fields fall back to an empty string rather than staying unset when
                // the key is absent.
                varsModel.masterPassword = "";
            }
            if (tmpList.FirstOrDefault(s => s.Contains("config.ansible_become_pass")) != null)
            {
                varsModel.ansible_become_pass = clusterStorageModel.config.ansible_become_pass;
            }
            else
            {
                varsModel.ansible_become_pass = "";
            }
            if (tmpList.FirstOrDefault(s => s.Contains("config.pluginNetwork")) != null)
            {
                varsModel.pluginNetwork = clusterStorageModel.config.pluginNetwork;
            }
            else
            {
                // Without a config.pluginNetwork key the network plugin becomes calico.
                varsModel.pluginNetwork = "calico";
            }
            if (tmpList.FirstOrDefault(s => s.Contains("config.weavePassword")) != null)
            {
                varsModel.weavePassword = clusterStorageModel.config.weavePassword;
            }
            else
            {
                varsModel.weavePassword = "";
            }
            if (tmpList.FirstOrDefault(s => s.Contains("config.podSubnet")) != null)
            {
                varsModel.podSubnet = clusterStorageModel.config.podSubnet;
            }
            if (tmpList.FirstOrDefault(s => s.Contains("config.registry")) != null)
            {
                varsModel.registry = clusterStorageModel.config.registry;
            }
            if (tmpList.FirstOrDefault(s => s.Contains("config.serviceSubnet")) != null)
            {
                varsModel.serviceSubnet = clusterStorageModel.config.serviceSubnet;
            }
            if (tmpList.FirstOrDefault(s => s.Contains("config.sudo")) != null)
            {
                varsModel.sudo = clusterStorageModel.config.sudo;
            }
            if (tmpList.FirstOrDefault(s => s.Contains("config.systemCpu")) != null)
            {
                varsModel.systemCpu = clusterStorageModel.config.systemCpu;
            }
            else
            {
                // The default resources are 200m CPU and 200Mi memory; each falls back on its own,
                // so a config with only systemCpu still gets 200Mi memory.
                varsModel.systemCpu = "200m";
            }
            if (tmpList.FirstOrDefault(s => s.Contains("config.systemMemory")) != null)
            {
                varsModel.systemMemory = clusterStorageModel.config.systemMemory;
            }
            else
            {
                varsModel.systemMemory = "200Mi";
            }
            if (tmpList.FirstOrDefault(s => s.Contains("config.useInsecureRegistry")) != null)
            {
                varsModel.useInsecureRegistry = clusterStorageModel.config.useInsecureRegistry;
            }
            else
            {
                varsModel.useInsecureRegistry = false;
            }
            if (tmpList.FirstOrDefault(s => s.Contains("config.serialVal")) != null)
            {
                varsModel.serialVal = clusterStorageModel.config.serialVal;
            }
            else
            {
                // Without config.serialVal, serialVal is 1.
                varsModel.serialVal = 1;
            }
            if (tmpList.FirstOrDefault(s => s.Contains("config.tmpCopyDir")) != null)
            {
                varsModel.tmpCopyDir = clusterStorageModel.config.tmpCopyDir;
            }
            if (tmpList.FirstOrDefault(s => s.Contains("config.rpmServer")) != null)
            {
                varsModel.rpmServer = clusterStorageModel.config.rpmServer;
            }

            // Fields with no else branch and no matching key keep whatever VarsModel sets by
            // default.
            return varsModel;
        }

        /// <summary>
        /// generate Inventory model
        /// </summary>
        /// <param name="clusterStor"></param>
        /// <param name="storageTree"></param>
        /// <returns></returns>
        protected virtual InventoryModel genInventory(ClusterStorageModel clusterStor, ITree storageTree)
        {
            // The inventory places every host under all.children.copyLBImage.hosts, each with the
            // user and password ansible logs in with.
            var invModel = new InventoryModel();
            invModel.all = new allModel();
            invModel.all.children = new ChildrenModel();
            Dictionary<string, Masters> masters = new Dictionary<string, Masters>();
            Dictionary<string, Workers> workers = new Dictionary<string, Workers>();
            // These replace the empty dictionaries made just above; either may be null when the
            // yaml has no masters or workers section.
            masters = clusterStor.nodes.masters;
            workers = clusterStor.nodes.workers;
            Dictionary<string, HostsModel> hosts = new Dictionary<string, HostsModel>();
            // Created before any check, so a returned model with a non-null all always has a
            // copyLBImage dictionary, even if it ends up empty.
            invModel.all.children.copyLBImage = new Dictionary<string, Dictionary<string, HostsModel>>();
            if (masters != null)
            {
                foreach (var master in masters)
                {
                    string sshUser = string.Empty;
                    // A node without a user aborts the whole inventory. An empty InventoryModel is
                    // returned with no "all" section, and the caller stops.
                    if (master.Value.user == null)
                    {
                        Log.Error(logChannel, $"User of node {master.Key}  not found in  clusterConfig.");
                        return new InventoryModel();
                    }
                    else
                    {
                        sshUser = master.Value.user;
                    }
                    string sshPw = String.Empty;
                    // Masters and workers both get config.masterPassword as their ansible
                    // password.
                    sshPw = clusterStor.config.masterPassword;
                    HostsModel hostsModel = new HostsModel()
                    {
                        ansible_password = sshPw,
                        ansible_user = sshUser
                    };

                    // Masters and workers share one dictionary keyed by node name, so a name
                    // appearing in both sections makes Add throw an ArgumentException. Nothing
                    // inside runCopyImage catches it.
                    hosts.Add(master.Key, hostsModel);
                }
            }
            if (workers != null)
            {
                foreach (var worker in workers)
                {
                    string sshUser = string.Empty;
                    if (worker.Value.user == null)
                    {
                        Log.Error(logChannel, $"User of node {worker.Key}  not found in  clusterConfig.");
                        return new InventoryModel();
                    }
                    else
                    {
                        sshUser = worker.Value.user;
                    }
                    string sshPw = String.Empty;
                    sshPw = clusterStor.config.masterPassword;
                    HostsModel hostsModel = new HostsModel()
                    {
                        ansible_password = sshPw,
                        ansible_user = sshUser
                    };

                    hosts.Add(worker.Key, hostsModel);
                }
            }

            // With neither section present, copyLBImage stays empty and no hosts entry is added,
            // yet all is not null, so runCopyImage goes on and writes that inventory.
            if ((masters != null) || (workers != null))
            {
                invModel.all.children.copyLBImage.Add("hosts", hosts);
            }

            // For example, a master m1 with user root and a worker w1 with user admin give two
            // hosts, both using the master password.
            return invModel;

        }

    }
}
