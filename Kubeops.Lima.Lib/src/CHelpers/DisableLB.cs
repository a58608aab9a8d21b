using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Logging;
using Kubeops.Lima.Lib.Models.Lima.Storage;

namespace Kubeops.Lima.Lib.CHelpers
{
    /// <summary>
    /// Runs the lima container with the inventory group disableLB for every master and worker of
    /// the stored cluster, in the way CopyImage runs its group copyLBImage.
    /// </summary>
    public class DisableLB : CopyImage
    {
        public DisableLB(LoggingManager log) : base(log)
        {
        }

        public int disableLB(string clusterName, int parallel)
        {
            return runCopyImage(clusterName, parallel);
        }

        protected override InventoryModel genInventory(ClusterStorageModel clusterStor, ITree storageTree)
        {
            InventoryModel inventory = base.genInventory(clusterStor, storageTree);
            if (inventory.all != null)
            {
                inventory.all.children.disableLB = inventory.all.children.copyLBImage;
                inventory.all.children.copyLBImage = null;
            }
            return inventory;
        }
    }
}
