/*
 * Registry reads a parameter file, lifts any of the five alpha apiVersions to the v5 model by
 * chaining ModelConverter steps, applies defaults and writes the result as timestamped YAML under
 * kubeopsroot. That file path is then the single argument for every package install. For each
 * component whose flag is true, in a fixed order, the code pulls the package into its own folder
 * under change_registry and installs it, or updates it when install reports "already exists". Rook
 * and Harbor are pulled per master node from port 5000 into localhost:5001, and Harbor also gets
 * rollout waits, a podman login and a project created through curl against Harbor's REST API.
 * Later components log podman in to the given registry and pull into targetRegistry. Registry
 * returns 0 after deleting change_registry, while early returns of 1 or -1 leave that folder in
 * place.
 */
using KubeOps.Commons.Fio;
using KubeOps.Commons.Interface.Logging;
using KubeOps.Commons.Interface.Fio;
using KubeOps.Kosi.KosiLib;
using Kubeops.DralaVio.Lib;
using DralavioModelV1 = Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV1.DralavioModel;
using DralavioModelV2 = Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV2.DralavioModel;
using DralavioModelV3 = Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV3.DralavioModel;
using DralavioModelV4 = Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV4.DralavioModel;
using DralavioModel = Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV5.DralavioModel;
using Kubeops.Lima.Lib.Models.Lima.Storage;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using YamlDotNet.Serialization;

namespace Kubeops.DralaVio.Lib
{
    /// <!-- @cond -->
    public class Change
    {
        /// <summary>
        /// Every log call in this class goes to this channel, and the same name is the key of the
        /// log-level map handed to each KosiManager.
        /// </summary>
        private const string logChannel = "file";
        /// <summary>
        /// Starts as the shared ILogging instance and is replaced by the one passed to the
        /// constructor.
        /// </summary>
        private ILogging Log = ILogging.Instance;
        private string limaroot;
        /// <summary>
        /// Base folder for dralavio.yaml and change_registry, and the root given to every
        /// KosiManager created in Registry.
        /// </summary>
        private string kubeopsroot;

        /// <summary>
        /// Both roots are resolved once here, so every later call on this instance uses the same
        /// paths.
        /// </summary>
        public Change(ILogging Log)
        {
            // Assigned before the roots are resolved, so anything that logs afterwards uses the
            // caller's logger.
            this.Log = Log;
            (kubeopsroot, limaroot) = SetKubeOpsRoot.SetKubeopsroot();
        }

