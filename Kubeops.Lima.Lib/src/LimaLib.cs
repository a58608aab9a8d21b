/*
 * Implements the ILima entry points as a thin front end. Each operation builds a worker (Change,
 * Create, Delete, Install, Update, Upgrade and others), passing the shared LoggingManager
 * singleton and, where the worker takes it, the remoteList reference, and returns the worker's int
 * status. Both constructors register the "lima" and "kosi" channels and call SetLogging.
 * SetLogging creates a time-stamped log file under KUBEOPSROOT and routes the "default", "kosi"
 * and "lima" channels to it. GetPackages appends its package table to that file, so it depends on
 * SetLogging having set logFilePath.
 */
using Kubeops.Lima.Lib.Interfaces;
using KubeOps.Commons.Logging;
using KubeOps.Commons.Interface.Fio;
using Kubeops.Lima.Lib.CHelpers;
using KubeOps.Commons.Interface.Logging;
using KubeOps.Commons.Fio;
using LoggingManager = KubeOps.Commons.Logging.LoggingManager;
using File = KubeOps.Commons.Fio.File;
using ConsoleTables;
using System.Text;

namespace Kubeops.Lima.Lib
{
    public class LimaLib : ILima
    {
        public int serial { get; set; } = 1;

        /// <summary>
        /// Specifies the logging channel used for logging.
        /// </summary>
        /// <remarks>
        /// The value of the logChannel constant is "lima".
        /// This constant is typically used in conjunction with the LoggingManager class to log messages to the specified channel.
        /// </remarks>
        private LoggingManager Log = null!;
        private const string logChannel = "lima";
        /// <summary>
        /// The remote package list reference passed to every PackageManager, Create, Install,
        /// Update and Upgrade built by this class.
        /// </summary>
        public string remoteList = "kubeops/remotelist:1.7.0";
        /// <summary>
        /// Assigned only by SetLogging. GetPackages appends its table to this path.
        /// </summary>
        private string logFilePath;

        /// <summary>
        /// Constructor taking LoggingLevel as a param
        /// </summary>
        /// <param name="loglevel"></param>
        public LimaLib(LoggingLevel loglevel)
        {
            // The cast ties the instance to the process-wide logger, so channels and levels set
            // here are shared with every other user of LoggingManager.Instance.
            this.Log = (LoggingManager)LoggingManager.Instance;

            Log.AddChannel(logChannel);
            Log.SetLogLevel(logChannel, loglevel);
            Log.AddChannel("kosi");
            Log.SetLogLevel("kosi", loglevel);
            // SetLogging throws when KUBEOPSROOT is missing or empty, so constructing LimaLib
            // fails in that case.
            SetLogging(loglevel);
        }


        /// <summary>
        /// Constructor without param, sets logLevel standin to LoggingLevel.Info
        /// </summary>
        public LimaLib()
        {
            // With no argument, both channels start at Info.
            LoggingLevel loglevel = LoggingLevel.Info;
            this.Log = (LoggingManager)LoggingManager.Instance;
            Log.AddChannel(logChannel);
            Log.SetLogLevel(logChannel, loglevel);
            Log.AddChannel("kosi");
            Log.SetLogLevel("kosi", loglevel);
            SetLogging(loglevel);
        }
        /// <summary>
        /// The file name carries a timestamp down to the second, so two calls within the same
        /// second share one log file path.
        /// </summary>
        public void SetLogging(LoggingLevel loglevel)
        {
            
            string kubeopsRoot = "";
            // If reading the variable throws, the method returns early, adds no observers and
            // leaves logFilePath unset.
            try
            {
                kubeopsRoot = Environment.GetEnvironmentVariable("KUBEOPSROOT");
            }
            catch (Exception)
            {
                return;
            }


            if (string.IsNullOrEmpty(kubeopsRoot))
            {
                throw new Exception("Environment variable KUBEOPSROOT not set. Please set it manually.");
            }
            string fileName = $"lima_log_{DateTime.Now:yyyyMMdd_HHmmss}.txt";

            logFilePath = Path.Combine(kubeopsRoot, fileName);
            // A file observer is added to "lima" here, and CleanupAndAddDralavioChannel then runs
            // for "lima" as well, asking to remove a file observer for the same path before adding
            // it again.
            Log.AddChannelObserver(logChannel, new CustomObserverFile(logFilePath));
            CleanupAndAddDralavioChannel("default", logFilePath, loglevel);
            CleanupAndAddDralavioChannel("kosi", logFilePath, loglevel);
            CleanupAndAddDralavioChannel(logChannel, logFilePath, loglevel);
        }

