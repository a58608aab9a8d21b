/*
 * Drives KubeOpsLib end to end in a prepared root. It applies cluster descriptions of several
 * apiVersions, changes the registry, drains, uncordons and upgrades nodes, zones or the cluster,
 * and prints status and version. Results are checked through return codes, the newest state file,
 * kosi's deployment record, the lima inventory and log, and two files named by environment
 * variables: KUBECTL_STATE's nodes list and HELM_RECORD's recorded helm commands. Most tests start
 * from StateFile, the state an apply of State leaves, so they need no apply of their own.
 */
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Interface.Logging;
using Kubeops.DralaVio.Lib;
using Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV5;

namespace KubeOps.Tests;

/// <summary>
/// LimaEnv with what KubeOpsLib needs: a kosi login, the platform's packages in the hub, the
/// kubernetes versions on offer, and a stand-in cluster of master1 (127.0.0.1) and worker1.
/// </summary>
internal class DralavioEnv : LimaEnv
{
    /// <summary>
    /// USER is replaced by the environment's user in StateFile. The blank line before the closing
    /// quotes makes the text end in a newline, so text appended to State, as in the v3 and
    /// masters-only cases, starts on a line of its own.
    /// </summary>
    public const string State = """
        apiVersion: kubeops/dralavio/alpha/v5
        imagePullRegistry: registry.example/kubeops
        localRegistry: false
        clusterName: example
        clusterUser: USER
        kubernetesVersion: 1.30.1
        masterIP: 127.0.0.1
        zones:
          - name: zone1
            nodes:
              master:
                - name: master1
                  ipAdress: 127.0.0.1
                  user: USER
                  kubeversion: 1.30.1
                  status: active
              worker:
                - name: worker1
                  ipAdress: 127.0.0.2
                  user: USER
                  kubeversion: 1.30.1
                  status: active
        rook-ceph: true
        harbor: false
        rookValues:
          cluster:
            spec:
              dataDirHostPath: /var/lib/rook

        """;

    public DralavioEnv()
    {
        // KosiLib's Logout deletes this same authentication.yaml.
        System.IO.File.WriteAllText(Path.Combine(Root, "kosi", "authentication.yaml"), "token: stand-in\n");
        // What creating the cluster left in the lima root.
        System.IO.File.WriteAllText(Path.Combine(LimaRoot, "packages", "remote.yaml"), RemoteList);
        System.IO.File.WriteAllText(Path.Combine(LimaRoot, "values.yaml"), "podSubnet: 192.168.0.0/17\npluginNetwork: calico\n");
        System.IO.File.WriteAllText(Path.Combine(LimaRoot, "images"), "node:v3.21.4\ncni:v3.21.4\n");
        // One line per node: name, IP, version, a schedulable flag, then the zone. The zone column
        // is "-" until an apply fills in zone1, and drain and uncordon flip the flag between true
        // and false.
        System.IO.File.WriteAllText(Path.Combine(Environment.GetEnvironmentVariable("KUBECTL_STATE")!, "nodes"),
            "master1 127.0.0.1 v1.30.1 true -\nworker1 127.0.0.2 v1.30.1 true -\n");

        // The rook-ceph package below runs a helm task, so the helm plugin must be in the root's
        // plugins folder.
        System.IO.File.Copy(TestDir.Built("Helm", "helm.dll"), Path.Combine(Root, "plugins", "helm.dll"));
        var plugins = TestDir.New();
        System.IO.File.Copy(TestDir.Built("PluginIf", "PluginIf.dll"), Path.Combine(plugins, "PluginIf.dll"));
        // After an apply this package's PluginIf.dll is found in the root's plugins folder, which
        // AppliesV5V1AndV3Files checks.
        PackageFolder("kosi", "enterprise-plugins", "1.7.1", plugins);
        // string.Format turns "{{{{" into "{{", so for setup the task prints 'setting up {{
        // values.clusterName }}'. The placeholder is left for the batch engine's templating.
        const string print = "\n    - tasklist:\n        tasks:\n          - print:\n              message: '{0} {{{{ values.clusterName }}}}'";
        Package("kubeops", "setup", "1.7.9_RC0", string.Format(print, "setting up"));
        Package("kubeops", "clustercreate", "1.7.9_RC0", string.Format(print, "creating"));
        // The helm install of this package is what HELM_RECORD's first line shows after
        // ChangeRegistry: "install rook-ceph --namespace rook-ceph" followed by the path of the
        // tgz.
        Package("kubeops", "rook-ceph", "1.7.9_RC0",
            "\n    - helm:\n        command: install\n        tgz: rook-ceph-1.15.0.tgz\n        deploymentName: rook-ceph\n        namespace: rook-ceph");
    }

