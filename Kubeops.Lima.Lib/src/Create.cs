/*
 * Turns a cluster or node YAML config into ansible inputs under the lima root, runs ansible in a
 * container on Linux, and records the result in a clusterStorage.yaml file inside a folder named
 * after the cluster. CreateCluster reads and checks the cluster config, wipes and rebuilds the
 * ansible and ansibleRun folders, and writes vars.yaml, inventory.yaml, the images file and
 * values.yaml. After a successful run with calico or weave it creates the cluster folder and its
 * storage file. CreateNode needs that storage file. It builds the inventory and vars from it and
 * the node config, waits for kube-system daemonsets, and runs ansible. It then merges only the
 * nodes reported successful back into the same file. Both verbs return 0 on success and 1 or -1 on
 * failure, logging the reason on the "lima" channel.
 */
using System.Collections;
using KubeOps.Commons.Logging;
using KubeOps.Commons.Interface.Fio;
using Kubeops.Lima.Lib.Models;
using Kubeops.Lima.Lib.Verify;
using Kubeops.Lima.Lib.Models.Lima.Storage;
using YamlDotNet.Serialization;
using System.Runtime.InteropServices;
using System.Dynamic;

namespace Kubeops.Lima.Lib
{
#nullable disable

    /// <summary>
    /// Holds no per-run state beyond the logger and remote list. Every call builds its own
    /// StorageManager, Helper, Update and ContainerManager, so the two verbs can be called on one
    /// instance in any order.
    /// </summary>
    class Create
    {
        /// <summary>
        /// Logger used by every method here; all messages go to logChannel so cluster and node
        /// creation output stays on one channel.
        /// </summary>
        private LoggingManager Log;
        private const string logChannel = "lima"; // channel in logs where all logs pertaining to this are shown
        /// <summary>
        /// Chosen when the plugin network type is "weave". It serves only as a marker in the
        /// switches of both verbs and is never retagged.
        /// </summary>
        public const string weavePackage = "kubeops/weavenetinstaller:0.0.5";
        /// <summary>
        /// Chosen for "calico". Both verbs also pass it to Update.retagCNI, and CreateNode compares
        /// against it to decide on patching, rollout waits and values.yaml.
        /// </summary>
        public const string calicoPackage = "kubeops/calicomultus:0.0.5";

        /// <summary>
        /// Handed unchanged to each Update instance the verbs create; nothing in this class reads
        /// it otherwise.
        /// </summary>
        public string remoteList;

