/*
 * Applies a cluster configuration and reports on the cluster's status, mostly by running kubectl,
 * curl and ceph commands through Helper.RunCommand and parsing their text output. ApplyConfig
 * saves the model to a timestamped YAML file and pulls and unpacks a plugin package. It then
 * installs two packages through KosiManager with that YAML as the values file, updates cluster
 * storage, runs the Kubernetes update, drains or uncordons nodes, labels nodes with their zone
 * and, for a local registry, rewrites registry addresses. ApplyOutput finds the newest
 * dralavio_*.yaml and loads it into the shared dralavioModel field through GetZoneDetails. It then
 * prints each node and the result of every tool probe. A probe reports "NotReady" unless its flag
 * in the model is true and the parsed kubectl READY columns or an HTTP 200 OK say otherwise.
 */
using KubeOps.Commons.Interface.Logging;
using YamlDotNet.Serialization;
using Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV5;
using Kubeops.DralaVio.Lib;
using System;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using System.Text;
using System.Text.RegularExpressions;
using Kubeops.Lima.Lib.Models.Lima.Storage;
using System.Collections.Generic;
using Kubeops.Lima.Lib;

namespace Kubeops.DralaVio.Lib
{
    /// <summary>
    /// Apply ClusterConfigungZone for the current kubernetes cluster.
    /// 
    /// 
    /// </summary>
    public class Apply
    {
        /// <summary>
        /// Working directory of kosi inside the kubeops root directory.
        /// </summary>
        private string kosiRoot;

        /// <summary>
        /// Second root returned by SetKubeopsroot. Cluster storage is looked up under
        /// limaRoot/&lt;ClusterName&gt;/clusterStorage.yaml, and the audit policy is written under
        /// limaRoot/auditLog.
        /// </summary>
        private string limaRoot;

        /// <summary>
        /// Base directory for the kosi and plugins folders. Timestamped dralavio YAML copies are
        /// written here, and ApplyOutput searches here for them.
        /// </summary>
        private string kubeopsroot;

        /// <summary>
        /// Destination for the .dll files unpacked from the plugin package. File.Copy does not
        /// create missing folders, so this folder has to exist before ApplyConfig copies into it.
        /// </summary>
        private string pluginsRoot;

        private string biggerVersion;

        private string smallerversion;
        /// <summary>
        /// Starts as the shared ILogging.Instance; the constructor replaces it with the logger
        /// passed in.
        /// </summary>
        private ILogging Log = ILogging.Instance;
        /// <summary>
        /// Most messages go to this "file" channel. User-facing errors in ApplyConfig are also sent
        /// to the "console" channel.
        /// </summary>
        private const string logChannel = "file";

        /// <summary>
        /// Set by the constructor and replaced whenever GetZoneDetails loads a YAML file.
        /// ChangeNodeState, the UpdateKubernetes step and GetToolsDetails all read this field, not
        /// the model passed to ApplyConfig or ApplyConfigForStateChange, so the two can differ.
        /// </summary>
        private DralavioModel dralavioModel;

        /// <summary>
        /// Null until ApplyConfig creates it. ApplySetupPackage and ApplyClusterCreatePackage
        /// dereference it, so they are usable only after ApplyConfig has set it.
        /// </summary>
        private KosiManager kosiManager;

        /// <summary>
        /// Static, so all instances share it, and every constructor call resets it to "kubeops". It
        /// is the project segment of the registry addresses that ApplyConfig passes to
        /// Change.Registry.
        /// </summary>
        public static string harborProjectName;

        /// <summary>
        /// Maps a CNI daemonset name to the image version found by GetCniStatus. It stays null
        /// until GetCniStatus has run.
        /// </summary>
        private Dictionary<string, string>? _daemonsetVersion;

        /// <summary>
        /// Construktor of class Apply.
        /// 
        /// 
        /// </summary>
        /// <param name="dralavioModel">Desired cluster configuration.</param>
        /// <param name="Log">Logging instance.</param>
        public Apply(DralavioModel dralavioModel, ILogging Log)
        {

            this.Log = Log;

            this.dralavioModel = dralavioModel;

            (kubeopsroot, limaRoot) = Kubeops.DralaVio.Lib.SetKubeOpsRoot.SetKubeopsroot();

            // The kosi working folder. Its pluginInstall subfolder serves as scratch space for the
            // downloaded plugin archive.
            kosiRoot = Path.Combine(kubeopsroot, "kosi");

            pluginsRoot = Path.Combine(kubeopsroot, "plugins");

            biggerVersion = string.Empty;

            smallerversion = string.Empty;
            // The static project name is reset here for every new instance, not just the first.
            harborProjectName = "kubeops";
        }