        /// <summary>
        /// Returns 0 when every enabled component is installed or updated, -1 for an unknown
        /// apiVersion or a missing Harbor password, and 1 for a missing cluster storage model or a
        /// failed install. registry may carry a scheme prefix, which is stripped before use.
        /// </summary>
        public int Registry(string parameterFile, string registry, string targetRegistry, KubeOpsLib kubeopslib)
        {
            IDeserializer deserializer = new DeserializerBuilder().Build();
            // Each model starts empty, and only those on the chosen conversion path are
            // overwritten.
            DralavioModelV1 model1 = new();
            DralavioModelV2 model2 = new();
            DralavioModelV3 model3 = new();
            DralavioModelV4 model4 = new();
            DralavioModel dralavioModel = new();

            // The file is read as a tree only to get apiVersion, and the typed model is then read
            // from the same path a second time.
            KubeOps.Commons.Interface.Fio.ITree rootElement = new KubeOps.Commons.Fio.File().Reader.Read(parameterFile);

            // A missing apiVersion comes back as null, which matches no case below and so reaches
            // default.
            var apiversion = (string)rootElement.GetElement("apiVersion");

            Log.Info(logChannel, $"apiVersion '{apiversion}' is used.");

            // Every case ends with a v5 model: it deserializes the file's own version and converts
            // step by step. A v2 file, for example, goes V2→V3→V4→V5 in three conversions, and a
            // v5 file needs none.
            switch (apiversion)
            {
                case "kubeops/dralavio/alpha/v1":
                    using (StreamReader reader = new StreamReader(parameterFile))
                    {
                        model1 = deserializer.Deserialize<DralavioModelV1>(reader);
                    }
                    Log.Debug1(logChannel, $"convert '{apiversion}' to 'kubeops/dralavio/alpha/v2'");
                    model2 = ModelConverter.ConvertDralavioModelV1ToV2(model1);
                    Log.Debug1(logChannel, $"convert '{apiversion}' to 'kubeops/dralavio/alpha/v3'");
                    model3 = ModelConverter.ConvertDralavioModelV2ToV3(model2);
                    Log.Debug1(logChannel, $"convert '{apiversion}' to 'kubeops/dralavio/alpha/v4'");
                    model4 = ModelConverter.ConvertDralavioModelV3ToV4(model3);
                    Log.Debug1(logChannel, $"convert '{apiversion}' to 'kubeops/dralavio/alpha/v5'");
                    dralavioModel = ModelConverter.ConvertDralavioModelV4ToV5(model4);
                    break;

                case "kubeops/dralavio/alpha/v2":
                    using (StreamReader reader = new StreamReader(parameterFile))
                    {
                        model2 = deserializer.Deserialize<DralavioModelV2>(reader);
                    }
                    Log.Debug1(logChannel, $"convert '{apiversion}' to 'kubeops/dralavio/alpha/v3'");
                    model3 = ModelConverter.ConvertDralavioModelV2ToV3(model2);
                    Log.Debug1(logChannel, $"convert '{apiversion}' to 'kubeops/dralavio/alpha/v4'");
                    model4 = ModelConverter.ConvertDralavioModelV3ToV4(model3);
                    Log.Debug1(logChannel, $"convert '{apiversion}' to 'kubeops/dralavio/alpha/v5'");
                    dralavioModel = ModelConverter.ConvertDralavioModelV4ToV5(model4);

                    break;

                case "kubeops/dralavio/alpha/v3":
                    using (StreamReader reader = new StreamReader(parameterFile))
                    {
                        model3 = deserializer.Deserialize<DralavioModelV3>(reader);
                    }
                    Log.Debug1(logChannel, $"convert '{apiversion}' to 'kubeops/dralavio/alpha/v4'");
                    model4 = ModelConverter.ConvertDralavioModelV3ToV4(model3);
                    Log.Debug1(logChannel, $"convert '{apiversion}' to 'kubeops/dralavio/alpha/v5'");
                    dralavioModel = ModelConverter.ConvertDralavioModelV4ToV5(model4);
                    break;

                case "kubeops/dralavio/alpha/v4":
                    using (StreamReader reader = new StreamReader(parameterFile))
                    {
                        model4 = deserializer.Deserialize<DralavioModelV4>(reader);
                        Log.Debug1(logChannel, $"convert '{apiversion}' to 'kubeops/dralavio/alpha/v5'");
                        dralavioModel = ModelConverter.ConvertDralavioModelV4ToV5(model4);
                    }
                    break;

                case "kubeops/dralavio/alpha/v5":
                    using (StreamReader reader = new StreamReader(parameterFile))
                    {
                        dralavioModel = deserializer.Deserialize<DralavioModel>(reader);
                    }
                    break;

                default:
                    // Nothing is written or installed before this return.
                    Log.Error(logChannel, $"File {parameterFile} has an invalid apiVersion: {apiversion}");
                    return -1;
            }
            // Apply is built from the model before defaults are applied, and harborProjectName is
            // read from the Apply type right after construction.
            Apply apply = new(dralavioModel, Log);
            var harborprojectname = Apply.harborProjectName;
            // From here on the defaulted model is used for YAML output, flags and Harbor values.
            dralavioModel = new KubeOpsLib(LoggingLevel.Info).setDefaults(dralavioModel);

            ISerializer serializer = new SerializerBuilder()
                .Build();

            // The same YAML text is both logged and written to disk.
            var yaml = serializer.Serialize(dralavioModel);
            var filePath = System.IO.Path.Combine(kubeopsroot, "dralavio.yaml");

            // The password is masked only in the logged copy; the file keeps the real value. Every
            // occurrence of the password text is replaced, so with a password "abc" any other
            // "abc" in the YAML is masked too.
            var harborPass = dralavioModel.HarborValues?.Harborpass;
            Log.Info(logChannel, string.IsNullOrEmpty(harborPass) ? yaml : yaml.Replace(harborPass, "********"));

            Helper helper = new(Log);

            // The helper returns the path it actually wrote, which replaces the planned one and
            // becomes the only install argument.
            filePath = helper.WriteFileWithTimestamp(filePath, yaml);

            Log.Info(logChannel, $"dralavio.yaml written to {filePath}");
            string[] arguments = { filePath};
            IDictionary<string, int> logLevel = new Dictionary<string, int>();
            // Debug selects Debug3 for the "file" channel and anything else Info; a null Debug
            // converts to false and so selects Info.
            if (Convert.ToBoolean(dralavioModel.Debug))
            {
                logLevel.Add(logChannel, (int)LoggingLevel.Debug3);
            }
            else
            {
                logLevel.Add(logChannel, (int)LoggingLevel.Info);
            }


            // Each component is pulled into its own subfolder here, and the folder is removed
            // recursively only on the successful end of Registry.
            var changeRegistryPath = System.IO.Path.Combine(kubeopsroot, "change_registry");
            if (!System.IO.Directory.Exists(changeRegistryPath))
            {
                System.IO.Directory.CreateDirectory(changeRegistryPath);
            }

            // Passed to every Pull below.
            var isIgnoreVersion = true;
            var packageName = string.Empty;
            LimaManager limaManager = new LimaManager(Log, "Debug3");
            // When UpdateRegistry is set, Update is called twice for the cluster, with the two
            // trailing flags swapped between the calls.
            if (Convert.ToBoolean(dralavioModel.UpdateRegistry))
            {
                limaManager.Update(dralavioModel.ClusterName, "", true, false);
                limaManager.Update(dralavioModel.ClusterName, "", false, true);
            }
            ClusterStorageModel clusterstorage = new ClusterStorageModel();
            // A null result stops Registry with 1 before any package is pulled.
            clusterstorage = limaManager.getClusterStorageModel(dralavioModel);
            if (clusterstorage == null)
            {
                Log.Error(logChannel, "no clusterstorage found");
                return 1;
            }

            List<string> masternodes = new List<string>();
            // Master node keys are collected in the dictionary's order, which becomes the order of
            // the per-node pulls for Rook and Harbor.
            foreach (var masterNodes in clusterstorage.nodes.masters)
            {
                masternodes.Add(masterNodes.Key);
            }
            Plattform plattform = new Plattform();

            string[] registrywithoutport = registry.Split("//");
            registry = registrywithoutport.Last();


            // Each component flag is unboxed with a cast, so it must be non-null here or the cast
            // throws.
            if ((bool)dralavioModel.RookCeph!)
            {
                KosiManager kosiManager = new KosiManager(kubeopsroot,Log, logLevel);
                packageName = plattform.rookCephPkg;
                string rookPullPath = System.IO.Path.Combine(changeRegistryPath, "rook");

                // A failing pull on one node is logged and the loop moves on to the next node.
                // After a successful pull the KosiManager is replaced, so the following node and
                // the Install below use a new instance.
                foreach (var masterNode in masternodes)
                {
                    try
                    {
                        kosiManager.Pull(packageName, rookPullPath,$"{masterNode}:5000", "localhost:5001", "kubeops",isIgnoreVersion);
                        kosiManager = new KosiManager(kubeopsroot,Log, logLevel);
                    }
                    catch (Exception e)
                    {
                        Log.Info(logChannel, $"kosi exception message: {e.Message}");
                        Log.Error(logChannel, "installation of rook failed");
                    }
                }

                Log.Info(logChannel, $"Package {packageName} pulled and retagged.");

                try
                {
                    // Install and update share the same arguments. An exception whose message
                    // contains "already exists" switches to Update, any other message ends
                    // Registry with 1, and an exception from Update itself leaves Registry.
                    kosiManager.Install(rookPullPath, arguments, true, "kubeops", "rook-ceph", null, null, null, "");
                }
                catch (Exception exception)
                {
                    if (exception.Message.Contains("already exists"))
                    {
                        kosiManager.Update(rookPullPath, arguments, true, "kubeops", "rook-ceph", null, null, null, "");
                    }
                    else
                    {
                        Log.Info(logChannel, $"kosi exception message for rook-ceph: {exception.Message}");
                        Log.Error(logChannel, "installation of rook failed");
                        return 1;
                    }
                }
            }

            // Unlike Rook, these per-node pulls have no try block, so a failed pull on any master
            // node throws out of Registry.
            if ((bool)dralavioModel.Harbor!)
            {
                KosiManager kosiManager = new KosiManager(kubeopsroot,Log, logLevel);
                packageName = plattform.harborPkg;
                string pullPathHarbor = System.IO.Path.Combine(changeRegistryPath, "harbor");
                foreach (var masterNode in masternodes)
                {
                    kosiManager.Pull(packageName, pullPathHarbor,$"{masterNode}:5000", "localhost:5001", "kubeops",isIgnoreVersion);
                    kosiManager = new KosiManager(kubeopsroot,Log, logLevel);
                }

                Log.Info(logChannel, $"Package {packageName} pulled and retagged.");

                try
                {
                    kosiManager.Install(pullPathHarbor, arguments, true, "kubeops", "harbor", null, null, null, "");
                }
                catch (Exception exception)
                {
                    if (exception.Message.Contains("already exists"))
                    {
                        kosiManager.Update(pullPathHarbor, arguments, true, "kubeops", "harbor", null, null, null, "");
                    }
                    else
                    {
                        Log.Info(logChannel, $"kosi exception message for harbor: {exception.Message}");
                        Log.Error(logChannel, "installation of harbor failed");
                        return 1;
                    }
                }

                //kubectl rollout
                string resultHelper = string.Empty;
                // Each rollout check waits up to 360 seconds, one deployment after another. The
                // combined stdout and stderr are only logged, because RunProcess returns no exit
                // code. HarborValues and its Namespace must be set here.
                resultHelper = RunProcess("kubectl", "", "rollout", "status", "deployment", "harbor-core", "--timeout", "360s", "-n", dralavioModel.HarborValues!.Namespace!);
                Log.Info(logChannel, resultHelper);

                resultHelper = string.Empty;
                resultHelper = RunProcess("kubectl", "", "rollout", "status", "deployment", "harbor-registry", "--timeout", "360s", "-n", dralavioModel.HarborValues!.Namespace!);
                Log.Info(logChannel, resultHelper);

                resultHelper = string.Empty;
                resultHelper = RunProcess("kubectl", "", "rollout", "status", "deployment", "harbor-jobservice", "--timeout", "360s", "-n", dralavioModel.HarborValues!.Namespace!);
                Log.Info(logChannel, resultHelper);

                resultHelper = string.Empty;
                resultHelper = RunProcess("kubectl", "", "rollout", "status", "deployment", "harbor-nginx", "--timeout", "360s", "-n", dralavioModel.HarborValues!.Namespace!);
                Log.Info(logChannel, resultHelper);

                // The password is checked only after Harbor is installed and its rollouts have
                // been waited on, and an empty one ends Registry with -1.
                if ((bool)dralavioModel.Harbor! && string.IsNullOrEmpty(dralavioModel.HarborValues!.Harborpass))
                {
                    Log.Error(logChannel, "harbor password not set! please set a harbor password");
                    return -1;
                }

                // Logs podman in as admin to the scheme-stripped registry with TLS verification
                // off; the password is a separate list item.
                List<string> commandList = new List<string>();
                commandList.Add("login");
                commandList.Add(registry);
                commandList.Add("-u");
                commandList.Add("admin");
                commandList.Add("-p");
                commandList.Add(dralavioModel.HarborValues.Harborpass);
                commandList.Add("--tls-verify=false");
                var login = helper.RunPodman("podman", commandList);
                Log.Info(logChannel, login);

                // The 0 or 1 returned here is not looked at, so a failed project creation does not
                // stop Registry.
                createHarborProject(dralavioModel, harborprojectname);
            }
            // The image pull secret is created whether or not Harbor was enabled, after any Harbor
            // project creation above.
            apply.createImagePullsecret(dralavioModel);
            // Blocks the thread for 30 seconds before the remaining components are handled.
            System.Threading.Thread.Sleep(30000);

            // From here each component repeats the same pattern: podman login, pull from the given
            // registry into targetRegistry, then install or update. HarborValues must be non-null
            // even when Harbor is off, since its password is read for the login.
            if ((bool)dralavioModel.Opensearch!)
            {
                KosiManager kosiManager = new KosiManager(kubeopsroot,Log, logLevel);
                packageName = plattform.openSearchPkg;
                var pullPathOpenSearch = System.IO.Path.Combine(changeRegistryPath, "opensearch");
                List<string> commandList = new List<string>();
                commandList.Add("login");
                commandList.Add(registry);
                commandList.Add("-u");
                commandList.Add("admin");
                commandList.Add("-p");
                commandList.Add(dralavioModel.HarborValues!.Harborpass!);
                commandList.Add("--tls-verify=false");
                helper.RunPodman("podman", commandList);
                // Pull has no try block, so a failed pull throws out of Registry, while only
                // install failures are turned into a return of 1.
                kosiManager.Pull(packageName, pullPathOpenSearch, registry, targetRegistry, "kubeops",isIgnoreVersion);

                Log.Info(logChannel, $"Package {packageName} pulled and retagged.");

                try
                {
                    // The release name "opensearch" is also what an "already exists" update
                    // targets.
                    kosiManager.Install(pullPathOpenSearch, arguments, true, "kubeops", "opensearch", null, null, null, "");
                }
                catch (Exception exception)
                {
                    if (exception.Message.Contains("already exists"))
                    {
                        kosiManager.Update(pullPathOpenSearch, arguments, true, "kubeops", "opensearch", null, null, null, "");
                    }
                    else
                    {
                        Log.Info(logChannel, $"kosi exception message for opensearch: {exception.Message}");
                        Log.Error(logChannel, "installation of opensearch failed");
                        return 1;
                    }
                }
            }

            // The pull folder is "sina-opensearch-dashboards" while the release is
            // "opensearch-dashboards"; the two names are independent.
            if ((bool)dralavioModel.OpensearchDashboards!)
            {
                KosiManager kosiManager = new KosiManager(kubeopsroot, Log, logLevel);
                packageName = string.Empty;
                packageName = plattform.openSearchDashboardPkg;
                var pullPathOpenSearchDashboard = System.IO.Path.Combine(changeRegistryPath, "sina-opensearch-dashboards");
                List<string> commandList = new List<string>();
                commandList.Add("login");
                commandList.Add(registry);
                commandList.Add("-u");
                commandList.Add("admin");
                commandList.Add("-p");
                commandList.Add(dralavioModel.HarborValues!.Harborpass!);
                commandList.Add("--tls-verify=false");
                helper.RunPodman("podman", commandList);

                kosiManager.Pull(packageName, pullPathOpenSearchDashboard, registry, targetRegistry, "kubeops",isIgnoreVersion);

                Log.Info(logChannel, $"Package {packageName} pulled and retagged.");
                try
                {
                    kosiManager.Install(pullPathOpenSearchDashboard, arguments, true, "kubeops", "opensearch-dashboards", null, null, null, "");
                }
                catch (Exception exception)
                {
                    if (exception.Message.Contains("already exists"))
                    {
                        kosiManager.Update(pullPathOpenSearchDashboard, arguments, true, "kubeops", "opensearch-dashboards", null, null, null, "");
                    }
                    else
                    {
                        Log.Info(logChannel, $"kosi exception message for opensearchDashboard: {exception.Message}");
                        Log.Error(logChannel, "installation of opensearch-dashboards failed");
                        return 1;
                    }
                }
            }

            // Same login, pull and install-or-update sequence, with release name "logstash".
            if ((bool)dralavioModel.Logstash!)
            {
                KosiManager kosiManager = new KosiManager(kubeopsroot, Log, logLevel);
                packageName = string.Empty;
                packageName = plattform.logstashPkg;
                var pullPathLogstash = System.IO.Path.Combine(changeRegistryPath, "logstash");
                List<string> commandList = new List<string>();
                commandList.Add("login");
                commandList.Add(registry);
                commandList.Add("-u");
                commandList.Add("admin");
                commandList.Add("-p");
                commandList.Add(dralavioModel.HarborValues!.Harborpass!);
                commandList.Add("--tls-verify=false");
                helper.RunPodman("podman", commandList);

                kosiManager.Pull(packageName, pullPathLogstash, registry, targetRegistry, "kubeops",isIgnoreVersion);

                Log.Info(logChannel, $"Package {packageName} pulled and retagged.");

                try
                {
                    kosiManager.Install(pullPathLogstash, arguments, true, "kubeops", "logstash", null, null, null, "");
                }
                catch (Exception exception)
                {
                    if (exception.Message.Contains("already exists"))
                    {
                        kosiManager.Update(pullPathLogstash, arguments, true, "kubeops", "logstash", null, null, null, "");
                    }
                    else
                    {
                        Log.Info(logChannel, $"kosi exception message for logstash: {exception.Message}");
                        Log.Error(logChannel, "installation of logstash failed");
                        return 1;
                    }
                }
            }

            // Same sequence, with release name "filebeat".
            if ((bool)dralavioModel.Filebeat!)
            {
                KosiManager kosiManager = new KosiManager(kubeopsroot, Log, logLevel);
                packageName = string.Empty;
                packageName = plattform.filebeatPkg;
                var pullPathFilebeat = System.IO.Path.Combine(changeRegistryPath, "filebeat");
                List<string> commandList = new List<string>();
                commandList.Add("login");
                commandList.Add(registry);
                commandList.Add("-u");
                commandList.Add("admin");
                commandList.Add("-p");
                commandList.Add(dralavioModel.HarborValues!.Harborpass!);
                commandList.Add("--tls-verify=false");
                helper.RunPodman("podman", commandList);

                kosiManager.Pull(packageName, pullPathFilebeat, registry, targetRegistry, "kubeops",isIgnoreVersion);

                Log.Info(logChannel, $"Package {packageName} pulled and retagged.");

                try
                {
                    kosiManager.Install(pullPathFilebeat, arguments, true, "kubeops", "filebeat", null, null, null, "");
                }
                catch (Exception exception)
                {
                    if (exception.Message.Contains("already exists"))
                    {
                        kosiManager.Update(pullPathFilebeat, arguments, true, "kubeops", "filebeat", null, null, null, "");
                    }
                    else
                    {
                        Log.Info(logChannel, $"kosi exception message for filebeat: {exception.Message}");
                        Log.Error(logChannel, "installation of filebeat failed");
                        return 1;
                    }
                }
            }

            // The folder is "prometheus" but the release installed or updated is
            // "prometheus-stack".
            if ((bool)dralavioModel.Prometheus!)
            {
                KosiManager kosiManager = new KosiManager(kubeopsroot, Log, logLevel);
                packageName = string.Empty;
                packageName = plattform.prometheusPkg;
                var pullPathPrometheus = System.IO.Path.Combine(changeRegistryPath, "prometheus");
                List<string> commandList = new List<string>();
                commandList.Add("login");
                commandList.Add(registry);
                commandList.Add("-u");
                commandList.Add("admin");
                commandList.Add("-p");
                commandList.Add(dralavioModel.HarborValues!.Harborpass!);
                commandList.Add("--tls-verify=false");
                helper.RunPodman("podman", commandList);

                kosiManager.Pull(packageName, pullPathPrometheus, registry, targetRegistry, "kubeops",isIgnoreVersion);

                Log.Info(logChannel, $"Package {packageName} pulled and retagged.");

                try
                {
                    kosiManager.Install(pullPathPrometheus, arguments, true, "kubeops", "prometheus-stack", null, null, null, "");
                }
                catch (Exception exception)
                {
                    if (exception.Message.Contains("already exists"))
                    {
                        kosiManager.Update(pullPathPrometheus, arguments, true, "kubeops", "prometheus-stack", null, null, null, "");
                    }
                    else
                    {
                        Log.Info(logChannel, $"kosi exception message for prometheus: {exception.Message}");
                        Log.Error(logChannel, "installation of prometheus failed");
                        return 1;
                    }
                }
            }

            // Same sequence, with release name "opa".
            if ((bool)dralavioModel.Opa!)
            {
                KosiManager kosiManager = new KosiManager(kubeopsroot, Log, logLevel);
                packageName = string.Empty;
                packageName = plattform.opaPkg;
                var pullPathOpa = System.IO.Path.Combine(changeRegistryPath, "opa");
                List<string> commandList = new List<string>();
                commandList.Add("login");
                commandList.Add(registry);
                commandList.Add("-u");
                commandList.Add("admin");
                commandList.Add("-p");
                commandList.Add(dralavioModel.HarborValues!.Harborpass!);
                commandList.Add("--tls-verify=false");
                helper.RunPodman("podman", commandList);

                kosiManager.Pull(packageName, pullPathOpa, registry, targetRegistry, "kubeops",isIgnoreVersion);

                Log.Info(logChannel, $"Package {packageName} pulled and retagged.");

                try
                {
                    kosiManager.Install(pullPathOpa, arguments, true, "kubeops", "opa", null, null, null, "");
                }
                catch (Exception exception)
                {
                    if (exception.Message.Contains("already exists"))
                    {
                        kosiManager.Update(pullPathOpa, arguments, true, "kubeops", "opa", null, null, null, "");
                    }
                    else
                    {
                        Log.Info(logChannel, $"kosi exception message for opa: {exception.Message}");
                        Log.Error(logChannel, "installation of opa failed");
                        return 1;
                    }
                }
            }

            // Same sequence, with release name "kubeops-dashboard".
            if ((bool)dralavioModel.KubeOpsDashboard!)
            {
                KosiManager kosiManager = new KosiManager(kubeopsroot, Log, logLevel);
                packageName = string.Empty;
                packageName = plattform.kubeOpsDashboardPkg;
                var pullPathKubeOpsDashboard = System.IO.Path.Combine(changeRegistryPath, "kubeops-dashboard");
                List<string> commandList = new List<string>();
                commandList.Add("login");
                commandList.Add(registry);
                commandList.Add("-u");
                commandList.Add("admin");
                commandList.Add("-p");
                commandList.Add(dralavioModel.HarborValues!.Harborpass!);
                commandList.Add("--tls-verify=false");
                helper.RunPodman("podman", commandList);

                kosiManager.Pull(packageName, pullPathKubeOpsDashboard, registry, targetRegistry, "kubeops",isIgnoreVersion);

                Log.Info(logChannel, $"Package {packageName} pulled and retagged.");

                try
                {
                    kosiManager.Install(pullPathKubeOpsDashboard, arguments, true, "kubeops", "kubeops-dashboard", null, null, null, "");
                }
                catch (Exception exception)
                {
                    if (exception.Message.Contains("already exists"))
                    {
                        kosiManager.Update(pullPathKubeOpsDashboard, arguments, true, "kubeops", "kubeops-dashboard", null, null, null, "");
                    }
                    else
                    {
                        Log.Info(logChannel, $"kosi exception message for kubeopsDashboard: {exception.Message}");
                        Log.Error(logChannel, "installation of kubeops-dashboard failed");
                        return 1;
                    }
                }
            }
            // The folder is "certman" while the release is "cert-manager".
            if ((bool)dralavioModel.Certman!)
            {
                KosiManager kosiManager = new KosiManager(kubeopsroot, Log, logLevel);
                packageName = string.Empty;
                packageName = plattform.certmanPkg;
                var pullPathCertman = System.IO.Path.Combine(changeRegistryPath, "certman");
                List<string> commandList = new List<string>();
                commandList.Add("login");
                commandList.Add(registry);
                commandList.Add("-u");
                commandList.Add("admin");
                commandList.Add("-p");
                commandList.Add(dralavioModel.HarborValues!.Harborpass!);
                commandList.Add("--tls-verify=false");
                helper.RunPodman("podman", commandList);

                kosiManager.Pull(packageName, pullPathCertman, registry, targetRegistry, "kubeops",isIgnoreVersion);

                Log.Info(logChannel, $"Package {packageName} pulled and retagged.");

                try
                {
                    kosiManager.Install(pullPathCertman, arguments, true, "kubeops", "cert-manager", null, null, null, "");
                }
                catch (Exception exception)
                {
                    if (exception.Message.Contains("already exists"))
                    {
                        kosiManager.Update(pullPathCertman, arguments, true, "kubeops", "cert-manager", null, null, null, "");
                    }
                    else
                    {
                        Log.Info(logChannel, $"kosi exception message for cert-manager: {exception.Message}");
                        Log.Error(logChannel, "installation of cert-manager failed");
                        return 1;
                    }
                }
            }

            // The folder is "nginx" while the release is "ingress-nginx".
            if ((bool)dralavioModel.Ingress!)
            {
                KosiManager kosiManager = new KosiManager(kubeopsroot, Log, logLevel);
                packageName = string.Empty;
                packageName = plattform.ingressPkg;
                var pullPathIngress = System.IO.Path.Combine(changeRegistryPath, "nginx");
                List<string> commandList = new List<string>();
                commandList.Add("login");
                commandList.Add(registry);
                commandList.Add("-u");
                commandList.Add("admin");
                commandList.Add("-p");
                commandList.Add(dralavioModel.HarborValues!.Harborpass!);
                commandList.Add("--tls-verify=false");
                helper.RunPodman("podman", commandList);

                kosiManager.Pull(packageName, pullPathIngress, registry, targetRegistry, "kubeops",isIgnoreVersion);

                Log.Info(logChannel, $"Package {packageName} pulled and retagged.");

                try
                {
                    kosiManager.Install(pullPathIngress, arguments, true, "kubeops", "ingress-nginx", null, null, null, "");
                }
                catch (Exception exception)
                {
                    if (exception.Message.Contains("already exists"))
                    {
                        kosiManager.Update(pullPathIngress, arguments, true, "kubeops", "ingress-nginx", null, null, null, "");
                    }
                    else
                    {
                        Log.Info(logChannel, $"kosi exception message for ingress-nginx: {exception.Message}");
                        Log.Error(logChannel, "installation of ingress-nginx failed");
                        return 1;
                    }
                }
            }

            // Same sequence, with release name "keycloak".
            if ((bool)dralavioModel.Keycloak!)
            {
                KosiManager kosiManager = new KosiManager(kubeopsroot, Log, logLevel);
                packageName = string.Empty;
                packageName = plattform.keyCloakPkg;
                var pullPathKeycloak = System.IO.Path.Combine(changeRegistryPath, "keycloak");
                List<string> commandList = new List<string>();
                commandList.Add("login");
                commandList.Add(registry);
                commandList.Add("-u");
                commandList.Add("admin");
                commandList.Add("-p");
                commandList.Add(dralavioModel.HarborValues!.Harborpass!);
                commandList.Add("--tls-verify=false");
                helper.RunPodman("podman", commandList);

                kosiManager.Pull(packageName, pullPathKeycloak, registry, targetRegistry, "kubeops",isIgnoreVersion);
                Log.Info(logChannel, $"Package {packageName} pulled and retagged.");

                try
                {
                    kosiManager.Install(pullPathKeycloak, arguments, true, "kubeops", "keycloak", null, null, null, "");
                }
                catch (Exception exception)
                {
                    if (exception.Message.Contains("already exists"))
                    {
                        kosiManager.Update(pullPathKeycloak, arguments, true, "kubeops", "keycloak", null, null, null, "");
                    }
                    else
                    {
                        Log.Info(logChannel, $"kosi exception message for keycloak: {exception.Message}");
                        Log.Error(logChannel, "installation of keycloak failed");
                        return 1;
                    }
                }
            }

            // Velero is the last component, so it is installed only after every earlier enabled
            // component succeeded.
            if ((bool)dralavioModel.Velero!)
            {
                KosiManager kosiManager = new KosiManager(kubeopsroot, Log, logLevel);
                packageName = string.Empty;
                packageName = plattform.veleroPkg;
                var pullPathVelero = System.IO.Path.Combine(changeRegistryPath, "velero");
                List<string> commandList = new List<string>();
                commandList.Add("login");
                commandList.Add(registry);
                commandList.Add("-u");
                commandList.Add("admin");
                commandList.Add("-p");
                commandList.Add(dralavioModel.HarborValues!.Harborpass!);
                commandList.Add("--tls-verify=false");
                helper.RunPodman("podman", commandList);

                kosiManager.Pull(packageName, pullPathVelero, registry, targetRegistry, "kubeops",isIgnoreVersion);

                Log.Info(logChannel, $"Package {packageName} pulled and retagged.");

                try
                {
                    kosiManager.Install(pullPathVelero, arguments, true, "kubeops", "velero", null, null, null, "");
                }
                catch (Exception exception)
                {
                    if (exception.Message.Contains("already exists"))
                    {
                        kosiManager.Update(pullPathVelero, arguments, true, "kubeops", "velero", null, null, null, "");
                    }
                    else
                    {
                        Log.Info(logChannel, $"kosi exception message for velero: {exception.Message}");
                        Log.Error(logChannel, "installation of velero failed");
                        return 1;
                    }
                }
            }
            // Reached only when no component failed, so a failed run leaves its pulled packages on
            // disk.
            if (System.IO.Directory.Exists(changeRegistryPath))
            {
                System.IO.Directory.Delete(changeRegistryPath, true);
            }
            return 0;
        }