        public Create(LoggingManager Log, string remoteList)
        {
            // only Creation of Lima base objects, the actual information contained in the core objects are loaded just in time.
            this.Log = Log;
            this.remoteList = remoteList;
        }
        //CreateCluster is for the clustercreate verb
        public int CreateCluster(string clusterConfig)
        {
            //check if the file exists, if it doesn't exit to avoid exceptions further on
            if (!File.Exists(clusterConfig))
            {
                // Returning before any folder is touched means a wrong path leaves the existing
                // ansible and ansibleRun folders as they were.
                Log.Error(logChannel, "File " + clusterConfig + " does not exist.");
                return 1;
            }
            // load the clusterConfig file into an object
            ITree tree = new KubeOps.Commons.Fio.File().Reader.Read(clusterConfig);
            // Check if the clusterConfig is for a cluster
            if (tree.GetElement("apiVersion") != "lima/clusterconfig/v1alpha2") //hardcoded - any cluster yaml should always have this apiVersion, so this is fine, but might need some changes down the line.
            {
                // The comparison is exact, so a node config (lima/nodeconfig/v1alpha1) or an older
                // cluster config version is rejected here with return 1.
                Log.Error(logChannel, "File " + clusterConfig + " has an invalid apiVersion.");
                return 1;
            }
            // Validation of the file
            var verify = new Verify.Verify();
            // Schema validation runs on the generic tree before typed deserialization, so
            // structural errors are reported as "not valid" rather than as a parse exception.
            if (!verify.VerifyYaml(tree, Log))
            {
                Log.Error(logChannel, "File " + clusterConfig + " is not valid.");
                return 1;
            }
            // With default YamlDotNet settings, a key that ClusterConfigModel lacks throws during
            // Deserialize. The catch below turns that into return 1.
            IDeserializer deserializerClusterConfig = new DeserializerBuilder().Build();
            ClusterConfigModel clusterConfigFile = new();
            // deserialize the clusterConfig file into a ClusterConfigModel
            try
            {
                // The config file is opened a second time here; the tree read above is used only
                // for the apiVersion and validation checks.
                using (var reader = new StreamReader(clusterConfig))
                {
                    clusterConfigFile = deserializerClusterConfig.Deserialize<ClusterConfigModel>(reader);
                }
            }
            catch (Exception e)
            {
                Log.Error(logChannel, "Error parsing file " + clusterConfig + " - " + e.Message);
                return 1;
            }
            // Storage for the files
            var storage = new StorageManager(Log);
            // Create ansible folder within .lima
            var ansiblePath = Path.Combine(storage.limaroot, "ansible");
            // The folder is deleted recursively and recreated so no vars.yaml or other file from
            // an earlier run survives. This happens before the cluster-exists check further down,
            // so even a rejected run clears it.
            if (Directory.Exists(ansiblePath))
            {
                Directory.Delete(ansiblePath, true);
            }
            Directory.CreateDirectory(ansiblePath);
            // Create ansibleRun within .lima
            var ansibleRunPath = Path.Combine(storage.limaroot, "ansibleRun");
            // Same reset for ansibleRun, which receives inventory.yaml. CreateNode resets both
            // folders the same way.
            if (Directory.Exists(ansibleRunPath))
            {
                Directory.Delete(ansibleRunPath, true);
            }
            Directory.CreateDirectory(ansibleRunPath);
            VarsModel varsModel = new VarsModel();
            try
            {
                // Exceptions thrown while building the vars abort with 1. Causes include equal pod
                // and service subnet addresses, a missing local kubernetes package, or an
                // apiEndpoint without a port.
                varsModel = CreateVarsModelFromClusterConfigModel(clusterConfigFile);
            }
            catch (Exception e)
            {
                Log.Error(logChannel, e.Message);
                return 1;
            }
            // One Update instance serves both addLimaImage below and retagCNI after ansible, so
            // both use the same remoteList.
            var updateInstance = new Update(Log, remoteList);
            // createNewImageList returns -1 when imagelist.yaml cannot be read and 1 when it
            // cannot be parsed. Either nonzero value makes this verb return -1.
            if (createNewImageList(varsModel, storage) != 0)
            {
                Log.Error(logChannel, "Could not create images file.");
                return -1;
            }

            // Runs only after the images file has been rewritten for the requested kubernetes
            // version.
            updateInstance.addLimaImage();
            // Create the vars.yaml file
            ISerializer serializerVars = new SerializerBuilder().Build();
            // Serialized with default YamlDotNet naming, so the keys in vars.yaml match the
            // VarsModel property names exactly.
            var vars_yaml = serializerVars.Serialize(varsModel);
            var varsPath = Path.Combine(ansiblePath, "vars.yaml");
            File.WriteAllText(varsPath, vars_yaml);

            Log.Info(logChannel, "vars.yaml written to " + varsPath);
            // Confirms the write actually produced the file before anything depends on it.
            if (!File.Exists(varsPath))
            {
                Log.Error(logChannel, "vars.yaml written to " + varsPath + " not found");
                return 1;
            }
            // The cluster folder sits directly under the lima root, so a clusterName of "demo"
            // maps to <limaroot>/demo.
            var clusterName = clusterConfigFile.spec.clusterName;
            var clusterPath = Path.Combine(storage.limaroot, clusterName);
            // Check if the cluster already exists
            if (Directory.Exists(clusterPath))
            {
                Log.Error(logChannel, "Cluster " + clusterName + " already exists.");
                return 1;
            }

            InventoryModel inventoryModel = new InventoryModel();
            try
            {
                // The inventory host key is the apiEndpoint IP, not masterHost. The password
                // doubles as ansible_become_pass.
                inventoryModel = CreateInventoryModel(varsModel.ansible_become_pass, varsModel.masterUser, varsModel.apiEndpointIP, varsModel.systemCpu, varsModel.systemMemory);
            }
            catch (Exception e)
            {
                Log.Error(logChannel, e.Message);
                return 1;
            }

            Helper helper = new Helper(Log);
            // Helper converts the typed model into a Fio file whose Tree is written out next.
            IFile inventoryFile = helper.ModelToFioFile(inventoryModel);

            string inventoryPath = Path.Combine(ansibleRunPath, "inventory.yaml");
            // The inventory goes into the freshly reset ansibleRun folder, while vars.yaml went
            // into the ansible folder.
            inventoryFile.Writer.Write(inventoryPath, inventoryFile.Tree, "yaml");
            Log.Info(logChannel, "inventory.yaml written to " + inventoryPath);

            //Create values.yaml for helm
            IFile helmVals = new KubeOps.Commons.Fio.File();
            // values.yaml carries the pod subnet and the plugin network type name, for example
            // "calico". It is written at the lima root, outside the reset folders, so it is
            // overwritten on each run.
            helmVals.Tree.SetElement("podSubnet",clusterConfigFile.spec.podSubnet);
            helmVals.Tree.SetElement("pluginNetwork", clusterConfigFile.spec.pluginNetwork._type);

            string valuesPath = Path.Combine(storage.limaroot, "values.yaml");
            helmVals.Writer.Write(valuesPath, helmVals.Tree);
            // Stays false on non-Linux hosts because the ansible block is skipped. That leaves
            // error at -1 below and writes no cluster storage.
            bool ansibleSucceeded = false;
            // Run Ansible in the docker container
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                try
                {
                    ContainerManager containerManager = new ContainerManager(Log);
                    // Log level and registry come from the raw config; the user comes from the
                    // vars model, which copied it from spec.masterUser.
                    ansibleSucceeded = containerManager.RunAnsible(clusterConfigFile.spec.logLevel, varsModel.masterUser, clusterConfigFile.spec.registry);
                    if (!ansibleSucceeded)
                    {
                        // A false result is logged twice, as an error and as the run status,
                        // before returning 1.
                        Log.Error(logChannel, "Cluster could not be created.");
                        Log.Info(logChannel, $"Run Ansible was successful: {ansibleSucceeded}");
                        return 1;
                    }
                }
                catch (Exception e)
                {
                    Log.Error(logChannel, "Error running ansible - " + e.Message);
                    return 1;
                }
            }

