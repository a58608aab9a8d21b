/*
 * Wraps the KosiLib client for pulling and installing packages. The constructor resolves the
 * KubeOps and kosi roots through StorageManager and removes the console and JSON observers from
 * the "default" and "kosi" log channels. It then makes sure a kosi config.yaml exists, writing a
 * default one if it is missing, reads it back, and passes the hub, housekeeping, plugin path,
 * proxy flag and file log level to KosiLib.SetConfig. Install and Pull map KosiLib's result tree
 * to a bool by matching an exact success message. Each call overwrites the shared result field.
 */
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Interface.Logging;
using KubeOps.Commons.Logging;
using KubeOps.Kosi.KosiLib;

namespace Kubeops.Lima.Lib
{
    public class KosiManager
    {
        private ILogging Log;
        /// <summary>
        /// Holds the tree returned by the most recent KosiLib call; Install, Pull and Logout each
        /// replace it.
        /// </summary>
        private ITree result;
        private const string logChannel = "lima";
        private string KubeOpsRoot;
        private string KosiRoot;
        /// <summary>
        /// Set to KubeOpsRoot/plugins, and written into a new default config as spec.plugins.
        /// </summary>
        public string pluginroot { get; private set; }
        private protected string DispatcherPath;
        private protected string sourceRegistry;
        private protected IKosi kosilib;

        /// <summary>
        /// Configuration has to finish here before Install or Pull, because SetConfig is the last
        /// step and KosiLib is used with those settings.
        /// </summary>
        public KosiManager(ILogging loggingmanager)
        {
            this.Log = loggingmanager;
            StorageManager storageManager = new StorageManager(loggingmanager);
            this.KubeOpsRoot = storageManager.kubeopsroot;
            this.KosiRoot = storageManager.kosiroot;
            this.sourceRegistry = "";
            this.pluginroot = Path.Combine(KubeOpsRoot, "plugins");
            this.kosilib = new KosiLib();

            Models.Kosi.ConfigModel ConfigData = new Models.Kosi.ConfigModel();

            string yamlPath = Path.Combine(Path.Combine(KubeOpsRoot, "kosi"), "config.yaml");
            // config writing and setting log level
            Log = loggingmanager;
            this.sourceRegistry = "";
            this.pluginroot = Path.Combine(KubeOpsRoot, "plugins");
            this.kosilib = new KosiLib();

            // Asks the logger to drop the stdout, stderr, user-output and JSON-stdout observers on
            // the "default" and "kosi" channels, so output from those channels is not sent to the
            // console through them.
            Log.RemoveChannelObserver("default", new DefaultObserverStdout());
            Log.RemoveChannelObserver("kosi", new DefaultObserverStdout());
            Log.RemoveChannelObserver("default", new DefaultObserverStdout());
            Log.RemoveChannelObserver("default", new DefaultObserverStderr());
            Log.RemoveChannelObserver("default", new DefaultObserverUserOutput());
            Log.RemoveChannelObserver("default", new DefaultObserverJsonStdout());
            Log.RemoveChannelObserver("kosi", new DefaultObserverStdout());
            Log.RemoveChannelObserver("kosi", new DefaultObserverStderr());
            Log.RemoveChannelObserver("kosi", new DefaultObserverUserOutput());
            Log.RemoveChannelObserver("kosi", new DefaultObserverJsonStdout());
            IDictionary<string, int> channelLogLevel = new Dictionary<string, int>();
            // This seed level decides only the logging value of a freshly written default config.
            // Debug3 is not Info, so a new config gets "debug3".
            channelLogLevel.Add("file", (int)LoggingLevel.Debug3);
            if (!System.IO.File.Exists(yamlPath))
            {
                int fileLogLevel = channelLogLevel["file"];
                ConfigData.apiversion = "mivavia/sina/config/v2";
                Models.Kosi.SpecModel spec = new Models.Kosi.SpecModel();
                spec.hub = DispatcherPath;
                // The default config points KosiLib at /tmp/kosi/process/ as its workspace, with
                // housekeeping on and the proxy flag as the string "false".
                spec.workspace = "/tmp/kosi/process/";
                if (fileLogLevel == (int)LoggingLevel.Info)
                {
                    spec.logging = "info";
                }
                else
                {
                    spec.logging = "debug3";

                }
                spec.plugins = pluginroot;
                spec.housekeeping = true;
                spec.proxy = "false";
                ConfigData.spec = spec;
                string yamlFile = new YamlDotNet.Serialization.SerializerBuilder().Build().Serialize(ConfigData);
                // The kosi root directory is created first so that writing the config file cannot
                // fail on a missing folder.
                Directory.CreateDirectory(KosiRoot);
                System.IO.File.WriteAllText(yamlPath, yamlFile);
                Log.Info(logChannel, "configyaml written to " + yamlPath);
            }
            // Read after a missing config has got its default, which is the same file.
            string ConfigYamlContents = File.ReadAllText((Path.Combine(KosiRoot, "config.yaml")));
            ConfigData = new YamlDotNet.Serialization.DeserializerBuilder().Build().Deserialize<Models.Kosi.ConfigModel>(ConfigYamlContents);
            string hub = ConfigData.spec.hub;
            string plugins = ConfigData.spec.plugins;
            bool housekeeping = ConfigData.spec.housekeeping;

            bool proxy = false;
            // Convert.ToBoolean accepts only "true" or "false", in any case, and throws
            // FormatException for other text. An empty or missing proxy value leaves it false.
            if (!string.IsNullOrEmpty(ConfigData.spec.proxy))
            {
                proxy = Convert.ToBoolean(ConfigData.spec.proxy);
            }
            string logLevel = ConfigData.spec.logging;
            // The dictionary is rebuilt from the config's logging value. For example, "debug1"
            // maps to Debug1, and any value not listed, or a missing one, falls back to Error.
            channelLogLevel = new Dictionary<string, int>();
            switch (logLevel)
            {
                case "error":
                    channelLogLevel.Add("file", (int)LoggingLevel.Error);
                    break;
                case "warning":
                    channelLogLevel.Add("file", (int)LoggingLevel.Warning);
                    break;
                case "info":
                    channelLogLevel.Add("file", (int)LoggingLevel.Info);
                    break;
                case "debug1":
                    channelLogLevel.Add("file", (int)LoggingLevel.Debug1);
                    break;
                case "debug2":
                    channelLogLevel.Add("file", (int)LoggingLevel.Debug2);
                    break;
                case "debug3":
                    channelLogLevel.Add("file", (int)LoggingLevel.Debug3);
                    break;
                default:
                    channelLogLevel.Add("file", (int)LoggingLevel.Error);
                    break;

            }

            proxy = false;
            if (!string.IsNullOrEmpty(ConfigData.spec.proxy))
            {
                proxy = Convert.ToBoolean(ConfigData.spec.proxy);
            }
            kosilib.SetConfig(KubeOpsRoot, ConfigData.spec.hub, ConfigData.spec.housekeeping, channelLogLevel, ConfigData.spec.plugins, proxy);
        }

