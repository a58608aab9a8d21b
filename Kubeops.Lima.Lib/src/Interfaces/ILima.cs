/*
 * Declares the cluster-management operations, each returning an int status, plus a store that
 * holds one ITree per cluster name.
 */
using KubeOps.Commons.Interface.Fio;

namespace Kubeops.Lima.Lib.Interfaces
{
    public interface ILima
    {
        void SetLogLevel(string logLevel);
        int ChangeAuditlog(string clusterName, bool auditLog);
        int ChangeConfig(string clusterName, string key, string value);
        int ChangeRuntime(string clusterName, string containerRuntime, int parallel = 1);
        int CreateCluster(string clusterConfig);
        int CreateNodes(string nodeConfig);
        int Delete(string clusterName, string nodeAdress);
        /// <summary>
        /// With no argument, packages of every type are requested through PackageType.all.
        /// </summary>
        int GetPackages(PackageType packageType = PackageType.all);
        int GetOverlay();
        int InstallOverlay(string clusterName, string packageName, string parameterFile);
        int PullMaintenance(string[] packageName);
        int RenewCerts(string clusterName);
        /// <summary>
        /// Optional arguments default to no load balancer, no registry and a parallel count of 1.
        /// </summary>
        int Update(string clusterName, string templateFile, bool loadBalancer = false, bool registry = false, int parallel = 1);
        int UpgradePlan(string clusterName);
        int UpgradeApply(string clusterName, string kubernetesVersion, int parallel = 1);
        int Version();
        int copyImages(string clusterName, int parallel);
        int disableLB(string clusterName, int parallel);
    }

    public interface IStorageManager
    {
        /// <summary>
        /// Writes the tree under the given cluster name; GetClusterByName and CheckCluster read by
        /// that same key.
        /// </summary>
        void SetClusterByName(string clusterName, ITree cluster);

        ITree GetClusterByName(string clusterName);
        
        bool CheckCluster(string clusterName);

        ITree GetNodeValues(string clusterName, string node);
    }
}
