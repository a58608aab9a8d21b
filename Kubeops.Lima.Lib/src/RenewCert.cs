/*
 * Renews a cluster's certificates by preparing Ansible input files and then starting an Ansible
 * run. renewCert loads the stored cluster tree through StorageManager and turns it into a
 * ClusterStorageModel. It then runs three steps in fixed order: write vars.yaml from the config
 * subtree, write inventory.yaml from the model, and pass the registry and master user to
 * ContainerManager. Each step logs its own exceptions and returns false, and renewCert stops at
 * the first failure. All file paths are built from the KUBEOPSROOT environment variable.
 */
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Interface.Logging;
using Kubeops.Lima.Lib.Models.Lima.Storage;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using YamlDotNet.Serialization;

namespace Kubeops.Lima.Lib
{
    public class RenewCert
    {
        private const string logChannel = "lima";

        /// <summary>
        /// Returns 0 when all three steps succeed and -1 otherwise. Any exception thrown along the
        /// way, such as the one StorageManager raises when KUBEOPSROOT is unset, is logged and also
        /// yields -1.
        /// </summary>
        public int renewCert(string clusterName, ILogging Log)
        {
            try
            {
                StorageManager sm = new StorageManager(Log);
                // GetClusterByName returns null when clusterStorage.yaml is missing; the Map
                // access below then throws, and the catch block turns that into -1.
                ITree clusterTree = sm.GetClusterByName(clusterName);
                string limaroot = sm.limaroot;
                // inventory.yaml is later written to KUBEOPSROOT/lima/ansibleRun, which is
                // limaroot/ansibleRun, so this folder has to exist before that step.
                if (!Directory.Exists(Path.Combine(limaroot, "ansibleRun")))
                {
                    Directory.CreateDirectory(Path.Combine(limaroot, "ansibleRun"));
                }
                // WriteVarsYamlForRenewCert writes vars.yaml into the ansible folder.
                Directory.CreateDirectory(Path.Combine(limaroot, "ansible"));

                Helper helper = new Helper(Log);
                // The tree's JSON text is passed through JsonToYaml and then YamlToModel to get a
                // typed model. The inventory and Ansible steps read that model, while vars.yaml is
                // built from the raw tree.
                string yamlClusterStorage = helper.JsonToYaml<ClusterStorageModel>(clusterTree.Map.ToString());
                ClusterStorageModel clusterStorage = helper.YamlToModel<ClusterStorageModel>(yamlClusterStorage);

                Log.Info(logChannel, "Generating and writing vars.yaml", false);
                // Each later step is skipped once an earlier one fails, so Ansible never runs
                // after a failed vars.yaml or inventory step.
                if (WriteVarsYamlForRenewCert(clusterTree, Log))
                {
                    Log.Info(logChannel, "Generating and writing vars.yaml - complete.", false);
                }
                else
                {
                    Log.Error(logChannel, "Generating and writing vars.yaml - failed.", false);
                    return -1;
                }

                Log.Info(logChannel, "Generating and writing inventory.yaml", false);
                if (generateRenewCertInventory(clusterStorage, Log))
                {
                    Log.Info(logChannel, "Generating and writing inventory.yaml - complete.", false);
                }
                else
                {
                    Log.Error(logChannel, "Generating and writing inventory.yaml - failed.", false);
                    return -1;
                }

                Log.Info(logChannel, "Running ansible.", false);
                if (runAnsibleCert(clusterStorage, clusterName, Log))
                {
                    Log.Info(logChannel, "Running ansible - complete.", false);
                }
                else
                {
                    Log.Error(logChannel, "Running ansible - failed.", false);
                    return -1;
                }

                return 0;
            }
            catch (Exception ex)
            {
                Log.Error(logChannel, ex.Message, false);
                return -1;
            }
        }

