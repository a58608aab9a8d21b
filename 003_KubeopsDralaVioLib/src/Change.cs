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
        private const string logChannel = "file";
        private ILogging Log = ILogging.Instance;
        private string limaroot;
        private string kubeopsroot;

        public Change(ILogging Log)
        {
            this.Log = Log;
            (kubeopsroot, limaroot) = SetKubeOpsRoot.SetKubeopsroot();
        }

        public int Registry(string parameterFile, string registry, string targetRegistry, KubeOpsLib kubeopslib)
        {
            IDeserializer Deserializer = new DeserializerBuilder().Build();
            DralavioModelV1 model1 = new();
            DralavioModelV2 model2 = new();
            DralavioModelV3 model3 = new();
            DralavioModelV4 model4 = new();
            DralavioModel dralavioModel = new();

            KubeOps.Commons.Interface.Fio.ITree rootElement = ((KubeOps.Commons.Interface.Fio.IFile)new KubeOps.Commons.Fio.File()).Reader.Read(parameterFile);

            var apiversion = (string)rootElement.GetElement("apiVersion");

            Log.Info(logChannel, $"apiVersion '{apiversion}' is used.");

            switch (apiversion)
            {
                case "kubeops/dralavio/alpha/v1":
                    using (StreamReader reader = new StreamReader(parameterFile))
                    {
                        model1 = Deserializer.Deserialize<DralavioModelV1>(reader);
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
                        model2 = Deserializer.Deserialize<DralavioModelV2>(reader);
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
                        model3 = Deserializer.Deserialize<DralavioModelV3>(reader);
                    }
                    Log.Debug1(logChannel, $"convert '{apiversion}' to 'kubeops/dralavio/alpha/v4'");
                    model4 = ModelConverter.ConvertDralavioModelV3ToV4(model3);
                    Log.Debug1(logChannel, $"convert '{apiversion}' to 'kubeops/dralavio/alpha/v5'");
                    dralavioModel = ModelConverter.ConvertDralavioModelV4ToV5(model4);
                    break;

                case "kubeops/dralavio/alpha/v4":
                    using (StreamReader reader = new StreamReader(parameterFile))
                    {
                        model4 = Deserializer.Deserialize<DralavioModelV4>(reader);
                        Log.Debug1(logChannel, $"convert '{apiversion}' to 'kubeops/dralavio/alpha/v5'");
                        dralavioModel = ModelConverter.ConvertDralavioModelV4ToV5(model4);
                    }
                    break;

                case "kubeops/dralavio/alpha/v5":
                    using (StreamReader reader = new StreamReader(parameterFile))
                    {
                        dralavioModel = Deserializer.Deserialize<DralavioModel>(reader);
                    }
                    break;

                default:
                    Log.Error(logChannel, $"File {parameterFile} has an invalid apiVersion: {apiversion}");
                    return -1;
            }
            Apply apply = new(dralavioModel, Log);
            var harborprojectname = Apply.harborProjectName;
            dralavioModel = new KubeOpsLib(LoggingLevel.Info).setDefaults(dralavioModel);

            ISerializer serializer = new SerializerBuilder()
                .Build();

            var yaml = serializer.Serialize(dralavioModel);
            var filePath = System.IO.Path.Combine(kubeopsroot, "dralavio.yaml");

            var harborPass = dralavioModel.HarborValues?.Harborpass;
            Log.Info(logChannel, string.IsNullOrEmpty(harborPass) ? yaml : yaml.Replace(harborPass, "********"));

            Helper helper = new(Log);

            filePath = helper.WriteFileWithTimestamp(filePath, yaml);

            Log.Info(logChannel, $"dralavio.yaml written to {filePath}");
            string[] arguments = { filePath};
            IDictionary<string, int> logLevel = new Dictionary<string, int>();
            if (Convert.ToBoolean(dralavioModel.Debug))
            {
                logLevel.Add(logChannel, (int)LoggingLevel.Debug3);
            }
            else
            {
                logLevel.Add(logChannel, (int)LoggingLevel.Info);
            }


            var changeRegistryPath = System.IO.Path.Combine(kubeopsroot, "change_registry");
            if (!System.IO.Directory.Exists(changeRegistryPath))
            {
                System.IO.Directory.CreateDirectory(changeRegistryPath);
            }

            var isIgnoreVersion = true;
            var result = string.Empty;
            string pullPath = string.Empty;
            var packageName = string.Empty;
            LimaManager limaManager = new LimaManager(Log, "Debug3");
            if (Convert.ToBoolean(dralavioModel.UpdateRegistry))
            {
                limaManager.Update(dralavioModel.ClusterName, "", true, false);
                limaManager.Update(dralavioModel.ClusterName, "", false, true);
            }
            ClusterStorageModel clusterstorage = new ClusterStorageModel();
            clusterstorage = limaManager.getClusterStorageModel(dralavioModel);
            if (clusterstorage == null)
            {
                Log.Error(logChannel, "no clusterstorage found");
                return 1;
            }

            List<string> masternodes = new List<string>();
            foreach (var masterNodes in clusterstorage.nodes.masters)
            {
                masternodes.Add(masterNodes.Key);
            }
            Plattform plattform = new Plattform();

            string[] registrywithoutport = registry.Split("//");
            registry = registrywithoutport.Last();


            if ((bool)dralavioModel.RookCeph!)
            {
                KosiManager kosiManager = new KosiManager(kubeopsroot,Log, logLevel);
                packageName = plattform.rookCephPkg;
                string rookPullPath = System.IO.Path.Combine(changeRegistryPath, "rook");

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

            if ((bool)dralavioModel.Harbor!)
            {
                KosiManager kosiManager3 = new KosiManager(kubeopsroot,Log, logLevel);
                packageName = plattform.harborPkg;
                string pullPathHarbor = System.IO.Path.Combine(changeRegistryPath, "harbor");
                foreach (var masterNode in masternodes)
                {
                    kosiManager3.Pull(packageName, pullPathHarbor,$"{masterNode}:5000", "localhost:5001", "kubeops",isIgnoreVersion);
                    kosiManager3 = new KosiManager(kubeopsroot,Log, logLevel);
                }

                Log.Info(logChannel, $"Package {packageName} pulled and retagged.");

                try
                {
                    kosiManager3.Install(pullPathHarbor, arguments, true, "kubeops", "harbor", null, null, null, "");
                }
                catch (Exception exception)
                {
                    if (exception.Message.Contains("already exists"))
                    {
                        kosiManager3.Update(pullPathHarbor, arguments, true, "kubeops", "harbor", null, null, null, "");
                    }
                    else
                    {
                        Log.Info(logChannel, $"kosi exception message for harbor: {exception.Message}");
                        Log.Error(logChannel, "installation of harbor failed");
                        return 1;
                    }
                }

                //kubectl rollout
                string command = string.Empty;
                string resultHelper = string.Empty;
                resultHelper = RunProcess("kubectl", "", "rollout", "status", "deployment", "harbor-core", "--timeout", "360s", "-n", dralavioModel.HarborValues!.Namespace!);
                Log.Info(logChannel, resultHelper);

                command = string.Empty;
                resultHelper = string.Empty;
                resultHelper = RunProcess("kubectl", "", "rollout", "status", "deployment", "harbor-registry", "--timeout", "360s", "-n", dralavioModel.HarborValues!.Namespace!);
                Log.Info(logChannel, resultHelper);

                command = string.Empty;
                resultHelper = string.Empty;
                resultHelper = RunProcess("kubectl", "", "rollout", "status", "deployment", "harbor-jobservice", "--timeout", "360s", "-n", dralavioModel.HarborValues!.Namespace!);
                Log.Info(logChannel, resultHelper);

                command = string.Empty;
                resultHelper = string.Empty;
                resultHelper = RunProcess("kubectl", "", "rollout", "status", "deployment", "harbor-nginx", "--timeout", "360s", "-n", dralavioModel.HarborValues!.Namespace!);
                Log.Info(logChannel, resultHelper);

                if ((bool)dralavioModel.Harbor! && string.IsNullOrEmpty(dralavioModel.HarborValues!.Harborpass))
                {
                    Log.Error(logChannel, "harbor password not set! please set a harbor password");
                    return -1;
                }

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

                createHarborProject(dralavioModel, harborprojectname);
            }
            apply.createImagePullsecret(dralavioModel);
            System.Threading.Thread.Sleep(30000);

            if ((bool)dralavioModel.Opensearch!)
            {
                KosiManager kosiManager4 = new KosiManager(kubeopsroot,Log, logLevel);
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
                kosiManager4.Pull(packageName, pullPathOpenSearch, registry, targetRegistry, "kubeops",isIgnoreVersion);

                Log.Info(logChannel, $"Package {packageName} pulled and retagged.");

                try
                {
                    kosiManager4.Install(pullPathOpenSearch, arguments, true, "kubeops", "opensearch", null, null, null, "");
                }
                catch (Exception exception)
                {
                    if (exception.Message.Contains("already exists"))
                    {
                        kosiManager4.Update(pullPathOpenSearch, arguments, true, "kubeops", "opensearch", null, null, null, "");
                    }
                    else
                    {
                        Log.Info(logChannel, $"kosi exception message for opensearch: {exception.Message}");
                        Log.Error(logChannel, "installation of opensearch failed");
                        return 1;
                    }
                }
            }

            if ((bool)dralavioModel.OpensearchDashboards!)
            {
                KosiManager kosiManager5 = new KosiManager(kubeopsroot, Log, logLevel);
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

                kosiManager5.Pull(packageName, pullPathOpenSearchDashboard, registry, targetRegistry, "kubeops",isIgnoreVersion);

                Log.Info(logChannel, $"Package {packageName} pulled and retagged.");
                try
                {
                    kosiManager5.Install(pullPathOpenSearchDashboard, arguments, true, "kubeops", "opensearch-dashboards", null, null, null, "");
                }
                catch (Exception exception)
                {
                    if (exception.Message.Contains("already exists"))
                    {
                        kosiManager5.Update(pullPathOpenSearchDashboard, arguments, true, "kubeops", "opensearch-dashboards", null, null, null, "");
                    }
                    else
                    {
                        Log.Info(logChannel, $"kosi exception message for opensearchDashboard: {exception.Message}");
                        Log.Error(logChannel, "installation of opensearch-dashboards failed");
                        return 1;
                    }
                }
            }

            if ((bool)dralavioModel.Logstash!)
            {
                KosiManager kosiManager6 = new KosiManager(kubeopsroot, Log, logLevel);
                packageName = string.Empty;
                packageName = plattform.logstashPkg;
                var pullPathOpenSearchDashboard = System.IO.Path.Combine(changeRegistryPath, "logstash");
                List<string> commandList = new List<string>();
                commandList.Add("login");
                commandList.Add(registry);
                commandList.Add("-u");
                commandList.Add("admin");
                commandList.Add("-p");
                commandList.Add(dralavioModel.HarborValues!.Harborpass!);
                commandList.Add("--tls-verify=false");
                helper.RunPodman("podman", commandList);

                kosiManager6.Pull(packageName, pullPathOpenSearchDashboard, registry, targetRegistry, "kubeops",isIgnoreVersion);

                Log.Info(logChannel, $"Package {packageName} pulled and retagged.");

                try
                {
                    kosiManager6.Install(pullPathOpenSearchDashboard, arguments, true, "kubeops", "logstash", null, null, null, "");
                }
                catch (Exception exception)
                {
                    if (exception.Message.Contains("already exists"))
                    {
                        kosiManager6.Update(pullPathOpenSearchDashboard, arguments, true, "kubeops", "logstash", null, null, null, "");
                    }
                    else
                    {
                        Log.Info(logChannel, $"kosi exception message for logstash: {exception.Message}");
                        Log.Error(logChannel, "installation of logstash failed");
                        return 1;
                    }
                }
            }

            if ((bool)dralavioModel.Filebeat!)
            {
                KosiManager kosiManager7 = new KosiManager(kubeopsroot, Log, logLevel);
                packageName = string.Empty;
                packageName = plattform.filebeatPkg;
                var pullPathOpenSearchDashboard = System.IO.Path.Combine(changeRegistryPath, "filebeat");
                List<string> commandList = new List<string>();
                commandList.Add("login");
                commandList.Add(registry);
                commandList.Add("-u");
                commandList.Add("admin");
                commandList.Add("-p");
                commandList.Add(dralavioModel.HarborValues!.Harborpass!);
                commandList.Add("--tls-verify=false");
                helper.RunPodman("podman", commandList);

                kosiManager7.Pull(packageName, pullPathOpenSearchDashboard, registry, targetRegistry, "kubeops",isIgnoreVersion);

                Log.Info(logChannel, $"Package {packageName} pulled and retagged.");

                try
                {
                    kosiManager7.Install(pullPathOpenSearchDashboard, arguments, true, "kubeops", "filebeat", null, null, null, "");
                }
                catch (Exception exception)
                {
                    if (exception.Message.Contains("already exists"))
                    {
                        kosiManager7.Update(pullPathOpenSearchDashboard, arguments, true, "kubeops", "filebeat", null, null, null, "");
                    }
                    else
                    {
                        Log.Info(logChannel, $"kosi exception message for filebeat: {exception.Message}");
                        Log.Error(logChannel, "installation of filebeat failed");
                        return 1;
                    }
                }
            }

            if ((bool)dralavioModel.Prometheus!)
            {
                KosiManager kosiManager8 = new KosiManager(kubeopsroot, Log, logLevel);
                packageName = string.Empty;
                packageName = plattform.prometheusPkg;
                var pullPathOpenSearchDashboard = System.IO.Path.Combine(changeRegistryPath, "prometheus");
                List<string> commandList = new List<string>();
                commandList.Add("login");
                commandList.Add(registry);
                commandList.Add("-u");
                commandList.Add("admin");
                commandList.Add("-p");
                commandList.Add(dralavioModel.HarborValues!.Harborpass!);
                commandList.Add("--tls-verify=false");
                helper.RunPodman("podman", commandList);

                kosiManager8.Pull(packageName, pullPathOpenSearchDashboard, registry, targetRegistry, "kubeops",isIgnoreVersion);

                Log.Info(logChannel, $"Package {packageName} pulled and retagged.");

                try
                {
                    kosiManager8.Install(pullPathOpenSearchDashboard, arguments, true, "kubeops", "prometheus-stack", null, null, null, "");
                }
                catch (Exception exception)
                {
                    if (exception.Message.Contains("already exists"))
                    {
                        kosiManager8.Update(pullPathOpenSearchDashboard, arguments, true, "kubeops", "prometheus-stack", null, null, null, "");
                    }
                    else
                    {
                        Log.Info(logChannel, $"kosi exception message for prometheus: {exception.Message}");
                        Log.Error(logChannel, "installation of prometheus failed");
                        return 1;
                    }
                }
            }

            if ((bool)dralavioModel.Opa!)
            {
                KosiManager kosiManager9 = new KosiManager(kubeopsroot, Log, logLevel);
                packageName = string.Empty;
                packageName = plattform.opaPkg;
                var pullPathOpenSearchDashboard = System.IO.Path.Combine(changeRegistryPath, "opa");
                List<string> commandList = new List<string>();
                commandList.Add("login");
                commandList.Add(registry);
                commandList.Add("-u");
                commandList.Add("admin");
                commandList.Add("-p");
                commandList.Add(dralavioModel.HarborValues!.Harborpass!);
                commandList.Add("--tls-verify=false");
                helper.RunPodman("podman", commandList);

                kosiManager9.Pull(packageName, pullPathOpenSearchDashboard, registry, targetRegistry, "kubeops",isIgnoreVersion);

                Log.Info(logChannel, $"Package {packageName} pulled and retagged.");

                try
                {
                    kosiManager9.Install(pullPathOpenSearchDashboard, arguments, true, "kubeops", "opa", null, null, null, "");
                }
                catch (Exception exception)
                {
                    if (exception.Message.Contains("already exists"))
                    {
                        kosiManager9.Update(pullPathOpenSearchDashboard, arguments, true, "kubeops", "opa", null, null, null, "");
                    }
                    else
                    {
                        Log.Info(logChannel, $"kosi exception message for opa: {exception.Message}");
                        Log.Error(logChannel, "installation of opa failed");
                        return 1;
                    }
                }
            }

            if ((bool)dralavioModel.KubeOpsDashboard!)
            {
                KosiManager kosiManager10 = new KosiManager(kubeopsroot, Log, logLevel);
                packageName = string.Empty;
                packageName = plattform.kubeOpsDashboardPkg;
                var pullPathOpenSearchDashboard = System.IO.Path.Combine(changeRegistryPath, "kubeops-dashboard");
                List<string> commandList = new List<string>();
                commandList.Add("login");
                commandList.Add(registry);
                commandList.Add("-u");
                commandList.Add("admin");
                commandList.Add("-p");
                commandList.Add(dralavioModel.HarborValues!.Harborpass!);
                commandList.Add("--tls-verify=false");
                helper.RunPodman("podman", commandList);

                kosiManager10.Pull(packageName, pullPathOpenSearchDashboard, registry, targetRegistry, "kubeops",isIgnoreVersion);

                Log.Info(logChannel, $"Package {packageName} pulled and retagged.");

                try
                {
                    kosiManager10.Install(pullPathOpenSearchDashboard, arguments, true, "kubeops", "kubeops-dashboard", null, null, null, "");
                }
                catch (Exception exception)
                {
                    if (exception.Message.Contains("already exists"))
                    {
                        kosiManager10.Update(pullPathOpenSearchDashboard, arguments, true, "kubeops", "kubeops-dashboard", null, null, null, "");
                    }
                    else
                    {
                        Log.Info(logChannel, $"kosi exception message for kubeopsDashboard: {exception.Message}");
                        Log.Error(logChannel, "installation of kubeops-dashboard failed");
                        return 1;
                    }
                }
            }
            if ((bool)dralavioModel.Certman!)
            {
                KosiManager kosiManager11 = new KosiManager(kubeopsroot, Log, logLevel);
                packageName = string.Empty;
                packageName = plattform.certmanPkg;
                var pullPathOpenSearchDashboard = System.IO.Path.Combine(changeRegistryPath, "certman");
                List<string> commandList = new List<string>();
                commandList.Add("login");
                commandList.Add(registry);
                commandList.Add("-u");
                commandList.Add("admin");
                commandList.Add("-p");
                commandList.Add(dralavioModel.HarborValues!.Harborpass!);
                commandList.Add("--tls-verify=false");
                helper.RunPodman("podman", commandList);

                kosiManager11.Pull(packageName, pullPathOpenSearchDashboard, registry, targetRegistry, "kubeops",isIgnoreVersion);

                Log.Info(logChannel, $"Package {packageName} pulled and retagged.");

                try
                {
                    kosiManager11.Install(pullPathOpenSearchDashboard, arguments, true, "kubeops", "cert-manager", null, null, null, "");
                }
                catch (Exception exception)
                {
                    if (exception.Message.Contains("already exists"))
                    {
                        kosiManager11.Update(pullPathOpenSearchDashboard, arguments, true, "kubeops", "cert-manager", null, null, null, "");
                    }
                    else
                    {
                        Log.Info(logChannel, $"kosi exception message for cert-manager: {exception.Message}");
                        Log.Error(logChannel, "installation of cert-manager failed");
                        return 1;
                    }
                }
            }

            if ((bool)dralavioModel.Ingress!)
            {
                KosiManager kosiManager12 = new KosiManager(kubeopsroot, Log, logLevel);
                packageName = string.Empty;
                packageName = plattform.ingressPkg;
                var pullPathOpenSearchDashboard = System.IO.Path.Combine(changeRegistryPath, "nginx");
                List<string> commandList = new List<string>();
                commandList.Add("login");
                commandList.Add(registry);
                commandList.Add("-u");
                commandList.Add("admin");
                commandList.Add("-p");
                commandList.Add(dralavioModel.HarborValues!.Harborpass!);
                commandList.Add("--tls-verify=false");
                helper.RunPodman("podman", commandList);

                kosiManager12.Pull(packageName, pullPathOpenSearchDashboard, registry, targetRegistry, "kubeops",isIgnoreVersion);

                Log.Info(logChannel, $"Package {packageName} pulled and retagged.");

                try
                {
                    kosiManager12.Install(pullPathOpenSearchDashboard, arguments, true, "kubeops", "ingress-nginx", null, null, null, "");
                }
                catch (Exception exception)
                {
                    if (exception.Message.Contains("already exists"))
                    {
                        kosiManager12.Update(pullPathOpenSearchDashboard, arguments, true, "kubeops", "ingress-nginx", null, null, null, "");
                    }
                    else
                    {
                        Log.Info(logChannel, $"kosi exception message for ingress-nginx: {exception.Message}");
                        Log.Error(logChannel, "installation of ingress-nginx failed");
                        return 1;
                    }
                }
            }

            if ((bool)dralavioModel.Keycloak!)
            {
                KosiManager kosiManager13 = new KosiManager(kubeopsroot, Log, logLevel);
                packageName = string.Empty;
                packageName = plattform.keyCloakPkg;
                var pullPathOpenSearchDashboard = System.IO.Path.Combine(changeRegistryPath, "keycloak");
                List<string> commandList = new List<string>();
                commandList.Add("login");
                commandList.Add(registry);
                commandList.Add("-u");
                commandList.Add("admin");
                commandList.Add("-p");
                commandList.Add(dralavioModel.HarborValues!.Harborpass!);
                commandList.Add("--tls-verify=false");
                helper.RunPodman("podman", commandList);

                kosiManager13.Pull(packageName, pullPathOpenSearchDashboard, registry, targetRegistry, "kubeops",isIgnoreVersion);
                Log.Info(logChannel, $"Package {packageName} pulled and retagged.");

                try
                {
                    kosiManager13.Install(pullPathOpenSearchDashboard, arguments, true, "kubeops", "keycloak", null, null, null, "");
                }
                catch (Exception exception)
                {
                    if (exception.Message.Contains("already exists"))
                    {
                        kosiManager13.Update(pullPathOpenSearchDashboard, arguments, true, "kubeops", "keycloak", null, null, null, "");
                    }
                    else
                    {
                        Log.Info(logChannel, $"kosi exception message for keycloak: {exception.Message}");
                        Log.Error(logChannel, "installation of keycloak failed");
                        return 1;
                    }
                }
            }

            if ((bool)dralavioModel.Velero!)
            {
                KosiManager kosiManager14 = new KosiManager(kubeopsroot, Log, logLevel);
                packageName = string.Empty;
                packageName = plattform.veleroPkg;
                var pullPathOpenSearchDashboard = System.IO.Path.Combine(changeRegistryPath, "velero");
                List<string> commandList = new List<string>();
                commandList.Add("login");
                commandList.Add(registry);
                commandList.Add("-u");
                commandList.Add("admin");
                commandList.Add("-p");
                commandList.Add(dralavioModel.HarborValues!.Harborpass!);
                commandList.Add("--tls-verify=false");
                helper.RunPodman("podman", commandList);

                kosiManager14.Pull(packageName, pullPathOpenSearchDashboard, registry, targetRegistry, "kubeops",isIgnoreVersion);

                Log.Info(logChannel, $"Package {packageName} pulled and retagged.");

                try
                {
                    kosiManager14.Install(pullPathOpenSearchDashboard, arguments, true, "kubeops", "velero", null, null, null, "");
                }
                catch (Exception exception)
                {
                    if (exception.Message.Contains("already exists"))
                    {
                        kosiManager14.Update(pullPathOpenSearchDashboard, arguments, true, "kubeops", "velero", null, null, null, "");
                    }
                    else
                    {
                        Log.Info(logChannel, $"kosi exception message for velero: {exception.Message}");
                        Log.Error(logChannel, "installation of velero failed");
                        return 1;
                    }
                }
            }
            if (System.IO.Directory.Exists(changeRegistryPath))
            {
                System.IO.Directory.Delete(changeRegistryPath, true);
            }
            return 0;
        }



        public string getKosiPackagePath(string packageName, string pullPath)
        {

            var username = string.Empty;

            IDictionary<string, string> kosiPackageName = SplitPackageName(packageName);
            kosiPackageName.TryGetValue("username", out var userName);
            kosiPackageName.TryGetValue("packagename", out var pckgName);
            kosiPackageName.TryGetValue("version", out var version);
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
            if (usernamePlusPackageName.Length != 2)
            {
                return kosiPackageName;
            }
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
        private int createHarborProject(DralavioModel dralavioModel, string projectName)
        {
            string harborUser = "admin";
            Helper helper = new Helper();
            long harborPort = 0;
            try
            {
                harborPort = dralavioModel.HarborValues!.NodePort.GetValueOrDefault(30002);
            }
            catch (Exception e)
            {
                harborPort = 30002;
            }
            string harborProjectAdress = $"http://{dralavioModel.MasterIp}:{harborPort}/api/v2.0/projects";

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
            System.IO.File.WriteAllText(System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "harborproject.json"), harborprojectjson);
            Log.Info(logChannel, "currentdir:" + System.IO.Directory.GetCurrentDirectory());

            //check if OCI-Repo 'project' exist
            if (!CheckProjectInHarborRepo(dralavioModel, harborUser, harborProjectAdress, projectName))
            {
                Log.Info(logChannel, "Creating project " + projectName + " in the local Harbor repository");
                ProcessStartInfo start = new();
                start.FileName = "curl";
                start.WorkingDirectory = System.IO.Directory.GetCurrentDirectory();
                start.ArgumentList.Add("-X");
                start.ArgumentList.Add("POST");
                start.ArgumentList.Add("-u");
                start.ArgumentList.Add($"{harborUser}:{dralavioModel.HarborValues.Harborpass}");
                start.ArgumentList.Add("-H");
                start.ArgumentList.Add("Content-Type: application/json");
                start.ArgumentList.Add("-d");
                start.ArgumentList.Add("@harborproject.json");
                start.ArgumentList.Add(harborProjectAdress);
                using Process process = new Process { StartInfo = start };
                process.Start();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    Log.Error(logChannel, "Creating project " + projectName + " failed");
                    return 1;
                }
            }
            else
            {
                Log.Info(logChannel, "Project " + projectName + " exists in the local Harbor repository");
            }

            return 0;
        }

        private bool CheckProjectInHarborRepo(DralavioModel dralavioModel, string harborUser, string harborProjectAdress, string projectName)
        {
            string response = RunProcess("curl", System.IO.Directory.GetCurrentDirectory(), "-u", $"{harborUser}:{dralavioModel.HarborValues!.Harborpass}", harborProjectAdress);
            if (response != null && !response.Contains("Connection refused"))
            {
                var projectresbonse = "\"name\":\"" + projectName + "\"";
                string pattern = projectresbonse;

                // Check if the pattern is found in the string
                return Regex.IsMatch(response, pattern);
            }
            else
            {
                Log.Info(logChannel, "Project " + projectName + " does not exist in the local Harbor repository");
                return false;
            }
        }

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
            foreach (var argument in arguments)
            {
                start.ArgumentList.Add(argument);
            }
            using Process process = new Process { StartInfo = start };
            process.Start();
            var errorTask = process.StandardError.ReadToEndAsync();
            string output = process.StandardOutput.ReadToEnd();
            string error = errorTask.Result;
            process.WaitForExit();
            return output + error;
        }
    }
}
