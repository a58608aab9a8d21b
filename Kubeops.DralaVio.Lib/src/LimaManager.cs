/*
 * Gives callers one object for cluster operations, which it delegates to the lima library, and for
 * reading or writing a cluster's clusterStorage.yaml. The constructor resolves the KubeOps and
 * lima root directories and creates one LimaLib instance, set to the chosen log level. Every
 * operation method forwards its arguments to that instance and returns its integer result
 * unchanged. The storage methods locate the file at LimaRoot/<ClusterName>/clusterStorage.yaml, so
 * they depend on LimaRoot having been set in the constructor.
 */
using KubeOps.Commons.Interface.Logging;
using Kubeops.Lima.Lib;
using Kubeops.Lima.Lib.Interfaces;
using Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV5;
using Kubeops.DralaVio.Lib;
using KubeOps.Commons.Interface.Fio;
using Kubeops.Lima.Lib.Models.Lima.Storage;
using System.IO;
using YamlDotNet.Serialization;
namespace Kubeops.DralaVio.Lib;

public class LimaManager
{

    private ILogging Log;
    private String KubeOpsRoot;
    private String LimaRoot;
    private protected string sourceRegistry;
    private protected ILima limalib  ;
    private protected string logLevel;
    private const string logChannel = "file";

    /// <summary>
    /// The log level defaults to "Debug3" and is applied to the library before any call is
    /// forwarded.
    /// </summary>
    public LimaManager(ILogging loggingmanager, string logLevel = "Debug3")
    {
        Log = loggingmanager;
        (KubeOpsRoot, LimaRoot) = SetKubeOpsRoot.SetKubeopsroot();
        this.logLevel = logLevel;
        limalib = new LimaLib();
        limalib.SetLogLevel(logLevel);
    }

    public int UpgradeApply(string clusterName, string kubernetesVersion, int parallel = 1)
    {
       return limalib.UpgradeApply(clusterName,kubernetesVersion, parallel);
    }
    public int PullMaintenance(string[] packageName)
    {
       return limalib.PullMaintenance(packageName);
    }
    public int CopyImage(string clusterName,int parallel = 1)
    {
        return limalib.copyImages(clusterName,parallel);
    }
    public int DisableLB(string clusterName,int parallel = 1)
    {
        return limalib.disableLB(clusterName,parallel);
    }

    /// <summary>
    /// The library call receives a fixed 1 as its final argument; callers cannot change it.
    /// </summary>
    public int Update(string clusterName, string templateFile, bool loadbalancer, bool registry)
    {
       return limalib.Update(clusterName, templateFile, loadbalancer,registry,1);
    }

    /// <summary>
    /// Returns null, after logging, when the file is missing or YamlDotNet cannot map it onto
    /// ClusterStorageModel. Otherwise it returns the deserialized model.
    /// </summary>
    public ClusterStorageModel? getClusterStorageModel(DralavioModel dralavioModel)
    {
        string clusterStoragePath = Path.Combine(LimaRoot, dralavioModel.ClusterName, "clusterStorage.yaml");
        var deserializer = new DeserializerBuilder().Build();
        if (!File.Exists(clusterStoragePath))
        {
            Log.Error(logChannel, "clusterStorage.yaml does not exist");
            return null;
        }
        ClusterStorageModel clusterStorageModel = new ClusterStorageModel();
        try
        {
            using (var reader = new StreamReader(clusterStoragePath))
            {
                clusterStorageModel = deserializer.Deserialize<ClusterStorageModel>(reader);
            }
        }
        catch (Exception e)
        {
            Log.Error(logChannel, "Error parsing file " + clusterStoragePath + " - " + e.Message);
            return null;
        }
        return clusterStorageModel;
    }
    /// <summary>
    /// Converts the model into a fio file through Helper and writes it as YAML over the existing
    /// file. It returns 0 whether or not the write succeeded.
    /// </summary>
    public int writeClusterStorageModel(ClusterStorageModel clusterStorageModel, DralavioModel dralavioModel)
    {
        string clusterStoragePath = Path.Combine(LimaRoot, dralavioModel.ClusterName, "clusterStorage.yaml");
        IFile fio = new Helper(Log).ModelToFioFile<ClusterStorageModel>(clusterStorageModel);
        fio.Writer.Write(clusterStoragePath,fio.Tree,"yaml");
        return 0;
    }
    
    
}