        /// <summary>
        /// Makes sure the channel exists, asks the logger to remove the console, JSON and file
        /// observers, then adds one file observer for logFilePath and sets the level. Removal uses
        /// fresh observer instances, so it depends on how the logger matches observers.
        /// </summary>
        public void CleanupAndAddDralavioChannel(string channelname, string logFilePath, LoggingLevel loglevel)
        {
            Log.AddChannel(channelname);
            Log.RemoveChannelObserver(channelname, new DefaultObserverStdout());
            Log.RemoveChannelObserver(channelname, new DefaultObserverStderr());
            Log.RemoveChannelObserver(channelname, new DefaultObserverUserOutput());
            Log.RemoveChannelObserver(channelname, new DefaultObserverJsonStdout());
            Log.RemoveChannelObserver(channelname, new DefaultObserverJsonFile(logFilePath));
            Log.RemoveChannelObserver(channelname, new CustomObserverFile(logFilePath));
            Log.AddChannelObserver(channelname, new CustomObserverFile(logFilePath));
            Log.SetLogLevel(channelname, loglevel);
        }

        /// <summary>
        /// Only the "lima" channel changes; "kosi" and "default" keep their levels. A null or empty
        /// name does nothing, and parsing ignores case, so "debug2" gives Debug2.
        /// </summary>
        public void SetLogLevel(string logLevel)
        {
            try
            {
                if (!string.IsNullOrEmpty(logLevel))
                {
                    LoggingLevel loglevel = (LoggingLevel)Enum.Parse(typeof(LoggingLevel), logLevel, true);
                    Log.Info(logChannel, $"Set log-level to {logLevel}");
                    Log.SetLogLevel(logChannel, loglevel);
                }
            }
            catch (Exception ex)
            {
                // Enum.Parse throws for a name that is not in LoggingLevel. The catch logs the
                // exception message and a warning, and the level is not changed here.
                Log.Warning(logChannel, ex.Message);
                Log.Warning(logChannel, $"Unknown log-level {logLevel}, using default log-level Info.");
            }
        }
        /// <summary>
        /// A new Change worker is built per call with the shared logger.
        /// </summary>
        public int ChangeAuditlog(string clusterName, bool auditLog)
        {
            Change change = new Change(Log);
            return change.Auditlog(clusterName, auditLog);
        }
        public int ChangeConfig(string clusterName, string key, string value)
        {
            Change change = new Change(Log);
            return change.Config(clusterName, key, value);
        }
        /// <summary>
        /// Actuate changes made to Runtime stored in runtime-storage.yaml
        /// </summary>
        /// <param name="clusterName"></param>
        /// <param name="containerRuntime"></param>
        /// <param name="parallel"></param>
        /// <returns></returns>
        public int ChangeRuntime(string clusterName, string containerRuntime, int parallel)
        {
            // The parallel value is handed unchanged to Change.Runtime.
            Change change = new Change(Log);
            return change.Runtime(clusterName, containerRuntime, parallel);
        }
        /// <summary>
        /// Create a Cluster from clusterconfig.yaml
        /// </summary>
        /// <param name="clusterConfig"></param>
        /// <returns></returns>
        public int CreateCluster(string clusterConfig)
        {
            // Create gets remoteList as well as the logger, unlike Delete and Change.
            Create create = new Create(Log, this.remoteList);
            return create.CreateCluster(clusterConfig);
        }

