/*
 * Sets the Status of master and worker entries in the in-memory model to "active" for a whole
 * cluster, one zone or one named node. Each method then hands the whole model to
 * Apply.ApplyConfigForStateChange and returns its code, where 0 means success. Progress and
 * outcome go to the "console" channel, whose observer is registered in the constructor. The model
 * passed in is changed in place, so the caller sees the new statuses even when applying fails.
 */
using YamlDotNet.Serialization;
using KubeOps.Commons.Interface.Logging;
using System.Collections.Generic;
using Kubeops.DralaVio.Lib;
using Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV5;

namespace Kubeops.DralaVio.Lib
{
    public class Uncordon
    {
        private ILogging Log = ILogging.Instance;
        Helper helper;
        private KubernetesManager kubernetesManager;
        private string kubeopsroot;

        private string dralavioYamlPath;

        private DralavioModel dralavioModel;
        string channelName = "console"; 
        /// <summary>
        /// Starts at -1 and is overwritten by every apply call.
        /// </summary>
        int result = -1;

        public Uncordon(ILogging Log, string dralavioYamlPath, string kubeopsroot, DralavioModel dralavioModel)
        {
            this.Log = Log;
            this.helper = new Helper(this.Log);
            this.kubernetesManager = new KubernetesManager(this.Log);
            this.dralavioYamlPath = dralavioYamlPath;
            this.dralavioModel = new DralavioModel();

            this.kubeopsroot = kubeopsroot;
            this.dralavioModel = dralavioModel;
            // Every new Uncordon instance adds another observer to the "console" channel of the
            // given logger.
            this.Log.AddChannelObserver(channelName, new CustomObserverUserOutput());
        }

        /// <summary>
        /// The name only appears in the log text; every node in every zone is set to "active".
        /// </summary>
        public int Cluster(string name)
        {
            Log.Info(channelName, "uncordoning cluster/" + name + " .........");
            foreach(Zone zone in dralavioModel.Zones)
            {
                foreach(Worker worker in zone.Nodes.Worker)
                {
                    worker.Status = "active";
                }
                foreach(Master master in zone.Nodes.Master)
                {
                    master.Status = "active";
                }
            }
            // The full model is applied, not only the changed nodes; any nonzero code is returned
            // to the caller as is.
            result = new Apply(dralavioModel, Log).ApplyConfigForStateChange(dralavioModel);
            if(result != 0)
            {
                Log.Info(channelName, "uncordoning cluster/" + name + " .........failed");
                return result;
            }
            Log.Info(channelName, "uncordoning cluster/" + name + " .........successful");
            Log.Info(channelName, "uncordon complete");
            return result;
        }

        public int Zone(string name)
        {
            Log.Info(channelName, "uncordoning zone/" + name + " .........");
            foreach(Zone zone in dralavioModel.Zones)
            {
                // Zone names are compared exactly and case-sensitively. An unknown name changes
                // nothing, but the model is still applied.
                if(zone.Name.Equals(name))
                {
                    foreach(Worker worker in zone.Nodes.Worker)
                    {
                        worker.Status = "active";
                    }
                    foreach(Master master in zone.Nodes.Master)
                    {
                        master.Status = "active";
                    }
                }
            }
            result = new Apply(dralavioModel, Log).ApplyConfigForStateChange(dralavioModel);
            if(result != 0)
            {
                Log.Info(channelName,"uncordoning zone/" + name + " .........failed");
                return result;
            }
            Log.Info(channelName, "uncordoning zone/" + name + " .........successful");
            Log.Info(channelName, "uncordon complete");
            return result;
        }

        /// <summary>
        /// Every zone is searched, and both masters and workers are checked, so the same name in
        /// several zones sets all of those entries. The start message is logged only after marking.
        /// </summary>
        public int Node(string name)
        {
            foreach(Zone zone in dralavioModel.Zones)
            {   
                foreach(Worker worker in zone.Nodes.Worker)
                {
                    if(worker.Name.Equals(name))
                    {
                        worker.Status = "active";
                    }
                }
                foreach(Master master in zone.Nodes.Master)
                {
                    if(master.Name.Equals(name))
                    {
                        master.Status = "active";
                    }
                }
            }
            Log.Info(channelName, "uncordoning node/" + name + " .........");
            // Apply runs even when no node matched the name, so the result then reflects applying
            // the unchanged model.
            result = new Apply(dralavioModel, Log).ApplyConfigForStateChange(dralavioModel);
            if(result != 0)
            {
                Log.Info(channelName,"uncordoning node/" + name + " .........failed");
                return result;
            }
            Log.Info(channelName, "uncordoning node/" + name + " .........successful");
            Log.Info(channelName, "uncordon complete");
            return result;
        }

    }

}