        /// <summary>
        /// The sourceRegistry argument wins when given; otherwise the field is used, and the
        /// constructor sets it to "".
        /// </summary>
        public bool Install(string sourcePath, string[] valuesFiles, bool isLocal, string hub = "kubeops",
             string? deploymentName = null, string? nameSpace = null, string? sourceRegistry = null,
            string[]? secretFiles = null, string secretFilesPassword = "")
        {
            Log.Debug1(logChannel, $"Call KosiManager.Install for: {sourcePath}");
            result = kosilib.Install(sourcePath, sourceRegistry ?? this.sourceRegistry, valuesFiles, secretFiles, secretFilesPassword,
                isLocal, "kubeops", deploymentName: deploymentName, nameSpace: nameSpace);
            // Success is recognised only when the "install" element is exactly "Installation
            // successful."; any other text, including none, returns false.
            if (result.GetElement("install") != "Installation successful.")
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// The result tree is logged at Info level. Success needs the "Pulled" element to match
        /// exactly; for a package named "a/b:1" the expected text is "Pulled package a/b:1
        /// successfully.".
        /// </summary>
        public bool Pull(string packageName, string destinationPath, string? destinationRegistry, string? targetRegistry, string hub = "kubeops", bool retag = false)
        {
            Log.Info(logChannel, $"Call KosiManager.Pull for: {packageName}");
            result = kosilib.Pull(packageName, destinationPath, destinationRegistry, targetRegistry, "kubeops", retag);
            Log.Info(logChannel, $"Result pull: {result.ToString()}");
            if (result.GetElement("Pulled") != $"Pulled package {packageName} successfully.")
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// Returns true whatever KosiLib returns; the result is only stored in the field.
        /// </summary>
        public bool Logout()
        {
            result = this.kosilib.Logout();
            return true;
        }
    }
}
