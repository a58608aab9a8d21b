using KubeOps.Commons.Interface.Fio;

namespace Kubeops.DralaVio.Lib.Interfaces;

/// <summary>
/// The interface <c>IStorageManager</c> defining the actionable storage manager methods.
/// </summary>
public interface IStorageManager
{
    /// <summary>
    /// The method <c>SetClusterByName</c> sets a cluster value tree <c>cluster</c> to the storage.
    /// </summary>
    /// <param name="clusterName">The cluster id.</param>
    /// <param name="cluster">The values of the cluster value tree.</param>
    void SetClusterByName(string clusterName, ITree cluster);

    /// <summary>
    /// The method <c>GetClusterByName</c> receives cluster values from the storage via the cluster id.
    /// </summary>
    /// <param name="clusterName">The cluster id.</param>
    /// <returns>The value tree for the cluster with the specified id.</returns>
    ITree GetClusterByName(string clusterName);

    /// <summary>
    /// The method <c>CheckCluster</c> checks if the cluster is already stored.
    /// </summary>
    /// <param name="clusterName">The cluster id.</param>
    /// <returns>Indicates if cluster is stored or not</returns>
    bool CheckCluster(string clusterName);

    /// <summary>
    /// The method <c>GetNodeValues</c> returns the config values of the specified node.
    /// </summary>
    /// <param name="clusterName">The name of the cluster.</param>
    /// <param name="node">The machine id of the cluster.</param>
    /// <returns>The values of the ssh config.</returns>
    ITree GetNodeValues(string clusterName, string node);
}