    /// <summary>Writes the state file that an apply of State, or of the given description, leaves.</summary>
    public void StateFile(string state = State)
    {
        // setDefaults fills the fields an apply would add before the state is written. The fixed
        // timestamped name makes it the state file that NewestState finds.
        var model = new YamlDotNet.Serialization.DeserializerBuilder().Build().Deserialize<DralavioModel>(state.Replace("USER", User));
        var filled = new KubeOpsLib(LoggingLevel.Info).setDefaults(model);
        File("dralavio_2026_01_01_00_00_00.yaml", new YamlDotNet.Serialization.SerializerBuilder().Build().Serialize(filled));
    }

    public string[] Nodes() => System.IO.File.ReadAllLines(Path.Combine(Environment.GetEnvironmentVariable("KUBECTL_STATE")!, "nodes"));

    /// <summary>
    /// CheckForDralavioYaml picks the state file with the latest timestamp in its name, as
    /// FillsDefaultsAndFindsFilesAndObjects shows. It gives null when there is none.
    /// </summary>
    public string NewestState() => System.IO.File.ReadAllText(new KubeOpsLib(LoggingLevel.Info).CheckForDralavioYaml(Root));

    /// <summary>
    /// All dralavio log files are joined, so a check finds a line whichever run wrote it.
    /// </summary>
    public string DralavioLog() => string.Concat(Directory.GetFiles(Root, "dralavio_log_*.txt").Select(System.IO.File.ReadAllText));

    /// <summary>What a call writes to standard output.</summary>
    public static string Output(System.Action call)
    {
        var output = new StringWriter();
        var stdout = Console.Out;
        Console.SetOut(output);
        try
        {
            call();
        }
        finally
        {
            // Restored in finally, so a failing Assert inside the call does not leave the console
            // redirected for later tests.
            Console.SetOut(stdout);
        }
        return output.ToString();
    }
}

public class DralavioTests
{
    [Fact]
    public void AppliesV5V1AndV3Files()
    {
        var env = new DralavioEnv();
        var lib = new KubeOpsLib(LoggingLevel.Info);

        Assert.Equal(0, lib.Apply(env.File("cluster.yaml", DralavioEnv.State)));
        Assert.Contains("apiVersion: kubeops/dralavio/alpha/v5", env.NewestState());
        Assert.True(System.IO.File.Exists(Path.Combine(env.Root, "plugins", "PluginIf.dll")));
        Assert.True(System.IO.File.Exists(Path.Combine(env.LimaRoot, "auditLog", "policy.yaml")));
        // Kosi records each deployment as "name: name:version", one line per package installed by
        // the apply.
        var deployments = System.IO.File.ReadAllText(Path.Combine(env.Root, "kosi", "deployment.yaml"));
        Assert.Contains("setup: setup:1.7.9_RC0", deployments);
        Assert.Contains("clustercreate: clustercreate:1.7.9_RC0", deployments);
        // The apply wrote the zone of each node into the last column, where it was "-" before.
        Assert.Equal(["master1 127.0.0.1 v1.30.1 true zone1", "worker1 127.0.0.2 v1.30.1 true zone1"], env.Nodes());

        // A v1 file without harborValues, with headlamp's values; a v3 file with rook's values.
        var v1 = DralavioEnv.State.Replace("alpha/v5", "alpha/v1").Replace("rookValues:\n  cluster:\n    spec:\n      dataDirHostPath: /var/lib/rook\n",
            "headlampValues:\n  service:\n    nodePort: 30007\n");
        Assert.Equal(0, lib.Apply(env.File("v1.yaml", v1)));
        Assert.Contains("nodePort: 30007", env.NewestState());
        // State file names go down to the second. The pause gives the v3 apply a later name than
        // the v1 apply, so NewestState reads the v3 result.
        Thread.Sleep(1000);
        Assert.Equal(0, lib.Apply(env.File("v3.yaml", DralavioEnv.State.Replace("alpha/v5", "alpha/v3") + "certmanValues:\n  secretName: tls-secret\n")));
        Assert.Contains("dataDirHostPath: /var/lib/rook", env.NewestState());
        Assert.Contains("secretName: tls-secret", env.NewestState());
    }

