/*
 * Exercises LimaLib cluster operations in a LimaEnv, which gives a temporary KUBEOPSROOT, a
 * cluster from WithCluster and a podman whose state folder and failing hosts tests set through
 * PODMAN_STATE and PODMAN_FAIL_HOSTS. Results are read from return codes, the log, the cluster's
 * clusterStorage.yaml and the Ansible inventory at ansibleRun/inventory.yaml, which later steps
 * overwrite. PODMAN_FAIL_HOSTS stays set across steps in the process, so each test clears it once
 * the failing step is done. Operations answer 0 on success and 1 or -1 on refusal or partial
 * failure, depending on the method.
 */
using Kubeops.Lima.Lib;

namespace KubeOps.Tests;

public class LimaTests
{
    /// <summary>A node config of cluster "example" with these masters and workers.</summary>
    private static string NodeConfig(string[] masters, params string[] workers) =>
        "apiVersion: lima/nodeconfig/v1alpha1\nclusterName: example\nspec:\n  masters:\n" + Entries(masters) + "  workers:\n" + Entries(workers);

    /// <summary>
    /// Each host becomes one flow-style sequence item with a fixed user and password; the doubled
    /// braces emit literal { and } from the interpolated string.
    /// </summary>
    private static string Entries(string[] hosts) => string.Concat(hosts.Select(host => $"    - {{host: {host}, user: USER, password: secret}}\n"));

    /// <summary>Two masters whose addresses contain, or are contained in, the cluster master's, and a worker.</summary>
    private static readonly string Masters = NodeConfig(["127.0.0.1", "127.0.0.100"], "127.0.0.2");

    /// <summary>Drops the user of the stored node 127.0.0.2 and returns the storage as it was.</summary>
    private static string WithoutWorkerUser(LimaEnv env)
    {
        var path = Path.Combine(env.LimaRoot, "example", "clusterStorage.yaml");
        var storage = env.Storage();
        // Removing the user line leaves the node entry without credentials; callers write the
        // returned text back when they need a working cluster again.
        System.IO.File.WriteAllText(path, storage.Replace($"127.0.0.2:\n      user: {LimaEnv.User}\n", "127.0.0.2:\n"));
        return storage;
    }

    private static string Inventory(LimaEnv env) => System.IO.File.ReadAllText(Path.Combine(env.LimaRoot, "ansibleRun", "inventory.yaml"));

    private static IEnumerable<object> Hosts(LimaEnv env, string group)
    {
        // Parses the inventory as untyped YAML and returns the host names of one group under
        // all.children in the order the file lists them.
        dynamic inventory = new YamlDotNet.Serialization.Deserializer().Deserialize<dynamic>(Inventory(env));
        return ((IDictionary<object, object>)inventory["all"]["children"][group]["hosts"]).Keys;
    }

    [Fact]
    public void CreatesAClusterAndItsNodesAndDeletesOne()
    {
        var env = new LimaEnv();
        // An exited container entry that this run did not create is placed in podman's state
        // folder.
        System.IO.File.WriteAllText(Path.Combine(Environment.GetEnvironmentVariable("PODMAN_STATE")!, "other"), "exited\n");
        var lima = env.WithCluster();
        Assert.Contains("Successfully created the cluster example", env.Log());
        // Only the run's own container is removed.
        Assert.True(System.IO.File.Exists(Path.Combine(Environment.GetEnvironmentVariable("PODMAN_STATE")!, "other")));
        Assert.Contains("127.0.0.10:", env.Storage());

        Environment.SetEnvironmentVariable("PODMAN_FAIL_HOSTS", "127.0.0.12");
        Assert.Equal(0, lima.CreateNodes(env.File("nodes.yaml", NodeConfig(["127.0.0.11"], "127.0.0.12"))));
        Assert.Contains("Node joined successfully: 127.0.0.11", env.Log());
        Assert.Contains("Node failed to join: 127.0.0.12", env.Log());
        Assert.Contains("127.0.0.11:", env.Storage());
        Assert.DoesNotContain("127.0.0.12", env.Storage());

        // No worker joined, so the cluster still has none.
        Environment.SetEnvironmentVariable("PODMAN_FAIL_HOSTS", null);
        Assert.Equal(1, lima.Delete("example", "127.0.0.10"));
        Assert.Equal(0, lima.Delete("example", "127.0.0.11"));
        Assert.Contains("deleteNode:", Inventory(env));
        Assert.DoesNotContain("127.0.0.11", env.Storage());

        // An address whose last label is one character.
        var other = LimaEnv.ClusterConfig.Replace("clusterName: example", "clusterName: other").Replace("127.0.0.10", "127.0.0.1");
        Assert.Equal(0, lima.CreateCluster(env.File("other.yaml", other)));
        Assert.Contains("apiEndpointIP: 127.0.0.1\n", env.Storage("other"));
    }