        /// <summary>
        /// Reads the registry and master user from the cluster config and passes them along with a
        /// fixed verbosity string of seven v's. The result of RunAnsible is returned unchanged, and
        /// exceptions become false.
        /// </summary>
        public bool runAnsibleCert(ClusterStorageModel clusterStorage, string clusterName, ILogging Log)
        {
            try
            {
                ContainerManager cm = new ContainerManager(Log);
                string registry = clusterStorage.config.registry;
                string user = clusterStorage.config.masterUser;
                string verbose = "vvvvvvv";

                return (cm.RunAnsible(verbose, user, registry));
            }
            catch (Exception ex)
            {
                Log.Error(logChannel, ex.Message, false);
                return false;
            }

        }
        /// <summary>
        /// Builds an inventory with two groups, each holding a single "hosts" entry.
        /// renewCertClusterMaster holds the cluster master with its user and password, and
        /// renewCertMasters holds every master node with only its user. For clusterMaster m1 and
        /// masters m1 and m2, m1 appears in both groups.
        /// </summary>
        public bool generateRenewCertInventory(ClusterStorageModel clusterStorage, ILogging Log)
        {
            try
            {
                /* Initialize inventory fields */
                InventoryModel inventory = new InventoryModel
                {
                    all = new allModel
                    {
                        children = new ChildrenModel
                        {
                            renewCertClusterMaster = new Dictionary<string, Dictionary<string, HostsModel>> { },
                            renewCertMasters = new Dictionary<string,Dictionary<string,HostsModel>> { }
                        }
                    }
                };

                /* Add Master to inventory */
                Dictionary<string, HostsModel> clusterMasterDict = new Dictionary<string, HostsModel>();
                var masterInv = new HostsModel {
                    ansible_user = clusterStorage.config.masterUser,
                    ansible_password = clusterStorage.config.masterPassword, };
                // A null password is replaced by an empty string, so the cluster master entry
                // always carries a password value.
                if (masterInv.ansible_password == null)
                {
                    masterInv.ansible_password = "";
                }
                // Add throws if clusterMaster is null; the catch below then logs it, and the
                // method returns false.
                clusterMasterDict.Add(clusterStorage.config.clusterMaster, masterInv);

                /* Add Nodes to inventory */
                Dictionary<string, HostsModel> nodes = new Dictionary<string, HostsModel> { };
                // Node names come from the keys of the masters dictionary, so they are unique and
                // Add cannot hit a duplicate.
                foreach (var nodeObj in clusterStorage.nodes.masters)
                {
                    var newNode = new HostsModel
                    {
                        ansible_user = nodeObj.Value.user,
                    };
                    nodes.Add(nodeObj.Key, newNode);
                }
                inventory.all.children.renewCertClusterMaster.Add("hosts", clusterMasterDict);
                inventory.all.children.renewCertMasters.Add("hosts", nodes);

                Helper helper = new Helper(Log);
                string filepath;

                // KUBEOPSROOT is read again here rather than taken from StorageManager. The
                // exception thrown when it is unset is caught below, so the error is logged twice
                // and the method returns false.
                string? kubeopsroot = Environment.GetEnvironmentVariable("KUBEOPSROOT");
                if (string.IsNullOrEmpty(kubeopsroot))
                {
                    string errortxt = $"Environment variable KUBEOPSROOT not set. Please set it manually.";
                    Log.Error(logChannel, $"Program terminated with Error: {errortxt}");
                    throw new Exception(errortxt);
                }

                filepath = Path.Combine(kubeopsroot, "lima", "ansibleRun", "inventory.yaml");
                var fioFile = helper.ModelToFioFile(inventory);

                // The file lands in KUBEOPSROOT/lima/ansibleRun, the folder renewCert creates
                // beforehand.
                fioFile.Writer.Write(filepath, fioFile.Tree, "yaml");

                return true;
            }
            catch (Exception ex)
            {
                Log.Error(logChannel, ex.Message, false);
                return false;
            }
        }
        /// <summary>
        /// Uses only the config subtree: its JSON text is converted to YAML against VarsModel and
        /// written as plain text, replacing any existing vars.yaml.
        /// </summary>
        private bool WriteVarsYamlForRenewCert(ITree clusterStorage, ILogging Log)
        {
            try
            {
                Helper helper = new Helper(Log);
                string pureJson = clusterStorage.GetSubTree("config").Map.ToString();
                string varsYaml = helper.JsonToYaml<VarsModel>(pureJson);

                string? kubeopsroot = Environment.GetEnvironmentVariable("KUBEOPSROOT");
                if (string.IsNullOrEmpty(kubeopsroot))
                {
                    string errortxt = $"Environment variable KUBEOPSROOT not set. Please set it manually.";
                    Log.Error(logChannel, $"Program terminated with Error: {errortxt}");
                    throw new Exception(errortxt);
                }
                // The target folder here is "ansible", not "ansibleRun"; renewCert creates it.
                File.WriteAllText(Path.Combine(kubeopsroot, "lima", "ansible", "vars.yaml"), varsYaml);

                return true;
            }
            catch (Exception ex)
            {
                Log.Error(logChannel, ex.Message, false);
                return false;
            }
        }
    }
}