    [Fact]
    public void ChangesTheRegistry()
    {
        var env = new DralavioEnv();
        Directory.CreateDirectory(Path.Combine(env.LimaRoot, "example"));
        // The lima storage sits under a folder named after clusterName ("example"), with USER
        // replaced by File like the other written files.
        System.IO.File.Copy(env.File("storage.yaml", "apiVersion: lima/storage/v1alpha2\nconfig:\n  clusterMaster: 127.0.0.1\n  masterUser: USER\n  registry: registry.example/kubeops\n  pluginNetwork: calico\n  masterIPs: [127.0.0.1]\nnodes:\n  masters:\n    127.0.0.1:\n      user: USER\n  workers:\n    127.0.0.2:\n      user: USER\n"),
            Path.Combine(env.LimaRoot, "example", "clusterStorage.yaml"));

        // The new registry is given with its scheme and again without it. Success means every node
        // was updated and rook-ceph was reinstalled through helm.
        Assert.Equal(0, new KubeOpsLib(LoggingLevel.Info).ChangeRegistry(env.File("cluster.yaml", DralavioEnv.State), "http://127.0.0.1:30002/kubeops", "localhost:30002/kubeops"));
        Assert.Contains("All nodes updated successfully.", env.Log());
        Assert.Matches("^install rook-ceph --namespace rook-ceph .*/rook-ceph-1.15.0.tgz$", System.IO.File.ReadAllLines(Environment.GetEnvironmentVariable("HELM_RECORD")!)[0]);
    }

    [Fact]
    public void DrainsAndUncordonsClusterZoneAndNode()
    {
        var env = new DralavioEnv();
        env.StateFile();
        var lib = new KubeOpsLib(LoggingLevel.Info);

        // Draining worker1 clears its schedulable flag in the nodes list and marks it drained in
        // the newest state file.
        Assert.Equal(0, lib.Drain("node/worker1"));
        Assert.Equal("worker1 127.0.0.2 v1.30.1 false -", env.Nodes()[1]);
        Assert.Contains("status: drained", env.NewestState());
        Assert.Equal(0, lib.Uncordon("zone/zone1"));
        Assert.All(env.Nodes(), node => Assert.Contains(" true ", node));
        Assert.Equal(0, lib.Drain("cluster/example"));
        Assert.All(env.Nodes(), node => Assert.Contains(" false ", node));
        Assert.Equal(0, lib.Uncordon("cluster/example"));

        // Environment variables are process-wide, so the failure switch is cleared in finally to
        // keep later drains in this and other tests working.
        Environment.SetEnvironmentVariable("KUBECTL_FAIL_DRAIN", "worker1");
        try
        {
            Assert.NotEqual(0, lib.Drain("zone/zone1"));
        }
        finally
        {
            Environment.SetEnvironmentVariable("KUBECTL_FAIL_DRAIN", null);
        }
        // Both an unknown node and a "node" target with no name give 1.
        Assert.Equal(1, lib.Drain("node/nothere"));
        Assert.Equal(1, lib.Uncordon("node"));
    }

    [Fact]
    public void UpgradesANodeAndTheCluster()
    {
        var env = new DralavioEnv();
        env.StateFile();
        var lib = new KubeOpsLib(LoggingLevel.Info);

        Assert.Equal(0, lib.Upgrade("node/worker1", "1.30.2"));
        // Only worker1 is upgraded; the cluster master keeps its version.
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(env.DralavioLog(), "Upgrade to version v1.30.2"));
        Assert.Contains("upgradeWorkers:", System.IO.File.ReadAllText(Path.Combine(env.LimaRoot, "ansibleRun", "inventory.yaml")));

