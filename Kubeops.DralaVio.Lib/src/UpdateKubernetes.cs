/*
 * Upgrades the Kubernetes version of an existing cluster node by node by driving Lima through
 * temporary clusterStorage.yaml files. ApplyUpdate first reads each node's running version and
 * checks the target against the package list in remote.yaml. With no zones set it stops there.
 * When zones are given and every listed node already runs its configured version, it returns 0
 * early. Otherwise it copies images to all nodes, disables the load balancer on the masters,
 * upgrades the cluster master, and then upgrades each zone's masters and workers. Each step writes
 * a model from one of the Create*ClusterStorage methods into a directory under limaroot, makes a
 * LimaManager call and deletes that directory.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using YamlDotNet.Serialization;
using KubeOps.Commons.Fio;
using KubeOps.Commons.Interface.Fio;
using Kubeops.Lima.Lib.Models.Lima.Storage;
using System.Collections;
using System.Collections.Concurrent;
using KubeOps.Commons.Interface.Logging;
using Kubeops.DralaVio.Lib;
using KubeOps.Commons.Logging;
using Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV5;
using YamlDotNet.RepresentationModel;

namespace Kubeops.DralaVio.Lib;

/// <summary>
/// Every step of an upgrade uses the logger, the model and limaroot held here; ApplyUpdate is the
/// entry point and the other public methods are its building blocks.
/// </summary>
public class UpdateKubernetes
{
	private ILogging Log;
	/// <summary>
	/// Root for the package list read by CheckK8sVersion and for the per-step directories that
	/// ApplyUpdate creates and deletes.
	/// </summary>
	private string limaroot;
	private string kubeopsroot;

	/// <summary>
	/// Every message goes to this channel; only the unsupported-version error is also sent to the
	/// console.
	/// </summary>
	private string logChannel = "file";

	/// <summary>
	/// ApplyUpdate overwrites KubernetesVersion on this model with running versions as it goes, so
	/// a second call on the same instance reads a running version as its target.
	/// </summary>
	private DralavioModel dralavioModel;

	/// <summary>
	/// Both roots are resolved once here, and every path the class builds is based on limaroot.
	/// </summary>
	public UpdateKubernetes(
		DralavioModel dralavioModel,
		ILogging Log)
	{
		this.Log = Log;
        this.dralavioModel = dralavioModel;
		(kubeopsroot, limaroot) = SetKubeOpsRoot.SetKubeopsroot();
	}

	/// <summary>
	/// Returns true only when limaroot/packages/remote.yaml exists and an entry of its top-level
	/// packages sequence has the name kubernetes and a version equal to the argument as text, so
	/// 1.28.2 does not match v1.28.2. A missing file gives false. The casts assume the first
	/// document is a mapping whose packages key holds a sequence of mappings.
	/// </summary>
	public bool CheckK8sVersion(string version)
	{
		bool containsVersion = false;
		string searchName = "kubernetes";
		string searchVersion = version;
		string filePath = Path.Combine(limaroot, "packages/remote.yaml");
		if (System.IO.File.Exists(filePath))
		{
			using (StreamReader reader = new StreamReader(filePath))
			{
				YamlStream yamlStream = new YamlStream();
				yamlStream.Load(reader);
				YamlSequenceNode rootNode = (YamlSequenceNode)((YamlMappingNode)yamlStream.Documents[0].RootNode).Children[new YamlScalarNode("packages")];
				foreach (YamlMappingNode node in rootNode)
				{
					YamlNode name = node.Children[new YamlScalarNode("name")];
					YamlNode packageVersion = node.Children[new YamlScalarNode("version")];
					if (name.ToString() == searchName && packageVersion.ToString() == searchVersion)
					{
						containsVersion = true;
						break;
					}
				}
			}
		}
		return containsVersion;
	}

	/// <summary>
	/// Returns -1 when node versions or the cluster master can't be read, the target isn't in the
	/// package list, a node name is empty, or anything in the main block throws. Otherwise it
	/// returns 0, including after node upgrades that failed and were only logged as warnings.
	/// </summary>
	public int ApplyUpdate()
	{
		KubernetesManager kubernetesManager = new KubernetesManager(Log);
		IDictionary<string, string> versions = new Dictionary<string, string>();
		try
		{
			// versions maps node names to running Kubernetes versions; every later lookup uses
			// node names from the model as keys.
			versions = kubernetesManager.KubernetesVersion();
		}
		catch (Exception ex)
		{
			Log.Error(logChannel, ex.Message, false);
			Log.Error(logChannel, "Nodes are not existing. Does a cluster exist?", false);
			return -1;
		}

		string clusterMaster;
		try
		{
			// The cluster master is found by MasterIp, and its name is the key into versions.
			clusterMaster = kubernetesManager.NodeNameFromIP(dralavioModel.MasterIp);
			if (string.IsNullOrEmpty(clusterMaster))
			{
				Log.Error(logChannel, "Can not find the Clustermaster. Does a Clustermaster exist?.", false);
				return -1;
			}
		}
		catch (Exception ex)
		{
			Log.Error(logChannel, ex.Message, false);
			Log.Error(logChannel, "Can not find the Clustermaster. Does a Clustermaster exist?.", false);
			return -1;
		}

		try
		{
			// A master name missing from versions makes this lookup throw, and the outer catch
			// turns that into -1.
			string currentVersion = versions[clusterMaster];
			string clusterMasterName = clusterMaster;
			string desiredVersion = dralavioModel.KubernetesVersion;
			// The target is kept here because desiredVersion is reused for each node below and the
			// model's version field is overwritten a few lines on.
			string clusterMasterDesiredVersion = desiredVersion;
            if (!CheckK8sVersion(desiredVersion))
            {
				Log.Error(logChannel, "Kubernetes version '"+ desiredVersion + "' not found or not supported!", false);
				Log.Error("console", "error: Kubernetes version '" + desiredVersion + "' not found or not supported!", false);
                return -1;
            }
            // From this point, storage files built from the model record the master's running
            // version; the target survives only in clusterMasterDesiredVersion.
            dralavioModel.KubernetesVersion = currentVersion;
            List<Master> desiredMasters = new List<Master>();
			if (dralavioModel.Zones != null)
			{
				// versionCheck stays true only if every master and worker in every zone runs
				// exactly the Kubeversion set for it. The first mismatch ends both loops, and a
				// node missing from versions throws here.
				bool versionCheck = true;
				foreach (Zone zone in dralavioModel.Zones)
				{
					if (zone.Nodes.Master != null)
					{
						foreach (Master master in zone.Nodes.Master)
						{
							clusterMaster = master.Name;
							desiredVersion = master.Kubeversion;
							currentVersion = versions[clusterMaster];
							if (currentVersion != desiredVersion)
							{
								versionCheck = false;
								break;
							}
						}
					}
					if (!versionCheck)
					{
						break;
					}
					if (zone.Nodes.Worker != null)
					{
						foreach (Worker worker in zone.Nodes.Worker)
						{
							clusterMaster = worker.Name;
							desiredVersion = worker.Kubeversion;
							currentVersion = versions[clusterMaster];
							if (currentVersion != desiredVersion)
							{
								versionCheck = false;
								break;
							}
						}
					}
					if (!versionCheck)
					{
						break;
					}
				}

				// Gathers the masters of all zones for the re-check before each worker zone. When
				// versionCheck is true the method returns during the first zone, so the list is
				// only complete when an upgrade follows.
				foreach (Zone zone in dralavioModel.Zones)
				{
					if (zone.Nodes.Master != null)
					{
						foreach (Master master in zone.Nodes.Master)
						{
							desiredMasters.Add(master);
						}
					}
                    if(versionCheck == true){
                        // desiredVersion here is the Kubeversion of the last node compared, not
                        // the cluster-wide target.
                        Log.Info(logChannel, "Cluster already on desired Kubernetes version '"+desiredVersion+"'", false);
                        return 0;
                    }
				}

				string clusterName;
				string dir;
				string fullPath;
				KubeOps.Commons.Interface.Fio.IFile fioFile;
				//copy image in all nodes of the cluster to local registry
				ClusterStorageModel copyImageModel = CreateCopyImageClusterStorage(dralavioModel);
				clusterName = "copyImage";
				dir = Path.Combine(limaroot, "copyImage");
				// Each step gets its own directory under limaroot holding clusterStorage.yaml. The
				// directory name equals the cluster name passed to Lima, and the directory is
				// deleted recursively once the call returns.
				Directory.CreateDirectory(dir);
				fullPath = Path.Combine(dir, "clusterStorage.yaml");
				fioFile = new DralaVio.Lib.Helper(Log)
					.ModelToFioFile<ClusterStorageModel>(copyImageModel);
				fioFile.Writer.Write(fullPath, fioFile.Tree, "yaml");
				CopyImage(clusterName);
			    Directory.Delete(dir, true);

				//disable local/external loadbalancer in all nodes of the cluster
				ClusterStorageModel disableLBModel = CreateDisableLBClusterStorage(dralavioModel);
				clusterName = "disableLB";
				dir = Path.Combine(limaroot, "disableLB");
				Directory.CreateDirectory(dir);
				fullPath = Path.Combine(dir, "clusterStorage.yaml");
				fioFile = new DralaVio.Lib.Helper(Log)
					.ModelToFioFile<ClusterStorageModel>(disableLBModel);
				fioFile.Writer.Write(fullPath, fioFile.Tree, "yaml");
				disableLB(clusterName);
			    Directory.Delete(dir, true);

				// Lima upgrade clustermaster
				ClusterStorageModel clusterMasterModel = CreateClusterMasterClusterStorage(dralavioModel);
				clusterName = "clustermaster";
				dir = Path.Combine(limaroot, "clustermaster");
				Directory.CreateDirectory(dir);
				fullPath = Path.Combine(dir, "clusterStorage.yaml");
				fioFile = new DralaVio.Lib.Helper(Log)
					.ModelToFioFile<ClusterStorageModel>(clusterMasterModel);
				fioFile.Writer.Write(fullPath, fioFile.Tree, "yaml");
				// The cluster master goes from its own version to the target read from the model above.
				currentVersion = versions[clusterMasterName];
				desiredVersion = clusterMasterDesiredVersion;
				// Goes from the running version to the target in a single UpgradeApply call; a
				// false result only logs a warning, and the other nodes are still processed.
				bool result = ApplyKubernetesVersion(clusterName, currentVersion, desiredVersion);
			    Directory.Delete(dir, true);
				if (!result)
				{
					Log.Warning(logChannel, "Upgrade of " + clusterMasterName + " failed.", false);
				}

				//Upgrade of all other nodes
				if (dralavioModel.Zones != null)
				{
					foreach (Zone zone in dralavioModel.Zones)
					{
						if (zone.Nodes.Master != null)
						{
							foreach (Master master in zone.Nodes.Master)
							{
								clusterMaster = master.Name;
								// An empty name ends the whole update with -1, even after earlier
								// nodes were already upgraded.
								if (string.IsNullOrEmpty(clusterMaster))
								{
									Log.Error(logChannel, "Clustermaster does not exist.", false);
									return -1;
								}
								// versions still holds the values read at the start, so each
								// master's current version here is its version from before the
								// cluster master step.
								if (versions.ContainsKey(clusterMaster))
								{
									currentVersion = versions[clusterMaster];
									desiredVersion = master.Kubeversion;

									// Resetting the model per node makes that node's storage file
									// record its own running version.
									dralavioModel.KubernetesVersion = currentVersion;
									// Lima upgrade all master
									ClusterStorageModel masterModel = CreateMasterClusterStorage(dralavioModel, master);
									// The zone name serves as both directory and Lima cluster
									// name, so nodes of one zone reuse the same directory one
									// after another.
									clusterName = zone.Name;
									dir = Path.Combine(limaroot, clusterName);
									Directory.CreateDirectory(dir);
									fullPath = Path.Combine(dir, "clusterStorage.yaml");
									fioFile = new DralaVio.Lib.Helper(Log)
										.ModelToFioFile<ClusterStorageModel>(masterModel);
									fioFile.Writer.Write(fullPath, fioFile.Tree, "yaml");
									result = ApplyKubernetesVersion(clusterName, currentVersion, desiredVersion);
							        Directory.Delete(dir, true);
									if (!result)
									{
										Log.Warning(logChannel, "Upgrade of " + clusterMaster + " failed.", false);
									}
								}
								else
								{
									Log.Warning(logChannel, $"Can not upgrade {clusterMaster}, {clusterMaster} not found in cluster.", false);
								}
							}
						}

						if (zone.Nodes.Worker != null)
						{
							try
							{
								// Versions are read again so that the master re-check and the
								// worker steps see the state after the master upgrades.
								versions = kubernetesManager.KubernetesVersion();
							}
							catch (Exception ex)
							{
								Log.Error(logChannel, ex.Message, false);
								Log.Error(logChannel, "Nodes are not existing. Does a cluster exist?", false);
								return -1;
							}
							// desiredMasters holds masters from every zone, so each worker zone
							// re-checks all masters first, each against its own version.
							foreach (Master master in desiredMasters)
							{
								// The lookup throws for a master missing from the refreshed
								// versions, and the outer catch then returns -1.
								clusterMaster = master.Name;
								currentVersion = versions[clusterMaster];
								desiredVersion = master.Kubeversion;
								Log.Info(logChannel, "current version: " + currentVersion, false);
								Log.Info(logChannel, "desired version: " + desiredVersion, false);

								// If currentVersion != desiredVersion redo upgrade for specific cluster maintenance
								if (currentVersion != desiredVersion && versions.ContainsKey(clusterMaster))
								{
									// Lima upgrade specific master
									ClusterStorageModel masterModel = CreateMasterClusterStorage(dralavioModel, master);
									// The retry writes its storage file under the current worker
									// zone's name, whichever zone the master belongs to.
									clusterName = zone.Name;
									dir = Path.Combine(limaroot, clusterName);
									Directory.CreateDirectory(dir);
									fullPath = Path.Combine(dir, "clusterStorage.yaml");
									fioFile = new DralaVio.Lib.Helper(Log)
										.ModelToFioFile<ClusterStorageModel>(masterModel);
									fioFile.Writer.Write(fullPath, fioFile.Tree, "yaml");
									result = ApplyKubernetesVersion(clusterName, currentVersion, desiredVersion);
							        Directory.Delete(dir, true);
									if (!result)
									{
										Log.Warning(logChannel, "Upgrade of " + clusterMaster + " failed.", false);
									}
								}
							}

							// Each worker is upgraded on its own, with a storage file listing only
							// that worker.
							foreach (Worker worker in zone.Nodes.Worker)
							{
								clusterMaster = worker.Name;
								if (string.IsNullOrEmpty(clusterMaster))
								{
									Log.Error(logChannel, "Clustermaster does not exist.", false);
									return -1;
								}
								if (versions.ContainsKey(clusterMaster))
								{
									currentVersion = versions[clusterMaster];
									desiredVersion = worker.Kubeversion;

									dralavioModel.KubernetesVersion = currentVersion;
									// Lima upgrade all workers
									ClusterStorageModel workerModel = CreateWorkerClusterStorage(dralavioModel, worker);
									clusterName = zone.Name;
									dir = Path.Combine(limaroot, clusterName);
									Directory.CreateDirectory(dir);
									fullPath = Path.Combine(dir, "clusterStorage.yaml");
									fioFile = new DralaVio.Lib.Helper(Log)
										.ModelToFioFile<ClusterStorageModel>(workerModel);
									fioFile.Writer.Write(fullPath, fioFile.Tree, "yaml");
									result = ApplyKubernetesVersion(clusterName, currentVersion, desiredVersion);
							    	Directory.Delete(dir, true);
									if (!result)
									{
										Log.Warning(logChannel, "Upgrade of " + clusterMaster + " failed.", false);
									}
								}
								else
								{
									Log.Warning(logChannel, $"Can not upgrade {clusterMaster}, {clusterMaster} not found in cluster.", false);
								}
							}
						}
					}
				}
			}
		}
		catch (Exception ex)
		{
			// Failed lookups in versions and version strings that can't be parsed by
			// IsSmallerVersion both end up here.
			Log.Error(logChannel, ex.Message, false);
			Log.Error(logChannel, "Kubernetes upgrade failed, please check if all Nodes are present in the cluster.", false);
			return -1;
		}
		return 0;
	}

	/// <summary>
	/// Compares major, then minor, then patch, and returns true only if the current version is
	/// strictly lower.
	/// </summary>
	public bool IsSmallerVersion(string currentVersion, string desiredVersion)
	{
		// Both strings need at least three dot-separated integer parts. A leading v or a suffix
		// such as -rc makes int.Parse throw, and fewer parts cause an index error. Parts after the
		// third are ignored.
		string[] currentVersionParts = currentVersion.Substring(0).Split('.');
		string[] desiredVersionParts = desiredVersion.Substring(0).Split('.');
		int currVerMajor = int.Parse(currentVersionParts[0]);
		int currVerMinor = int.Parse(currentVersionParts[1]);
		int currVerFix = int.Parse(currentVersionParts[2]);
		int desVerMajor = int.Parse(desiredVersionParts[0]);
		int desVerMinor = int.Parse(desiredVersionParts[1]);
		int desVerFix = int.Parse(desiredVersionParts[2]);
		// For 1.27.5 against 1.28.0 the majors are equal and 27 < 28, so the result is true. For
		// 1.28.3 against 1.28.1 all three tests fail, so the result is false, as it is for equal
		// versions.
		if (currVerMajor < desVerMajor)
		{
			return true;
		}
		if (currVerMajor == desVerMajor && currVerMinor < desVerMinor)
		{
			return true;
		}
		if (currVerMajor == desVerMajor && currVerMinor == desVerMinor && currVerFix < desVerFix)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Computes the next step on a path that moves at most one minor version at a time, under the
	/// same three-part parsing rules as IsSmallerVersion.
	/// </summary>
	public string GetNextVersion(string currentVersion, string desiredVersion)
	{
		string[] currentVersionParts = currentVersion.Substring(0).Split('.');
		string[] desiredVersionParts = desiredVersion.Substring(0).Split('.');
		int currVerMajor = int.Parse(currentVersionParts[0]);
		int currVerMinor = int.Parse(currentVersionParts[1]);
		int currVerFix = int.Parse(currentVersionParts[2]);
		int desVerMajor = int.Parse(desiredVersionParts[0]);
		int desVerMinor = int.Parse(desiredVersionParts[1]);
		int desVerFix = int.Parse(desiredVersionParts[2]);
		if (currVerMajor == desVerMajor && currVerMinor == desVerMinor && currVerFix == desVerFix)
		{
			return $"{desVerMajor}.{desVerMinor}.{desVerFix}";
		}
		// One minor apart jumps straight to the target patch: 1.27.3 towards 1.28.2 gives 1.28.2.
		if (currVerMajor == desVerMajor && currVerMinor == desVerMinor - 1)
		{
			currVerMinor += 1;
			return $"{currVerMajor}.{currVerMinor}.{desVerFix}";
		}
		// Two or more minors apart moves up one minor at patch 0: 1.26.3 towards 1.28.2 gives
		// 1.27.0.
		if (currVerMajor == desVerMajor && currVerMinor < desVerMinor)
		{
			currVerMinor += 1;
			return $"{currVerMajor}.{currVerMinor}.{0}";
		}
		// With the same minor and a lower patch, the result is the target: 1.28.1 towards 1.28.4
		// gives 1.28.4.
		if (currVerMajor == desVerMajor && currVerMinor == desVerMinor && currVerFix < desVerFix)
		{
			return $"{currVerMajor}.{currVerMinor}.{desVerFix}";
		}
		// A different major, or a current version above the target, yields null.
		return null;
	}

	/// <summary>
	/// CopyImage and disableLB each build a fresh LimaManager, run on the storage file ApplyUpdate
	/// wrote under limaroot/clusterName with a parallel value of 1, and return Lima's status code.
	/// </summary>
	public int CopyImage(string clusterName)
	{
		LimaManager limaManager = new LimaManager(Log, "Debug3");
		return limaManager.CopyImage(clusterName, 1);
	}

	public int disableLB(string clusterName)
	{
		LimaManager limaManager = new LimaManager(Log, "Debug3");
		return limaManager.DisableLB(clusterName, 1);
	}

	/// <summary>
	/// Returns true without any action unless the current version is below the target. In that case
	/// it pulls kubeops/kubernetes:&lt;desired&gt; and runs UpgradeApply for clusterName, and
	/// returns false if either call gives a nonzero code. No intermediate minors are visited:
	/// 1.26.3 to 1.28.2 is a single call.
	/// </summary>
	public bool ApplyKubernetesVersion(string clusterName, string currentVersion, string desiredVersion, int parallel = 1)
	{
		KubernetesManager kubernetesManager = new KubernetesManager(Log);
		LimaManager limaManager = new LimaManager(Log, "Debug3");
		if (IsSmallerVersion(currentVersion, desiredVersion))
		{
            Log.Info(logChannel, "Pull version v" + desiredVersion, false);
            if (limaManager.PullMaintenance(new string[] { "kubeops/kubernetes:" + desiredVersion }) != 0)
            {
                //Pull failed
                Log.Warning(logChannel, "Pull package kubeops/kubernetes:" + desiredVersion + " failed", false);
                return false;
            }
            Log.Info(logChannel, "Upgrade to version v" + desiredVersion, false);
            if (limaManager.UpgradeApply(clusterName, desiredVersion, parallel) != 0)
            {
                //Upgrade failed
                Log.Error(logChannel, "Upgrade to version v" + desiredVersion + " failed", false);
                return false;
            }
		}
		return true;
	}

	/// <summary>
	/// Names one master, keyed by its IP with its user, CPU and memory, and marks the model as a
	/// single master node. masterIPs is replaced so that it lists only this master instead of
	/// MasterIp.
	/// </summary>
	public ClusterStorageModel CreateMasterClusterStorage(DralavioModel dralavioModel, Master master)
	{

		VarsModel varsModel = CreateVarsModelFromDralavioModel(dralavioModel);
		new Kubeops.Lima.Lib.Models.Lima.Storage.Nodes();
		// Every storage model here uses lima/storage/v1alpha2 and a freshly built VarsModel, so
		// changing one model's config does not affect another.
		ClusterStorageModel clusterStorageModel = new ClusterStorageModel
		{
			apiVersion = "lima/storage/v1alpha2",
			config = varsModel,
			nodes = new Kubeops.Lima.Lib.Models.Lima.Storage.Nodes()
		};
		Masters masters = new Masters();
		masters.user = master.User;
		masters.systemCpu = master.systemCPU;
		masters.systemMemory = master.systemMemory;
		clusterStorageModel.nodes.masters = new Dictionary<string, Masters>();
		clusterStorageModel.nodes.masters.Add(master.IpAdress, masters);
		clusterStorageModel.config.masterIPs = new List<string>();
		clusterStorageModel.config.masterIPs.Add(master.IpAdress);
		clusterStorageModel.singlenode = "master";
		return clusterStorageModel;
	}

	/// <summary>
	/// Same shape as the master variant, but it fills workers and marks a single worker node.
	/// </summary>
	public ClusterStorageModel CreateWorkerClusterStorage(DralavioModel dralavioModel, Worker worker)
	{
		VarsModel varsModel = CreateVarsModelFromDralavioModel(dralavioModel);
		new Kubeops.Lima.Lib.Models.Lima.Storage.Nodes();
		ClusterStorageModel clusterStorageModel = new ClusterStorageModel
		{
			apiVersion = "lima/storage/v1alpha2",
			config = varsModel,
			nodes = new Kubeops.Lima.Lib.Models.Lima.Storage.Nodes()
		};
		Workers workers = new Workers();
		workers.user = worker.User;
		workers.systemCpu = worker.systemCPU;
		workers.systemMemory = worker.systemMemory;
		clusterStorageModel.nodes.workers = new Dictionary<string, Workers>();
		clusterStorageModel.nodes.workers.Add(worker.IpAdress, workers);
		// masterIPs keeps the single MasterIp set by CreateVarsModelFromDralavioModel, and only
		// this worker is listed as a node.
		clusterStorageModel.singlenode = "worker";
		return clusterStorageModel;
	}

	/// <summary>
	/// Lists every master and worker across all zones, and rebuilds masterIPs to hold all master
	/// IPs in zone order instead of MasterIp alone.
	/// </summary>
	public ClusterStorageModel CreateCopyImageClusterStorage(DralavioModel dralavioModel)
	{
		VarsModel varsModel = CreateVarsModelFromDralavioModel(dralavioModel);
		new Kubeops.Lima.Lib.Models.Lima.Storage.Nodes();
		ClusterStorageModel clusterStorageModel = new ClusterStorageModel
		{
			apiVersion = "lima/storage/v1alpha2",
			config = varsModel,
			nodes = new Kubeops.Lima.Lib.Models.Lima.Storage.Nodes()
		};
		clusterStorageModel.nodes.masters = new Dictionary<string, Masters>();
		clusterStorageModel.nodes.workers = new Dictionary<string, Workers>();
		clusterStorageModel.config.masterIPs = new List<string>();
		if (dralavioModel.Zones != null)
		{
			foreach (Zone zone in dralavioModel.Zones)
			{
				// A zone missing either list adds no nodes of that kind. A duplicate IP across zones
				// throws ArgumentException from Dictionary.Add.
				foreach (Master master in zone.Nodes.Master ?? [])
				{
					Masters masters = new Masters();
					masters.user = master.User;
					masters.systemCpu = master.systemCPU;
					masters.systemMemory = master.systemMemory;
					clusterStorageModel.nodes.masters.Add(master.IpAdress, masters);
					clusterStorageModel.config.masterIPs.Add(master.IpAdress);
				}
				foreach (Worker worker in zone.Nodes.Worker ?? [])
				{
					Workers workers = new Workers();
					workers.user = worker.User;
					workers.systemCpu = worker.systemCPU;
					workers.systemMemory = worker.systemMemory;
					clusterStorageModel.nodes.workers.Add(worker.IpAdress, workers);
				}
			}
		}
		return clusterStorageModel;
	}

	/// <summary>
	/// Like the image-copy model, but the workers map stays empty, so only masters are listed.
	/// </summary>
	public ClusterStorageModel CreateDisableLBClusterStorage(DralavioModel dralavioModel)
	{
		VarsModel varsModel = CreateVarsModelFromDralavioModel(dralavioModel);
		new Kubeops.Lima.Lib.Models.Lima.Storage.Nodes();
		ClusterStorageModel clusterStorageModel = new ClusterStorageModel
		{
			apiVersion = "lima/storage/v1alpha2",
			config = varsModel,
			nodes = new Kubeops.Lima.Lib.Models.Lima.Storage.Nodes()
		};
		clusterStorageModel.nodes.masters = new Dictionary<string, Masters>();
		clusterStorageModel.nodes.workers = new Dictionary<string, Workers>();
		clusterStorageModel.config.masterIPs = new List<string>();
		if (dralavioModel.Zones != null)
		{
			foreach (Zone zone in dralavioModel.Zones)
			{
				foreach (Master master in zone.Nodes.Master ?? [])
				{
					Masters masters = new Masters();
					masters.user = master.User;
					masters.systemCpu = master.systemCPU;
					masters.systemMemory = master.systemMemory;
					clusterStorageModel.nodes.masters.Add(master.IpAdress, masters);
					clusterStorageModel.config.masterIPs.Add(master.IpAdress);
				}
			}
		}
		return clusterStorageModel;
	}

	/// <summary>
	/// Names one master keyed by MasterIp through varsModel.clusterMaster, with only its user set.
	/// masterIPs keeps the single MasterIp, and no singlenode value is set, unlike the per-node
	/// variants.
	/// </summary>
	public ClusterStorageModel CreateClusterMasterClusterStorage(DralavioModel dralavioModel)
	{
		VarsModel varsModel = CreateVarsModelFromDralavioModel(dralavioModel);
		new Kubeops.Lima.Lib.Models.Lima.Storage.Nodes();
		ClusterStorageModel clusterStorageModel = new ClusterStorageModel
		{
			apiVersion = "lima/storage/v1alpha2",
			config = varsModel,
			nodes = new Kubeops.Lima.Lib.Models.Lima.Storage.Nodes()
		};
		Masters masters = new Masters
		{
			user = dralavioModel.ClusterUser
		};
		Dictionary<string, Masters> dictionary = new Dictionary<string, Masters>();
		dictionary.Add(varsModel.clusterMaster, masters);
		clusterStorageModel.nodes.masters = dictionary;
		return clusterStorageModel;
	}

	/// <summary>
	/// Maps the model's settings onto Lima vars and adds fixed values: API port 6443, audit logging
	/// on, enforcing mode, the goPipe path, log level vvvvv and serialVal 1. The API endpoint,
	/// clusterMaster and the only masterIPs entry all come from MasterIp.
	/// </summary>
	public VarsModel CreateVarsModelFromDralavioModel(DralavioModel dralavioModel)
	{
		VarsModel varsModel = new VarsModel
		{
			apiEndpointIP = dralavioModel.MasterIp,
			apiEndpointPort = "6443",
			auditLog = true,
			clusterMaster = dralavioModel.MasterIp,
			containerRuntime = dralavioModel.ContainerRuntime
		};
		// Debug, IgnoreFirewallError, Sudo and UseInsecureRegistry each pass through
		// Convert.ToBoolean before they are stored.
		bool debug = Convert.ToBoolean(dralavioModel.Debug);
		varsModel.debug = debug;
		varsModel.enforcing = "enforcing";
		varsModel.goPipePath = "/ansibleRun/goPipe";
		bool ignorefirewallerror = Convert.ToBoolean(dralavioModel.IgnoreFirewallError);
		varsModel.ignoreFirewallError = ignorefirewallerror;
		// Callers set dralavioModel.KubernetesVersion to the current version before this, so the
		// file records the running version and the target is passed separately to UpgradeApply.
		varsModel.kubernetesVersion = dralavioModel.KubernetesVersion;
		varsModel.logLevel = "vvvvv";
		varsModel.tmpCopyDir = dralavioModel.TmpCopyDir;
		varsModel.rpmServer = dralavioModel.RpmServer;
		List<string> list = new List<string>
		{
			dralavioModel.MasterIp
		};
		varsModel.masterIPs = list;
		varsModel.masterUser = dralavioModel.ClusterUser;
		varsModel.masterPassword = "";
		varsModel.ansible_become_pass = "";
		varsModel.pluginNetwork = dralavioModel.PluginNetwork;
		varsModel.podSubnet = dralavioModel.PodSubnet;
		varsModel.registry = dralavioModel.ImagePullRegistry;
		varsModel.serviceSubnet = dralavioModel.ServiceSubnet;
		bool sudo = Convert.ToBoolean(dralavioModel.Sudo);
		varsModel.sudo = sudo;
		varsModel.systemCpu = dralavioModel.SystemCpu;
		varsModel.systemMemory = dralavioModel.SystemMemory;
		varsModel.serialVal = 1;
		bool useInsecureRegistry = Convert.ToBoolean(dralavioModel.UseInsecureRegistry);
		varsModel.useInsecureRegistry = useInsecureRegistry;
		varsModel.firewall = dralavioModel.Firewall;
		return varsModel;
	}
}