        /// <summary>
        /// Create Node/Nodes from nodeConfig.yaml
        /// </summary>
        /// <param name="nodeConfig"></param>
        /// <returns></returns>
        public int CreateNodes(string nodeConfig)
        {
            Create create = new Create(Log, this.remoteList);
            return create.CreateNode(nodeConfig);
        }

        /// <summary>
        /// Delete a Node from given Cluster-Name
        /// </summary>
        /// <param name="clusterName"></param>
        /// <param name="node"></param>
        /// <returns></returns>
        public int Delete(string clusterName, string node)
        {
            Delete delete = new Delete(Log);
            return delete.Node(clusterName, node);
        }

        /// <summary>
        /// List all packages localy and remote available for the package-type
        /// </summary>
        /// <param name="packageType"></param>
        /// <returns></returns>
        public int GetPackages(PackageType packageType = PackageType.all)
        {
            // An empty package name is passed to List so that it is not narrowed to one package.
            string packageName = string.Empty;
            Kubeops.Lima.Lib.Package.PackageManager package = new Kubeops.Lima.Lib.Package.PackageManager(Log, this.remoteList);
            List<Kubeops.Lima.Lib.Package.Package> packageResult = package.List(packageName);
            // Only a null list counts as failure. An empty list still returns 0 and writes a table
            // with no rows.
            if (packageResult == null)
            {
                string errMessage = $"The package list is empty.";
                Log.Error(logChannel, $"Program terminated with Error: {errMessage}");
                return -1;
            }
            ConsoleTable table = new ConsoleTable("SOFTWARE", "VERSION", "STATUS", "SOFTWARE PACKAGE", "TYPE");
            foreach (Kubeops.Lima.Lib.Package.Package p in packageResult)
            {
                // PackageType.all takes every package; any other value keeps only the packages
                // whose type matches exactly.
                if (packageType == PackageType.all)
                {
                    table.AddRow(p.name, p.version, p.status, p.packageName, p.type);
                }
                else if (packageType == p.type)
                {
                    table.AddRow(p.name, p.version, p.status, p.packageName, p.type);
                }
            }
            // The table goes to the log file as Markdown, not to the console.
            using (var tableString = new StringWriter(new StringBuilder()))
            {
                table.Options.OutputTo = tableString;
                table.Write(Format.MarkDown);
                System.IO.File.AppendAllText(logFilePath, tableString.ToString());
            }
            return 0;
        }

        /// <summary>
        /// List the Overlay Network Plugin Package that available remote
        /// </summary>
        /// <returns></returns>
        public int GetOverlay()
        {
            // Overlay network packages are those of type cni.
            return this.GetPackages(PackageType.cni);
        }

        /// <summary>
        /// Install the Overlay Network Plugin Package to the Cluster
        /// </summary>
        /// <param name="clusterName"></param>
        /// <param name="packageName"></param>
        /// <param name="parameterFile"></param>
        /// <returns></returns>
        public int InstallOverlay(string clusterName, string packageName, string? parameterFile)
        {
            // The Install worker gets remoteList through Overlay, not through its constructor.
            Install install = new Install(Log);
            return install.Overlay(clusterName, packageName, parameterFile, this.remoteList);
        }


