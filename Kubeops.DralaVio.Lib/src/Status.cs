/*
 * Builds a plain-text status report and writes it to the console. DisplayStatus finds the dralavio
 * YAML under the root folder, deserializes it into the model field, and lists each zone's nodes.
 * Each node shows its live status and version from Apply, or "NotReady" and its configured version
 * when no live entry exists. It then lists tools by group. Their versions come from GetVersions,
 * which parses `helm list -A` output, merged with the daemonset versions from Apply. Packages with
 * no version are marked "NotDeployed". The model field is filled by DisplayStatus and passed from
 * there into GetVersions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using KubeOps.Commons.Interface.Logging;
using Kubeops.DralaVio.Lib;
using System.Linq;
using Kubeops.DralaVio.Lib;
using Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV5;
using YamlDotNet.Serialization;

namespace Kubeops.DralaVio.Lib
{
    public class Status
    {
        private ILogging Log = ILogging.Instance;

        private string _deploymentName;
        private string _deploymentVersion;
        private string _deploymentStatus;
        string limaRoot;
        string kubeopsroot;
        DralavioModel dralavioModel;
        /// <summary>
        /// Stores the given logger in place of the default instance and resolves the root folders.
        /// When KUBEOPSROOT is unset, that also sets both root variables for this process.
        /// </summary>
        public Status(ILogging _log)
        {
            this.Log = _log;
            (string _kubeopsroot, string _limaroot) = SetKubeOpsRoot.SetKubeopsroot();
            this.kubeopsroot = _kubeopsroot;
            this.limaRoot = _limaroot;
        }
        /// <summary>
        /// Returns a map from a display name to the tenth whitespace-separated token of each helm
        /// release row. A row with fewer than ten tokens is skipped. If the command yields null
        /// output, the map is empty.
        /// </summary>
        public Dictionary<string, string> GetVersions(DralavioModel dralavioModel)
        {
            Dictionary<string, string> toolversion = new Dictionary<string,string>();

            string storageName = dralavioModel.StorageClass;

            string command = "helm list -A";
            Helper helper = new Helper(Log);
            helper.RunCommand(command, Directory.GetCurrentDirectory(), out string output, true, true, false);
            if (output != null)
            {
                // Splitting on Environment.NewLine with empty entries removed drops blank lines,
                // including a trailing newline.
                string[] lines = output.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

                // Starting at 1 skips the header row of the helm table.
                for (int i = 1; i < lines.Length; i++)
                {
                    // Spaces and tabs both separate columns, and runs of them collapse. A value
                    // that contains spaces therefore spreads over several tokens and shifts the
                    // later indexes.
                    string[] values = lines[i].Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (values.Length >= 10)
                    {
                        string appVersion = values[0];

                        string tool = values[9];
                        // Release names are matched exactly, except that any name containing
                        // "rook-ceph" is reported under the model's storage class name. Unmatched
                        // names, e.g. "harbor-core", pass through unchanged as keys.
                        switch (appVersion)
                        {
                            case string s when s.Contains("rook-ceph"):
                                appVersion = storageName;
                                break;

                            case "harbor":
                                appVersion = "Harbor";
                                break;

                            case "keycloak":
                                appVersion = "Keycloak";
                                break;
                            case "gatekeeper":
                                appVersion = "OPA";
                                break;

                            case "filebeat":
                                appVersion = "Filebeat";
                                break;

                            case "logstash":
                                appVersion = "Logstash";
                                break;

                            case "opensearch":
                                appVersion = "Opensearch";
                                break;

                            case "opensearch-dashboards":
                                appVersion = "Opensearch-Dashboards";
                                break;

                            case "cert-manager":
                                appVersion = "Cert-Manager";
                                break;

                            case "ingress-nginx":
                                appVersion = "Ingress-NGINX";
                                break;

                            case "prometheus":
                                appVersion = "Prometheus-Grafana";
                                break;

                            case "kubeops-dashboard":
                                appVersion = "KubeOps-Dashboard";
                                break;

                            case "velero":
                                appVersion = "Velero";
                                break;
                        }

                        // The first row for a key wins. A release with the same name in another
                        // namespace is ignored.
                        if (!toolversion.TryGetValue(appVersion, out string existingtool))
                        {
                            toolversion.Add(appVersion, tool);
                        }

                    }
                }
            }
            return toolversion;
        }


        public void DisplayStatus()
        {
            DralavioModel emptyModel = new DralavioModel();
            (string KubeOpsRoot, string limaRoot) = SetKubeOpsRoot.SetKubeopsroot();
            // Apply is built on an empty model because it is used here only to read zone details,
            // node states, tool groups and daemonset versions.
            Apply apply = new Apply(emptyModel, Log);
            KubeOpsLib mylib = new KubeOpsLib(LoggingLevel.Info);
            // When no YAML path is found, the whole cluster section is skipped and only the tools
            // section is printed.
            string dralavioYamlPath = mylib.CheckForDralavioYaml(KubeOpsRoot);
            StringBuilder sb = new StringBuilder();
            if (dralavioYamlPath != null)
            {
                IDeserializer deserializer = new DeserializerBuilder().Build();
                using (StreamReader reader = new StreamReader(dralavioYamlPath))
                {
                    dralavioModel = deserializer.Deserialize<DralavioModel>(reader);
                }
                var zoneDetails = apply.GetZoneDetails(dralavioYamlPath);
                // Longest node name across all zones, used to align the version column. Max throws
                // when no zone lists any node, and this line is outside any try.
                var max = zoneDetails.SelectMany(zone => zone.Value.Select(node => node.Key.Length)).Max();
                // The counter runs across zones, so two zones with two nodes each print Node1 to
                // Node4.
                int i = 0;
                Dictionary<string, (string Status, string Roles, string Version)> clusterStatus
    = new Dictionary<string, (string Status, string Roles, string Version)>();

                // If the live query throws, the dictionary stays empty and every node prints
                // "NotReady" with its configured version.
                try
                {
                    clusterStatus = apply.GetAllNodesStaus();

                }
                catch (Exception ex)
                {
                    Log.Debug3("file", ex.Message, false);
                }
                sb.AppendLine("Cluster:");
                foreach (var zone in zoneDetails)
                {
                    string zoneName = zone.Key;
                    sb.AppendLine($"  {zoneName}:");
                    foreach (var master in zone.Value)
                    {
                        i++;
                        string nodeName = master.Key;
                        string configuredVersion = "v" + master.Value;
                        string status = clusterStatus.ContainsKey(nodeName) ? clusterStatus[nodeName].Item1 : "NotReady";
                        string version = clusterStatus.ContainsKey(nodeName) ? clusterStatus[nodeName].Item3 : configuredVersion;
                        // Names are padded to the longest name plus 5 and versions to 12
                        // characters. A longer value simply pushes the status column right.
                        sb.AppendLine($"      Node{i}: {nodeName.PadRight(max + 5)}{version.PadRight(12)}{status}");
                    }
                }
            }

            sb.AppendLine("\nTools:");
            // Any exception in the tools section is logged at Debug1 and ends the section early.
            // The lines built so far are still printed.
            try
            {
                var toolsDetails = apply.GetToolsDetails();
                int maxToolLength = toolsDetails.Max(tool => tool.Key.Length);
                var maxVersionLength = toolsDetails.SelectMany(tool => tool.Value.Select(package => package.Key.Length)).Max();


                var kubectlVersion = GetVersions(dralavioModel);
                var daemonSetVersion = apply.GetDaemonsetVersion();

                // ToDictionary throws on a key present in both maps, and that sends control to the
                // catch below.
                var concatenatedVersion = kubectlVersion.Concat(daemonSetVersion).ToDictionary(pair => pair.Key, pair => pair.Value);

                foreach (var tool in toolsDetails)
                {
                    sb.AppendLine("  " + tool.Key.PadRight(maxToolLength));

                    foreach (var package in tool.Value)
                    {
                        // Package names are looked up in the merged map, so a package must match a
                        // helm display name or a daemonset key exactly to show a version.
                        string packageVersion = concatenatedVersion.ContainsKey(package.Key) ? concatenatedVersion[package.Key] : "NotDeployed";

                        // The version column is padded to the longest package name, not the
                        // longest version. The package's own value is appended after it.
                        sb.AppendLine("  " + "\t*  " + package.Key.PadRight(maxVersionLength + 3) + packageVersion.PadRight(maxVersionLength) + package.Value );
                    }
                    sb.AppendLine();
                }

            }
            catch (Exception ex)

            {
                Log.Debug1("file", ex.Message, false);
            }

            // The report is written in one piece only after both sections are built.
            Console.WriteLine(sb.ToString());
        }
    }
}