            Log.Info(logChannel, $"Run Ansible was successful: {ansibleSucceeded}");
            // -1 is the result whenever ansible did not run; only the success path below sets it
            // to 0.
            int error = -1;
            if (ansibleSucceeded)
            {
                string patchCNIPackage = string.Empty;
                // Maps the plugin type to a package. For example "calico" selects calicoPackage.
                // Any other value, including null, falls to the default and yields an empty
                // string.
                switch (clusterConfigFile.spec.pluginNetwork._type)
                {
                    case "calico":
                        patchCNIPackage = calicoPackage;
                        break;
                    case "weave":
                        patchCNIPackage = weavePackage;
                        break;
                    default:
                        patchCNIPackage = "";
                        break;
                }
                // Returns 0 without creating the cluster folder or clusterStorage.yaml. A later
                // CreateNode for this cluster name will therefore report that the cluster does not
                // exist.
                if (string.IsNullOrEmpty(patchCNIPackage))
                {
                    Log.Info(logChannel, "No Plugin Network set, you have to install it afterwards.");
                    return 0;
                }
                // create the ClusterStorageModel
                ISerializer clusterStorageSerializer = new SerializerBuilder().Build();
                var clusterStorageModel = new ClusterStorageModel();
                // The storage model embeds the whole vars model as config and lists only the
                // cluster master, keyed by masterHost.
                clusterStorageModel = GenerateClusterStorage(varsModel, clusterConfigFile);
                Log.Info(logChannel, "Prepare CNI Installation");
                // Contains is a substring test on the plugin type, so only calico clusters get the
                // calico package retagged; weave clusters skip this step.
                if (clusterStorageModel.config.pluginNetwork.Contains("calico"))
                {
                    updateInstance.retagCNI(clusterStorageModel, storage.limaroot, calicoPackage);
                }
                Log.Info(logChannel, "Finished CNI Installation");
                string clusterStorageModel_yaml = string.Empty;
                clusterStorageModel_yaml = clusterStorageSerializer.Serialize(clusterStorageModel);
                // The cluster folder is created only now, so its existence marks a cluster whose
                // create got this far. Both the duplicate check above and CreateNode rely on that.
                Directory.CreateDirectory(clusterPath);
                string clusterStoragePath = Path.Combine(clusterPath, "clusterStorage.yaml");
                // The storage file is the only persistent record of the cluster. CreateNode later
                // reads it back and rewrites it.
                File.WriteAllText(clusterStoragePath, clusterStorageModel_yaml);
                error = 0;

                Log.Info(logChannel, "clusterStorage.yaml written to " + clusterStoragePath);
                if (!error.Equals(0))
                {
                    return 1;
                }
            }
            Log.Info(logChannel, "Successfully created the cluster " + clusterName);
            // Reached with 0 after a stored cluster, or with -1 when ansible did not run because
            // the host is not Linux.
            return error;
        }
        //CreateNode is for the Nodecreate verb
        public int CreateNode(string nodeConfig)
        {
            //check if the file exists, if it doesn't exit to avoid exceptions further on
            if (!File.Exists(nodeConfig))
            {
                // As in CreateCluster, a missing file exits before the ansible folders are reset.
                Log.Error(logChannel, "File " + nodeConfig + " does not exist.");
                return 1;
            }
            // load the nodeConfig file into an object
            ITree tree = new KubeOps.Commons.Fio.File().Reader.Read(nodeConfig);
            // Check if the nodeConfig is for a node
            if (tree.GetElement("apiVersion") != "lima/nodeconfig/v1alpha1") //hardcoded - any node yaml should always have this apiVersion, so this is fine, but might need some changes down the line.
            {
                // Only lima/nodeconfig/v1alpha1 files are accepted, so passing a cluster config
                // here fails with 1.
                Log.Error(logChannel, "File " + nodeConfig + " has an invalid apiVersion.");
                return 1;
            }
            // Validation of the file
            var verify = new Verify.Verify();
            // The same Verify.VerifyYaml used for cluster configs checks the node config tree
            // here.
            if (!verify.VerifyYaml(tree, Log))
            {
                Log.Error(logChannel, "File " + nodeConfig + " is not valid.");
                return 1;
            }
            // Storage for the files
            var storage = new StorageManager(Log);
            // Create ansible folder within .lima
            var ansiblePath = Path.Combine(storage.limaroot, "ansible");
            // The folders are reset before the cluster lookup. A node config naming an unknown
            // cluster therefore still clears the previous ansible inputs.
            if (Directory.Exists(ansiblePath))
            {
                Directory.Delete(ansiblePath, true);
            }
            Directory.CreateDirectory(ansiblePath);
            // Create ansibleRun within .lima
            var ansibleRunPath = Path.Combine(storage.limaroot, "ansibleRun");
            if (Directory.Exists(ansibleRunPath))
            {
                Directory.Delete(ansibleRunPath, true);
            }
            Directory.CreateDirectory(ansibleRunPath);
            // This deserializer is reused below for clusterStorage.yaml, so both files are read
            // with the same default settings.
            IDeserializer deserializerNodeConfig = new DeserializerBuilder().Build();
            var nodeConfigModel = new NodeConfigModel();
            // deserialize the nodeConfig file into a NodeConfigModel
            try
            {
                using (var reader = new StreamReader(nodeConfig))
                {
                    nodeConfigModel = deserializerNodeConfig.Deserialize<NodeConfigModel>(reader);
                }
            }
            catch (Exception e)
            {
                Log.Error(logChannel, "Error parsing nodeConfig " + nodeConfig + " - " + e.Message);
                return(1);
            }
            // The target cluster is found only by the folder name under the lima root, for example
            // clusterName "demo" becomes <limaroot>/demo.
            var clusterPath = Path.Combine(storage.limaroot, nodeConfigModel.clusterName);
            if (!Directory.Exists(clusterPath))
            {
                Log.Error(logChannel, "Cluster " + nodeConfigModel.clusterName + " does not exist.");
                return 1;
            }
            var clusterStoragePath = Path.Combine(clusterPath, "clusterStorage.yaml");
            // A folder without the storage file is rejected. This covers a folder whose create
            // stopped before the file was written.
            if (!File.Exists(clusterStoragePath))
            {
                Log.Error(logChannel, "clusterStorage.yaml does not exist.");
                return 1;
            }
            var clusterStorageModel = new ClusterStorageModel();
            try
            {
                using (var reader = new StreamReader(clusterStoragePath))
                {
                    // The whole stored state, config plus node lists, is loaded here and later
                    // written back to the same path.
                    clusterStorageModel = deserializerNodeConfig.Deserialize<ClusterStorageModel>(reader);
                }
            }
            catch (Exception e)
            {
                Log.Error(logChannel, "Error parsing file " + clusterStoragePath + " - " + e.Message);
                return 1;

            }

            InventoryModel inventoryModel = new InventoryModel();
            try
            {
                // Exceptions from building the inventory, such as a host listed twice in the node
                // config, end the verb with 1.
                inventoryModel = GenerateAddNodeInventory(clusterStorageModel, nodeConfigModel);
            }
            catch (Exception e)
            {
                Log.Error(logChannel, "Error generating inventory model - " + e.Message);
                return 1;
            }

            Helper helper = new Helper(Log);
            IFile inventoryFile = helper.ModelToFioFile(inventoryModel);

            // Same location as ansibleRunPath above, inside the folder reset at the start of this
            // method.
            string inventoryPath = Path.Combine(storage.limaroot, "ansibleRun", "inventory.yaml");
            inventoryFile.Writer.Write(inventoryPath, inventoryFile.Tree, "yaml");

            var varsModel = new VarsModel();
            try
            {
                // GetClusterByName supplies the raw tree of the stored cluster. The vars builder
                // uses it only to recover a masterHost key absent from the typed model.
                varsModel = generateAddNodeVars(clusterStorageModel, storage.GetClusterByName(nodeConfigModel.clusterName), nodeConfigModel);
            }
            catch (Exception e)
            {
                Log.Error(logChannel, "Error generating vars model - " + e.Message);
                return 1;
            }

            // Unlike CreateCluster, vars.yaml is written through Helper and the Fio writer rather
            // than the YamlDotNet serializer.
            IFile varsFile = helper.ModelToFioFile(varsModel);
            string varsPath = Path.Combine(storage.limaroot, "ansible", "vars.yaml");
            varsFile.Writer.Write(varsPath, varsFile.Tree, "yaml");
            string patchCNIPackage = string.Empty;
            // The plugin type here comes from the stored config, so it reflects what was recorded
            // when the cluster was created.
            switch (clusterStorageModel.config.pluginNetwork)
            {
                case "calico":
                    patchCNIPackage = calicoPackage;
                    break;
                case "weave":
                    patchCNIPackage = weavePackage;
                    break;
                default:
                    patchCNIPackage = "";
                    break;
            }

            var updateInstance = new Update(Log,remoteList);
            // Prepare CNI Config Patch for node and master
            if (patchCNIPackage == calicoPackage)
            {
                // Only calico clusters get their CNI configuration patched with the stored
                // registry before nodes join.
                updateInstance.patchCNI(storage.limaroot, clusterStorageModel.config.registry, "calico");
            }

            if (patchCNIPackage == calicoPackage)
            {
                // Each kubectl rollout status call waits up to 60 seconds for its daemonset. The
                // output is only logged, so a timeout does not stop node creation.
                string getKubeRollCalico = "kubectl -n kube-system rollout status daemonset calico-node --timeout 60s";
                string getKubeRollMultus = "kubectl -n kube-system rollout status daemonset kube-multus-ds --timeout 60s";
                string kubectlRolloutOutputCni = string.Empty;
                helper.RunCommand(getKubeRollCalico, "", out kubectlRolloutOutputCni, true, true);
                Log.Info(logChannel, kubectlRolloutOutputCni);
                helper.RunCommand(getKubeRollMultus, "", out kubectlRolloutOutputCni, true, true);
                Log.Info(logChannel, kubectlRolloutOutputCni);
            }
            string getKubeRoll = string.Empty;
            // The config-update daemonset is awaited for every plugin type, not just calico.
            getKubeRoll = "kubectl -n kube-system rollout status daemonset config-update --timeout 60s";
            string kubectlRolloutOutput = string.Empty;
            helper.RunCommand(getKubeRoll, "", out kubectlRolloutOutput, true, true);
            Log.Info(logChannel, kubectlRolloutOutput);
            // For calico, values.yaml is rewritten with only podSubnet. Unlike the cluster verb,
            // no pluginNetwork key is written here.
            if (patchCNIPackage == calicoPackage)
            {
                //Create values.yaml for helm
                IFile helmVals = new KubeOps.Commons.Fio.File();
                helmVals.Tree.SetElement("podSubnet", clusterStorageModel.config.podSubnet);

                string valuesPath = Path.Combine(storage.limaroot, "values.yaml");
                helmVals.Writer.Write(valuesPath, helmVals.Tree);
            }

            // Stays empty on non-Linux hosts. Every new host is then logged as failed and none is
            // added to the stored state.
            var successfulNodes = new List<string>();
            // Run Ansible in the docker container
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                try
                {
                    ContainerManager containerManager = new ContainerManager(Log);
                    if (!containerManager.RunAnsible(varsModel.logLevel, varsModel.masterUser, varsModel.registry))
                    {
                        Log.Error(logChannel, "Node could not be created.");
                        return 1;
                    }
                    // ContainerManager reports which hosts succeeded. Only these are merged into
                    // clusterStorage.yaml below.
                    successfulNodes = containerManager.successfulNodes;
                }
                catch (Exception e)
                {
                    Log.Error(logChannel, "Error running ansible - " + e.Message);
                    return 1;
                }
            }
            // Check which nodes were successful
            List<string> allhosts = new List<string>();
            // Each group maps "hosts" to a host dictionary, so the inner loop collects the host
            // names, which are the dictionary keys.
            foreach (var element in inventoryModel.all.children.kubernetesMasters)
            {
                foreach (var host in element.Value)
                {
                    allhosts.Add(host.Key.ToString());
                }
            }
            foreach (var element in inventoryModel.all.children.kubernetesWorkers)
            {
                foreach (var host in element.Value)
                {
                    allhosts.Add(host.Key.ToString());
                }
            }
            // Hosts missing from successfulNodes are only logged; the verb still returns 0 when
            // some or all of them failed.
            foreach (var host in allhosts)
            {
                if (successfulNodes.Contains(host))
                {
                    Log.Info(logChannel, "Node joined successfully: " + host);
                }
                else
                {
                    Log.Info(logChannel, "Node failed to join: " + host);
                }
            }
            // Merges only the successful hosts into the loaded storage model before it overwrites
            // clusterStorage.yaml.
            clusterStorageModel = AddNodeToClusterStorageModel(inventoryModel, successfulNodes, clusterStorageModel);
            // Only calico clusters get the calico package retagged, as in CreateCluster.
            if (clusterStorageModel.config.pluginNetwork.Contains("calico"))
            {
                updateInstance.retagCNI(clusterStorageModel, storage.limaroot, calicoPackage);
            }
            string clusterStorageModel_yaml = string.Empty;
            ISerializer clusterStorageSerializer = new SerializerBuilder().Build();
            clusterStorageModel_yaml = clusterStorageSerializer.Serialize(clusterStorageModel);
            // Overwrites the stored state with the merged model, including the config with any
            // defaults the vars builder filled in.
            File.WriteAllText(clusterStoragePath, clusterStorageModel_yaml);
            
