using Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV5;

namespace Kubeops.DralaVio.Lib.Interfaces
{
    /// <summary>
    /// Contract for the command library. The int results are 0 on success and non-zero on failure.
    /// </summary>
    public interface IKubeops
    {
        int serial { get; set; }
        public void SetLogLevel(string logLevel);
        public void SetLogging();
        public void CleanupAndAddDralavioChannel(string channelname, string logFilePath);
        public int Version();
        public int Apply(string parameterFile);
        public string VersionChange(string currentApiVersion, string desiredApiVersion);
        /// <summary>
        /// Returns a new model. Nodes and value sections may be shared with the model passed in.
        /// </summary>
        public DralavioModel setDefaults(DralavioModel currentDralavioModel);
        public int ChangeRegistry(string parameterFile, string registry, string targetRegistry);
        public void CreateDirectories(string kubeopsroot);
        public int Drain(string argument);
        public int Uncordon(string argument);
        public int Upgrade(string argument, string kubernetesVersion);
        public string CheckForDralavioYaml(string kubeopsroot);
        public int Status(string argument);
        
        public int checkPodman();
        public int CheckKosiInstallation();
        /// <summary>
        /// Returns 0 when the object exists in the model and 1 otherwise.
        /// </summary>
        public int checkExistance(DralavioModel dralavioModel, string ressource, string upgradeobject);

    }
}
