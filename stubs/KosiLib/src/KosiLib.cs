// Replacement for the outside package-manager library (KubeOps.Kosi.KosiLib) and its package hub,
// with only the members 001 and 003 call. The hub is a local folder: package owner/name:version is
// the gzip tar <hub>/<owner>/<name>_<version>.kosi, holding a package.yaml (name, version,
// install.tasks, update.tasks) and the files its tasks use. Install and Update run those tasks
// through the batch engine's PluginEngine; registries, retagging and proxies are only logged.
using KubeOps.BatchEngine;
using KubeOps.Commons.Fio;
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Interface.Logging;
using KubeOps.Commons.Logging;
using Newtonsoft.Json.Linq;
using File = KubeOps.Commons.Fio.File;

namespace KubeOps.Kosi.KosiLib;

public interface IKosi
{
    void SetConfig(string kubeopsRoot, string hub, bool housekeeping, IDictionary<string, int> logLevels, string plugins, bool proxy);

    ITree Install(string sourcePath, string sourceRegistry, string[] valuesFiles, string[] secretFiles, string secretFilesPassword,
        bool isLocal, string hub, string deploymentName, string nameSpace);

    ITree Update(string sourcePath, string sourceRegistry, string[] valuesFiles, string[] secretFiles, string secretFilesPassword,
        bool isLocal, string hub, string deploymentName, string nameSpace);

    ITree Pull(string packageName, string destinationPath, string destinationRegistry, string targetRegistry, string hub, bool retag);

    ITree Logout();
}

public class KosiLib : IKosi
{
    private const string Channel = "kosi";
    private readonly ILogging log = LoggingManager.Instance;
    private string kosiRoot;
    private string hubFolder;
    private string plugins;
    private bool housekeeping;

    public void SetConfig(string kubeopsRoot, string hub, bool housekeeping, IDictionary<string, int> logLevels, string plugins, bool proxy)
    {
        kosiRoot = Path.Combine(kubeopsRoot, "kosi");
        hubFolder = hub;
        this.plugins = plugins;
        this.housekeeping = housekeeping;
        log.Debug1(Channel, $"hub {hub}, plugins {plugins}, housekeeping {housekeeping}, proxy {proxy}, log levels {string.Join(",", logLevels)}");
    }

    public ITree Pull(string packageName, string destinationPath, string destinationRegistry, string targetRegistry, string hub, bool retag)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(destinationPath))!);
        System.IO.File.Copy(HubPath(packageName), destinationPath, true);
        if (destinationRegistry != null || targetRegistry != null || retag)
        {
            log.Info(Channel, $"No registry here: images of {packageName} are not pushed to {destinationRegistry} nor retagged for {targetRegistry}.");
        }
        return Result("Pulled", $"Pulled package {packageName} successfully.");
    }

    public ITree Install(string sourcePath, string sourceRegistry, string[] valuesFiles, string[] secretFiles, string secretFilesPassword,
        bool isLocal, string hub, string deploymentName, string nameSpace)
    {
        return Run("install", sourcePath, valuesFiles, isLocal, deploymentName, nameSpace);
    }

    public ITree Update(string sourcePath, string sourceRegistry, string[] valuesFiles, string[] secretFiles, string secretFilesPassword,
        bool isLocal, string hub, string deploymentName, string nameSpace)
    {
        return Run("update", sourcePath, valuesFiles, isLocal, deploymentName, nameSpace);
    }

    public ITree Logout()
    {
        System.IO.File.Delete(Path.Combine(kosiRoot, "authentication.yaml"));
        return Result("logout", "Logout successful.");
    }

    /// <summary>
    /// Extracts the package, runs its task list named by step and records the deployment.
    /// </summary>
    private ITree Run(string step, string sourcePath, string[] valuesFiles, bool isLocal, string deploymentName, string nameSpace)
    {
        var workspace = new KubeOps.Commons.Workspace.Workspace(Path.Combine(kosiRoot, "workspace"), housekeeping);
        var folder = workspace.Create(step).Path;
        var currentDirectory = Directory.GetCurrentDirectory();
        try
        {
            new KubeOps.Commons.Archive.Archive().Extract(isLocal ? sourcePath : HubPath(sourcePath), folder);
            IFile package = new File();
            package.Reader.Read(Path.Combine(folder, "package.yaml"));
            var name = deploymentName ?? (string)package.Tree.GetElement("name");

            IFile deployments = new File();
            var deploymentsPath = Path.Combine(kosiRoot, "deployment.yaml");
            if (System.IO.File.Exists(deploymentsPath))
            {
                deployments.Reader.Read(deploymentsPath);
            }
            var recorded = (JObject)deployments.Tree.Map;
            // A named deployment is installed once and then updated; unnamed installs may repeat.
            if (step == "install" && deploymentName != null && recorded.ContainsKey(name))
            {
                throw new Exception($"Deployment {name} already exists.");
            }

            var values = new Tree();
            values.MergeTrees(valuesFiles.Select(f => ((IFile)new File()).Reader.Read(f)).ToList());
            var config = new Tree();
            config.SetElement("runDir", folder);
            config.SetSubTree("_template", package.Tree);
            config.SetSubTree("mergedFioFiles", values);
            if (!string.IsNullOrEmpty(nameSpace))
            {
                config.SetElement("namespace", nameSpace);
            }
            log.Info(Channel, $"{step} {name} from {sourcePath}");
            new PluginEngine(plugins, folder, config).Run(package.Tree.GetSubTree(step));

            recorded[name] = $"{package.Tree.GetElement("name")}:{package.Tree.GetElement("version")}";
            deployments.Writer.Write(deploymentsPath);
        }
        finally
        {
            Directory.SetCurrentDirectory(currentDirectory);
            workspace.Cleanup();
        }
        return Result(step, step == "install" ? "Installation successful." : "Update successful.");
    }

    /// <summary>
    /// The hub file of owner/name:version.
    /// </summary>
    private string HubPath(string packageName)
    {
        var owner = packageName.Split('/')[0];
        var nameAndVersion = packageName[(owner.Length + 1)..].Split(':');
        var path = Path.Combine(hubFolder, owner, $"{nameAndVersion[0]}_{nameAndVersion.ElementAtOrDefault(1)}.kosi");
        if (!System.IO.File.Exists(path))
        {
            throw new Exception($"Package {packageName} not found in hub {hubFolder}.");
        }
        return path;
    }

    private static ITree Result(string key, string message)
    {
        ITree result = new Tree();
        result.SetElement(key, message);
        return result;
    }
}
