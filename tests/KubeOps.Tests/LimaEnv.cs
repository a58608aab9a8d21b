using KubeOps.Commons.Logging;
using Kubeops.Lima.Lib;

namespace KubeOps.Tests;

/// <summary>
/// A fresh KUBEOPSROOT with a kosi config, a hub folder of packages, the lima package folder of
/// kubernetes 1.30.1, and the stand-ins on PATH; the cluster user is the user running the tests.
/// </summary>
internal class LimaEnv
{
    /// <summary>
    /// File replaces the USER placeholder with this name, so the config's masterUser is whoever
    /// runs the tests.
    /// </summary>
    public static readonly string User = Environment.UserName;
    /// <summary>
    /// Every instance gets its own new root and hub, so no test sees another test's packages or
    /// logs.
    /// </summary>
    public readonly string Root = TestDir.New();
    public readonly string Hub = TestDir.New();
    public string LimaRoot => Path.Combine(Root, "lima");

    public const string ClusterConfig = """
        apiVersion: lima/clusterconfig/v1alpha2
        spec:
          clusterName: example
          masterUser: USER
          masterPassword: secret
          masterHost: 127.0.0.10
          kubernetesVersion: 1.30.1
          registry: registry.example/kubeops
          useInsecureRegistry: false
          ignoreFirewallError: false
          firewall: nftables
          apiEndpoint: 127.0.0.10:6443
          serviceSubnet: 192.168.128.0/17
          podSubnet: 192.168.0.0/17
          debug: false
          logLevel: vvvvv
          systemCpu: 200m
          systemMemory: 200Mi
          sudo: false
          containerRuntime: containerd
          pluginNetwork:
            type: calico
          tmpCopyDir: /tmp
          rpmServer: local
          auditLog: false
          auditLogPath: /var/kubernetes

        """;

    /// <summary>
    /// Lists kubernetes 1.30.1 and 1.30.2 and calicomultus 0.0.5; the constructor puts kubernetes
    /// 1.30.2 and calicomultus 0.0.5 into the hub.
    /// </summary>
    public const string RemoteList = """
        packages:
          - {name: kubernetes, version: 1.30.1, packageName: "kubeops/kubernetes:1.30.1", type: upgrade}
          - {name: kubernetes, version: 1.30.2, packageName: "kubeops/kubernetes:1.30.2", type: upgrade}
          - {name: calicomultus, version: 0.0.5, packageName: "kubeops/calicomultus:0.0.5", type: cni}

        """;

    /// <summary>
    /// Written into the local kubernetes-1.30.1 folder and also packed into the kubernetes 1.30.2
    /// package.
    /// </summary>
    public const string ImageList = """
        apiversion: lima/imagelist/v1
        image:
          - {image: registry.example/calico/node, tag: v3.21.4}
          - {image: registry.example/calico/cni, tag: v3.21.4}
          - {image: registry.example/kube-proxy, tag: v1.30.2}

        """;

