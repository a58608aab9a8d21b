/*
 * Drains nodes of a DralavioModel at three scopes (the whole cluster, one zone by name, or one
 * node by name) by setting Status to "drained" on matching workers and masters. It then passes the
 * whole model to Apply.ApplyConfigForStateChange. The model is held by reference and changed in
 * place, so the caller's copy sees the new statuses. Each entry point logs a start line, then
 * success or failure, and "drain complete" only on success, returning the apply result.
 */
using System.Collections.Generic;
using KubeOps.Commons.Interface.Logging;
using Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV5;
using Newtonsoft.Json;
using YamlDotNet.Serialization;
using Kubeops.DralaVio.Lib;

namespace Kubeops.DralaVio.Lib
{
    /// <summary>
    /// Marks nodes in the loaded model as "drained", then applies the whole model; each entry point
    /// returns the apply result, 0 meaning success.
    /// </summary>
    public class Drain
    {
        private Helper helper;
        private KubernetesManager kubernetesManager;
        /// <summary>
        /// Starts as the shared ILogging.Instance; the constructor replaces it with the logger
        /// passed in.
        /// </summary>
        private KubeOps.Commons.Interface.Logging.ILogging Log = KubeOps.Commons.Interface.Logging.ILogging.Instance;
        private string kubeopsroot;

        /// <summary>
        /// The one channel used both for the console observer and for every progress message below.
        /// </summary>
        private string channelName = "console";

        private int result = -1;
        private string dralavioYamlPath;
        private DralavioModel dralavioModel;
        public Drain(KubeOps.Commons.Interface.Logging.ILogging Log, string dralavioYamlPath, string kubeopsroot, DralavioModel dralavioModel)
        {
            this.Log = Log;
            helper = new Helper(Log);
            kubernetesManager = new KubernetesManager(Log);
            this.dralavioYamlPath = dralavioYamlPath;
            this.dralavioModel = dralavioModel;
            this.kubeopsroot = kubeopsroot;
            // Every Drain instance adds a console observer under "console", so messages logged
            // there reach standard output.
            Log.AddChannelObserver(channelName, new CustomObserverUserOutput());
        }
        //cluster
        public int Cluster(string name)
        {
            // For name "prod" this logs "draining cluster/prod ........." and the same prefix is
            // reused with "failed" or "successful".
            Log.Info(channelName, $"draining cluster/"+ name + " .........");
            // Every worker and master in every zone is marked, whatever its current status.
            foreach(Zone zone in dralavioModel.Zones)
            {
                foreach(Worker worker in zone.Nodes.Worker)
                {
                    worker.Status = "drained";
                }
                foreach(Master master in zone.Nodes.Master)
                {
                    master.Status = "drained";
                }
            }

             
            // The model is changed before apply, so on a non-zero result the in-memory statuses
            // stay "drained".
            int result = new Apply(dralavioModel, Log).ApplyConfigForStateChange(dralavioModel);

            if(result != 0)
            {
                Log.Info(channelName, $"draining cluster/"+ name + " .........failed");
                // Returns early so "drain complete" is logged only after a successful apply.
                return result;
            }else
            {
                Log.Info(channelName, $"draining cluster/"+ name + " .........successful");
            }

            Log.Info(channelName, $"drain complete");    
            return result;
        }
        //zone
        public int Zone(string name)
        {
            Log.Info(channelName, $"draining zone/"+ name + " .........");
            foreach(Zone zone in dralavioModel.Zones)
            {
                // Equals here is an ordinal, case-sensitive match. Every zone sharing the name is
                // drained, and a zone with a null Name throws.
                if(zone.Name.Equals(name))
                {
                    foreach(Worker worker in zone.Nodes.Worker)
                    {
                        worker.Status = "drained";
                    }
                    foreach(Master master in zone.Nodes.Master)
                    {
                        master.Status = "drained";
                    }
                }
            }

            
            // Runs even when no zone matched, so an unknown name still applies the unchanged model
            // and can report success.
            int result = new Apply(dralavioModel, Log).ApplyConfigForStateChange(dralavioModel);
            if(result != 0)
            {
                Log.Info(channelName, $"draining zone/"+ name + " .........failed");
                return result;
            }else
            {
                Log.Info(channelName, $"draining zone/"+ name + " .........successful");
            }

            Log.Info(channelName, $"drain complete");    
            return result;
        }
        //node
        public int Node(string name)
        {
            Log.Info(channelName, $"draining node/"+ name + " .........");
            // The node name is searched across all zones and in both the worker and master lists,
            // so every node with that name is drained.
            foreach(Zone zone in dralavioModel.Zones)
            {
                foreach(Worker worker in zone.Nodes.Worker)
                {
                    // A worker with a null Name throws here, since Equals is called on it.
                    if(worker.Name.Equals(name))
                    {
                        worker.Status = "drained";
                    }
                }
                foreach(Master master in zone.Nodes.Master)
                {
                    if(master.Name.Equals(name))
                    {
                        master.Status = "drained";
                    }
                }
            }
                
            
            // Applies the whole model, so any earlier unapplied status changes made through the
            // same instance are sent too.
            int result = new Apply(dralavioModel, Log).ApplyConfigForStateChange(dralavioModel);
            if(result != 0)
            {
                Log.Info(channelName, $"draining node/"+ name + " .........failed");
                return result;
            }else
            {
                Log.Info(channelName, $"draining node/"+ name + " .........successful");
            }

            // Reached only when result is 0, so the method returns 0 here.
            Log.Info(channelName, $"drain complete");    
            return result;
        }
    }
}
