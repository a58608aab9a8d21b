using Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV5;

namespace Kubeops.DralaVio.Lib.Interfaces
{
    /// <summary>
    /// The interface <c>IKubeops</c> defining the actionable kubeops methods.
    /// Contract for the command library. The int results are 0 on success and non-zero on failure.
    /// </summary>
    public interface IKubeops
    {
        int serial { get; set; }
        /// <summary>
        /// The method <c>SetLogLevel</c> sets a loglevel <c>logLevel</c> for this object.
        /// </summary>
        /// <param name="logLevel">The log level. </param>
        public void SetLogLevel(string logLevel);
        public void SetLogging();
        public void CleanupAndAddDralavioChannel(string channelname, string logFilePath);
        /// <summary>
        /// The method <c>Version</c> prints the version of the given cluster.
        /// </summary>
        /// <returns>An integer success value</returns>
        public int Version();
        /// <summary>
        /// The method <c>Apply</c> generates the cluster from a yaml file and inserts it in the storage.
        /// </summary>
        /// <param name="parameterFile">The parameter parameterFile of the cluster name.</param>
        /// <returns>An integer success value</returns>
        public int Apply(string parameterFile);
        public string VersionChange(string currentApiVersion, string desiredApiVersion);
        /// <summary>
        /// Returns a new model. Nodes and value sections may be shared with the model passed in.
        /// </summary>
        public DralavioModel setDefaults(DralavioModel currentDralavioModel);
        /// <summary>
        /// The method <c>ChangeRegistry</c> changes the registry of the containerd and kubeadm images.
        /// </summary>
        /// <param name="parameterFile">The values for package file or registry path</param>
        /// <param name="registry">registry location form yaml file</param>
        /// <param name="targetRegistry">target registry for change</param>
        /// <returns>An integer success value</returns>
        public int ChangeRegistry(string parameterFile, string registry, string targetRegistry);
        public void CreateDirectories(string kubeopsroot);
        /// <summary>
        /// The method <c>Drain</c> drains nodes of a cluster.
        /// </summary>
        /// <param name="argument">Can be node names which should be drained.</param>
        /// <returns>An integer success value</returns>
        public int Drain(string argument);
        /// <summary>
        /// The method <c>Uncordon</c> uncordons nodes of an specific cluster.
        /// </summary>
        /// <param name="argument">Can be node names which should be uncordoned.</param>
        /// <returns>An integer success value</returns>
        public int Uncordon(string argument);
        /// <summary>
        /// The method <c>Upgrade</c> upgrades/repairs single or multiple components of a cluster in the storage.
        /// </summary>
        /// <param name="argument">The parameter argument of the cluster name.</param>
        /// <param name="kubernetesVersion">Version of kubernetes to upgrade to.</param>
        /// <returns>An integer success value</returns>
        public int Upgrade(string argument, string kubernetesVersion);
        public string CheckForDralavioYaml(string kubeopsroot);
        /// <summary>
        /// The method <c>Status</c> prints the status of a cluster.
        /// </summary>
        /// <param name="argument">The parameter parameterFile of the cluster name.</param>
        /// <returns>An integer success value</returns>
        public int Status(string argument);
        
        public int checkPodman();
        public int CheckKosiInstallation();
        /// <summary>
        /// Returns 0 when the object exists in the model and 1 otherwise.
        /// </summary>
        public int checkExistance(DralavioModel dralavioModel, string ressource, string upgradeobject);

    }
}