        /// <summary>
        /// Apply the current dralavio.yaml file.
        /// 
        /// 
        /// </summary>
        /// <param name="dralavioModel">Desired cluster configuration.</param>
        /// <returns>int value for is kosi command successfull: 0. No properly execution: 1.</returns>
        public int ApplyConfig(DralavioModel dralavioModel,IDictionary<string,int> logging)
        {
            IDeserializer deserializer = new DeserializerBuilder()
                  .Build();

            // OmitDefaults leaves out properties that hold their type's default value, so the
            // written YAML carries only values that are set. The event emitter wraps every event
            // the serializer produces.
            var serializer = new SerializerBuilder().ConfigureDefaultValuesHandling(YamlDotNet.Serialization.DefaultValuesHandling.OmitDefaults).WithEventEmitter(next => new MultilineLiteralEmitter(next))
         .Build();

            // Serialises the parameter. The field set by the constructor is what UpdateKubernetes
            // and ChangeNodeState use later, so both should describe the same cluster.
            var yaml = serializer.Serialize(dralavioModel);
            string applyYamlPath = Path.Combine(kubeopsroot, "dralavio.yaml");
            // The return code is not checked, so a failure to write the audit policy does not stop
            // the apply.
            CheckOrCreateAuditLog();
            var helper = new Helper(Log);
            // The configuration is saved under a timestamped name. The returned path is the values
            // file passed to every package install below, and later ApplyOutput reads the newest
            // dralavio_*.yaml.
            applyYamlPath = helper.WriteFileWithTimestamp(applyYamlPath, yaml);
            Log.Info(logChannel, "dralavio.yaml written to " + applyYamlPath);

            // This single-entry array is the values file for both package installs.
            string[] valuesFile = { applyYamlPath };

           
            // A new KosiManager is built on every call and receives the caller's logging
            // dictionary. The two package methods below use it through the field.
            kosiManager = new KosiManager(kubeopsroot, Log,logging);

            // Install enterprise plugins package
            string pluginsPath = Path.Combine(kosiRoot, "pluginInstall");

            // Scratch folder for the download. Both the archive and its extracted folder are
            // deleted again once the DLLs are copied.
            if (!Directory.Exists(pluginsPath))
            {
                Directory.CreateDirectory(pluginsPath);
            }

            var plattform = new Plattform();
            // The pulled file is a gzip-compressed tar archive. tarFile names the folder it is
            // unpacked into, not a file.
            var tgzFile = Path.Combine(pluginsPath, "pluginpackage.kosi");
            var tarFile = Path.Combine(pluginsPath, "pluginpackage");

            Log.Info(logChannel, "Installing enterprise plugins package.");
            try
            {
                // If the pull fails, the apply ends with 1 before anything is unpacked or
                // installed.
                kosiManager.Pull(plattform.pluginPackage, tgzFile, null, null, "kosi-enterprise", true);
            }
            catch(Exception e)
            {
                // An expired session gets a dedicated hint. Any other pull error is reported with
                // its message, and both cases are logged to console and file.
                if (e.Message.Contains("Session expired"))
                {
                    Log.Error("console", "Your session has expired. Please try again or log in through a secure hub.");
                    Log.Error(logChannel, "Your session has expired. Please try again or log in through a secure hub.");
                }
                else
                {
                    Log.Error("console", "error: "+e.Message);
                    Log.Error(logChannel, "error: "+e.Message);
                }

                return 1;
            }

            // The file stream feeds a GZipInputStream, which feeds a TarArchive that extracts into
            // tarFile using UTF-8 entry names. The using blocks close the streams even if
            // extraction throws, but the exception itself leaves ApplyConfig uncaught.
            using (Stream fsIn = System.IO.File.OpenRead(tgzFile))
            {
                using (Stream gzipStream = new GZipInputStream(fsIn))
                {
                    TarArchive tarArchive = TarArchive.CreateInputTarArchive(gzipStream, Encoding.UTF8);
                    tarArchive.ExtractContents(tarFile);
                    tarArchive.Close();

                    gzipStream.Close();
                }
                fsIn.Close();
            }

            // GetFiles without a SearchOption lists only the top level of the extracted folder, so
            // DLLs in subfolders are not copied. Files of the same name in pluginsRoot are
            // overwritten.
            foreach (var dllFiles in Directory.GetFiles(tarFile, "*.dll"))
            {
                var destinationFilePath = Path.Combine(pluginsRoot, Path.GetFileName(dllFiles));
                System.IO.File.Copy(dllFiles, destinationFilePath, true);
            }
            // Cleanup runs only after every copy has succeeded. An exception during copying leaves
            // the archive and the extracted folder in place.
            System.IO.File.Delete(tgzFile);
            Directory.Delete(tarFile, true);
            Log.Info(logChannel, "Finished installing enterprise plugins package.");


            // Copy sina deployment to kosi directory
            if (System.IO.File.Exists(Path.Combine(kubeopsroot, "sina", "deployment.yaml")))
            {
                // The sina deployment.yaml replaces the kosi copy only when it was written later.
                // A missing kosi file reports a very early write time, so it is copied in that
                // case too.
                FileInfo sinaDepFileInfo = new FileInfo(Path.Combine(kubeopsroot, "sina", "deployment.yaml"));
                FileInfo kosiDepFileInfo = new FileInfo(Path.Combine(kubeopsroot, "kosi", "deployment.yaml"));

                if (sinaDepFileInfo.LastWriteTime > kosiDepFileInfo.LastWriteTime)
                {
                    System.IO.File.Copy(Path.Combine(kubeopsroot, "sina", "deployment.yaml"), Path.Combine(kubeopsroot, "kosi", "deployment.yaml"), true);
                }
            }

            // Install KubeOps setup package
            try
            {
                Log.Info(logChannel, "Install setup package.");
                // A false result from a package method is only logged. In this block, only
                // exceptions and a failed storage update stop the apply.
                if (ApplySetupPackage(valuesFile))
                {
                    Log.Info(logChannel, "Finished install setup package.");
                }
                else
                {
                    Log.Info(logChannel, "setup package installation is not successful.");
                }

                // The LimaManager is created at level "Debug3" whether or not a storage file
                // exists.
                LimaManager limaManager = new LimaManager(Log, "Debug3");

                ClusterStorageModel clusterStorage = new ClusterStorageModel();
                // The storage update runs only when the cluster already has a clusterStorage.yaml
                // under limaRoot/<ClusterName>; otherwise it is skipped with an info message.
                if (System.IO.File.Exists(Path.Combine(limaRoot, dralavioModel.ClusterName, "clusterStorage.yaml")))
                {
                    clusterStorage = limaManager.getClusterStorageModel(dralavioModel);

                    // Copies RpmServer, TmpCopyDir and ImagePullRegistry into the storage model
                    // and writes it back. A failure returns 1 before the create cluster package is
                    // attempted.
                    if (updateClusterStorage(dralavioModel, clusterStorage, limaManager) != 0)
                    {
                        Log.Error(logChannel, "updating clusterstorage was not successful");
                        return 1;
                    }
                }
                else
                {
                    Log.Info(logChannel, "clusterStorage.yaml does not exist yet");
                }


                // Install create cluster package
                Log.Info(logChannel, "Install create cluster package.");
                // Uses the same values file as the setup package and runs after the storage
                // update.
                if (ApplyClusterCreatePackage(valuesFile))
                {
                    Log.Info(logChannel, "Finished install createCluster package.");
                }
                else
                {
                    Log.Info(logChannel, "createCluster package installation is not successful.");
                }
            }

            catch (Exception e)
            {
                // Any exception from the setup install through the create cluster install lands
                // here. A message containing "Forbidden" is shown as a license hint, anything else
                // with its own text. Both cases return 1.
                if (e.Message.Contains("Forbidden"))
                {
                    Log.Error("console", "error: "+"Permission denied to hub 'kubeops'. please make sure you have appropriate license.");
                    Log.Error(logChannel, "error: " + "Permission denied to hub 'kubeops'. please make sure you have appropriate license.");
                }
                else
                {
                    Log.Error("console", "error: " + e.Message);
                    Log.Error(logChannel, "error: " + e.Message);
                }
                return 1;
            }

            // UpdateKubernetes receives the field model, not the parameter. A result of -1 ends
            // the apply with 1, logged on the "info" channel.
            Kubeops.DralaVio.Lib.UpdateKubernetes update = new Kubeops.DralaVio.Lib.UpdateKubernetes(this.dralavioModel, Log);
            if (update.ApplyUpdate() == -1)
            {
                Log.Error("info", "Updating Kubernetes Versions failed.");
                return 1;
            }

            // Node state changes run after the Kubernetes update. A failed drain or an unknown
            // status returns 1, which skips labelling and the registry change.
            if (!ChangeNodeState())
            {
                return 1;
            }

            // The result is not checked. Labelling uses the parameter model, unlike
            // ChangeNodeState.
            LabelNodes(dralavioModel);

            Kubeops.DralaVio.Lib.Change change = new Kubeops.DralaVio.Lib.Change(Log);

            // A LocalRegistry that is null or false skips the registry rewrite.
            if (dralavioModel.LocalRegistry == true)
            {
                long nodePort = 0;
             try
                {
                    // NodePort is nullable, and casting a null value throws
                    // InvalidOperationException. The catch turns that into the default 30002; the
                    // same pattern recurs in the status probes.
                    nodePort = (long)dralavioModel.HarborValues.NodePort;
                }catch(Exception e)
                {
                    nodePort = 30002;
                }
                if (change.Registry(applyYamlPath, $"{dralavioModel.MasterIp}:{nodePort}/{harborProjectName}", $"localhost:{nodePort}/{harborProjectName}", new KubeOpsLib(LoggingLevel.Debug1)) != 0)
                {
                    Log.Error(logChannel, "change registry was not successful");
                    return 1;
                }

            }
            // 0 is returned here even when a package method reported false or labelling failed,
            // because those results only get logged.
            return 0;
        }
        /// <summary>
        /// Apply the current dralavio.yaml file.
        /// 
        /// 
        /// </summary>
        /// <param name="dralavioModel">Desired cluster configuration.</param>
        /// <returns>int value for is kosi command successfull: 0. No properly execution: -1.</returns>
        public int ApplyConfigForStateChange(DralavioModel dralavioModel)
        {
            // A plain serializer: unlike ApplyConfig, default values are written and no custom
            // emitter is used.
            var serializer = new SerializerBuilder()
       .Build();

            var yaml = serializer.Serialize(dralavioModel);
            string applyYamlPath = Path.Combine(kubeopsroot, "dralavio.yaml");
            var helper = new Helper(Log);
            // The file is only written, not used as a values file. The node changes below act on
            // the field model, so the parameter affects only the saved YAML.
            applyYamlPath = helper.WriteFileWithTimestamp(applyYamlPath, yaml);
            Log.Info(logChannel, "dralavio.yaml written to " + applyYamlPath);

            // Failure is reported as -1 here, while ApplyConfig reports failure as 1.
            if (!ChangeNodeState())
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Writes a Kubernetes audit policy with a single rule at level Metadata, which records
        /// request metadata for all requests. It returns 1 only when writing the file throws; an
        /// exception from directory creation is not caught.
        /// </summary>
        public int CheckOrCreateAuditLog()
        {
            // The verbatim string keeps its line breaks and leading columns exactly, which the
            // YAML layout depends on.
            string yamlContent = @"apiVersion: audit.k8s.io/v1
kind: Policy
rules:
- level: Metadata";

            string directoryPath = Path.Combine(limaRoot, "auditLog");
            if (!System.IO.File.Exists(directoryPath))
            {
                // CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(directoryPath);
                string filePath = Path.Combine(directoryPath, "policy.yaml"); 
                try
                {
                    // WriteAllText replaces any existing policy.yaml with this content.
                    System.IO.File.WriteAllText(filePath, yamlContent);
                    Log.Info(logChannel, "File created successfully at: " + filePath);
                }
                catch (Exception ex)
                {
                    Log.Error(logChannel, "An error occurred while creating 'policy.yaml' with error '" + ex.Message + "'");
                    return 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Tries a fresh install first. If Install throws, Update runs with identical arguments,
        /// and an exception from Update is not caught here but reaches ApplyConfig. The result is
        /// whatever boolean the successful call returned.
        /// </summary>
        public bool ApplySetupPackage(string[] valuesFiles)
        {
            bool success = false;
            Plattform plattform = new Plattform();
            try
            {
                success = kosiManager.Install(plattform.setupPackage, valuesFiles, false, "kubeops", "setup", null, null, null, "");
                // Logged at Debug3 only, so a false result is easy to miss.
                Log.Debug3(logChannel, $"success check for setup package install: {success}");
            }
            catch
            {
                success = kosiManager.Update(plattform.setupPackage, valuesFiles, false, "kubeops", "setup", null, null, null, "");
                Log.Debug3(logChannel, $"success check for setup package : {success}");
            }
            return success;
        }

        /// <summary>
        /// Same pattern as ApplySetupPackage for the cluster create package: Install first, then
        /// Update with the same arguments if Install throws.
        /// </summary>
        public bool ApplyClusterCreatePackage(string[] valuesFiles)
        {
            bool success = false;
            Plattform plattform = new Plattform();
            try
            {
                success = kosiManager.Install(plattform.clustercreatePackage, valuesFiles, false, "kubeops", "clustercreate", null, null, null, "");

            }
            catch
            {
                success = kosiManager.Update(plattform.clustercreatePackage, valuesFiles, false, "kubeops", "clustercreate", null, null, null, "");
            }
            return success;
        }

        /// <summary>
        /// Walks each zone's masters and then workers in order, making each node's live scheduling
        /// state match its Status. A Status containing "active" uncordons a cordoned node. One
        /// containing "drained" drains a node that is not yet cordoned. Any other Status returns
        /// false at once. The first failure returns false and leaves later nodes untouched. Null
        /// Zones returns true, and zone.Nodes is assumed to be non-null.
        /// </summary>
        public bool ChangeNodeState()
        {
            var helper = new Helper(Log);

            if (dralavioModel.Zones != null)
            {
                foreach (var zone in dralavioModel.Zones)
                {
                    if (zone.Nodes.Master != null)
                    {
                        foreach (var master in zone.Nodes.Master)
                        {
                            if (master.Status.ToLower().Contains("active"))
                            {
                                // The node name is single-quoted so the shell passes it to kubectl
                                // as one argument.
                                string nodecmd = "kubectl get nodes " + QuoteShellArgument(master.Name);
                                string outputNodeCommand;
                                helper.RunCommand(nodecmd, Directory.GetCurrentDirectory(), out outputNodeCommand, true, true);
                                string[] lines = outputNodeCommand.Split(new[] { Environment.NewLine }, StringSplitOptions.None).Skip(1).ToArray().SkipLast(1).ToArray();
                                var state = "";

                                // If several rows remain, the last one's status wins. If none
                                // remain, state stays empty and nothing is uncordoned.
                                foreach (var line in lines)
                                {
                                    var parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                                    state = parts[1];
                                }

                                // kubectl shows SchedulingDisabled for cordoned nodes. Only those
                                // are uncordoned, so schedulable active nodes are left alone.
                                if (state.Contains("SchedulingDisabled"))
                                {
                                    Log.Info(logChannel, $"uncordon master {master.Name}");
                                    nodecmd = "kubectl uncordon " + QuoteShellArgument(master.Name);
                                    helper.RunCommand(nodecmd, Directory.GetCurrentDirectory(), out outputNodeCommand, true, true);
                                    Log.Info(logChannel, outputNodeCommand);

                                }

                            }
                            else if (master.Status.ToLower().Contains("drained"))
                            {
                                // Same lookup and parsing as in the active branch.
                                string nodecmd = "kubectl get nodes " + QuoteShellArgument(master.Name);
                                string outputNodeCommand;
                                helper.RunCommand(nodecmd, Directory.GetCurrentDirectory(), out outputNodeCommand, true, true);
                                string output = String.Empty;

                                string[] lines = outputNodeCommand.Split(new[] { Environment.NewLine }, StringSplitOptions.None).Skip(1).ToArray().SkipLast(1).ToArray();
                                var state = "";

                                foreach (var line in lines)
                                {
                                    var parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                                    state = parts[1];
                                }

                                // A node that is already cordoned counts as drained, and no new
                                // drain is started.
                                if (!state.Contains("SchedulingDisabled"))
                                {
                                    // Pods owned by daemonsets are ignored, emptyDir data is
                                    // deleted, and kubectl gives up after 300 seconds.
                                    nodecmd = "kubectl drain " + QuoteShellArgument(master.Name) + " --ignore-daemonsets --delete-emptydir-data --timeout=300s";
                                    Log.Debug3(logChannel, "command: " + nodecmd);
                                    Log.Info(logChannel, "Start drain of " + master.Name + " timeout is set to 300s");
                                    helper.RunCommand(nodecmd, Directory.GetCurrentDirectory(), out outputNodeCommand, true, true);
                                    // Failure is detected only by the error text, compared
                                    // case-insensitively. The node is then uncordoned to undo the
                                    // cordon the drain applied, and the whole method returns
                                    // false.
                                    if (outputNodeCommand.ToLower().Contains("error: unable to drain node"))
                                    {
                                        Log.Error(logChannel, outputNodeCommand);
                                        Log.Info(logChannel, "Because of the error 'error: unable to drain node', the Node " + master.Name + " is going to uncorden again.");
                                        nodecmd = "kubectl uncordon " + QuoteShellArgument(master.Name);
                                        helper.RunCommand(nodecmd, Directory.GetCurrentDirectory(), out outputNodeCommand, true, true);
                                        Log.Info(logChannel, outputNodeCommand);
                                        return false;
                                    }
                                    Log.Info(logChannel, outputNodeCommand);
                                }
                            }
                            else
                            {
                                 // A Status that is neither active nor drained cannot be applied,
                                 // so the method stops here and later nodes are not processed.
                                 Log.Info(logChannel, "Can not change the state of " + master.Name + " to " + master.Status);
                                return false;
                            }
                        }
                    }
                    // Workers get exactly the same handling as masters, after all masters of the
                    // same zone.
                    if (zone.Nodes.Worker != null)
                    {
                        foreach (var worker in zone.Nodes.Worker)
                        {
                            if (worker.Status.ToLower().Contains("active"))
                            {
                                string nodecmd = "kubectl get nodes " + QuoteShellArgument(worker.Name);
                                string outputNodeCommand;
                                helper.RunCommand(nodecmd, Directory.GetCurrentDirectory(), out outputNodeCommand, true, true);
                                // Header and trailing empty line are removed as for masters;
                                // column 1 of the last remaining row is the STATUS.
                                string[] lines = outputNodeCommand.Split(new[] { Environment.NewLine }, StringSplitOptions.None).Skip(1).ToArray().SkipLast(1).ToArray();
                                var state = "";

                                foreach (var line in lines)
                                {
                                    var parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                                    state = parts[1];
                                }

                                if (state.Contains("SchedulingDisabled"))
                                {
                                    Log.Info(logChannel, $"uncordon master {worker.Name}");
                                    nodecmd = "kubectl uncordon " + QuoteShellArgument(worker.Name);
                                    helper.RunCommand(nodecmd, Directory.GetCurrentDirectory(), out outputNodeCommand, true, true);
                                    Log.Info(logChannel, outputNodeCommand);

                                }
                            }
                            else if (worker.Status.ToLower().Contains("drained"))
                            {
                                // Same lookup and parsing as in the worker's active branch.
                                string nodecmd = "kubectl get nodes " + QuoteShellArgument(worker.Name);
                                string outputNodeCommand;
                                helper.RunCommand(nodecmd, Directory.GetCurrentDirectory(), out outputNodeCommand, true, true);
                                string output = String.Empty;

                                string[] lines = outputNodeCommand.Split(new[] { Environment.NewLine }, StringSplitOptions.None).Skip(1).ToArray().SkipLast(1).ToArray();
                                var state = "";

                                foreach (var line in lines)
                                {
                                    var parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                                    state = parts[1];
                                }

                                if (!state.Contains("SchedulingDisabled"))
                                {
                                    // Same drain options and 300-second timeout as for masters.
                                    nodecmd = "kubectl drain " + QuoteShellArgument(worker.Name) + " --ignore-daemonsets --delete-emptydir-data --timeout=300s";
                                    Log.Debug3(logChannel, "command: " + nodecmd);
                                    Log.Info(logChannel, "Start drain of " + worker.Name + " timeout is set to 300s");
                                    helper.RunCommand(nodecmd, Directory.GetCurrentDirectory(), out outputNodeCommand, true, true);
                                    // On this error text the worker is uncordoned again and false
                                    // is returned, so no later node is changed.
                                    if (outputNodeCommand.ToLower().Contains("error: unable to drain node"))
                                    {
                                        Log.Error(logChannel, outputNodeCommand);
                                        Log.Info(logChannel, "Because of the error 'error: unable to drain node', the Node " + worker.Name + " is going to uncorden again.");
                                        nodecmd = "kubectl uncordon " + QuoteShellArgument(worker.Name);
                                        helper.RunCommand(nodecmd, Directory.GetCurrentDirectory(), out outputNodeCommand, true, true);
                                        Log.Info(logChannel, outputNodeCommand);
                                        return false;
                                    }
                                    Log.Info(logChannel, outputNodeCommand);
                                }
                            }
                            else
                            {
                                // Unknown worker status stops the walk with false, as for masters.
                                Log.Info(logChannel, "Can not change the state of " + worker.Name + " to " + worker.Status);
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }


        /// <summary>
        /// Sets the label kubeops-zone=&lt;zone name&gt; on every master and worker, and
        /// --overwrite replaces a label from an earlier zone. It returns false at the first
        /// failure, leaving later nodes unlabelled; null Zones counts as success.
        /// </summary>
        public bool LabelNodes(DralavioModel desiredState)
        {
            bool success = false;

            var helper = new Helper(Log);

            if (desiredState.Zones != null)
            {
                foreach (var zone in desiredState.Zones)
                {
                    if (zone.Nodes.Master != null)
                    {
                        foreach (var master in zone.Nodes.Master)
                        {
                            Log.Info(logChannel, "label master " + master.Name);
                            // Example: zone "z1" and master "m1" give kubectl label nodes 'm1'
                            // 'kubeops-zone=z1' --overwrite, with the whole key=value quoted as
                            // one argument.
                            var command = $"kubectl label nodes {QuoteShellArgument(master.Name)} {QuoteShellArgument("kubeops-zone=" + zone.Name)} --overwrite";
                            Log.Debug3(logChannel, "command: " + command);
                            string output = "";
                            var cmdret = helper.RunCommand(command, Directory.GetCurrentDirectory(), out output, true, true);
                            // A true result from RunCommand is handled as an error here: its
                            // output is logged and false is returned.
                            if (cmdret)
                            {
                                Log.Error(logChannel, "Programm terminated with Error: " + output);
                                return success;
                            }
                        }
                    }

                    if (zone.Nodes.Worker != null)
                    {
                        foreach (var worker in zone.Nodes.Worker)
                        {
                            Log.Info(logChannel, "label worker " + worker.Name);
                            var command = $"kubectl label nodes {QuoteShellArgument(worker.Name)} {QuoteShellArgument("kubeops-zone=" + zone.Name)} --overwrite";
                            Log.Debug3(logChannel, "command: " + command);
                            string output = "";
                            // Same command as for masters, but with false as RunCommand's fourth
                            // argument.
                            var cmdret = helper.RunCommand(command, Directory.GetCurrentDirectory(), out output, false, true);
                            if (cmdret)
                            {
                                Log.Error(logChannel, "Programm terminated with Error: " + output);
                                return success;
                            }
                        }
                    }
                }
            }
            success = true;
            return success;
        }

        /// <summary>
        /// Collects the namespaces of the managed tools, makes sure each one exists, and recreates
        /// in each a docker-registry secret named kubeops-harbor-secret for the local Harbor port.
        /// It always returns 0, because no command result is checked.
        /// </summary>
        public int createImagePullsecret(DralavioModel dralavioModel)
        {
            List<string> managedNamespaces = new List<string>();

            // The default port is written into the model itself, so the caller's model keeps 30002
            // afterwards.
            if (!dralavioModel.HarborValues.NodePort.HasValue)
            {
                dralavioModel.HarborValues.NodePort = 30002;
            }
            // Example: NodePort 30002 gives "localhost:30002" as the registry server.
            string registryAddress = "localhost:" + dralavioModel.HarborValues.NodePort.ToString();
            Log.Debug1(logChannel, $"Harbor Registry Address: '{registryAddress}'");

            // For the first six tools, the configured namespace is used if it is non-empty;
            // otherwise the fallback is used (logging four times, then monitoring and
            // gatekeeper-system). The Contains checks keep every name in the list once.
            if (!String.IsNullOrEmpty(dralavioModel.OpenSearchValues.Namespace))
            {
                if (!managedNamespaces.Contains(dralavioModel.OpenSearchValues.Namespace))
                {
                    managedNamespaces.Add(dralavioModel.OpenSearchValues.Namespace);
                }
            }
            else if (!managedNamespaces.Contains("logging"))
            {
                managedNamespaces.Add("logging");
            }

            if (!String.IsNullOrEmpty(dralavioModel.OpenSearchDashboardValues.Namespace))
            {
                if (!managedNamespaces.Contains(dralavioModel.OpenSearchDashboardValues.Namespace))
                {
                    managedNamespaces.Add(dralavioModel.OpenSearchDashboardValues.Namespace);
                }
            }
            else if (!managedNamespaces.Contains("logging"))
            {
                managedNamespaces.Add("logging");
            }

            if (!String.IsNullOrEmpty(dralavioModel.LogstashValues.Namespace))
            {
                if (!managedNamespaces.Contains(dralavioModel.LogstashValues.Namespace))
                {
                    managedNamespaces.Add(dralavioModel.LogstashValues.Namespace);
                }
            }
            else if (!managedNamespaces.Contains("logging"))
            {
                managedNamespaces.Add("logging");
            }

            if (!String.IsNullOrEmpty(dralavioModel.FilebeatValues.Namespace))
            {
                if (!managedNamespaces.Contains(dralavioModel.FilebeatValues.Namespace))
                {
                    managedNamespaces.Add(dralavioModel.FilebeatValues.Namespace);
                }
            }
            else if (!managedNamespaces.Contains("logging"))
            {
                managedNamespaces.Add("logging");
            }

            if (!String.IsNullOrEmpty(dralavioModel.PrometheusValues.Namespace))
            {
                if (!managedNamespaces.Contains(dralavioModel.PrometheusValues.Namespace))
                {
                    managedNamespaces.Add(dralavioModel.PrometheusValues.Namespace);
                }
            }
            else if (!managedNamespaces.Contains("monitoring"))
            {
                managedNamespaces.Add("monitoring");
            }

            if (!String.IsNullOrEmpty(dralavioModel.OpaValues.Namespace))
            {
                if (!managedNamespaces.Contains(dralavioModel.OpaValues.Namespace))
                {
                    managedNamespaces.Add(dralavioModel.OpaValues.Namespace);
                }
            }
            else if (!managedNamespaces.Contains("gatekeeper-system"))
            {
                managedNamespaces.Add("gatekeeper-system");
            }

            // The last five entries follow a different rule: the configured value is added
            // whenever it is not yet listed, and the fallback is added only when it already was.
            // Example: an Ingress namespace of "monitoring" that is already listed causes
            // "ingress" to be added instead.
            if (!managedNamespaces.Contains(dralavioModel.KubeOpsDashboardValues.nameSpace))
            {
                managedNamespaces.Add(dralavioModel.KubeOpsDashboardValues.nameSpace);
            }
            else if (!managedNamespaces.Contains("monitoring"))
            {
                managedNamespaces.Add("monitoring");
            }

            if (!managedNamespaces.Contains(dralavioModel.CertmanValues.Namespace))
            {
                managedNamespaces.Add(dralavioModel.CertmanValues.Namespace);
            }
            else if (!managedNamespaces.Contains("cert-manager"))
            {
                managedNamespaces.Add("cert-manager");
            }

            if (!managedNamespaces.Contains(dralavioModel.IngressValues.Namespace))
            {
                managedNamespaces.Add(dralavioModel.IngressValues.Namespace);
            }
            else if (!managedNamespaces.Contains("ingress"))
            {
                managedNamespaces.Add("ingress");
            }

            if (!managedNamespaces.Contains(dralavioModel.KeycloakValues.Namespace))
            {
                managedNamespaces.Add(dralavioModel.KeycloakValues.Namespace);
            }
            else if (!managedNamespaces.Contains("keycloak"))
            {
                managedNamespaces.Add("keycloak");
            }

            if (!managedNamespaces.Contains(dralavioModel.VeleroValues.Namespace))
            {
                managedNamespaces.Add(dralavioModel.VeleroValues.Namespace);
            }
            else if (!managedNamespaces.Contains("velero"))
            {
                managedNamespaces.Add("velero");
            }

            var helper = new Helper(Log);

            string command = String.Empty;
            string workingDir = Directory.GetCurrentDirectory();
            string output = String.Empty;

            foreach (string managedNamespace in managedNamespaces)
            {
                // The create runs only when the get fails, so existing namespaces are kept. The
                // get's output is discarded.
                command = "kubectl get namespace " + QuoteShellArgument(managedNamespace) + " > /dev/null 2>&1 || kubectl create namespace " + QuoteShellArgument(managedNamespace);

                helper.RunCommand(command,
                workingDir,
                out output,
                true,
                true);

                // kubectl create fails if the secret exists, so deleting it first, with
                // --ignore-not-found for first runs, lets the create below succeed on repeated
                // calls.
                command = "kubectl -n " + QuoteShellArgument(managedNamespace) + " delete secret kubeops-harbor-secret --ignore-not-found";

                helper.RunCommand(command,
                    workingDir,
                    out output,
                    true,
                    true);

                // The username is fixed to admin and the password is quoted. The server needs no
                // quoting because it is built only from "localhost:" and a number.
                command = $"kubectl -n {QuoteShellArgument(managedNamespace)} create secret docker-registry kubeops-harbor-secret --docker-server={registryAddress} --docker-username=admin --docker-password={QuoteShellArgument(dralavioModel.HarborValues.Harborpass)}";

                helper.RunCommand(command,
                    workingDir,
                    out output,
                    true,
                    true,
                    true);
            }

            return 0;
        }

        private static string QuoteShellArgument(string? value)
        {
            // POSIX single quoting: each ' ends the quote, adds an escaped quote and reopens.
            // Example: a'b becomes 'a'\''b'. Null becomes the empty argument ''.
            return "'" + (value ?? string.Empty).Replace("'", "'\\''") + "'";
        }


        /// <summary>
        /// Gets information about all nodestatus
        /// </summary>
        /// <returns>A dictionary with the nodes as key and tuples of strings for ((Status), (KubernetesVersion), (KubeopsVersion))</returns>
        public Dictionary<string, (string, string, string)> GetAllNodesStaus()
        {
            // With --show-labels and no headers, kubectl prints NAME STATUS ROLES AGE VERSION
            // LABELS per node. stderr is discarded, so errors appear only through what stdout
            // contains.
            string checkforStatus_command = "kubectl get node --show-labels --no-headers 2> /dev/null";
            var helper = new Helper(Log);
            helper.RunCommand(checkforStatus_command, Directory.GetCurrentDirectory(), out string commandresult, true, true);
            Dictionary<string, (string, string, string)> statusVersionsByNode = new Dictionary<string, (string, string, string)>();

            // Null output or a connection error text gives an empty dictionary, and ApplyOutput
            // then shows every node as NotReady.
            if (commandresult != null && !commandresult.Contains("connection refused") && !commandresult.Contains("no route to host"))
            {
                string[] nodes = commandresult.Split(Environment.NewLine, StringSplitOptions.None);
                foreach (string node in nodes)
                {
                    string[] info = node.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    // Lines with fewer than five tokens, such as the trailing empty line, are
                    // skipped. With kubectl's column order, index 2 holds the ROLES column and
                    // index 4 the VERSION column; ApplyOutput prints Item1 and Item3.
                    if (info.Length >= 5)
                    {
                        string name = info[0];
                        string status = info[1];
                        string kubernetesVersion = info[2];
                        string kubeopsVersion = info[4];

                        // Add throws if a node name repeats. ApplyOutput catches that and keeps
                        // its empty dictionary.
                        statusVersionsByNode.Add(name, (status, kubernetesVersion, kubeopsVersion));
                    }
                }
            }
            return statusVersionsByNode;
        }

        /// <summary>
        /// Gets the Status of cni
        /// </summary>
        /// <returns>Returns a dictionary for cni with name and status as key-value</returns>
        public Dictionary<string, string> GetCniStatus()
        {
            Dictionary<string, string> cniStatusDic = new Dictionary<string, string>();

            Dictionary<string, string> daemonSetVersion = new Dictionary<string, string>();

            // Maps each CNI name to the label selector of its daemonset. Both names are probed on
            // every call.
            Dictionary<string, string> cniDecision = new Dictionary<string, string>
            {
                { "Calico", "k8s-app=calico-node" },
                { "Multus", "app=multus" },
            };


            // Each CNI starts as NotReady, and GetDaemonSetsStatus can only raise it to Ready.
            foreach (var daemonsetName in cniDecision.Keys)
            {
                var status = "NotReady";
                var kubectl_check_daemonset = "kubectl get daemonset -A -l " + cniDecision[daemonsetName] + " --no-headers -o wide 2> /dev/null";
                (status, string version) = GetDaemonSetsStatus(daemonsetName, status, kubectl_check_daemonset);
                daemonSetVersion.Add(daemonsetName, version);
                cniStatusDic.Add(daemonsetName, status);
            }
            // Replaces the stored versions on every call. GetDaemonsetVersion returns whatever the
            // latest call found.
            _daemonsetVersion = daemonSetVersion;
            return cniStatusDic;
        }

        /// <summary>
        /// Returns null until GetCniStatus has run at least once, for example through
        /// GetToolsDetails.
        /// </summary>
        public Dictionary<string, string>? GetDaemonsetVersion()
        {
            return _daemonsetVersion;
        }
        /// <summary>
        /// Gets the Status of storageclass
        /// </summary>
        /// <returns>Returns a dictionary for storageclass with name and status as key-value</returns>

        public Dictionary<string, string> GetStorageClass(DralavioModel dralavioModel)
        {
            Dictionary<string, string> storageClassStatusDic = new Dictionary<string, string>();
            // A null StorageClass defaults to rook-cephfs. Only rook-cephfs with RookCeph true is
            // probed; any other name is reported as NotReady.
            var storageName = dralavioModel.StorageClass ?? "rook-cephfs";
            var rookcheck = dralavioModel.RookCeph;
            var status = "NotReady";

            if (rookcheck.HasValue && !String.IsNullOrEmpty(storageName) && storageName == "rook-cephfs" && rookcheck.Value)
            {
                // The rook-ceph toolbox pod is the one used to run ceph commands below.
                var checkpod = "kubectl get pod -A -l app=rook-ceph-tools --no-headers 2> /dev/null";
                var helper = new Helper(Log);
                helper.RunCommand(checkpod, Directory.GetCurrentDirectory(), out string resultcheckPod, true, true);

                try
                {
                    if (resultcheckPod.Contains("rook-ceph-tools"))
                    {
                        // The whole output is split on spaces, so newlines stay inside tokens and
                        // only the first pod's columns land at these indexes. With -A and no
                        // headers they are NAMESPACE, NAME, READY and STATUS, so index 3 is the
                        // pod's phase.
                        string[] outlines = resultcheckPod.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        string namespaceName = outlines.Length > 0 ? outlines[0] : string.Empty;
                        string podname = outlines.Length > 1 ? outlines[1] : string.Empty;
                        string answer = outlines.Length > 3 ? outlines[3] : string.Empty;
                        if (answer == "Running")
                        {
                            // Runs ceph status inside the toolbox pod found above, discarding
                            // stderr.
                            string checkStatus = $"kubectl exec -it -n {namespaceName} {podname} -- ceph status 2> /dev/null";
                            string outputCommand;
                            helper.RunCommand(checkStatus, Directory.GetCurrentDirectory(), out outputCommand, true, true);
                            if (outputCommand.Contains("health"))
                            {
                                // Example: "health: HEALTH_WARN" captures HEALTH_WARN and gives
                                // "Ready (HEALTH_WARN)". HEALTH_ERR or no match leaves NotReady.
                                string pattern = "health:\\s*(\\w+)";
                                var match = Regex.Match(outputCommand, pattern);
                                if (match.Success && match.Groups[1].Value == "HEALTH_OK")
                                {
                                    status = "Ready (HEALTH_OK)";
                                }

                                else if (match.Success && match.Groups[1].Value == "HEALTH_WARN")
                                {
                                    status = "Ready (HEALTH_WARN)";
                                }
                            }
                        }
                    }
                }

                catch (Exception ex)
                {
                    // An exception, for instance from null command output, is logged as a warning
                    // and the status stays as it was.
                    Log.Warning(logChannel, ex.Message);
                }
            }
            storageClassStatusDic.Add(storageName, status);
            return storageClassStatusDic;
        }


        /// <summary>
        /// Gets the Status of the registryss
        /// </summary>
        /// <returns>Returns a dictionary with the registry with name and status as key-value</returns>

        public Dictionary<string, string> GetRegistry(DralavioModel dralavioModel)
        {
            Dictionary<string, string> registryStatusDic = new Dictionary<string, string>();
            string harborKey = "Harbor";
            var status = "NotReady";
            var harborCheck = dralavioModel.Harbor;

            // Harbor is probed only when its flag is true; otherwise it is reported NotReady.
            if (harborCheck.HasValue && harborCheck.Value)
            {
                string harborCommand = $"kubectl get deploy -A -l app=harbor -l component=registry --no-headers 2> /dev/null";
                // DeploymentStatus looks for "harbor" in the output and needs every listed
                // deployment's READY counts to match.
                var harborOutput = DeploymentStatus(harborCommand, harborKey, status);

                if (harborOutput == "Ready")
                {
                    string ip = dralavioModel.MasterIp;
                    long port = 0;
                    try
                    {
                        // A null NodePort throws on the cast, and the catch falls back to 30002.
                        port = (long)dralavioModel.HarborValues.NodePort;
                    }catch(Exception e)
                    {
                        port = 30002;
                    }
                    
                    string curlcmd = "curl -ILs " + QuoteShellArgument("http://" + ip + ":" + port) + " 2> /dev/null";
                    var helper = new Helper(Log);
                    helper.RunCommand(curlcmd, Directory.GetCurrentDirectory(), out string curloutput, true, true);
                    // A "200 OK" in any response of the redirect chain marks Harbor Ready.
                    status = httpStatus(status, harborCommand, curloutput);
                }
            }
            registryStatusDic.Add(harborKey, status);
            return registryStatusDic;
        }

        public long GetDefaultNodeport(string selector, string fullLabel="app.kubernetes.io/name=")
        {
            // The default fullLabel already ends in "=", so the selector reads
            // app.kubernetes.io/name==grafana, which Kubernetes label selectors accept as
            // equality. The jsonpath prints the nodePort of the first port of each matching
            // service on its own line.
            string? getNodePortcmd = $"kubectl get svc -A -l {fullLabel}={selector} -o=jsonpath='{{range .items[*]}}{{.spec.ports[0].nodePort}}{{\"\\n\"}}{{end}}' 2> /dev/null";
            var helper = new Helper(Log);
            helper.RunCommand(getNodePortcmd, Directory.GetCurrentDirectory(), out string getNodePortOut, true, true);
            getNodePortOut = getNodePortOut.Trim();
            // Example: "30211\n" gives 30211. Empty output, meaning no matching service, or more
            // than one line throws FormatException to the caller.
            return Int64.Parse(getNodePortOut);
        }

        /// <summary>
        /// Gets the Status of the monitoring
        /// </summary>
        /// <returns>Returns a dictionary for prometheus and grafana with name and status as key-value</returns>
        public Dictionary<string, string> GetMonitoring(DralavioModel dralavioModel)
        {

            Dictionary<string, string> monitoringStatusDic = new Dictionary<string, string>();

            string combinedKey = "Prometheus-Grafana";
            string prometheusStatus = "NotReady";
            string grafanaStatus = "NotReady";
            // Splits the key into "Prometheus" and "Grafana", the order in which the probes run.
            string[] identifiers = combinedKey.Split("-");
            var check = dralavioModel.Prometheus;

            string commandDeploymentStatus = $"kubectl get deployments -A -l app.kubernetes.io/instance=prometheus -o wide --no-headers 2> /dev/null";

            // Both HTTP probes run only when the Prometheus flag is true and DeploymentStatus
            // finds "prometheus" deployments fully ready. Otherwise both parts stay NotReady.
            if (check.HasValue && check.Value && DeploymentStatus(commandDeploymentStatus, identifiers.First().ToLower(), prometheusStatus) == "Ready")
            {
                string ip = dralavioModel.MasterIp;

                foreach (string identifier in identifiers)
                {
                    long nodePort = 0;
                    string curlcmd = string.Empty;
                    var helper = new Helper(Log);
                    if (identifier == "Prometheus")
                    {
                        try
                        {
                            // A null PrometheusResources or NodePort throws, and the catch picks
                            // 32090.
                            nodePort = (long)dralavioModel.PrometheusValues.PrometheusResources.NodePort;
                        }
                        catch(Exception e)
                        {
                            nodePort = 32090;
                        }
                      
                        // An explicit 0 means the port is looked up from the service instead.
                        if (nodePort == 0)
                        {
                            nodePort = GetDefaultNodeport(identifier.ToLower());
                        }
                        // -X GET with -I sends a GET and prints the headers. Without -L, a
                        // redirect response does not count as 200 OK.
                        curlcmd = "curl -IX GET " + QuoteShellArgument("http://" + ip + ":" + nodePort + "/graph") + " 2> /dev/null";
                        helper.RunCommand(curlcmd, Directory.GetCurrentDirectory(), out string getStatus, true, true);
                        prometheusStatus = httpStatus(prometheusStatus, curlcmd, getStatus);
                    }
                    else if (identifier == "Grafana")
                    {
                        try
                        {
                            // A null GrafanaResources or NodePort falls back to 30211.
                            nodePort = (long)dralavioModel.PrometheusValues.GrafanaResources.NodePort;
                        }
                        catch
                        {
                            nodePort = 30211;
                        }
                        
                        if (nodePort == 0)
                        {
                            nodePort = GetDefaultNodeport(identifier.ToLower());
                        }
                        // Grafana's /login is fetched with -L, so a redirect chain ending in 200
                        // OK counts.
                        curlcmd = "curl -IL " + QuoteShellArgument("http://" + ip + ":" + nodePort + "/login") + " 2> /dev/null";
                        helper.RunCommand(curlcmd, Directory.GetCurrentDirectory(), out string curloutput, true, true);
                        grafanaStatus = httpStatus(grafanaStatus, curlcmd, curloutput);
                    }
                }
            }
            // Example: Prometheus reachable and Grafana not gives "Ready-NotReady".
            var status = prometheusStatus + "-" + grafanaStatus;
            monitoringStatusDic.Add(combinedKey, status);
            return monitoringStatusDic;
        }

        /// <summary>
        /// Gets the Status of logging
        /// </summary>
        /// <returns>Returns a dictionary for logging with name and status as key-value</returns>

        public Dictionary<string, string> GetLogging(DralavioModel dralavioModel)
        {
            Dictionary<string, string> loggingstatusDic = new Dictionary<string, string>();

            Dictionary<string, bool?> decision = new Dictionary<string, bool?>
            {
                { "Logstash", dralavioModel.Logstash },
                { "Filebeat", dralavioModel.Filebeat },
                { "Opensearch", dralavioModel.Opensearch }
            };

            // Label selectors for each logging tool. The key order matches the decision
            // dictionary, so the keys line up when looked up.
            Dictionary<string, string> identify = new Dictionary<string, string>
            {
                { "Logstash", "app=logstash-logstash" },
                { "Filebeat", "app=filebeat-filebeat" },
                { "Opensearch", "app.kubernetes.io/name=opensearch" }
            };

            foreach (var identifier in decision.Keys)
            {
                var status = "NotReady";
                // The tool is checked only when its flag is true.
                if (decision[identifier].HasValue)
                {
                    if (decision[identifier].Value)
                    {
                        // Filebeat is a daemonset; its version is discarded here.
                        if (identifier == "Filebeat")
                        {
                            var kubectl_check_filebeat = "kubectl get daemonsets -A -l " + identify[identifier] + " --no-headers -o wide 2> /dev/null";
                            (status, _) = GetDaemonSetsStatus(identifier, status, kubectl_check_filebeat);
                        }
                        else
                        {
                            // Logstash and OpenSearch are checked as statefulsets. The lowercased
                            // key, such as "logstash", must appear in the output for them to count
                            // as Ready.
                            var kubectl_identify_statefulset = "kubectl get statefulsets -A -l " + identify[identifier] + " --no-headers 2> /dev/null";
                            status = DeploymentStatus(kubectl_identify_statefulset, identifier, status);
                        }
                    }
                }
                // Tools whose flag is null or false are reported as NotReady.
                loggingstatusDic.Add(identifier, status);
            }
            return loggingstatusDic;
        }

        /// <summary>
        /// Returns the incoming status unchanged unless some HTTP status line reads 200 OK; it
        /// never sets a status to NotReady itself.
        /// </summary>
        public string httpStatus(string status, string command, string stadout)
        {
            if (stadout.Contains("HTTP"))
            {
                // Example: "HTTP/1.1 200 OK" matches and captures "200 OK". A line like "HTTP/2
                // 200" has no dotted version and no reason phrase, so it does not match.
                string pattern = @"HTTP/\d\.\d\s+(\d{3}\s+\w+)";
                foreach (Match match in Regex.Matches(stadout, pattern, RegexOptions.Multiline))
                {
                    // The first 200 OK anywhere, including earlier responses of a redirect chain,
                    // sets Ready.
                    if (match.Success && match.Value.Contains("200 OK"))
                    {
                        status = "Ready";
                        break; // Gefunden, Schleife beenden
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// Gets the Status of the OIDC provider
        /// </summary>
        /// <returns>Returns a dictionary for the OIDC provider with name and status as key-value</returns>
        public Dictionary<string, string> GetOIDC(DralavioModel dralavioModel)
        {
            Dictionary<string, string> oidcStatusDic = new Dictionary<string, string>();
            string key = "Keycloak";
            string status = "NotReady";
            var check = dralavioModel.Keycloak;

            if (check.HasValue && check.Value)
            {
                // Looks up Keycloak pods by the label app=keycloak.
                string command = $"kubectl get pod -A -l app=" + key.ToLower() + " --no-headers 2> /dev/null";
                var helper = new Helper(Log);
                helper.RunCommand(command, Directory.GetCurrentDirectory(), out string commandoutput, true, true);

                try
                {
                    if (commandoutput.Contains(key.ToLower()))
                    {
                        // Same space-split scheme as the storage probe: index 0 is the namespace,
                        // 1 the pod name and 3 the STATUS of the first pod.
                        string[] outlines = commandoutput.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        string namespaceName = outlines.Length > 0 ? outlines[0] : string.Empty;
                        string podname = outlines.Length > 1 ? outlines[1] : string.Empty;
                        string answer = outlines.Length > 3 ? outlines[3] : string.Empty;

                        if (answer == "Running")
                        {
                            long nodePort = 0;

                            string ip = dralavioModel.MasterIp;

                            try
                            {
                                // A null nodePort throws on the cast. The message is logged at
                                // Debug1, and 30180 is used instead.
                                nodePort = (long)dralavioModel.KeycloakValues.nodePort;
                            }
                            catch(Exception e)
                            {
                                Log.Debug1(logChannel, e.Message);
                                nodePort = 30180;
                            }

                            if (nodePort == 0)
                            {
                                // An explicit 0 port is looked up from the keycloak service. A
                                // parse failure there is caught below as a warning.
                                nodePort = GetDefaultNodeport(key.ToLower());
                            }

                            // The root path is fetched with redirects followed, so the chain must
                            // end in or contain a 200 OK.
                            string curlcmd = "curl -ILs " + QuoteShellArgument("http://" + ip + ":" + nodePort + "/") + " 2> /dev/null";
                            helper.RunCommand(curlcmd, Directory.GetCurrentDirectory(), out string curloutput, true, true);

                            status = httpStatus(status, curlcmd, curloutput);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Warning(logChannel, ex.Message);
                }
            }
            oidcStatusDic.Add(key, status);
            return oidcStatusDic;
        }

        /// <summary>
        /// Gets the Status of the deployments
        /// </summary>
        /// <returns>Returns the status of the deployment as a string</returns>
        public string DeploymentStatus(string command, string packageName, string status)
        {
            var helper = new Helper(Log);

            helper.RunCommand(command, Directory.GetCurrentDirectory(), out string outputCommand, true, true);
            // Kept so that the first row that is not ready can return the caller's original
            // status, even after earlier rows have set Ready.
            string incomingStatus = status;
            try
            {
                // If the lowercased package name does not appear in the output, for example
                // because nothing was found, the status is returned unchanged.
                if (outputCommand.Contains(packageName.ToLower()))
                {
                    string[] lines = outputCommand.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string line in lines)
                    {
                        string[] outlines = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        // In -A output without headers, index 2 is the READY column of deployments
                        // and statefulsets, such as "2/3".
                        string partName = outlines.Length > 2 ? outlines[2] : string.Empty;
                        string[] readyParts = partName.Split("/");

                        int actual = -1;
                        // TryParse sets the out value to 0 on failure, replacing the initial -1
                        // and -2. Two unparsable parts therefore both give 0, which the nonzero
                        // check below rejects.
                        int.TryParse(readyParts[0], out actual);

                        int goal = -2;
                        int.TryParse(readyParts[1], out goal);

                        // Example: "1/1" sets Ready, while "0/1" or "0/0" returns the incoming
                        // status at once. Every row must pass for the result to be Ready.
                        if (actual == goal && actual != 0)
                        {
                            status = "Ready";
                        }
                        else
                        {
                            return incomingStatus;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A READY value without "/" throws IndexOutOfRangeException, which is logged here.
                // The status built so far is returned, and it may already be Ready from earlier
                // rows.
                Log.Warning(logChannel, ex.Message);
            }

            return status;
        }


        /// <summary>
        /// Gets the Status of the daemonSet
        /// </summary>
        /// <returns>Returns the status of the daemonSet as a string</returns>

        public (string Status, string Version) GetDaemonSetsStatus(string packageName, string status, string command)
        {


            var helper = new Helper(Log);

            helper.RunCommand(command, Directory.GetCurrentDirectory(), out string outputCommand, true, true);
            // The version stays "NotDeployed" unless the image column is found below.
            string cniPackageVersion = "NotDeployed";
            try
            {
                // Output that does not contain the lowercased package name leaves both the status
                // and the version unchanged.
                if (outputCommand.Contains(packageName.ToLower()))
                {
                    // The whole output is split on spaces, so only the first daemonset's columns
                    // line up. With -A and -o wide these are NAMESPACE, NAME, DESIRED, CURRENT,
                    // READY, UP-TO-DATE, AVAILABLE, NODE SELECTOR, AGE, CONTAINERS, IMAGES and
                    // SELECTOR. Index 1 throws, and is caught, when fewer than two tokens exist.
                    string[] outlines = outputCommand.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    string package = outlines[1];
                    string readyName = outlines.Length > 2 ? outlines[2] : string.Empty;
                    string available = outlines.Length > 4 ? outlines[4] : string.Empty;
                    string uptoDate = outlines.Length > 6 ? outlines[6] : string.Empty;

                    // Calico and Multus are recognised by their daemonset name.
                    if (package.Contains("calico") || package.Contains("multus"))
                    {
                        string[] packageTags;
                        if (outlines.Length > 10)
                        {
                            // Column 10 of the wide output is the image list. For calico or multus
                            // the version is the last ':' segment before any '@'.
                            // Example: a:v3.26@sha256:abc gives v3.26.
                            packageTags = outlines[10].Split("@").First().Split(":");
                            // Sonderzeichen entfernen
                            cniPackageVersion = packageTags.Last();
                        }
                        else
                        {
                            // Output too short to reach the IMAGES column leaves "NotDeployed".
                            cniPackageVersion = "NotDeployed";
                        }
                    }
                    else
                    {
                        // For other daemonsets, such as Filebeat, the last ':' segment of the
                        // image column is used. Example: "filebeat:8.5.1" gives "8.5.1".
                        cniPackageVersion = outlines.Length > 10 ? outlines[10].Split(":").Last() : "NotDeployed";
                    }
                    // Compares DESIRED, READY and AVAILABLE as text. Example: "3 3 3" sets Ready,
                    // while "3 2 3" keeps the incoming status.
                    if (readyName == available && readyName == uptoDate)
                    {
                        status = "Ready";
                    }

                }
            }
            catch (Exception ex)
            {
                Log.Warning(logChannel, ex.Message);

            }

            return (status, cniPackageVersion);
        }

        /// <summary>
        /// Gets the Status of cert agent
        /// </summary>
        /// <returns>Returns a dictionary for cert agent with name and status as key-value</returns>

        public Dictionary<string, string> CertificateAgent(DralavioModel dralavioModel)
        {
            Dictionary<string, string> statusDic = new Dictionary<string, string>();
            string statusKey = "Cert-Manager";
            string status = "NotReady";
            var check = dralavioModel.Certman;

            if (check.HasValue && check.Value)
            {
                // Selects by app.kubernetes.io/instance=cert-manager, so every deployment with
                // that instance label must be fully ready.
                string command = "kubectl get deployments -A -l app.kubernetes.io/instance=" + statusKey.ToLower() + " --no-headers 2> /dev/null";
                status = DeploymentStatus(command, statusKey, status);
            }
            statusDic.Add(statusKey, status);
            return statusDic;
        }

        /// <summary>
        /// Gets the Status of policy agent
        /// </summary>
        /// <returns>Returns a dictionary for policy agent with name and status as key-value</returns>

        public Dictionary<string, string> GetPolicyAgent(DralavioModel dralavioModel)
        {
            Dictionary<string, string> statusDic = new Dictionary<string, string>();
            string statusKey = "OPA";
            string selectNamespaceName = "app=gatekeeper";
            string status = "NotReady";
            var check = dralavioModel.Opa;

            if (check.HasValue && check.Value)
            {
                string command = "kubectl get deployments -A -l " + selectNamespaceName + " --no-headers 2> /dev/null";
                // The identifier is the part after "=", "gatekeeper", which must appear in the
                // kubectl output.
                string identifier = selectNamespaceName.Split("=").Last();
                status = DeploymentStatus(command, identifier, status);
            }
            statusDic.Add(statusKey, status);
            return statusDic;
        }

        /// <summary>
        /// Gets the Status of ingress
        /// </summary>
        /// <returns>Returns a dictionary for ingress with name and status as key-status</returns>
        public Dictionary<string, string> GetIngress(DralavioModel dralavioModel)
        {
            Dictionary<string, string> statusDic = new Dictionary<string, string>();
            string statusKey = "Ingress-NGINX";
            string status = "NotReady";
            var check = dralavioModel.Ingress;

            if (check.HasValue && check.Value)
            {
                // The lowercased key gives the label value ingress-nginx, which is also the text
                // DeploymentStatus looks for.
                string command = "kubectl get deployments -A -l app.kubernetes.io/name=" + statusKey.ToLower() + " --no-headers 2> /dev/null";
                status = DeploymentStatus(command, statusKey, status);
            }
            statusDic.Add(statusKey, status);
            return statusDic;
        }

        /// <summary>
        /// Gets the Status of the dashboards
        /// </summary>
        /// <returns>Returns a dictionary for the dashboards with package and status as strings</returns>
        /// 

        public Dictionary<string, string> GetDashboard(DralavioModel dralavioModel)
        {
            Dictionary<string, string> dashboardStatusDic = new Dictionary<string, string>();
            Dictionary<string, bool?> decision = new Dictionary<string, bool?>
            {
                { "KubeOps-Dashboard", dralavioModel.KubeOpsDashboard },
                { "Opensearch-Dashboards", dralavioModel.OpensearchDashboards }
            };

            foreach (var package in decision.Keys)
            {
                string status = "NotReady";

                if (decision[package].HasValue)
                {
                    if (decision[package].Value)
                    {
                        string identity = "app.kubernetes.io/name=" + package.ToLower();
                        if (package == "KubeOps-Dashboard")
                        {
                            // The dashboard is selected by the headlamp label, but
                            // DeploymentStatus still requires "kubeops-dashboard" to appear
                            // somewhere in the output.
                            identity = "app.kubernetes.io/name=headlamp";
                        }
                        string command = $"kubectl get deploy -A -l " + identity + " --no-headers 2> /dev/null";

                        if (DeploymentStatus(command, package, status) == "Ready")
                        {
                            string ip = dralavioModel.MasterIp;
                            string curlcmd = "";
                            long port = 0;

                            if (package == "KubeOps-Dashboard")
                            {
                                try
                                {
                                    // A null Service or NodePort falls back to 30007. There is no
                                    // lookup for a 0 port in this branch.
                                    port = (long)dralavioModel.KubeOpsDashboardValues.Service.NodePort;
                                }
                                catch(Exception e)
                                {
                                    port = 30007;
                                }
                                curlcmd = "curl -ILs " + QuoteShellArgument("http://" + ip + ":" + port) + " 2> /dev/null";
                            }
                            
                            if (package == "Opensearch-Dashboards")
                            {
                                try
                                {
                                    // A null NodePort falls back to 30050, and an explicit 0 is
                                    // looked up from the opensearch-dashboards service.
                                    port = (long)dralavioModel.OpenSearchDashboardValues.NodePort;
                                }
                                catch(Exception e)
                                {
                                    port = 30050;
                                }
                                
                                if (port == 0)
                                {
                                    port = GetDefaultNodeport(package.ToLower());
                                }
                                // The login page is fetched with redirects followed.
                                curlcmd = "curl -ILs " + QuoteShellArgument("http://" + ip + ":" + port + "/app/login") + " 2> /dev/null";
                            }


                                var helper = new Helper(Log);
                                helper.RunCommand(curlcmd, Directory.GetCurrentDirectory(), out string curloutput, true, true);
                                // Only a 200 OK in the curl output raises this dashboard to Ready.
                                status = httpStatus(status, curlcmd, curloutput);
                            }
                        }
                    
                }
                dashboardStatusDic.Add(package, status);
            }
            return dashboardStatusDic;
        }

        public Dictionary<string, Dictionary<string, string>> GetZoneDetails(string newestFile)
        {
            var deserializer = new DeserializerBuilder().Build();

            using (var reader = new StreamReader(newestFile))
            {
                // Replaces the shared model field. The tool probes run by ApplyOutput afterwards
                // read this file's settings.
                dralavioModel = deserializer.Deserialize<DralavioModel>(reader);
            }

            Dictionary<string, Dictionary<string, string>> output = new Dictionary<string, Dictionary<string, string>>();

            if (dralavioModel.Zones != null)
            {
                foreach (var zone in dralavioModel.Zones)
                {
                    string zoneName = zone.Name;
                    Dictionary<string, string> nodes = new Dictionary<string, string>();

                    if (zone.Nodes.Master != null)
                    {
                        foreach (var master in zone.Nodes.Master)
                        {
                            // Maps node name to the Kubeversion from the file. A node name
                            // repeated within one zone makes Add throw.
                            nodes.Add(master.Name, master.Kubeversion);
                        }
                    }

                    if (zone.Nodes.Worker != null)
                    {
                        foreach (var worker in zone.Nodes.Worker)
                        {
                            nodes.Add(worker.Name, worker.Kubeversion);
                        }
                    }

                    // A repeated zone name also makes Add throw.
                    output.Add(zoneName, nodes);
                }
            }

            return output;
        }


        /// <summary>
        /// Gets the Status of the backupAgent
        /// </summary>
        /// <returns>Returns a dictionary for velero with name and status as key-value</returns>

        public Dictionary<string, string> GetBackUpTool(DralavioModel dralavioModel)
        {
            Dictionary<string, string> statusDic = new Dictionary<string, string>();
            string statusKey = "Velero";
            string status = "NotReady";
            var check = dralavioModel.Velero;
            if (check.HasValue && check.Value)
            {
                // Selects by app.kubernetes.io/name=velero, and "velero" must appear in the
                // output.
                string command = "kubectl get deployments -A -l app.kubernetes.io/name=" + statusKey.ToLower() + " --no-headers 2> /dev/null";
                status = DeploymentStatus(command, statusKey, status);
            }

            statusDic.Add(statusKey, status);
            return statusDic;
        }

        /// <summary>
        /// Combines all tools and return a big dictionary with all tools and status
        /// </summary>
        /// <returns>A dictionary of tools, mapped to a key and the another dictionary mapped to the package and the status</returns>

        public Dictionary<string, Dictionary<string, string>> GetToolsDetails()
        {

            // Runs every probe in sequence against the field model and also refreshes the CNI
            // versions. An exception from any probe, such as a FormatException from
            // GetDefaultNodeport, aborts the whole collection.
            var toolDetails = new Dictionary<string, Dictionary<string, string>>
            {
                { "CNI", GetCniStatus() },
                { "Storage", GetStorageClass(dralavioModel) },
                { "Registry", GetRegistry(dralavioModel) },
                { "Monitoring", GetMonitoring(dralavioModel) },
                { "Logging", GetLogging(dralavioModel) },
                { "OIDC", GetOIDC(dralavioModel) },
                { "Certificate Agent", CertificateAgent(dralavioModel) },
                { "Ingress", GetIngress(dralavioModel) },
                { "Policy Agent", GetPolicyAgent(dralavioModel) },
                { "Dashboards", GetDashboard(dralavioModel) },
                { "Backup",GetBackUpTool(dralavioModel) }
            };
            return toolDetails;
        }

        /// <summary>
        /// Prints the zone, node and tool details
        /// </summary>

        public void ApplyOutput(StringBuilder buffer)
        {
            var deserializer = new DeserializerBuilder().Build();

            // try to find the latest dralavio yaml 10 times before giving up
            int i = 0;
            string[] files = null;
            // Looks for the saved files up to ten times in a row, with no pause between attempts.
            while (i < 10)
            {
                files = Directory.GetFiles(kubeopsroot, "dralavio_*.yaml");

                if (files.Length > 0)
                {
                    break;
                }
                i++;
            }
            var log = new KubeOpsLib(LoggingLevel.Debug1);

            // When no file is found, nothing is written to the buffer, not even the headings.
            if (files.Length > 0)
            {
                // The newest file is chosen by KubeOpsLib.GetFileTimestamp, sorted descending.
                string? newestFile = files.OrderByDescending(KubeOpsLib.GetFileTimestamp).FirstOrDefault();

                if (newestFile != null)
                {
                    // Also loads the file into the model field, so the tool probes below use its
                    // flags and ports.
                    Dictionary<string, Dictionary<string, string>> zoneStatus = GetZoneDetails(newestFile);

                    // Longest node name across all zones, used to align the columns. Max throws
                    // InvalidOperationException when the file lists no nodes.
                    int longestKey = zoneStatus.SelectMany(zone => zone.Value.Select(node => node.Key.Length)).Max();

                    //the counter of the nodes over all zones
                    int nodecounter = 0;

                    Dictionary<string, (string, string, string)> statusAllNodes = new Dictionary<string, (string, string, string)>();
                    try
                    {
                        // Any exception here is logged at Debug3, and every node is then shown as
                        // NotReady with the version taken from the file.
                        statusAllNodes = GetAllNodesStaus();
                    }
                    catch (Exception e)
                    {
                        Log.Debug3(logChannel, e.Message);
                    }

                    //print all zones, nodes and kubeversion

                    buffer.AppendLine("Cluster:");
                    foreach (var zone in zoneStatus)
                    {
                        string zoneName = zone.Key;

                         buffer.AppendLine("  " + zoneName);

                        foreach (var node in zone.Value)
                        {
                            nodecounter += 1;
                            string nodeName = node.Key;
                            string kubeVersion = "v" + node.Value;
                            string status;

                            string kubeopsVersion;

                            // Live data wins when kubectl listed the node. The printed version is
                            // Item3, the live VERSION column.
                            if (statusAllNodes.ContainsKey(nodeName))
                            {
                                status = statusAllNodes[nodeName].Item1;
                                
                                kubeopsVersion = statusAllNodes[nodeName].Item3;
                               
                            }
                            else
                            {
                                status = "NotReady";
                                // Nodes unknown to kubectl show the file's Kubeversion with a "v"
                                // prefix.
                                kubeopsVersion = kubeVersion;
                             }

                             // Example: for the longest name "master" (6 characters), that name is
                             // padded to 11 and "v1.28.2" to 12, giving "      Node1: master
                             // v1.28.2     Ready". nodecounter keeps counting across zones.
                             buffer.AppendLine($"      Node{nodecounter}: {nodeName.PadRight(longestKey + 5)}{kubeopsVersion.PadRight(12)}{status}");
                        }
                    }
                }
           
           // get the status and versions for the tools
                buffer.AppendLine("\nTools:");

                try
                {
                    var toolDetails = GetToolsDetails();

                    //used to format the output in a nicer way by printing it in a table

                    int longestToolName = toolDetails.Max(tool => tool.Key.Length);
                    // Width of the longest package key over all tools, used to align the status
                    // column.
                    int longestPackageName = toolDetails.SelectMany(tool => tool.Value.Select(package => package.Key.Length)).Max();

                    foreach (var tool in toolDetails)
                    {
                        buffer.AppendLine("  " + tool.Key.PadRight(longestToolName));
                        
                        foreach (var package in tool.Value)
                        {
                            // Example: "  \t*  Harbor" followed by padding, a tab and "Ready".
                            buffer.AppendLine("  \t*  " + package.Key.PadRight(longestPackageName + 3) + "\t" + package.Value);
                           
                        }
                        buffer.AppendLine();
                    }
                }
                catch (Exception e)
                {
                    // A failure in any probe is logged at Debug1. The buffer then keeps the
                    // "Tools:" heading and any lines written before the failure.
                    Log.Debug1(logChannel, e.Message);
                }

            }
        }

        public int updateClusterStorage(DralavioModel dralaviomodel, ClusterStorageModel clusterStorageModel, LimaManager limaManager)
        {
            int validation = 1;

            // These three settings are copied from the apply model into the stored config,
            // replacing the previous values, before it is written back.
            clusterStorageModel.config.rpmServer = dralaviomodel.RpmServer;
            clusterStorageModel.config.tmpCopyDir = dralaviomodel.TmpCopyDir;
            clusterStorageModel.config.registry = dralaviomodel.ImagePullRegistry;
            // The result of writeClusterStorageModel decides success; 0 means the write worked.
            validation = limaManager.writeClusterStorageModel(clusterStorageModel, dralaviomodel);

            // Logs the failure and returns 1 for any non-zero result. ApplyConfig logs its own
            // error on top of this one.
            if (validation != 0)
            {
                Log.Error(logChannel, "updating clusterstorage was not successful");
                return 1;
            }

            // Only 0 reaches this point, so success is always returned as 0.
            return validation;
        }

    }
}