        /// <summary>
        /// Pull Packages only for maintenance access reasons
        /// USE WITH CAUTION
        /// </summary>
        /// <param name="packageList"></param>
        /// <returns></returns>
        public int PullMaintenance(string[] packageList)
        {
            // One PackageManager, KosiManager and StorageManager serve the whole loop.
            Package.PackageManager remote = new Package.PackageManager(Log, this.remoteList);
            KosiManager kosiManager = new KosiManager(Log);
            StorageManager storageManager = new StorageManager(Log);
            // The remote list is refreshed before each package. A name that cannot be found, a
            // failed pull or install, or an exception stops the loop with -1.
            foreach (string pkg in packageList)
            {
                remote.Refresh();
                try
                {
                    Package.Package package = remote.GetPackage(pkg);
                    if (package == null)
                    {
                        Log.Error(logChannel, $"Could not find package '{pkg}' !");
                        return -1;
                    }
                    // cni packages are only pulled, not installed. For the name "x/y:z" with
                    // version "1.0", zipName is "y", the folder is limaroot/packages/y-1.0 and the
                    // archive is written there as "y".
                    if (package.type == PackageType.cni)
                    {
                        string zipName = package.name.Split("/").Last().Split(":").First();
                        string zipVersion = package.version;
                        string packageDirectoryName = $"{zipName}-{zipVersion}";
                        string packageDirectory = Path.Combine(storageManager.limaroot, "packages", packageDirectoryName);
                        if (!Directory.Exists(packageDirectory))
                        {
                            Directory.CreateDirectory(packageDirectory);
                        }
                        if (!kosiManager.Pull(
                            pkg, Path.Combine(packageDirectory, zipName), null, null, "kubeops",
                                                   false))
                        {
                            Log.Error(logChannel, $"Could not pull package '{pkg}' !");
                            return -1;
                        }
                        Log.Info(logChannel, $"Pulled '{package.name}' package successfully.");
                        continue;
                    }
                    // Packages of any other type are installed straight from their reference, with
                    // an empty values-file list.
                    if (!kosiManager.Install(pkg, [], false, "kubeops"))
                    {
                        Log.Error(logChannel, $"Could not install package '{pkg}' !");
                        return -1;
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(logChannel, $"The package '{pkg}' has the following error: {ex.Message}");
                    return -1;
                }
            }
            return 0;
        }

        /// <summary>
        ///  Renews Certificates of the Cluster
        /// </summary>
        /// <returns></returns>
        public int RenewCerts(string clusterName)
        {
            // The logger is passed to renewCert, not to the RenewCert constructor.
            RenewCert renewCert = new RenewCert();
            return renewCert.renewCert(clusterName, Log);
        }

        /// <summary>
        /// Update the Cluster Nodes
        /// </summary>
        /// <param name="clusterName"></param>
        /// <param name="templateFile"></param>
        /// <param name="loadBalancer"></param>
        /// <param name="registry"></param>
        /// <param name="parallel"></param>
        /// <returns></returns>
        public int Update(string clusterName, string templateFile, bool loadBalancer, bool registry, int parallel)
        {
            // The loadBalancer, registry and parallel flags are handed unchanged to UpdateRun.
            Update update = new Update(Log, this.remoteList);
            return update.UpdateRun(clusterName, templateFile, loadBalancer, registry, parallel);
        }

        /// <summary>
        /// Determines upgrade potential
        /// </summary>
        /// <param name="clusterName"></param>
        /// <returns></returns>
        public int UpgradePlan(string clusterName)
        {
            // UpgradePlan and UpgradeApply each build a separate Upgrade worker with the same
            // remoteList.
            Upgrade upgrade = new Upgrade(Log, this.remoteList);
            return upgrade.UpgradePlan(clusterName);
        }

        /// <summary>
        /// Delegates to CopyImage.runCopyImage and returns its status.
        /// </summary>
        public int copyImages(string clusterName, int parallel)
        {
            CopyImage copyImage = new CopyImage(Log);
            return copyImage.runCopyImage(clusterName, parallel);
        }

        /// <summary>
        /// Delegates to DisableLB.disableLB and returns its status.
        /// </summary>
        public int disableLB(string clusterName, int parallel)
        {
            DisableLB disableLB = new DisableLB(Log);
            return disableLB.disableLB(clusterName, parallel);
        }

        /// <summary>
        /// Update proecess to the next Version
        /// </summary>
        /// <param name="clusterName"></param>
        /// <param name="kubernetesVersion"></param>
        /// <param name="parallel"></param>
        /// <returns></returns>
        public int UpgradeApply(string clusterName, string kubernetesVersion, int parallel)
        {
            Upgrade upgrade = new Upgrade(Log, this.remoteList);
            return upgrade.UpgradeApply(clusterName, kubernetesVersion, parallel);
        }

        /// <summary>
        /// Delegates to Version.VersionRun and returns its status.
        /// </summary>
        public int Version()
        {
            Version version = new Version(Log);
            return version.VersionRun();
        }
    }
}