            return 0;
        }

        /// <summary>
        /// Generates the InventoryModel for the addNodeVerb
        /// </summary>
        /// <param name="clusterStorageModel"></param>
        /// <param name="nodeConfigModel"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        private InventoryModel GenerateAddNodeInventory(ClusterStorageModel clusterStorageModel, NodeConfigModel nodeConfigModel)
        {
            // Builds three inventory groups: cluster holds the existing master reached through the
            // API endpoint IP; kubernetesMasters and kubernetesWorkers hold only the hosts being
            // added.
            var inventoryModel = new InventoryModel
            {
                all = new allModel()
                {
                    children = new ChildrenModel()
                    {
                        cluster = new(),
                        kubernetesMasters = new(),
                        kubernetesWorkers = new()
                    }
                }
            };
            var controlPlane = new Dictionary<string, HostsModel>();
            var workerNode = new Dictionary<string, HostsModel>();
            Dictionary<string, Dictionary<string, HostsModel>> kubernetesMaster = new();
            Dictionary<string, Dictionary<string, HostsModel>> kubernetesWorker = new();
            Dictionary<string, Dictionary<string, HostsModel>> cluster = new();
            // Credentials and resources for the existing master come from the stored config, not
            // from the node config.
            var masterHost = new HostsModel()
            {
                ansible_user = clusterStorageModel.config.masterUser,
                ansible_password = clusterStorageModel.config.masterPassword,
                ansible_systemCpu = clusterStorageModel.config.systemCpu,
                ansible_systemMemory = clusterStorageModel.config.systemMemory
            };
            // The existing master is addressed by apiEndpointIP, matching the host key
            // CreateCluster put in its inventory.
            Dictionary<string, HostsModel> hosts = new()
            {
                { clusterStorageModel.config.apiEndpointIP, masterHost }
            };
            cluster.Add("hosts", hosts);

            // A node config without masters still yields a "hosts" entry with an empty dictionary,
            // which the later loops in CreateNode rely on.
            if (nodeConfigModel.spec.masters != null)
            {
                foreach (var node in nodeConfigModel.spec.masters)
                {
                    var nodeModel = new HostsModel
                    {
                        ansible_user = node.user,
                        ansible_systemCpu = node.systemCpu,
                        ansible_systemMemory = node.systemMemory,
                        ansible_password = node.password
                    };
                    // Hosts already stored are logged and skipped rather than rejected.
                    // Dictionary.Add still throws if the same new host appears twice in the node
                    // config.
                    if (!clusterStorageModel.nodes.masters.ContainsKey(node.host))
                    {
                        controlPlane.Add(node.host, nodeModel);
                    }
                    else
                    {
                        Log.Error(logChannel, "Control-plane node " + node.host + " already exists in clusterStorage.");
                    }

                }
            }
            kubernetesMaster.Add("hosts", controlPlane);

            if (nodeConfigModel.spec.workers != null)
            {
                foreach (var node in nodeConfigModel.spec.workers)
                {
                    var nodeModel = new HostsModel
                    {
                        ansible_user = node.user,
                        ansible_systemCpu = node.systemCpu,
                        ansible_systemMemory = node.systemMemory,
                        ansible_password = node.password
                    };
                    // A null worker map means the cluster has no workers yet, so every requested
                    // worker is added without a duplicate check.
                    if (clusterStorageModel.nodes.workers != null)
                    {
                        if (!clusterStorageModel.nodes.workers.ContainsKey(node.host))
                        {
                            workerNode.Add(node.host, nodeModel);
                        }
                        else
                        {
                            Log.Error(logChannel, "Worker node " + node.host + " already exists in clusterStorage.");
                        }
                    }
                    else
                    {
                        workerNode.Add(node.host, nodeModel);
                    }

                }
            }
            kubernetesWorker.Add("hosts", workerNode);
            var additionalVars = new HostsModel
            {
                ansible_user = clusterStorageModel.config.masterUser,
                ansible_password = clusterStorageModel.config.masterPassword,
                ansible_systemCpu = "",
                ansible_systemMemory = "",
            };

            var ind = 0;
            for (int i = 0; i < clusterStorageModel.nodes.masters.Count; i++)
            {
                if (clusterStorageModel.nodes.masters.ElementAt(i).Key.ToString() == clusterStorageModel.config.clusterMaster.ToString())
                {
                    //found it
                    ind = i;
                    break;
                }
            }
            var cpu = clusterStorageModel.nodes.masters.ElementAt(ind).Value.systemCpu;
            if (cpu != null)
            {
                additionalVars.ansible_systemCpu = cpu;
            }
            var memory = clusterStorageModel.nodes.masters.ElementAt(ind).Value.systemMemory;
            if (memory != null)
            {
                additionalVars.ansible_systemMemory = memory;
            }

            // The three groups replace the empty dictionaries set in the initializer.
            inventoryModel.all.children.kubernetesMasters = kubernetesMaster;
            inventoryModel.all.children.kubernetesWorkers = kubernetesWorker;
            inventoryModel.all.children.cluster = cluster;

            return inventoryModel;

        }

        /// <summary>
        /// Generates the VarsModel for one of the CreateVerbs
        /// </summary>
        /// <param name="clusterStorageModel"></param>
        /// <param name="clusterStorage"></param>
        /// <param name="nodeConfigModel"></param>
        /// <returns></returns>
        private VarsModel generateAddNodeVars(ClusterStorageModel clusterStorageModel, ITree clusterStorage, NodeConfigModel nodeConfigModel)
        {
            // Starts from the stored config and fills defaults for keys older storage files may
            // lack. It then rebuilds masterIPs from the stored master list.
            VarsModel varsModel = new VarsModel();
            varsModel = clusterStorageModel.config;
            IList<string> varlist = new List<string>();
            varlist = clusterStorage.GetAllKeys();

            var masters = new List<string>();

            // Defaults mirror the cluster verb: debug false, SELinux mode "enforcing", and the
            // pipe path "/ansibleRun/goPipe".
            if (varsModel.debug == null)
            {
                varsModel.debug = false;
            }
            if (varsModel.enforcing == null)
            {
                varsModel.enforcing = "enforcing";
            }
            if (varsModel.clusterMaster == null)
            {
                // Falls back to a config.masterHost key in the raw tree when the typed model has
                // no clusterMaster; if neither exists, clusterMaster stays null.
                if (varlist.FirstOrDefault(s => s.Contains("config.masterHost")) != null)
                {
                    var masterhost = clusterStorage.GetElement("config.masterHost");
                    varsModel.clusterMaster = masterhost;
                }
            }
            if (varsModel.goPipePath == null)
            {
                varsModel.goPipePath = "/ansibleRun/goPipe";
            }
            masters = new List<string>();
            //masterip
            foreach (KeyValuePair<string, Masters> master in clusterStorageModel.nodes.masters)
            {
                masters.Add(master.Key);
            }
            varsModel.tmpCopyDir = clusterStorageModel.config.tmpCopyDir;
            varsModel.rpmServer = clusterStorageModel.config.rpmServer;
            varsModel.auditLogPath = clusterStorageModel.config.auditLogPath;
            varsModel.masterIPs = masters;
            return varsModel;
        }
        //CreateVarsModelFromClusterConfigModel() creates a varsModel out of the lima cluster yaml
        //(/ansible/vars.yaml)
        private VarsModel CreateVarsModelFromClusterConfigModel(ClusterConfigModel clusterConfig)
        {
            VarsModel varsModel = new VarsModel();
            // one to one assignments
            varsModel.debug = (bool)(clusterConfig.spec.debug.HasValue ? clusterConfig.spec.debug : false);
            varsModel.sudo = (bool)(clusterConfig.spec.sudo.HasValue ? clusterConfig.spec.sudo : false);
            varsModel.auditLog = (bool)(clusterConfig.spec.auditLog != null ? clusterConfig.spec.auditLog : true);
            // useInsecureRegistry is a plain bool in the config model, so a missing value reads as
            // false.
            varsModel.useInsecureRegistry = clusterConfig.spec.useInsecureRegistry;
            varsModel.ignoreFirewallError = (bool)(clusterConfig.spec.ignoreFirewallError.HasValue ? clusterConfig.spec.ignoreFirewallError : false);

            var apiEndpoint_array = clusterConfig.spec.apiEndpoint.Split(':');
            varsModel.apiEndpointIP = apiEndpoint_array[0];
            varsModel.apiEndpointPort = apiEndpoint_array[1];

            varsModel.kubernetesVersion = clusterConfig.spec.kubernetesVersion;
            varsModel.registry = clusterConfig.spec.registry;
            varsModel.containerRuntime = clusterConfig.spec.containerRuntime;



            // Missing or true seLinuxSupport gives "enforcing"; only an explicit false gives
            // "permissive".
            if (clusterConfig.spec.seLinuxSupport == null)
            {
                varsModel.enforcing = "enforcing";
            }
            else if (clusterConfig.spec.seLinuxSupport == true)
            {
                varsModel.enforcing = "enforcing";
            }
            else varsModel.enforcing = "permissive";

            varsModel.serviceSubnet = clusterConfig.spec.serviceSubnet;
            varsModel.podSubnet = clusterConfig.spec.podSubnet;
            var serviceSubnetIp = clusterConfig.spec.serviceSubnet.Split('/')[0];
            var podSubnetIp = clusterConfig.spec.podSubnet.Split('/')[0];
            if (serviceSubnetIp == podSubnetIp)
            {
                throw new Exception("PodSubnet and ServiceSubnet can not have the same IP address.");
            }

            //PluginNetwork
            varsModel.pluginNetwork = clusterConfig.spec.pluginNetwork._type;
            // The weave password is read only for weave; other plugin types leave weavePassword
            // unset.
            if (clusterConfig.spec.pluginNetwork._type == "weave")
            {
                varsModel.weavePassword = clusterConfig.spec.pluginNetwork.parameters.weavePassword;
            }


            varsModel.logLevel = clusterConfig.spec.logLevel;
            varsModel.firewall = clusterConfig.spec.firewall;

            // A new cluster has exactly one master, so masterIPs starts as a one-element list
            // holding masterHost.
            varsModel.clusterMaster = clusterConfig.spec.masterHost;
            List<string> list = new List<string>();
            list.Add(clusterConfig.spec.masterHost);
            varsModel.masterIPs = list;
            varsModel.masterUser = clusterConfig.spec.masterUser;
            varsModel.masterPassword = clusterConfig.spec.masterPassword;
            // The master password also serves as the sudo password ansible uses on the master.
            varsModel.ansible_become_pass = clusterConfig.spec.masterPassword;
            varsModel.systemCpu = clusterConfig.spec.systemCpu;
            varsModel.systemMemory = clusterConfig.spec.systemMemory;
            var storage = new StorageManager(Log);
            varsModel.limaRoot = @storage.limaroot;
            // The kubernetes package must already be pulled. For example version "1.24.1" requires
            // the folder <limaroot>/packages/kubernetes-1.24.1; createNewImageList later reads
            // imagelist.yaml from the same folder.
            var kubeVersion = Path.Combine(storage.limaroot, "packages", "kubernetes-" + varsModel.kubernetesVersion);
            if (!Directory.Exists(kubeVersion))
            {
                throw new Exception("The specified kubernetes version does not exist locally. Please pull the package before setting up a cluster.");
            }
            varsModel.tmpCopyDir = clusterConfig.spec.tmpCopyDir;
            varsModel.rpmServer = clusterConfig.spec.rpmServer;
            // On Linux this yields "/ansibleRun/goPipe", the same value generateAddNodeVars uses
            // as its default.
            varsModel.goPipePath = System.IO.Path.Combine("/ansibleRun", "goPipe");
            varsModel.auditLogPath = clusterConfig.spec.auditLogPath;
            Log.Info(logChannel, "Created vars.yaml in memory.");
            return varsModel;
        }
        //CreateInventoryModel creates the inventory file for setting up 
        //(/ansibleRun/inventory.yaml)
        private InventoryModel CreateInventoryModel(string ansiblePassword, string ansibleUser, string clusterMaster, string cpu, string memory)
        {
            // Unlike the node inventory, this one has only the kubernetesClusterMaster group with
            // a single host.
            var inventoryModel = new InventoryModel
            {
                all = new allModel()
                        {
                            children = new ChildrenModel()
                            {
                                kubernetesClusterMaster = new()
                            }
                        }
            };
            var masterHost = new HostsModel
            {
                ansible_password = ansiblePassword,
                ansible_user = ansibleUser,
                ansible_systemCpu = cpu,
                ansible_systemMemory = memory
            };

            // The clusterMaster argument is the host key; CreateCluster passes the API endpoint IP
            // here.
            Dictionary<string, HostsModel> hosts = new()
            {
                { clusterMaster, masterHost },
            };
            inventoryModel.all.children.kubernetesClusterMaster.Add("hosts", hosts);
            Log.Info(logChannel, "Created inventory.yaml in memory.");
            return inventoryModel;
        }
        /// <summary>
        /// Generates the ClusterStorage from whatever is in VarsModel and ClusterConfigModel. Only at cluster creation
        /// </summary>
        /// <param name="varsModel"></param>
        /// <param name="clusterConfigModel"></param>
        /// <returns></returns>
        private ClusterStorageModel GenerateClusterStorage(VarsModel varsModel, ClusterConfigModel clusterConfigModel)
        {
            // The storage apiVersion is fixed at lima/storage/v1alpha2. The config section is the
            // full vars model, so everything in vars.yaml is stored with the cluster.
            var clusterStorageModel = new ClusterStorageModel
            {
                apiVersion = "lima/storage/v1alpha2",
                config = varsModel,
                nodes = new Nodes()
            };

            var masters = new Masters
            {
                user = clusterConfigModel.spec.masterUser,
            };

            // The master is keyed by varsModel.clusterMaster (spec.masterHost), while the
            // inventory used apiEndpointIP. The two differ when the endpoint is not the master
            // address.
            Dictionary<string, Masters> masterDict = new()
            {
                { varsModel.clusterMaster,masters }
            };
            clusterStorageModel.nodes.masters = masterDict;
            return clusterStorageModel;
        }
        /// <summary>
        /// Updates the clusterStorageModel to include the newly added nodes.
        /// </summary>
        /// <param name="inventoryModel"></param>
        /// <param name="successfulNodes"></param>
        /// <param name="clusterStorageModel"></param>
        /// <returns></returns>
        private ClusterStorageModel AddNodeToClusterStorageModel(InventoryModel inventoryModel, List<string> successfulNodes, ClusterStorageModel clusterStorageModel)
        {
            // Only hosts in successfulNodes are copied into storage; failed hosts leave no trace
            // in clusterStorage.yaml.
            Dictionary<string, HostsModel>? hostDictionary;
            if (inventoryModel.all.children.kubernetesWorkers != null)
            {
                inventoryModel.all.children.kubernetesWorkers.TryGetValue("hosts", out hostDictionary);
                foreach (var node in hostDictionary)
                {
                    if (successfulNodes.Contains(node.Key.ToString()))
                    {
                        var worker = new Workers
                        {
                            user = node.Value.ansible_user,
                            systemCpu = node.Value.ansible_systemCpu,
                            systemMemory = node.Value.ansible_systemMemory
                        };
                        if (clusterStorageModel.nodes.workers == null)
                        {
                            clusterStorageModel.nodes.workers = new();
                        }
                        // Dictionary.Add throws on a key that is already stored.
                        // GenerateAddNodeInventory skips stored workers, so new keys are expected
                        // here.
                        clusterStorageModel.nodes.workers.Add(node.Key, worker);
                    }
                }
            }
            if (inventoryModel.all.children.kubernetesMasters != null)
            {
                inventoryModel.all.children.kubernetesMasters.TryGetValue("hosts", out hostDictionary);
                foreach (var node in hostDictionary)
                {
                    if (successfulNodes.Contains(node.Key))
                    {
                        var master = new Masters
                        {
                            user = node.Value.ansible_user,
                            systemCpu = node.Value.ansible_systemCpu,
                            systemMemory = node.Value.ansible_systemMemory
                        };
                        if (clusterStorageModel.nodes.masters == null)
                        {
                            clusterStorageModel.nodes.masters = new();
                        }
                        // New masters also join config.masterIPs, so a later CreateNode run starts
                        // with the full list even before generateAddNodeVars rebuilds it.
                        clusterStorageModel.nodes.masters.Add(node.Key, master);
                        if(clusterStorageModel.config.masterIPs == null)
                        {
                            clusterStorageModel.config.masterIPs = new List<string>();
                        }
                        clusterStorageModel.config.masterIPs.Add(node.Key);
                    }
                }
            }
            return clusterStorageModel;
        }

        /// <summary>
        /// Create images file based of we're installing a different kube version
        /// </summary>
        /// <param name="varsmodel"></param>
        /// <param name="storage"></param>
        /// <returns></returns>
        private int createNewImageList(VarsModel varsmodel, StorageManager storage)
        {
            // The old images file is deleted first, so any later failure leaves no images file
            // instead of one for another kubernetes version.
            string limaroot = storage.limaroot;
            if (System.IO.File.Exists(System.IO.Path.Combine(limaroot, "images")))
            {
                System.IO.File.Delete(System.IO.Path.Combine(limaroot, "images"));
            }
            //first read yaml

            KubeOps.Commons.Interface.Fio.IFile imageListFile = new KubeOps.Commons.Fio.File();
            // Built with "/" separators, giving
            // <limaroot>/packages/kubernetes-<version>/imagelist.yaml.
            string imageListPath = limaroot + "/packages/kubernetes-" + varsmodel.kubernetesVersion + "/imagelist.yaml";
            try
            {
                // The Fio read serves only to check that the file can be read; its tree is
                // discarded and the file is parsed again below.
                imageListFile.Reader.Read(imageListPath);
            }
            catch (Exception)
            {
                Log.Error(logChannel, "Cannot read imagelist.yaml of kubernetes version.");
                // A read failure returns -1 and a parse failure returns 1; CreateCluster treats
                // any nonzero result as failure.
                return -1;
            }
            IDeserializer deserializerImageList = new DeserializerBuilder().Build();
            var imageModel = new ImageListModel();
            //create model of image list
            try
            {
                using (var reader = new StreamReader(imageListPath))
                {
                    imageModel = deserializerImageList.Deserialize<ImageListModel>(reader);
                }
            }
            catch (Exception e)
            {
                Log.Error(logChannel, "Error at parsing imageList file given file " + imageListPath);
                Log.Error(logChannel, "stacktrace: " + e.Message);
                return 1;
            }
            //now actually build the image list for the packages
            List<string> imagesList = new List<string>();
            // Entries missing either image or tag are skipped without a message.
            foreach (var element in imageModel.image)
            {
                string name = string.Empty;
                name = element.image;

                string tag = string.Empty;
                tag = element.tag;

                if (name != null && tag != null)
                {
                    // Only the last path segment is kept. For example image
                    // "myregistry/path/kube-proxy" with tag "v1.24.1" becomes
                    // "kube-proxy:v1.24.1".
                    name = name.Split("/").Last();

                    string image = string.Empty;
                    image = name + ":" + tag;

                    imagesList.Add(image);
                    Log.Info(logChannel, "k8s image name: " + name);
                }
            }
            // Writes one name:tag per line to <limaroot>/images, the file deleted at the start of
            // this method.
            using (StreamWriter outputFile = new StreamWriter(System.IO.Path.Combine(limaroot, "images")))
            {
                foreach (string line in imagesList)
                    outputFile.WriteLine(line);
            }
            return 0;
        }

    }
}
