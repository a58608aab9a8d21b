/*
 * Upgrades the Kubernetes version of a whole cluster, one named zone or one named node by
 * rewriting version fields in a shared DralavioModel and reapplying that model through
 * Apply.ApplyConfig. The constructor first sets cluster creation, registry update and every add-on
 * flag in the model to false, so later ApplyConfig runs see them switched off. Each public method
 * checks that zones exist and sets Kubeversion on the matching masters and workers. It also
 * updates the model-wide KubernetesVersion when a matched master's IpAdress equals MasterIp. It
 * then reapplies the model and returns ApplyConfig's code, where 0 means success.
 */
using KubeOps.Commons.Interface.Logging;
using Kubeops.DralaVio.Lib;
using Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV5;

namespace Kubeops.DralaVio.Lib;

public class Upgrade
{
    private Kubeops.DralaVio.Lib.Helper helper;
    private Kubeops.DralaVio.Lib.KubernetesManager kubernetesManager;
    private string kubeopsroot;
    private string dralavioYamlPath;
    private DralavioModel dralavioModel;
    /// <summary>
    /// Defaults to ILogging.Instance, but the constructor always replaces it with the logger passed
    /// in.
    /// </summary>
    ILogging? Log = ILogging.Instance;
    /// <summary>
    /// Every message goes to this channel, and the constructor attaches a CustomObserverUserOutput
    /// to it.
    /// </summary>
    private string channelName = "console";
    /// <summary>
    /// Used only as Zone's starting result, so Zone returns -1 when no zone name matches.
    /// </summary>
    private int result = -1;

    /// <summary>
    /// Mutates the caller's model in place, and the disabled flags stay set for every upgrade made
    /// through this instance.
    /// </summary>
    public Upgrade(ILogging Log, string dralavioYamlPath, string kubeopsroot, DralavioModel dralavioModel)
    {
        this.Log = Log;
        helper = new Kubeops.DralaVio.Lib.Helper(Log);
        kubernetesManager = new Kubeops.DralaVio.Lib.KubernetesManager(Log);
        this.dralavioYamlPath = dralavioYamlPath;
        this.dralavioModel = dralavioModel;
        this.kubeopsroot = kubeopsroot;
        // The null-forgiving operator only silences the compiler; a null model still throws here.
        this.dralavioModel!.createCluster = "false";
        dralavioModel.UpdateRegistry = "false";
        dralavioModel.RookCeph = false;
        dralavioModel.Harbor = false;
        dralavioModel.Opensearch = false;
        dralavioModel.OpensearchDashboards = false;
        dralavioModel.Logstash = false;
        dralavioModel.Filebeat = false;
        dralavioModel.Prometheus = false;
        dralavioModel.Opa = false;
        dralavioModel.KubeOpsDashboard = false;
        dralavioModel.Certman = false;
        dralavioModel.Ingress = false;
        dralavioModel.Keycloak = false;
        dralavioModel.Velero = false;
        Log.AddChannelObserver(channelName, new CustomObserverUserOutput());
        
    }

    /// <summary>
    /// Applies the version to every node of every zone, then runs a single ApplyConfig over the
    /// whole model.
    /// </summary>
    public int Cluster(string name, string kubernetesVersion)
    {
        Log.Info(channelName, $"upgrading cluster/{name} to K8s {kubernetesVersion} .........");
        // Maps the "file" key to the Debug3 level and is handed to ApplyConfig; Zone and Node
        // build the same map.
        IDictionary<string, int> valueLayerPosDict = new Dictionary<string, int>
        {
            { "file", (int)LoggingLevel.Debug3 }
        };
        // Set unconditionally, so the MasterIp match below assigns the same value again.
        dralavioModel.KubernetesVersion = kubernetesVersion;
        Log.Debug3(channelName, "foreach zones");
        // Without zones nothing is changed or applied, and the caller gets -1.
        if (dralavioModel.Zones == null)
        {
            Log.Error(channelName, "zones missing! please add zones");
            return -1;
        }
        foreach (var zone in dralavioModel.Zones!)
        {
            if (zone.Nodes.Worker != null)
            {
                foreach (var worker in zone.Nodes.Worker!)
                {
                    worker.Kubeversion = kubernetesVersion;
                }
            }
            if (zone.Nodes.Master != null)
            {
                foreach (var master in zone.Nodes.Master!)
                {
                    master.Kubeversion = kubernetesVersion;
                    // if first master is master1, also first initialized master
                    if (master.IpAdress.Equals(dralavioModel.MasterIp))
                    {
                        dralavioModel.KubernetesVersion = kubernetesVersion;
                    }
                }
            }
        }

        // Any nonzero code is logged as failed and passed back unchanged.
        var result = new Apply(dralavioModel, Log).ApplyConfig( dralavioModel,valueLayerPosDict);
        if (result != 0)
        {
            Log.Info(channelName, $"upgrading cluster/{name} to K8s {kubernetesVersion} .........failed");
            return result;
        }
        Log.Info(channelName, "upgrade complete");
        return result;
    }

