/*
 * Sets up a Kosi library instance from the config file under the KubeOps root and forwards package
 * operations to it. The constructor chooses the root, asks the logger to drop console-style
 * observers on the default and kosi channels, reads kosi/config.yaml and passes hub, plugins,
 * housekeeping, proxy and logging settings to SetConfig. Install, Update, Pull and Logout each
 * call the matching library method, store the returned tree in result and return true. Only
 * Install and Update log that tree's Map. A missing or unreadable config file makes the
 * constructor throw, so no manager exists without a loaded configuration.
 */
using KubeOps.Kosi.KosiLib;
using KubeOps.Commons.Interface.Logging;
using KubeOps.Commons.Logging;
using KubeOps.Commons.Interface.Fio;
using YamlDotNet.Serialization;
using Kubeops.DralaVio.Lib.Models.Kosi;

namespace Kubeops.DralaVio.Lib;

public class KosiManager
{
    /// <summary>
    /// Holds the tree from the most recent library call; each operation overwrites it.
    /// </summary>
    private ITree result;
    string KubeOpsRoot;
    string KosiRoot;

    private protected string DispatcherPath;
    private protected string sourceRegistry;
    private protected IKosi kosilib;
    private ILogging Log = ILogging.Instance;

    private const string logChannel = "file";


    /// <summary>
    /// Path of the kubeops plugins
    /// </summary>
    public string pluginroot { get; private set; }

    public KosiManager(string kubeopsroot, ILogging loggingmanager, IDictionary<string, int> loggingDict)
    {
        Log = loggingmanager;
        // A null or empty root falls back to /var/kubeops. The kosi and plugins paths come from
        // whichever root is chosen, e.g. /opt/k gives /opt/k/kosi and /opt/k/plugins.
        if (string.IsNullOrEmpty(kubeopsroot))
        {
            KubeOpsRoot = "/var/kubeops";
        }
        else { KubeOpsRoot = kubeopsroot; }
        KosiRoot = Path.Combine(KubeOpsRoot, "kosi");
        sourceRegistry = "";
        pluginroot = Path.Combine(KubeOpsRoot, "plugins");
        this.kosilib = new KosiLib();
        
        // Asks the logger to remove stdout, stderr, user-output and JSON observers from the
        // default and kosi channels.
        Log.RemoveChannelObserver("default",new DefaultObserverStdout());
        Log.RemoveChannelObserver("kosi", new DefaultObserverStdout());
        Log.RemoveChannelObserver("default", new  DefaultObserverStdout());
        Log.RemoveChannelObserver("default", new DefaultObserverStderr());
        Log.RemoveChannelObserver("default", new DefaultObserverUserOutput());
        Log.RemoveChannelObserver("default", new DefaultObserverJsonStdout());
        Log.RemoveChannelObserver("kosi", new DefaultObserverStdout());
        Log.RemoveChannelObserver("kosi", new DefaultObserverStderr());
        Log.RemoveChannelObserver("kosi", new DefaultObserverUserOutput());
        Log.RemoveChannelObserver("kosi", new DefaultObserverJsonStdout());

        var configPath = Path.Combine(Path.Combine(this.KubeOpsRoot, "kosi"), "config.yaml");
        var deserializer = new DeserializerBuilder().Build();
        ConfigModel model = new ConfigModel();
        // StreamReader throws if config.yaml is missing. The spec section is then read without a
        // null check, so the file must contain it.
        using (StreamReader reader = new StreamReader(configPath))
        {
            model = deserializer.Deserialize<ConfigModel>(reader);
        }
        string hub = model.Spec.Hub;
        string plugins = model.Spec.Plugins;
        bool housekeeping = model.Spec.Housekeeping;
        // Proxy is stored as a string. Null or empty means false. Otherwise Convert.ToBoolean
        // accepts "true" or "false" in any letter case and throws on other text such as "yes".
        bool proxy = !string.IsNullOrEmpty(model.Spec.Proxy) && Convert.ToBoolean(model.Spec.Proxy);        
        
        string logging = model.Spec.Logging;
        IDictionary<string, int> dict = new Dictionary<string, int>();
        // Matching is case-sensitive and covers only the six lowercase names. Any other value,
        // including a missing one or "Info", sets the file channel to Error; for example "debug2"
        // gives Debug2.
        switch (logging)
        {
            case "error":
                dict.Add(logChannel, (int)LoggingLevel.Error);
                break;
            case "warning":
                dict.Add(logChannel, (int)LoggingLevel.Warning);
                break;
            case "info":
                dict.Add(logChannel, (int)LoggingLevel.Info);
                break;
            case "debug1":
                dict.Add(logChannel, (int)LoggingLevel.Debug1);
                break;
            case "debug2":
                dict.Add(logChannel, (int)LoggingLevel.Debug2);
                break;
            case "debug3":
                dict.Add(logChannel, (int)LoggingLevel.Debug3);
                break;
            default:
                dict.Add(logChannel, (int)LoggingLevel.Error);
                break;
        }
        // The level dictionary passed here has one entry, keyed by the file channel.
        kosilib.SetConfig(KubeOpsRoot, hub, housekeeping, dict, plugins, proxy);

    }