        Assert.Equal(0, lib.Upgrade("cluster/example", "1.30.2"));
        Assert.DoesNotContain("kubeversion: 1.30.1", env.NewestState());
        Assert.Equal(1, lib.Upgrade("node/nothere", "1.30.2"));

        // A zone of masters only.
        env = new DralavioEnv();
        // State cut at the worker section keeps a zone with master1 only. The rook-ceph and harbor
        // lines lost by the cut are appended again.
        env.StateFile(DralavioEnv.State[..DralavioEnv.State.IndexOf("      worker:")] + "rook-ceph: true\nharbor: false\n");
        Assert.Equal(0, new KubeOpsLib(LoggingLevel.Info).Upgrade("cluster/example", "1.30.2"));
        Assert.DoesNotContain("kubeversion: 1.30.1", env.NewestState());
    }

    [Fact]
    public void ShowsStatusAndVersion()
    {
        var env = new DralavioEnv();
        env.StateFile();
        // A recorded helm install of rook-ceph 1.15.0, against which the status output's
        // rook-cephfs line is then checked.
        System.IO.File.WriteAllText(Environment.GetEnvironmentVariable("HELM_RECORD")!, "install rook-ceph --namespace rook-ceph /p/rook-ceph-1.15.0.tgz\n");
        // Debug3 is the most detailed level this file uses.
        var lib = new KubeOpsLib(LoggingLevel.Debug3);

        var status = DralavioEnv.Output(() => Assert.Equal(0, lib.Status("cluster/example")));
        Assert.Matches(@"Node1: master1 +v1\.30\.1 +Ready", status);
        Assert.Matches(@"rook-cephfs +1\.15\.0", status);
        // A cluster name other than the state's clusterName gives 1.
        Assert.Equal(1, lib.Status("cluster/other"));

        Assert.Matches(@"^KubeOps DralaVio \d", DralavioEnv.Output(() => Assert.Equal(0, lib.Version())));
    }

    [Fact]
    public void FillsDefaultsAndFindsFilesAndObjects()
    {
        var env = new DralavioEnv();
        // With LIMAROOT unset, setDefaults places the lima root under the environment's root, as
        // the assert below checks.
        Environment.SetEnvironmentVariable("LIMAROOT", null);
        var lib = new KubeOpsLib(LoggingLevel.Info);
        var model = new YamlDotNet.Serialization.DeserializerBuilder().Build().Deserialize<DralavioModel>(DralavioEnv.State);

        var filled = lib.setDefaults(model);
        Assert.Equal("calico", filled.PluginNetwork);
        Assert.Equal(Path.Combine(env.Root, "lima"), filled.LimaRoot);
        Assert.Equal("200m", filled.Zones[0].Nodes.Master[0].systemCPU);
        Assert.Equal("harbor", filled.HarborValues.Namespace);
        // VersionChange replaces only the last segment of the apiVersion: alpha/v1 with "v3" gives
        // alpha/v3.
        Assert.Equal("kubeops/dralavio/alpha/v3", lib.VersionChange("kubeops/dralavio/alpha/v1", "v3"));
        Assert.Equal(0, lib.checkExistance(filled, "zone", "zone1"));
        Assert.Equal(0, lib.checkExistance(filled, "node", "worker1"));
        Assert.Equal(1, lib.checkExistance(filled, "node", "worker9"));

        var other = TestDir.New();
        lib.CreateDirectories(other);
        Assert.True(Directory.Exists(Path.Combine(other, "kosi")) && Directory.Exists(Path.Combine(other, "plugins")));
        Assert.Null(lib.CheckForDralavioYaml(other));
        // Two state files whose names differ only in the timestamp; the later one must be
        // returned.
        System.IO.File.WriteAllText(Path.Combine(other, "dralavio_2026_01_01_00_00_00.yaml"), "");
        System.IO.File.WriteAllText(Path.Combine(other, "dralavio_2026_02_01_00_00_00.yaml"), "");
        Assert.EndsWith("dralavio_2026_02_01_00_00_00.yaml", lib.CheckForDralavioYaml(other));
    }

    [Fact]
    public void VerifiesAUserValuesFile()
    {
        IFile file = new KubeOps.Commons.Fio.File();
        file.Reader.Read(System.Text.Encoding.UTF8.GetBytes(UserValues));
        var verify = new Kubeops.DralaVio.Lib.Verify.Verify();
        var log = new KubeOps.Commons.Logging.LoggingManager();
        var errors = new LogRecorder();
        // Verify's errors go to the default channel, where LogRecorder collects them so the
        // assertion can search them.
        log.AddChannelObserver(ILogging.channelDefault, errors);

        Assert.True(verify.VerifyYaml(file.Tree, log));
        ((Newtonsoft.Json.Linq.JObject)file.Tree.Map).Remove("clusterName");
        file.Tree.SetElement("harbor", "yes");
        Assert.False(verify.VerifyYaml(file.Tree, log));
        Assert.Contains(errors.Take(), e => e.Contains("clusterName"));

        // The zoned layout lists its nodes under zones only.
        file.Reader.Read(System.Text.Encoding.UTF8.GetBytes("apiVersion: kubeops/dralavio/alpha/v1\n" + UserValues.Replace("controlPlaneList: [127.0.0.1]\nworkerList: [127.0.0.2]\n",
            "zones:\n  - name: zone1\n    nodes:\n      master:\n        - {name: master1, ipAdress: 127.0.0.1, kubeversion: 1.30.1, status: active}\n      worker:\n        - {name: worker1, ipAdress: 127.0.0.2, kubeversion: 1.30.1, status: active}\n")));
        Assert.True(verify.VerifyYaml(file.Tree, log), string.Join("\n", errors.Take()));
    }

    [Fact]
    public void RefusesUnknownApiVersionsAndMissingFiles()
    {
        var env = new DralavioEnv();
        var lib = new KubeOpsLib(LoggingLevel.Info);

        // An unknown apiVersion gives -1 and a log line, while a file that does not exist gives 1.
        Assert.Equal(-1, lib.Apply(env.File("v9.yaml", DralavioEnv.State.Replace("alpha/v5", "alpha/v9"))));
        Assert.Contains("has an invalid apiVersion: kubeops/dralavio/alpha/v9", env.DralavioLog());
        Assert.Equal(1, lib.Apply(Path.Combine(env.Root, "nothere.yaml")));
        // This environment never got a state file, so there is nothing to drain and the call gives
        // 1.
        Assert.Equal(1, lib.Drain("node/worker1"));
    }

    /// <summary>
    /// The flat layout, without apiVersion, that passes VerifyYaml as it stands. The zoned case
    /// swaps its two node lists for zones.
    /// </summary>
    private const string UserValues = """
        kubeOpsUser: admin
        kubeOpsUserPassword: secret
        kubeOpsUserMail: admin@example.org
        imagePullRegistry: registry.example/kubeops
        localRegistry: false
        clusterName: example
        clusterUser: root
        kubernetesVersion: 1.30.1
        masterIP: 127.0.0.1
        firewall: nftables
        pluginNetwork: calico
        containerRuntime: containerd
        controlPlaneList: [127.0.0.1]
        workerList: [127.0.0.2]
        rook-ceph: false
        harbor: false
        opensearch: false
        opensearch-dashboards: false
        logstash: false
        filebeat: false
        prometheus: false
        opa: false
        headlamp: false
        certman: false
        ingress: false
        rookValues:
          cluster: {}
        postgrespass: secret
        postgres:
          resources:
            requests:
              storage: 2Gi
        redispass: secret
        redis:
          resources:
            requests:
              storage: 2Gi
        harborValues:
          harborpass: secret
          externalURL: https://harbor.example
          nodePort: 30002
          harborPersistence:
            persistentVolumeClaim:
              registry:
                size: 40Gi
              chartmuseum:
                size: 5Gi
              jobservice:
                jobLog:
                  size: 1Gi
                scanDataExports:
                  size: 1Gi
                  storageClass: rook-cephfs
              database:
                size: 1Gi
              redis:
                size: 1Gi
              trivy:
                size: 5Gi
        logstashValues:
          volumeClaimTemplate:
            resources:
              requests:
                storage: 1Gi
        prometheusValues:
          prometheusResources:
            nodePort: 32090
        headlampValues:
          service:
            nodePort: 30007

        """;
}