    /// <summary>
    /// Zone names are compared with string Equals, which is case-sensitive. Each zone with a
    /// matching name gets its own ApplyConfig run, and the first failing run ends the method.
    /// </summary>
    public int Zone(string name, string kubernetesVersion)
    {
        IDictionary<string, int> valueLayerPosDict = new Dictionary<string, int>
        {
            { "file", (int)LoggingLevel.Debug3 }
        };
        // Example: zones "a" and "b" with name "c" leave this at -1, yet "upgrade complete" is
        // still logged.
        var zoneResult = result;
        if (dralavioModel.Zones == null)
        {
            Log.Error(channelName, "zones missing! please add zones");
            return -1;
        }
        foreach (var zone in dralavioModel.Zones!)
        {
            if (zone.Name.Equals(name))
            {
                if (zone.Nodes.Worker != null)
                {
                    foreach (var worker in zone.Nodes.Worker!)
                    {
                        worker.Kubeversion = kubernetesVersion;
                        Log.Info(channelName, $"upgrading zone/{name} {worker.Name} to K8s {kubernetesVersion} .........");
                    }
                }
                
                if (zone.Nodes.Master != null)
                {
                    foreach (var master in zone.Nodes.Master!)
                    {
                        master.Kubeversion = kubernetesVersion;
                        Log.Info(channelName, $"upgrading zone/{name} {master.Name} to K8s {kubernetesVersion} .........");
                        // if first master is master1, also first initialized master
                        if (master.IpAdress.Equals(dralavioModel.MasterIp))
                        {
                            dralavioModel.KubernetesVersion = kubernetesVersion;
                        }
                    }
                }

                // Runs inside the loop over the shared model, so a later matching zone's apply
                // also carries the versions set for earlier ones.
                var resultM = new Apply(dralavioModel, Log).ApplyConfig( dralavioModel,valueLayerPosDict);
                if (resultM != 0)
                {
                    Log.Info(channelName, $"upgrading zone/{name} to K8s {kubernetesVersion} .........failed");
                    return resultM;
                }
                Log.Info(channelName, $"upgrading zone/{name} to K8s {kubernetesVersion} .........successful");
                // When several zones match, the method returns the code of the last successful
                // run.
                zoneResult = resultM;
            }
        }
        Log.Info(channelName, "upgrade complete");
        return zoneResult;
    }
    /// <summary>
    /// Adds another CustomObserverUserOutput to the console channel, on top of the one the
    /// constructor registered.
    /// </summary>
    public void SetConsoleLogChannel()
    {
        Log.AddChannelObserver(channelName, new CustomObserverUserOutput());
    }

    /// <summary>
    /// Matches the node name across all zones and both roles, so every node with that name is
    /// updated. ApplyConfig runs even when no name matches, and it then sees no version changes.
    /// </summary>
    public int Node(string name, string kubernetesVersion)
    {
        if (dralavioModel.Zones == null)
        {
            Log.Error(channelName, "zones missing! please add zones");
            return -1;
        }
        foreach (var zone in dralavioModel.Zones!)
        {
            if (zone.Nodes.Worker != null)
            {
                foreach (var worker in zone.Nodes.Worker!)
                {
                    if (worker.Name.Equals(name))
                    {
                        worker.Kubeversion = kubernetesVersion;
                    }
                }
            }
            if (zone.Nodes.Master != null)
            {
                foreach (var master in zone.Nodes.Master!)
                {
                    // Upgrading only workers leaves the model-wide KubernetesVersion as it was,
                    // because only a master can change it.
                    if (master.Name.Equals(name))
                    {
                        master.Kubeversion = kubernetesVersion;
                        if (master.IpAdress.Equals(dralavioModel.MasterIp)) //if first master is master1, also first initialized master
                        {
                            dralavioModel.KubernetesVersion = kubernetesVersion;
                        }
                    }
                }
            }
        }
        Log.Info(channelName, $"upgrading node/{name} to K8s {kubernetesVersion} .........");
        IDictionary<string, int> valueLayerPosDict = new Dictionary<string, int>
        {
            { "file", (int)LoggingLevel.Debug3 }
        };

        // Returns ApplyConfig's code directly, 0 on success.
        var result = new Apply(dralavioModel, Log).ApplyConfig( dralavioModel, valueLayerPosDict);
        if (result != 0)
        {
            Log.Info(channelName, $"upgrading node/{name} to K8s {kubernetesVersion} .........failed");
            return result;
        }
        Log.Info(channelName, $"upgrading node/{name} to K8s {kubernetesVersion} .........successful");
        Log.Info(channelName, "upgrade complete");
        return result;
    }
}
