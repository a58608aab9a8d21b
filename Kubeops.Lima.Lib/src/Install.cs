/*
 * Installs an overlay network package onto a stored cluster. It checks that the cluster and
 * package exist, then pulls the package archive with KosiManager and unpacks it into the package
 * directory. It then fills the package's default.yaml with the cluster's registry and pod subnet,
 * merges in an optional parameter file, and installs from the resulting values.yaml. The cluster
 * record is written twice through StorageManager: once to store the plugin network and once to
 * read back the defaults. The install step runs only on Linux.
 */
using Kubeops.Lima.Lib.Package;
using System.Runtime;
using System.Runtime.InteropServices;
using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.GZip;
using System.Text;
using KubeOps.Commons.Interface.Logging;
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Fio;
using LoggingManager = KubeOps.Commons.Logging.LoggingManager;
using File = KubeOps.Commons.Fio.File;

namespace Kubeops.Lima.Lib
{
    internal class Install
    {
        private LoggingManager Log;
        private const string logChannel = "lima";
        /// <summary>
        /// Set by Overlay from its argument, and handed to each PackageManager built during that
        /// call.
        /// </summary>
        public string remoteList;

        public Install(LoggingManager Log)
        {
            this.Log = Log;
        }

        /// <summary>
        /// Returns 0 on success and -1 on any failure it detects; most failures are logged on the
        /// "lima" channel before returning.
        /// </summary>
        public int Overlay(
            string clusterName, string packageName, string? parameterFile, string remoteList)
        {
            this.remoteList = remoteList;
            // A cluster unknown to storage ends the call with -1 before any package lookup, and
            // nothing is logged here.
            if (new StorageManager(Log).GetClusterByName(clusterName) == null)
            {
                return -1;
            }
            PackageManager pm = new PackageManager(Log, this.remoteList);
            Package.Package package = pm.GetPackage(packageName);
            if (package == null)
            {
                Log.Error(logChannel, $"Could not find overlay network package '{packageName}' !");
                return -1;
            }
            // The package is accepted only when its status is remote or local; any other status
            // ends the call.
            if (!package.status.Equals(PackageStatus.remote))
            {
                if (!package.status.Equals(PackageStatus.local))
                {
                    Log.Error(logChannel, $"Could not find the remote overlay network package '{packageName}' !");
                    return -1;
                }
            }
            // pull overlay network package

            KosiManager kosiManager = new KosiManager(Log);
            string dir = new PackageManager(Log, this.remoteList).packageDirectory;
            string zipPath = Path.Combine(dir, "pull.kosi");
            // The archive is pulled even for local packages, and is written as pull.kosi in the
            // package directory. A failed pull is fatal only when the package is not local; a
            // local package carries on to extraction.
            if (!kosiManager.Pull(package.packageName, zipPath, null, null, "kubeops",
                       false))
            {
                if (!package.status.Equals(PackageStatus.local))
                {
                    string errMessage = $"Could not pull the remote overlay network package '{packageName}' !";
                    Log.Error(logChannel, $"Program terminated with Error: {errMessage}");
                    return -1;
                }
            }

            // unzip package
            // The folder is named as PullMaintenance names it, so the package list reads it back.
            string extractPath = System.IO.Path.Combine(dir, $"{package.name.Split("/").Last()}-{package.version}");
            using (System.IO.FileStream stream = System.IO.File.OpenRead(zipPath))
            using (Stream gzipStream = new GZipInputStream(stream))
            using (TarArchive tarArchive = TarArchive.CreateInputTarArchive(gzipStream, Encoding.UTF8))
            {
                // The false argument is SharpZipLib's allowParentTraversal flag, so entry paths
                // may not climb above extractPath.
                tarArchive.ExtractContents(extractPath, false);
                tarArchive.Close();
                gzipStream.Close();
                stream.Close();
            }
            // The archive is removed once its contents are unpacked; only the extracted folder
            // stays.
            System.IO.File.Delete(zipPath);
            // edit values
            string valuesPath = System.IO.Path.Combine(extractPath, "default.yaml");
            // default.yaml from the extracted package is the base of the values tree that is
            // edited and merged below.
            ITree node = new Reader(new Tree()).Read(valuesPath);
            // The second segment of apiVersion is taken as the plugin network, so "a/b" yields "b". A
            // value without a slash throws IndexOutOfRangeException.
            string pluginNetwork = ((string)node.GetElement("apiVersion")).Split("/")[1];
            // The plugin network is saved to the cluster record before the install runs, so it
            // stays stored even if a later step fails.
            PluginNetworkAddToStorage(pluginNetwork, clusterName);
            StorageManager storageManager = new StorageManager(Log);
            // The cluster is read again after PluginNetworkAddToStorage, so this tree already
            // includes the stored pluginNetwork.
            ITree cluster = storageManager.GetClusterByName(clusterName);
            string registryDefaults = cluster.GetElement("config.registry");
            string podSubnetDefaults = cluster.GetElement("config.podSubnet");
            // The cluster's registry and podSubnet replace the package's own defaults under the
            // same keys.
            node.SetElement("registry", registryDefaults);
            node.SetElement("podSubnet", podSubnetDefaults);
            IFile parameterFio = new File();
            List<ITree> valuesTrees = new List<ITree>();
            valuesTrees.Add(node);
            // The parameter file is added after the defaults, so MergeTrees receives the package
            // values first and the user's values second. A null or empty path skips it.
            if (!string.IsNullOrEmpty(parameterFile))
            {
                valuesTrees.Add(parameterFio.Reader.Read(parameterFile));
            }
            File merged = new File();
            merged.Tree.MergeTrees(valuesTrees);

            // The merged values are written to values.yaml in the package directory, and that file
            // is the only values file passed to the install.
            string valuesfile = System.IO.Path.Combine(dir, "values.yaml");
            merged.Writer.Write(valuesfile);
            string[] valuesFiles = { valuesfile };
            bool result = true;

            // On other platforms no install runs and result stays true, so the method logs success
            // and returns 0.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                result = kosiManager.Install(packageName, valuesFiles, false, "kubeops");
                if ((System.IO.File.Exists(valuesfile)))
                {
                    System.IO.File.Delete(valuesfile);
                }
            }
            if (!result)
            {
                if ((System.IO.File.Exists(valuesfile)))
                {
                    System.IO.File.Delete(valuesfile);
                }
                return -1;
            }
            Log.Info(logChannel, $"Successfully installed Overlay Network Package {packageName}.");
            return 0;
        }
        /// <summary>
        /// Reads the cluster record, sets config.pluginNetwork, and writes the whole record back
        /// under the same name.
        /// </summary>
        private void PluginNetworkAddToStorage(string pluginNetwork, string clusterName)
        {
            StorageManager storageManager = new StorageManager(Log);
            ITree cluster = storageManager.GetClusterByName(clusterName);
            cluster.SetElement("config.pluginNetwork", pluginNetwork);
            storageManager.SetClusterByName(clusterName, cluster);
        }
        /// <summary>
        /// Returns true only when the cluster exists and already has a non-empty
        /// config.pluginNetwork. A missing cluster is logged as an error and gives false.
        /// </summary>
        private bool PluginNetworkAlreadyApplied(string clusterName)
        {
            StorageManager storageManager = new StorageManager(Log);
            ITree cluster = storageManager.GetClusterByName(clusterName);
            if (cluster == null)
            {
                string errMessage = $"Cluster {clusterName} not found";
                Log.Error(logChannel, $"Program terminated with Error: {errMessage}");
                return false;
            }
            string pluginNetwork = cluster.GetElement("config.pluginNetwork");
            if (!string.IsNullOrEmpty(pluginNetwork))
            {
                string err = $"Already applied a pluginNetwork '{pluginNetwork}' !";
                Log.Error(logChannel, $"Program terminated with Error: {err}");
                return true;
            }
            return false;
        }
    }
}
