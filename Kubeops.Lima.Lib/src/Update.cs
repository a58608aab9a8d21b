/*
 * Updates an existing cluster by running an Ansible update through a container. UpdateRun clears
 * and recreates the ansible and ansibleRun folders under the storage root. It loads the cluster
 * tree and clusterStorage.yaml, and can copy a template file to haproxy.cfg. When registry is set
 * and the network plugin contains "calico", it repoints the network images first. It then builds
 * an inventory with generateUpdateInventory and a vars file with generateUpdateVars, writes both,
 * and runs Ansible. Finally it compares the nodes the container reports as successful with the
 * stored node list, and only on full success writes the settings back to clusterStorage.yaml.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Fio;
using KubeOps.Commons.Logging;
using Kubeops.Lima.Lib.Package;
using Kubeops.Lima.Lib.Models.Lima.Storage;
using YamlDotNet.Serialization;
using File = System.IO.File;


namespace Kubeops.Lima.Lib;

public class Update
{
    /// <summary>
    /// Channel name passed to every log call in this class.
    /// </summary>
    const string logChannel = "lima";
    /// <summary>
    /// Kept only to pass into PackageManager in retagCNI.
    /// </summary>
    public string remoteList;
    private LoggingManager Log;
    /// <summary>
    /// Captured once when the object is built, so a later directory change does not affect the
    /// kubectl calls in patchCNI.
    /// </summary>
    string currentDirectory = Directory.GetCurrentDirectory();
    /// <summary>
    /// Package reference that UpdateRun passes to retagCNI both before and after the Ansible run.
    /// </summary>
    public const string calicoPackage = "kubeops/calicomultus:0.0.5";

    public Update(LoggingManager Log, string remoteList)
    {
        this.Log = Log;
        this.remoteList = remoteList;
    }

    /// <summary>
    /// Returns 0 on success and 1 when the cluster cannot be found. Every other failure returns -1,
    /// either directly or through ret, which is never changed from -1. The steps must run in order,
    /// because the inventory and vars files must be written before RunAnsible, and the storage is
    /// written back only after the node comparison.
    /// </summary>
    public int UpdateRun(string clusterName, string templateFile, bool loadBalancer, bool registry, int parallel)
    {
        this.Log.Debug1(logChannel, "Clustername: " + clusterName);
        this.Log.Debug1(logChannel, "templateFile: " + templateFile);
        this.Log.Debug1(logChannel, $"loadBalancer: {loadBalancer}");
        this.Log.Debug1(logChannel, $"registry: {registry}");
        this.Log.Debug1(logChannel, $"parallel: {parallel}");

        int ret = -1;
        ITree clusterTree = new Tree();

        // INIT
        StorageManager storManager = new StorageManager(this.Log);
        // Both working folders are removed with their contents and recreated empty, so files from
        // an earlier run never reach this run.
        string ansibleUpdateDirectoryPath = Path.Combine(storManager.limaroot, "ansible");
        string ansibleUpdateRunDirectoryPath = Path.Combine(storManager.limaroot, "ansibleRun");
        if (Directory.Exists(ansibleUpdateDirectoryPath))
        {
            Directory.Delete(ansibleUpdateDirectoryPath, true);
        }
        Directory.CreateDirectory(ansibleUpdateDirectoryPath);
        if (Directory.Exists(ansibleUpdateRunDirectoryPath))
        {
            Directory.Delete(ansibleUpdateRunDirectoryPath, true);
        }
        Directory.CreateDirectory(ansibleUpdateRunDirectoryPath);
        try
        {
            // Any exception from the lookup is reported as a missing cluster rather than passed
            // on.
            clusterTree = storManager.GetClusterByName(clusterName);
        }
        catch (Exception)
        {
            this.Log.Error(logChannel, "Cluster " + clusterName + " not found!");
            return 1;
        }

        IList<string> keyList = new List<string>();
        try
        {
            keyList = clusterTree.GetAllKeys();
        }
        catch
        {
            this.Log.Error(logChannel, "Cluster " + clusterName + " not found!");
            return 1;
        }
        // A cluster counts as present only if one of its tree keys contains "nodes". A tree with
        // no such key is also reported as not found.
        string? findFolder = keyList.FirstOrDefault(s => s.Contains("nodes"));
        if (findFolder == null)
        {
            this.Log.Error(logChannel, "Cluster " + clusterName + " not found!");
            return 1;
        }

        ClusterStorageModel clusterstorage = new ClusterStorageModel();
        // The storage file is read from the cluster's own folder,
        // limaroot/clusterName/clusterStorage.yaml, and is the source for the inventory, the vars
        // and the CNI steps.
        string clusterStoragePath = Path.Combine(storManager.limaroot, clusterName, "clusterStorage.yaml");
        IDeserializer deserializerStorage = new DeserializerBuilder().Build();
        try
        {
            using (StreamReader readerStorage = new StreamReader(clusterStoragePath))
            {
                clusterstorage = deserializerStorage.Deserialize<ClusterStorageModel>(readerStorage);
            }
        }
        catch (Exception e)
        {
            this.Log.Error(logChannel, "Error parsing file " + clusterStoragePath + " - " + e.Message);
            // A parse failure returns -1, unlike the lookup failures above, which return 1.
            return -1;
        }
        // The template is optional. When a path is given, its bytes replace haproxy.cfg in the
        // storage root before anything runs on the nodes.
        if (!string.IsNullOrEmpty(templateFile))
        {
            var templateFileBytes = this.ReadTemplateFile(templateFile);
            // ReadTemplateFile returns an empty array on a read error, so an existing but empty
            // template file is also rejected here.
            if (templateFileBytes.Length < 1)
            {
                this.Log.Error(logChannel, "Reading template file was not successful.");
                return -1;
            }
            if (!this.WriteTemplateFile(templateFileBytes, storManager))
            {
                this.Log.Error(logChannel, "writing template file was not successful");
                return -1;
            }
        }
        Helper helper = new Helper(this.Log);

        // ImagePush
        if( registry && clusterstorage.config.pluginNetwork.Contains("calico"))
        {
            retagCNI(clusterstorage , storManager.limaroot , calicoPackage);
            patchCNI(storManager.limaroot , clusterstorage.config.registry, "calico");
            string cmdCalico = "kubectl -n kube-system rollout status daemonset calico-node --timeout 60s";
            string cmdMultus = "kubectl -n kube-system rollout status daemonset kube-multus-ds --timeout 60s";
            string responseString = string.Empty;
            helper.RunCommand(cmdCalico, "", out responseString, true, true);
            this.Log.Info(logChannel , responseString);
            helper.RunCommand(cmdMultus, "", out responseString, true, true);
            this.Log.Info(logChannel , responseString);
            string configUpdateCmd = string.Empty;
            configUpdateCmd = "kubectl -n kube-system rollout status daemonset config-update --timeout 60s";
            string updateString = string.Empty;
            helper.RunCommand(configUpdateCmd, "", out updateString, true, true);
            this.Log.Info(logChannel , updateString);
        }

        InventoryModel updateInventory = new InventoryModel();
        updateInventory = this.generateUpdateInventory(clusterTree, loadBalancer, registry, clusterstorage);
        // Each error path in generateUpdateInventory returns a fresh InventoryModel, and its all
        // member is what this check tests to detect the failure.
        if (updateInventory.all == null)
        {
            return ret;
        }

        IFile clusterInventoryFile = helper.ModelToFioFile<InventoryModel>(updateInventory);
        string inventoryOutputpath = Path.Combine(ansibleUpdateRunDirectoryPath, "inventory.yaml");
        clusterInventoryFile.Writer.Write(inventoryOutputpath, clusterInventoryFile.Tree);
        this.Log.Info(logChannel, "inventory.yaml written to " + inventoryOutputpath);

        VarsModel updateVars = new VarsModel();
        // On error generateUpdateVars returns a fresh VarsModel. A null clusterMaster marks that
        // failure here.
        updateVars = this.generateUpdateVars(clusterstorage, parallel);
        if (updateVars.clusterMaster == null)
        {
            return ret;
        }

        // Unlike the inventory, the vars file goes under KUBEOPSROOT/lima/ansible. If that
        // variable is unset, Path.Combine throws on the null argument.
        string ansibleVarsPath = Path.Combine(Environment.GetEnvironmentVariable("KUBEOPSROOT")!, "lima", "ansible", "vars.yaml");
        IFile clusterVarsFile = helper.ModelToFioFile<VarsModel>(updateVars);
        clusterVarsFile.Writer.Write(ansibleVarsPath, clusterVarsFile.Tree);

        List<string> successfulNodes = new List<string>();
        bool result = false;
        try
        {
            ContainerManager containerManager = new ContainerManager(this.Log);
            result = containerManager.RunAnsible(clusterstorage.config.logLevel, clusterstorage.config.masterUser, clusterstorage.config.registry);
            // The list of nodes the container reported as successful is taken from the manager
            // after the run, and later compared with the stored node list.
            successfulNodes = containerManager.successfulNodes;
        }
        catch (Exception e)
        {
            this.Log.Error(logChannel, e.Message);
            return -1;
        }
        if (!result)
        {
            this.Log.Error(logChannel, "runAnsible was not successful.");
            return ret;
        }
        // With a registry and a calico plugin, the network package is pulled and installed a
        // second time after Ansible finishes.
        if (registry)
        {
            if( clusterstorage.config.pluginNetwork.Contains("calico") )
            {
                retagCNI(clusterstorage , storManager.limaroot , calicoPackage);
            }
        }
        // Every master and worker key from clusterStorage.yaml is collected, so that any node
        // missing from successfulNodes shows up as failed. Workers are optional, while the masters
        // dictionary is iterated without a check.
        List<string> nodeList = new List<string>();
        foreach (KeyValuePair<string, Masters> master in clusterstorage.nodes.masters)
        {
            nodeList.Add(master.Key.ToString());
        }
        if (clusterstorage.nodes.workers != null)
        {
            foreach (KeyValuePair<string, Workers> worker in clusterstorage.nodes.workers)
            {
                nodeList.Add(worker.Key.ToString());
            }
        }

        if (!this.printNodeStatusUpdate(successfulNodes, nodeList, updateVars, clusterstorage, clusterName))
        {
            return ret;
        }
        this.Log.Info(logChannel, "Successfully updated the cluster " + clusterName + ".");

        return 0;
    }

    /// <summary>
    /// Builds the Ansible inventory, with one of three group layouts. With loadBalancer, it fills
    /// the updateLoadBalancer groups. Otherwise, with registry, it fills copyLBImage and
    /// updatestaticRegistry. Otherwise it fills updateClustermaster, updateMasters and
    /// updateWorkers. Each group is a dictionary with a single "hosts" key that maps node names to
    /// their login data. A node without a user aborts the build and returns an empty model.
    /// loadBalancer wins over registry when both are set.
    /// </summary>
    public InventoryModel generateUpdateInventory(ITree storageTree, bool loadBalancer, bool registry, ClusterStorageModel clusterStor)
    {
        InventoryModel updateInventory = new InventoryModel();
        updateInventory.all = new allModel();
        updateInventory.all.children = new ChildrenModel();

        string clusterMaster = string.Empty;
        clusterMaster = clusterStor.config.clusterMaster;
        this.Log.Debug1(logChannel, "ClusterMaster: " + clusterMaster);

        Dictionary<string, Masters> masters = new Dictionary<string, Masters>();
        Dictionary<string, Workers>? workers = new Dictionary<string, Workers>();

        masters = clusterStor.nodes.masters;
        workers = clusterStor.nodes.workers;

        Dictionary<string, HostsModel> mastersDict = new Dictionary<string, HostsModel>();
        Dictionary<string, HostsModel> workersDict = new Dictionary<string, HostsModel>();

        this.Log.Debug1(logChannel, $"loadBalancer: {loadBalancer}");
        // The load-balancer layout puts the cluster master alone in its own group, with the shared
        // masterUser and masterPassword. The other masters and the workers use their own per-node
        // user, and also their own password when it is not null.
        if (loadBalancer)
        {
            updateInventory.all.children.updateLoadBalancerClustermaster = new Dictionary<string, Dictionary<string, HostsModel>>();
            var hostsModel = new HostsModel();

            var password = clusterStor.config.masterPassword;
            var user = clusterStor.config.masterUser;

            hostsModel.ansible_user = user;
            hostsModel.ansible_password = password;

            var hosts = new Dictionary<string, HostsModel>();
            hosts.Add(clusterMaster, hostsModel);

            updateInventory.all.children.updateLoadBalancerClustermaster.Add("hosts", hosts);

            this.Log.Debug1(logChannel, $"Number of masters: {masters.Count}");
            if (masters != null)
            {
                updateInventory.all.children.updateLoadBalancerMasters = new Dictionary<string, Dictionary<string, HostsModel>>();
                foreach (KeyValuePair<string, Masters> masterElement in masters)
                {
                    var hostsModelUpdateLBMaster = new HostsModel();
                    var tmpMaster = masterElement.Value;

                    this.Log.Debug1(logChannel, "masterElement.Host: " + masterElement.Key);
                    // The cluster master is skipped here because it already has its own group. For
                    // example, with masters m1, m2, m3 and clusterMaster m1, this group gets only
                    // m2 and m3.
                    if ( clusterMaster != masterElement.Key )
                    {
                        string user_update_lbmaster = string.Empty;
                        if (tmpMaster.user == null)
                        {
                            this.Log.Error(logChannel, "User of node " + masterElement.Key + " not found in  clusterConfig.");
                            return new InventoryModel();
                        }
                        else
                        {
                            user_update_lbmaster = tmpMaster.user;
                        }
                        hostsModelUpdateLBMaster.ansible_user = user_update_lbmaster;
                        string password_update_lbmaster = string.Empty;
                        password_update_lbmaster = tmpMaster.password;
                        if (password_update_lbmaster != null)
                        {
                            hostsModelUpdateLBMaster.ansible_password = password_update_lbmaster;
                        }
                        mastersDict.Add(masterElement.Key, hostsModelUpdateLBMaster);
                    }
                }
                // The hosts entry is added even when no other master exists, which leaves an empty
                // hosts map.
                updateInventory.all.children.updateLoadBalancerMasters.Add("hosts", mastersDict);
            }
            if (workers != null)
            {
                updateInventory.all.children.updateLoadBalancerWorkers = new Dictionary<string, Dictionary<string, HostsModel>>();
                foreach (KeyValuePair<string, Workers> workerElement in workers)
                {
                    var hostsModelUpdateWorker = new HostsModel();
                    var tmpWorker = workerElement.Value;

                    this.Log.Debug1(logChannel, "workerElement.Host: " + workerElement.Key);
                    string user_update_lbworker = string.Empty;
                    if (tmpWorker.user == null)
                    {
                        this.Log.Error(logChannel, "user of node " + workerElement.Key + "  not found in  clusterConfig.");
                        return new InventoryModel();
                    }
                    else
                    {
                        user_update_lbworker = tmpWorker.user;
                    }
                    hostsModelUpdateWorker.ansible_user = user_update_lbworker;
                    string password_update_lbworker = string.Empty;
                    password_update_lbworker = tmpWorker.password;
                    if (password_update_lbworker != null)
                    {
                        hostsModelUpdateWorker.ansible_password = password_update_lbworker;
                    }
                    workersDict.Add(workerElement.Key, hostsModelUpdateWorker);
                }
                updateInventory.all.children.updateLoadBalancerWorkers.Add("hosts", workersDict);
            }
        }
        else if ( registry )
        {
            updateInventory.all.children.copyLBImage = new Dictionary<string,Dictionary<string, HostsModel>>();
            if( masters != null )
            {
                foreach (KeyValuePair<string, Masters> masterElement in masters)
                {
                    string user_update_lbmaster = string.Empty;
                    if (masterElement.Value.user == null)
                    {
                        this.Log.Error(logChannel, "User of node " + masterElement.Key + "  not found in  clusterConfig.");
                        return new InventoryModel();
                    }
                    else
                    {
                        user_update_lbmaster = masterElement.Value.user;
                    }
                    string? password = string.Empty;
                    password = clusterStor.config.masterPassword;
                    HostsModel hostsModelUpdateLBMaster = new HostsModel
                    {
                        ansible_password = password,
                        ansible_user = user_update_lbmaster
                    };
                    mastersDict.Add(masterElement.Key, hostsModelUpdateLBMaster);
                }
            }
            if( workers != null )
            {
                foreach (KeyValuePair<string, Workers> workerElement in workers)
                {
                    string user_update_lbworker = string.Empty;
                    if (workerElement.Value.user == null)
                    {
                        this.Log.Error(logChannel, "User of node " + workerElement.Key + "  not found in  clusterConfig.");
                        return new InventoryModel();
                    }
                    else
                    {
                        user_update_lbworker = workerElement.Value.user;
                    }
                    string password = string.Empty;
                    password = clusterStor.config.masterPassword;
                    HostsModel hostsModelUpdateLBWorker = new HostsModel
                    {
                        ansible_password = password,
                        ansible_user = user_update_lbworker
                    };
                    // Worker entries go into the same dictionary as the masters, so copyLBImage
                    // lists every node. Dictionary.Add throws if a worker name equals a master
                    // name.
                    mastersDict.Add(workerElement.Key, hostsModelUpdateLBWorker);
                }
            }
            if(masters != null || workers != null )
            {
                updateInventory.all.children.copyLBImage.Add("hosts", mastersDict);
            }
            // Fresh dictionaries keep the copyLBImage hosts map from being changed by the registry
            // group built next.
            mastersDict = new Dictionary<string,HostsModel>();
            workersDict = new Dictionary<string,HostsModel>();
            // The static-registry group is filled from masters only. Workers are not included.
            updateInventory.all.children.updatestaticRegistry = new Dictionary<string,Dictionary<string, HostsModel>>();
            if( masters != null )
            {
                foreach (KeyValuePair<string, Masters> masterElement in masters)
                {
                    string user_update_registry = string.Empty;
                    if (masterElement.Value.user == null)
                    {
                        this.Log.Error(logChannel, "User of node " + masterElement.Key + "  not found in  clusterConfig.");
                        return new InventoryModel();
                    }
                    else
                    {
                        user_update_registry = masterElement.Value.user;
                    }
                    var password = string.Empty;
                    password = clusterStor.config.masterPassword;
                    HostsModel hostsModelUpdateRegistry = new HostsModel
                    {
                        ansible_password = password,
                        ansible_user = user_update_registry
                    };
                    mastersDict.Add(masterElement.Key , hostsModelUpdateRegistry );
                }
                updateInventory.all.children.updatestaticRegistry.Add("hosts", mastersDict);
            }
        }
        else
        {
            updateInventory.all.children.updateClustermaster = new Dictionary<string, Dictionary<string, HostsModel>>();
            var hostsModelMaster = new HostsModel();
            var password = clusterStor.config.masterPassword;
            var user = clusterStor.config.masterUser;
            hostsModelMaster.ansible_user = user;
            hostsModelMaster.ansible_password = password;
            Dictionary<string, HostsModel> hosts = new Dictionary<string, HostsModel>();
            if (clusterMaster == null)
            {
                this.Log.Error(logChannel, "No clusterMaster found in clusterStorage.yaml");
                return new InventoryModel();
            }
            hosts.Add(clusterMaster, hostsModelMaster);
            updateInventory.all.children.updateClustermaster.Add("hosts", hosts);

            if (masters != null)
            {
                updateInventory.all.children.updateMasters = new Dictionary<string, Dictionary<string, HostsModel>>();

                foreach (KeyValuePair<string, Masters> masterElement in masters)
                {
                    var hostsModelUpdateMaster = new HostsModel();
                    var tmpMaster = masterElement.Value;

                    this.Log.Debug1(logChannel, "masterElement.Host: " + masterElement.Key);
                    if ( clusterMaster != masterElement.Key )
                    {
                        string user_update_master = string.Empty;
                        if (tmpMaster.user == null)
                        {
                            this.Log.Error(logChannel, "User of node " + masterElement.Key + "  not found in  clusterConfig.");
                            return new InventoryModel();
                        }
                        else
                        {
                            user_update_master = tmpMaster.user;
                        }
                        hostsModelUpdateMaster.ansible_user = user_update_master;
                        string password_update_master = string.Empty;
                        password_update_master = tmpMaster.password;
                        if (password_update_master != null)
                        {
                            hostsModelUpdateMaster.ansible_password = password_update_master;
                        }
                        mastersDict.Add(masterElement.Key, hostsModelUpdateMaster);
                    }
                }
                updateInventory.all.children.updateMasters.Add("hosts", mastersDict);
            }
            if (workers != null)
            {
                updateInventory.all.children.updateWorkers = new Dictionary<string, Dictionary<string, HostsModel>>();
                foreach (KeyValuePair<string, Workers> workerElement in workers)
                {
                    var hostsModelUpdateWorker = new HostsModel();
                    var tmpWorker = workerElement.Value;

                    this.Log.Debug1(logChannel, "workerElement.Host: " + workerElement.Key);
                    string user_update_worker = string.Empty;
                    if (tmpWorker.user == null)
                    {
                        this.Log.Error(logChannel, "User of node " + workerElement.Key + "  not found in  clusterConfig.");
                        return new InventoryModel();
                    }
                    else
                    {
                        user_update_worker = tmpWorker.user;
                    }
                    hostsModelUpdateWorker.ansible_user = user_update_worker;
                    string password_update_worker = string.Empty;
                    password_update_worker = tmpWorker.password;
                    if (password_update_worker != null)
                    {
                        hostsModelUpdateWorker.ansible_password = password_update_worker;
                    }
                    workersDict.Add(workerElement.Key, hostsModelUpdateWorker);
                }
                updateInventory.all.children.updateWorkers.Add("hosts", workersDict);
            }

        }

        return updateInventory;
    }

    /// <summary>
    /// Starts from the stored config and fills in defaults. debug and sudo default to false,
    /// containerRuntime to "crio", and masterUser to "root". A missing clusterMaster is an error
    /// and yields an empty model. It also sets the batch size and the fixed pipe path seen inside
    /// the container.
    /// </summary>
    public VarsModel generateUpdateVars(ClusterStorageModel clusterstorage, int parallel)
    {
        VarsModel updateVars = new VarsModel();

        // updateVars is taken from clusterstorage.config itself, so the defaults below are set on
        // the object that config refers to.
        updateVars = clusterstorage.config;

        updateVars.debug = clusterstorage.config.debug;
        if (!updateVars.debug.HasValue)
        {
            updateVars.debug = false;
        }
        else
        {
            if (updateVars.debug.GetType() != typeof(Boolean))
            {
                this.Log.Error(logChannel, "Value of debug is not boolean.");
                return new VarsModel();
            }
        }

        updateVars.sudo = clusterstorage.config.sudo;
        if (!updateVars.sudo.HasValue)
        {
            updateVars.sudo = false;
        }
        updateVars.containerRuntime = clusterstorage.config.containerRuntime;
        if (updateVars.containerRuntime == null)
        {
            updateVars.containerRuntime = "crio";
        }
        updateVars.clusterMaster = clusterstorage.config.clusterMaster;
        if (updateVars.clusterMaster == null)
        {
            this.Log.Error(logChannel, "No clusterMaster found in clusterStorage.yaml");
            return new VarsModel();
        }

        updateVars.masterUser = clusterstorage.config.masterUser;
        if (updateVars.masterUser == null)
        {
            updateVars.masterUser = "root";
        }

        updateVars.masterPassword = clusterstorage.config.masterPassword;

        // serialVal is the number of nodes per batch, and it is never below 1. For example,
        // parallel 0 gives 1, and parallel 3 gives 3.
        if (parallel < 1)
        {
            updateVars.serialVal = 1;
        }
        else
        {
            updateVars.serialVal = parallel;
        }
        // The pipe path is fixed under /ansibleRun, the path used inside the container and not a
        // host path.
        updateVars.goPipePath = "/ansibleRun/goPipe";
        updateVars.tmpCopyDir = clusterstorage.config.tmpCopyDir;
        updateVars.rpmServer = clusterstorage.config.rpmServer;

        return updateVars;
    }

    /// <summary>
    /// Installs a fixed image package through KosiManager. The install result is ignored, and the
    /// method always returns 0.
    /// </summary>
    public int addLimaImage()
    {
        KosiManager kosi = new KosiManager(this.Log);
        string[] addition = { };
        kosi.Install("kubeops/lima-images:1.7.0", addition, false);

        return 0;
    }

    public int retagCNI(ClusterStorageModel clusterstorage, string limaroot, string cniPackage)
    {
        PackageManager pManager = new PackageManager(this.Log, this.remoteList);

        KosiManager kosi = new KosiManager(this.Log);
        // The same file path is used as the pull target for every registry and then as the install
        // source, so each pull goes to one fixed file.
        string pullPath = Path.Combine(pManager.packageDirectory, @"calicomultus_airgap.kosi");
        this.Log.Info(logChannel, "CNI pull path: " + pullPath);
        int ret = 0;
        List<string> listIPs = new List<string>();
        foreach (var ip in clusterstorage.config.masterIPs)
        {
            this.Log.Info(logChannel, "Master IP Set to List: " + ip);
            listIPs.Add(ip + ":5000");
        }
        foreach (var ip in listIPs)
        {
            this.Log.Info(logChannel, "Push image to registry: " + ip);
            kosi.Pull(cniPackage, pullPath, ip, "localhost:5001", "kubeops", true);
            this.Log.Info(logChannel, "Finished Push image to registry: " + ip);
        }

        // A single values file from the storage root is passed to the install.
        string installValues = Path.Combine(limaroot, "values.yaml");
        string[] values = { installValues };


        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            ret = kosi.Install(pullPath, values, true, "kubeops", null, null, null, null)
                ? 0
                : 1;
            if (ret != 0)
            {
                Log.Error(logChannel, "'" + cniPackage + "' CNI package installation failed!");
                return 1;
            }
        }
        this.Log.Info(logChannel, "Installed Overlay Network Package " + pullPath);

        return ret;
    }

    /// <summary>
    /// For a cnitype containing "calico", reads image names from limaroot/images and points the
    /// calico-node and kube-multus-ds containers at registry/name with kubectl. Always returns 0,
    /// and the kubectl output is not checked.
    /// </summary>
    public int patchCNI(string limaroot, string registry, string cnitype)
    {

        string regImages = Path.Combine(limaroot, "images");
        Helper helper = new Helper(this.Log);

        string command = string.Empty;
        if (cnitype.Contains("calico"))
        {
            string? nodeimage = string.Empty;
            string? cniimage = string.Empty;
            string? pod2 = string.Empty;
            string? multus = string.Empty;
            // Each matching line is prefixed with the registry. For example, registry reg:5000 and
            // the line node:x give reg:5000/node:x. When several lines match, the last one wins,
            // and an image with no matching line stays empty.
            foreach (string line in File.ReadLines(regImages))
            {
                if (line.StartsWith("node:"))
                {
                    nodeimage = registry + "/" + line;
                }
                if (line.StartsWith("cni:"))
                {
                    cniimage = registry + "/" + line;
                }
                if (line.Contains("pod2daemon-flexvol"))
                {
                    pod2 = registry + "/" + line;
                }
                if (line.Contains("multus-cni"))
                {
                    multus = registry + "/" + line;
                }
            }

            string? response = string.Empty;
            command = "kubectl -n kube-system set image daemonset/calico-node calico-node=" + nodeimage;
            helper.RunCommand(command, this.currentDirectory, out response, false, true);
            response = string.Empty;
            // upgrade-ipam and install-cni both use the image taken from the cni: line.
            command = "kubectl -n kube-system set image daemonset/calico-node upgrade-ipam=" + cniimage;
            helper.RunCommand(command, this.currentDirectory, out response, false, true);
            response = string.Empty;
            command = "kubectl -n kube-system set image daemonset/calico-node install-cni=" + cniimage;
            helper.RunCommand(command, this.currentDirectory, out response, false, true);
            response = string.Empty;
            command = "kubectl -n kube-system set image daemonset/calico-node flexvol-driver=" + pod2;
            helper.RunCommand(command, this.currentDirectory, out response, false, true);
            response = string.Empty;
            // The same multus image is applied to all three containers of the multus daemonset.
            command = "kubectl -n kube-system set image daemonset/kube-multus-ds kube-multus=" + multus;
            helper.RunCommand(command, this.currentDirectory, out response, false, true);
            response = string.Empty;
            command = "kubectl -n kube-system set image daemonset/kube-multus-ds install-multus-binary=" + multus;
            helper.RunCommand(command, this.currentDirectory, out response, false, true);
            response = string.Empty;
            command = "kubectl -n kube-system set image daemonset/kube-multus-ds generate-kubeconfig=" + multus;
            helper.RunCommand(command, this.currentDirectory, out response, false, true);
            response = string.Empty;
        }
        return 0;
    }

    /// <summary>
    /// Returns the whole file, or an empty array after logging any read error. The caller treats
    /// length 0 as failure.
    /// </summary>
    private Byte[] ReadTemplateFile(string templateFilePath)
    {
        try
        {
            return System.IO.File.ReadAllBytes(templateFilePath);
        }
        catch (Exception e)
        {
            this.Log.Error(logChannel, "Cannot read file " + templateFilePath + " - " + e.Message);
            return new Byte[0];
        }
    }

    /// <summary>
    /// Writes the bytes over haproxy.cfg in the storage root and returns true only if the write did
    /// not throw. Exceptions are logged, not rethrown.
    /// </summary>
    private bool WriteTemplateFile(Byte[] templateFileBytes, StorageManager storManager)
    {
        bool writeFileRes = false;
        string updateFilePath = string.Empty;

        updateFilePath = Path.Combine(storManager.limaroot, "haproxy.cfg");

        try
        {
            File.WriteAllBytes(updateFilePath, templateFileBytes);
            writeFileRes = true;
        }
        catch (Exception e)
        {
            this.Log.Error(logChannel, e.Message);
        }
        return writeFileRes;
    }

    /// <summary>
    /// Returns false when a node failed to update.
    /// </summary>
    public bool printNodeStatusUpdate(List<string> successfulNodes, List<string> nodeList, VarsModel varsModel , ClusterStorageModel clusterStorage, string cluster_name)
    {
        // A node counts as failed when its exact name is missing from successfulNodes. For
        // example, nodes m1 and w1 with only m1 reported successful lists w1 as failed and returns
        // false.
        IList<string> unsuccessfulNodes = new List<string>();
        foreach (string node in nodeList)
        {
            if (!successfulNodes.Contains(node))
            {
                unsuccessfulNodes.Add(node);
            }
        }
        if (unsuccessfulNodes.Count > 0)
        {
            Log.Info(logChannel, "\nNodes that failed to update: ");
            foreach (string node in unsuccessfulNodes)
            {
                this.Log.Info(logChannel, node + "\n");
            }
            this.Log.Info(logChannel, "For more information check the docker logs.");
        }
        else
        {
            this.Log.Info(logChannel, "All nodes updated successfully.");
            // The settings are saved only when every node updated. After a partial failure the
            // stored settings stay as they were, and false is returned.
            this.writeClusterStorage(varsModel , clusterStorage , cluster_name);
        }
        return unsuccessfulNodes.Count == 0;
    }

    /// <summary>
    /// Serializes the whole storage model back to
    /// KUBEOPSROOT/lima/cluster_name/clusterStorage.yaml, replacing the file. Write errors are not
    /// caught, so the method either throws or returns true.
    /// </summary>
    public bool writeClusterStorage(VarsModel varsModel ,ClusterStorageModel clusterStorage , string cluster_name )
    {
        // The batch size is copied into the stored config only when it is greater than 1. For
        // example, parallel 4 stores 4, while parallel 0 or 1 leaves the stored value as it was.
        if( varsModel.serialVal > 1 )
        {
            clusterStorage.config.serialVal = varsModel.serialVal;
        }
        string newYml = string.Empty;
        newYml = new SerializerBuilder().Build().Serialize(clusterStorage);
        File.WriteAllText(Path.Combine(Environment.GetEnvironmentVariable("KUBEOPSROOT")!,"lima",cluster_name,"clusterStorage.yaml"),newYml);
        return true;
    }
}