    /// <summary>
    /// Exceptions from the library propagate unchanged, and result then still holds the previous
    /// call's tree.
    /// </summary>
    public bool Install(string sourcePath, string[] valuesFiles, bool isLocal, string hub = "kubeops",
                        string? deploymentName = null, string? nameSpace = null, string? sourceRegistry = null,
                        string[]? secretFiles = null, string secretFilesPassword = "")
    {

        Log.Debug1(logChannel, "Calling KosiManager.Install for the " + deploymentName + " package");
        // Without a sourceRegistry argument the field, which is always empty, is passed. The return
        // value is always true; failures surface only as exceptions.
        result = kosilib.Install(sourcePath,
                                 sourceRegistry ?? this.sourceRegistry,
                                 valuesFiles,
                                 secretFiles,
                                 secretFilesPassword,
                                 isLocal,
                                 hub,
                                 deploymentName,
                                 nameSpace);
        Log.Debug2(logChannel, result.Map.ToString());
        return true;
    }


    public bool Update(string sourcePath, string[] valuesFiles, bool isLocal, string hub = "kubeops",
                       string? deploymentName = null, string? nameSpace = null, string? sourceRegistry = null,
                       string[]? secretFiles = null, string secretFilesPassword = "")
    {
        // As with Install, the instance field is passed when there is no sourceRegistry argument,
        // and the result is only logged.
        Log.Debug1(logChannel, "Calling KosiManager.Update for the " + sourcePath + " package");
        result = kosilib.Update(sourcePath, 
                                sourceRegistry ?? this.sourceRegistry, 
                                valuesFiles, 
                                secretFiles, 
                                secretFilesPassword, 
                                isLocal, 
                                hub, 
                                deploymentName, 
                                nameSpace);
        Log.Debug2(logChannel, result.Map.ToString());
        return true;
    }



    /// <summary>
    /// Arguments pass straight through, with hub defaulting to kubeops and retag to true. Unlike
    /// Install and Update, the returned tree is not logged.
    /// </summary>
    public bool Pull(string packageName, string destinationPath, 
        string destinationRegistry, string targetRegistry, 
        string hub = "kubeops", bool retag = true)
    {
        Log.Debug1(logChannel, "Call KosiManager.Pull for the " + packageName + " package");
     result=kosilib.Pull(packageName, destinationPath, destinationRegistry, targetRegistry, hub, retag);
        return true;
    }

    /// <summary>
    /// Takes no arguments and, like the other operations, returns true whenever the library call
    /// returns.
    /// </summary>
    public bool Logout()
    {
        result = kosilib.Logout();
        return true;
    }
}
