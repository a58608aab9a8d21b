using System;
using System.IO;

namespace Kubeops.DralaVio.Lib
{
    public class SetKubeOpsRoot
    {
        /// <summary>
        /// Returns the root folder and the lima folder. When KUBEOPSROOT is unset, both variables
        /// are set for this process to /var/kubeops and /var/kubeops/lima. When KUBEOPSROOT is set,
        /// LIMAROOT is read, and is KUBEOPSROOT/lima when unset.
        /// </summary>
        public static (string kubeopsroot, string limaroot) SetKubeopsroot()
        {
            string? KubeOpsRoot = Environment.GetEnvironmentVariable("KUBEOPSROOT");
            string? LimaRoot;
            if (KubeOpsRoot == null)
            {
                KubeOpsRoot = "/var/kubeops"; 
                LimaRoot = Path.Combine(KubeOpsRoot,"lima");
                // Writing the defaults back means later calls in this process get the same roots
                // through the else branch.
                Environment.SetEnvironmentVariable("KUBEOPSROOT", KubeOpsRoot);
                Environment.SetEnvironmentVariable("LIMAROOT", LimaRoot);
            }
            else {
                LimaRoot = Environment.GetEnvironmentVariable("LIMAROOT") ?? Path.Combine(KubeOpsRoot, "lima");
            }
            return (KubeOpsRoot, LimaRoot);
        }
    }
}