    [Fact]
    public void ChangesConfigAuditLogAndRuntime()
    {
        var env = new LimaEnv();
        var lima = env.WithCluster();

        Assert.Equal(0, lima.ChangeConfig("example", "rpmServer", "remote"));
        Assert.Contains("rpmServer: remote", env.Storage());

        Assert.Equal(0, lima.ChangeAuditlog("example", true));
        Assert.Contains("auditLogClustermaster:", Inventory(env));
        Assert.Contains("auditLog: true", env.Storage());
        // Turning audit logging on when it is already on returns 1.
        Assert.Equal(1, lima.ChangeAuditlog("example", true));

        Assert.Equal(0, lima.CreateNodes(env.File("masters.yaml", Masters)));
        Assert.Equal(0, lima.ChangeRuntime("example", "crio", 2));
        Assert.Contains("runtimeClustermaster:", Inventory(env));
        Assert.Equal(["127.0.0.1", "127.0.0.100"], Hosts(env, "runtimeMasters"));
        Assert.Contains("newContainerRuntime: crio", System.IO.File.ReadAllText(Path.Combine(env.LimaRoot, "ansible", "vars.yaml")));
        Assert.Contains("containerRuntime: crio", env.Storage());
        // Asking for the runtime already set returns 1, while switching back to containerd returns
        // 0.
        Assert.Equal(1, lima.ChangeRuntime("example", "crio", 1));
        Assert.Equal(0, lima.ChangeRuntime("example", "containerd", 1));
    }

    [Fact]
    public void ListsPullsAndUpgradesPackages()
    {
        var env = new LimaEnv();
        var lima = env.WithCluster();
        // mytools has no version in its folder name, and calico-0.0.5 exists only as a local
        // folder.
        Directory.CreateDirectory(Path.Combine(env.LimaRoot, "packages", "mytools"));
        Directory.CreateDirectory(Path.Combine(env.LimaRoot, "packages", "calico-0.0.5"));

        Assert.Equal(0, lima.GetPackages());
        // The package table marks kubernetes 1.30.1 local, calicomultus 0.0.5 remote and calico
        // onlylocal with an empty version column; mytools is listed even without a version.
        Assert.Matches(@"\| kubernetes +\| 1\.30\.1 +\| local", env.Log());
        Assert.Matches(@"\| calicomultus +\| 0\.0\.5 +\| remote", env.Log());
        Assert.Matches(@"\| calico +\| +\| onlylocal", env.Log());
        Assert.Contains("| mytools", env.Log());
        Assert.Equal(0, lima.GetOverlay());

        // Before the 1.30.2 files are pulled, UpgradeApply returns -1.
        Assert.Equal(-1, lima.UpgradeApply("example", "1.30.2", 1));
        Assert.Contains("Failed to find local files of desired version.", env.Log());
        Assert.Equal(0, lima.PullMaintenance(["kubeops/kubernetes:1.30.2"]));
        Assert.True(System.IO.File.Exists(Path.Combine(env.LimaRoot, "packages", "kubernetes-1.30.2", "imagelist.yaml")));
        // Pulling an unknown package returns -1 rather than throwing.
        Assert.Equal(-1, lima.PullMaintenance(["kubeops/nothere:1.0.0"]));

        var plan = new StringWriter();
        var stdout = Console.Out;
        // UpgradePlan prints to Console, so stdout is swapped for a StringWriter and restored in
        // finally even when the call fails.
        Console.SetOut(plan);
        try
        {
            Assert.Equal(0, lima.UpgradePlan("example"));
        }
        finally
        {
            Console.SetOut(stdout);
        }
        Assert.Contains("1.30.2", plan.ToString());
        // The plan offers the pulled 1.30.2 and not the running 1.30.1.
        Assert.DoesNotContain("1.30.1", plan.ToString());

        Assert.Equal(0, lima.CreateNodes(env.File("masters.yaml", Masters)));
        var storage = WithoutWorkerUser(env);
        // A stored node without a user makes UpgradeApply return -1; the original storage is
        // written back afterwards.
        Assert.Equal(-1, lima.UpgradeApply("example", "1.30.2", 1));
        System.IO.File.WriteAllText(Path.Combine(env.LimaRoot, "example", "clusterStorage.yaml"), storage);
        Environment.SetEnvironmentVariable("PODMAN_FAIL_HOSTS", "127.0.0.100");
        // With one master failing, UpgradeApply returns 1 and the stored version stays 1.30.1.
        Assert.Equal(1, lima.UpgradeApply("example", "1.30.2", 1));
        Assert.Contains("kubernetesVersion: 1.30.1", env.Storage());
        Environment.SetEnvironmentVariable("PODMAN_FAIL_HOSTS", null);
        Assert.Equal(0, lima.UpgradeApply("example", "1.30.2", 1));
        Assert.Contains("upgradeClustermaster:", Inventory(env));
        // Both joined masters are in upgradeMasters once no host fails, and the stored version
        // moves to 1.30.2.
        Assert.Equal(["127.0.0.1", "127.0.0.100"], Hosts(env, "upgradeMasters"));
        Assert.Contains("kubernetesVersion: 1.30.2", env.Storage());
    }