        /// <summary>
        /// Builds the expected package file path from an "owner/name:version" string.
        /// "owner/app:1.2.0" with pullPath "/tmp/p" gives "/tmp/p/app_1.2.0.kosi", and the owner
        /// part is checked but not used in the path.
        /// </summary>
        public string getKosiPackagePath(string packageName, string pullPath)
        {
            IDictionary<string, string> kosiPackageName = SplitPackageName(packageName);
            kosiPackageName.TryGetValue("username", out var userName);
            kosiPackageName.TryGetValue("packagename", out var pckgName);
            kosiPackageName.TryGetValue("version", out var version);
            // SplitPackageName returns an empty dictionary for malformed input, so any malformed
            // name ends here with an exception.
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(pckgName) || string.IsNullOrEmpty(version))
            {
                throw new Exception($"Package '{packageName}' is invalid. Package must be packageowner/packagename:version");
            }
            var kosiPackage = $"{pckgName}_{version}.kosi";

            return System.IO.Path.Combine(pullPath, kosiPackage);
        }
        /// <summary>
        /// Splits the package name into username, packagename and version.
        /// </summary>
        /// <param name="packageName">test/test:1.0.0</param>
        /// <returns>
        /// IDictionara<string, string>()
        /// {"username", "test"},
        /// {"version", "1.0.0"},
        /// {"packagename", "test"},
        /// </returns>
        private IDictionary<string, string> SplitPackageName(string packageName)
        {
            IDictionary<string, string> kosiPackageName = new Dictionary<string, string>();
            string[] usernamePlusPackageName = packageName.Split("/");
            // Exactly one "/" is required: "a/b/c:1" splits into three parts and "app:1" into one,
            // and both give an empty result.
            if (usernamePlusPackageName.Length != 2)
            {
                return kosiPackageName;
            }
            // Exactly one ":" is required after the slash, so "owner/app" or "owner/app:1:2" give
            // an empty result.
            String[] packageNamePlusVersion = usernamePlusPackageName.Last().Split(":");
            if (packageNamePlusVersion.Length != 2)
            {
                return kosiPackageName;
            }
            var username = usernamePlusPackageName.First();
            var packagename = packageNamePlusVersion.First();
            var version = packageNamePlusVersion.Last();
            kosiPackageName.Add("username", username);
            kosiPackageName.Add("version", version);
            kosiPackageName.Add("packagename", packagename);
            return kosiPackageName;
        }
        /// <summary>
        /// Returns 0 when the project already exists or curl exits with 0, and 1 when curl exits
        /// non-zero.
        /// </summary>
        private int createHarborProject(DralavioModel dralavioModel, string projectName)
        {
            string harborUser = "admin";
            long harborPort = 0;
            try
            {
                // A null HarborValues throws here despite the "!", and the catch then falls back
                // to the same 30002 used for a missing NodePort.
                harborPort = dralavioModel.HarborValues!.NodePort.GetValueOrDefault(30002);
            }
            catch (Exception e)
            {
                harborPort = 30002;
            }
            string harborProjectAddress = $"http://{dralavioModel.MasterIp}:{harborPort}/api/v2.0/projects";

            // The project is created private, with its metadata flags written as strings, and the
            // name is inserted into the JSON text as given.
            var harborprojectjson = $@"
            {{
                ""project_name"": ""{projectName}"",
                ""public"": false,
                ""metadata"": {{
                    ""public"": ""false"",
                    ""enable_content_trust"": ""false"",
                    ""enable_content_trust_cosign"": ""false"",
                    ""prevent_vul"": ""false"",
                    ""severity"": ""Low"",
                    ""auto_scan"": ""false"",
                    ""reuse_sys_cve_allowlist"": ""false"",
                    ""retention_id"": """"
                }}
            }}";
            // Written to the current directory because the POST below sends "@harborproject.json",
            // which curl resolves against its working directory, set to the same folder.
            System.IO.File.WriteAllText(System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "harborproject.json"), harborprojectjson);
            Log.Info(logChannel, "currentdir:" + System.IO.Directory.GetCurrentDirectory());

            //check if OCI-Repo 'project' exist
            if (!CheckProjectInHarborRepo(dralavioModel, harborUser, harborProjectAddress, projectName))
            {
                // Runs only when the lookup did not find the name or could not reach Harbor.
                Log.Info(logChannel, "Creating project " + projectName + " in the local Harbor repository");
                // Output is not redirected, so curl prints to this process's console. Only its
                // exit code is checked, and curl reports HTTP error statuses with exit code 0
                // unless asked otherwise.
                ProcessStartInfo start = new();
                start.FileName = "curl";
                start.WorkingDirectory = System.IO.Directory.GetCurrentDirectory();
                start.ArgumentList.Add("-X");
                start.ArgumentList.Add("POST");
                start.ArgumentList.Add("-u");
                // Basic authentication as admin with the Harbor password from the model.
                start.ArgumentList.Add($"{harborUser}:{dralavioModel.HarborValues.Harborpass}");
                start.ArgumentList.Add("-H");
                start.ArgumentList.Add("Content-Type: application/json");
                start.ArgumentList.Add("-d");
                start.ArgumentList.Add("@harborproject.json");
                start.ArgumentList.Add(harborProjectAddress);
                using Process process = new Process { StartInfo = start };
                process.Start();
                process.WaitForExit();
                // A non-zero exit, such as a connection failure, logs the error and returns 1.
                if (process.ExitCode != 0)
                {
                    Log.Error(logChannel, "Creating project " + projectName + " failed");
                    return 1;
                }
            }
            else
            {
                // An existing project is left unchanged; no update request is sent.
                Log.Info(logChannel, "Project " + projectName + " exists in the local Harbor repository");
            }

            return 0;
        }

        private bool CheckProjectInHarborRepo(DralavioModel dralavioModel, string harborUser, string harborProjectAddress, string projectName)
        {
            // Fetches the project list with curl, and the response holds curl's stdout followed by
            // its stderr.
            string response = RunProcess("curl", System.IO.Directory.GetCurrentDirectory(), "-u", $"{harborUser}:{dralavioModel.HarborValues!.Harborpass}", harborProjectAddress);
            // A response containing "Connection refused" is treated as "project not there", which
            // leads the caller to attempt the POST.
            if (response != null && !response.Contains("Connection refused"))
            {
                // The match needs the compact JSON form "name":"<project>" with no space after the
                // colon. The name is inserted into a regex, so a character such as "." matches any
                // character.
                string pattern = "\"name\":\"" + projectName + "\"";

                // Check if the pattern is found in the string
                return Regex.IsMatch(response, pattern);
            }
            else
            {
                Log.Info(logChannel, "Project " + projectName + " does not exist in the local Harbor repository");
                return false;
            }
        }

        /// <summary>
        /// Runs a program, waits for it and returns stdout followed by stderr; the exit code is not
        /// returned. An empty workingDirectory, as the kubectl calls pass, runs in the current
        /// directory.
        /// </summary>
        private string RunProcess(string fileName, string workingDirectory, params string[] arguments)
        {
            ProcessStartInfo start = new()
            {
                FileName = fileName,
                WorkingDirectory = workingDirectory,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            // ArgumentList passes each value as one argument, so a password containing spaces
            // stays a single argument without quoting.
            foreach (var argument in arguments)
            {
                start.ArgumentList.Add(argument);
            }
            using Process process = new Process { StartInfo = start };
            process.Start();
            // stderr is drained asynchronously while stdout is read to its end, so neither pipe
            // can fill up and block the child while the other is being read.
            var errorTask = process.StandardError.ReadToEndAsync();
            string output = process.StandardOutput.ReadToEnd();
            string error = errorTask.Result;
            // Both streams are already at their end here, so this only waits for the process to
            // exit.
            process.WaitForExit();
            return output + error;
        }
    }
}