    public LimaEnv()
    {
        Environment.SetEnvironmentVariable("KUBEOPSROOT", Root);
        Environment.SetEnvironmentVariable("LIMAROOT", LimaRoot);
        Environment.SetEnvironmentVariable("PODMAN_STATE", TestDir.New());
        // Setting the value to null removes the variable, so a list of failing hosts left by an
        // earlier test does not carry over.
        Environment.SetEnvironmentVariable("PODMAN_FAIL_HOSTS", null);
        Environment.SetEnvironmentVariable("KUBECTL_STATE", TestDir.New());
        // Only the path is set; the helm.txt file itself is not created here.
        Environment.SetEnvironmentVariable("HELM_RECORD", Path.Combine(TestDir.New(), "helm.txt"));
        Stubs.OnPath();
        if (User != "root")
        {
            // ContainerManager needs podman's run folder of a user other than root.
            Directory.CreateDirectory($"/tmp/podman-run-{Environment.GetEnvironmentVariable("UID") ?? RunId()}/containers");
        }
        else if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("XDG_RUNTIME_DIR")))
        {
            // What a login session of root sets; ContainerManager mounts its containers folder.
            Environment.SetEnvironmentVariable("XDG_RUNTIME_DIR", "/run/user/0");
        }
        var plugins = Path.Combine(Root, "plugins");
        // The plugins folder sits under the root, and the kosi config below names it.
        Directory.Move(EngineTests.PluginFolder(TestDir.Built(Path.Combine("stubs", "Cmd"), "cmd.dll")), plugins);
        Directory.CreateDirectory(Path.Combine(Root, "kosi"));
        System.IO.File.WriteAllText(Path.Combine(Root, "kosi", "config.yaml"),
            $"apiversion: kubeops/kosi/config/v1\nspec:\n  hub: {Hub}\n  plugins: {plugins}\n  workspace: /tmp\n  logging: info\n  housekeeping: true\n  proxy: 'false'\n");
        Directory.CreateDirectory(Path.Combine(LimaRoot, "packages", "kubernetes-1.30.1"));
        System.IO.File.WriteAllText(Path.Combine(LimaRoot, "packages", "kubernetes-1.30.1", "imagelist.yaml"), ImageList);

        // {0} is the subfolder and {1} the file; for remotelist, {0} is empty, so remote.yaml
        // lands directly in packages, while kubernetes 1.30.2 gets
        // packages/kubernetes-1.30.2/imagelist.yaml. Cmd wraps the command in single quotes, which
        // is why the paths use double quotes.
        const string copy = "mkdir -p \"$KUBEOPSROOT/lima/packages/{0}\" && cp {1} \"$KUBEOPSROOT/lima/packages/{0}\"";
        Package("kubeops", "remotelist", "1.7.0", Cmd(string.Format(copy, "", "remote.yaml")), ("remote.yaml", RemoteList));
        // "[]" is an empty task list, so installing this package runs nothing.
        Package("kubeops", "lima-images", "1.7.0", "[]");
        Package("kubeops", "calicomultus", "0.0.5", "[]", ("default.yaml", "apiVersion: kubeops/calico/v1\nmtu: 1440\n"));
        Package("kubeops", "kubernetes", "1.30.2", Cmd(string.Format(copy, "kubernetes-1.30.2", "imagelist.yaml")), ("imagelist.yaml", ImageList));
    }

    /// <summary>
    /// Runs "id -u" and reads its output; only used when UID is not set.
    /// </summary>
    private static string RunId() => System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("id", "-u") { RedirectStandardOutput = true })!.StandardOutput.ReadToEnd().Trim();

    /// <summary>A task list of one cmd task, in block style: the Fio reader quotes "}}".</summary>
    public static string Cmd(string command) => $"\n    - cmd:\n        command: '{command}'";

    /// <summary>Puts owner/name:version into the hub, with its install and update task lists.</summary>
    public void Package(string owner, string name, string version, string install, params (string name, string text)[] files)
    {
        // Uses the same task list for both install and update.
        Package(owner, name, version, install, install, files);
    }

    public void Package(string owner, string name, string version, string install, string update, params (string name, string text)[] files)
    {
        // package.yaml comes first, followed by the extra files.
        var dir = TestDir.With([("package.yaml", $"name: {name}\nversion: {version}\ninstall:\n  tasks: {install}\nupdate:\n  tasks: {update}\n"), .. files]);
        PackageFolder(owner, name, version, dir);
    }

    /// <summary>Puts the files of a folder into the hub as owner/name:version.</summary>
    public void PackageFolder(string owner, string name, string version, string dir)
    {
        Directory.CreateDirectory(Path.Combine(Hub, owner));
        // Keys are the file names inside the archive and values their full paths; GetFiles does
        // not recurse, so files in subfolders are left out.
        new KubeOps.Commons.Archive.Archive().Compress(
            Directory.GetFiles(dir).ToDictionary(Path.GetFileName, f => f), Path.Combine(Hub, owner, $"{name}_{version}.kosi"));
    }

    /// <summary>Writes a file into the root and returns its path.</summary>
    public string File(string name, string text)
    {
        var path = Path.Combine(Root, name);
        System.IO.File.WriteAllText(path, text.Replace("USER", User));
        return path;
    }

    /// <summary>Everything the lima channels logged so far.</summary>
    public string Log() => string.Concat(Directory.GetFiles(Root, "lima_log_*.txt").Select(System.IO.File.ReadAllText));

    /// <summary>
    /// ReadAllText throws if the named cluster has no clusterStorage.yaml yet.
    /// </summary>
    public string Storage(string cluster = "example") => System.IO.File.ReadAllText(Path.Combine(LimaRoot, cluster, "clusterStorage.yaml"));

    /// <summary>A LimaLib with a created cluster "example" (calico, one master 127.0.0.10).</summary>
    public LimaLib WithCluster()
    {
        var lima = new LimaLib();
        // Fails the test unless CreateCluster returns 0.
        Assert.Equal(0, lima.CreateCluster(File("cluster.yaml", ClusterConfig)));
        return lima;
    }
}