    [Fact]
    public void InstallsAnOverlayNetwork()
    {
        var env = new LimaEnv();
        var lima = env.WithCluster();

        // The overlay package is unpacked under packages/calicomultus-0.0.5, and the stored
        // network plugin becomes calico.
        Assert.Equal(0, lima.InstallOverlay("example", "kubeops/calicomultus:0.0.5", env.File("overlay.yaml", "mtu: 1400\n")));
        Assert.True(System.IO.File.Exists(Path.Combine(env.LimaRoot, "packages", "calicomultus-0.0.5", "default.yaml")));
        Assert.Contains("pluginNetwork: calico", env.Storage());
        Assert.Contains("Successfully installed Overlay Network Package", env.Log());
    }

    [Fact]
    public void RunsTheNodePlaybooks()
    {
        var env = new LimaEnv();
        var lima = env.WithCluster();

        // The two flags pick the playbook: neither gives the update group, the first
        // updateLoadBalancer, the second updatestaticRegistry; a template path also yields
        // haproxy.cfg in the root.
        Assert.Equal(0, lima.Update("example", env.File("haproxy.tmpl", "frontend x\n"), false, false, 1));
        Assert.Contains("updateClustermaster:", Inventory(env));
        Assert.True(System.IO.File.Exists(Path.Combine(env.LimaRoot, "haproxy.cfg")));
        Assert.Equal(0, lima.Update("example", "", true, false, 1));
        Assert.Contains("updateLoadBalancerClustermaster:", Inventory(env));
        Assert.Equal(0, lima.Update("example", "", false, true, 1));
        Assert.Contains("updatestaticRegistry:", Inventory(env));
        Assert.Contains("All nodes updated successfully.", env.Log());
        Environment.SetEnvironmentVariable("PODMAN_FAIL_HOSTS", "127.0.0.10");
        // Update returns -1 when the cluster's node fails.
        Assert.Equal(-1, lima.Update("example", "", false, false, 1));
        Environment.SetEnvironmentVariable("PODMAN_FAIL_HOSTS", null);

        Assert.Equal(0, lima.RenewCerts("example"));
        Assert.Contains("renewCertClusterMaster:", Inventory(env));
        Assert.Equal(0, lima.copyImages("example", 1));
        Assert.Contains("copyLBImage:", Inventory(env));
        Assert.Equal(0, lima.disableLB("example", 1));
        Assert.Contains("disableLB:", Inventory(env));
        // The inventory is rewritten on each run, so disableLB's replaces the one copyImages
        // wrote.
        Assert.DoesNotContain("copyLBImage:", Inventory(env));

        Assert.Equal(0, lima.CreateNodes(env.File("masters.yaml", Masters)));
        WithoutWorkerUser(env);
        // A stored node without a user also makes copyImages return -1.
        Assert.Equal(-1, lima.copyImages("example", 1));
    }

    [Fact]
    public void LogsVersionAndLevel()
    {
        var env = new LimaEnv();
        var lima = new LimaLib();

        Assert.Equal(0, lima.Version());
        // An unknown level is logged instead of throwing, and the level set before it is reported.
        lima.SetLogLevel("debug3");
        lima.SetLogLevel("loud");
        Assert.Contains("KubeOps LIMA v1.7.6_RC1", env.Log());
        Assert.Contains("Set log-level to debug3", env.Log());
        Assert.Contains("Unknown log-level loud", env.Log());
    }

    [Fact]
    public void RefusesUnknownClustersBadConfigsAndAMissingRoot()
    {
        var env = new LimaEnv();
        var lima = new LimaLib();

        // For an unknown cluster ChangeConfig returns 1 and the other operations -1.
        Assert.Equal(1, lima.ChangeConfig("nope", "a", "b"));
        Assert.Equal(-1, lima.ChangeRuntime("nope", "crio", 1));
        Assert.Equal(-1, lima.copyImages("nope", 1));
        Assert.Equal(-1, lima.UpgradePlan("nope"));
        Assert.Equal(-1, lima.InstallOverlay("nope", "kubeops/calicomultus:0.0.5", null));
        Assert.Contains("Cluster nope was not found.", env.Log());

        // Replacing nftables by ufw fails validation; the log names the pointer /spec/firewall and
        // no cluster folder is left behind.
        Assert.Equal(1, lima.CreateCluster(env.File("bad.yaml", LimaEnv.ClusterConfig.Replace("nftables", "ufw"))));
        Assert.Contains("- /spec/firewall", env.Log());
        Assert.False(Directory.Exists(Path.Combine(env.LimaRoot, "example")));

        // Only for root, removing XDG_RUNTIME_DIR leaves podman's auth.json location unknown, and
        // cluster creation fails.
        if (LimaEnv.User == "root")
        {
            Environment.SetEnvironmentVariable("XDG_RUNTIME_DIR", null);
            Assert.NotEqual(0, lima.CreateCluster(env.File("cluster.yaml", LimaEnv.ClusterConfig)));
            Assert.Contains("The Podman auth.json file location could not be found...", env.Log());
        }

        Environment.SetEnvironmentVariable("KUBEOPSROOT", null);
        // Without KUBEOPSROOT the LimaLib constructor throws, so the variable is cleared last.
        var ex = Assert.Throws<Exception>(() => new LimaLib());
        Assert.Equal("Environment variable KUBEOPSROOT not set. Please set it manually.", ex.Message);
    }
}
