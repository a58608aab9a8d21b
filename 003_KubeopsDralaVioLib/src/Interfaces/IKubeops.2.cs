using KubeOps.Commons.Interface.Fio;

namespace Kubeops.DralaVio.Lib.Interfaces;

/// <summary>
/// The interface <c>IKubeops</c> defining the actionable kubeops methods.
/// </summary>
public interface IKubeops
{
    /// <summary>
    /// The method <c>SetLogLevel</c> sets a loglevel <c>logLevel</c> for this object.
    /// </summary>
    /// <param name="logLevel">The log level. </param>
    void SetLogLevel(string logLevel);

    /// <summary>
    /// The method <c>Apply</c> generates the cluster from a yaml file and inserts it in the storage.
    /// </summary>
    /// <param name="parameterFile">The parameter parameterFile of the cluster name.</param>
    /// <returns>An integer success value</returns>
    int Apply(string parameterFile);

    /// <summary>
    /// The method <c>ChangeRegistry</c> changes the registry of the containerd and kubeadm images.
    /// </summary>
    /// <param name="parameterFile">The values for package file or registry path</param>
    /// <param name="registry">registry location form yaml file</param>
    /// <param name="targetRegistry">target registry for change</param>
    /// <returns>An integer success value</returns>
    int ChangeRegistry(string parameterFile, string registry, string targetRegistry);

    /// <summary>
    /// The method <c>Drain</c> drains nodes of a cluster.
    /// </summary>
    /// <param name="argument">Can be node names which should be drained.</param>
    /// <returns>An integer success value</returns>
    int Drain(string argument);

    /// <summary>
    /// The method <c>Uncordon</c> uncordons nodes of an specific cluster.
    /// </summary>
    /// <param name="argument">Can be node names which should be uncordoned.</param>
    /// <returns>An integer success value</returns>
    int Uncordon(string argument);

    /// <summary>
    /// The method <c>Upgrade</c> upgrades/repairs single or multiple components of a cluster in the storage.
    /// </summary>
    /// <param name="argument">The parameter argument of the cluster name.</param>
    /// <param name="kubernetesVersion">Version of kubernetes to upgrade to.</param>
    /// <returns>An integer success value</returns>
    int Upgrade(string argument, string kubernetesVersion);

    /// <summary>
    /// The method <c>Status</c> prints the status of a cluster.
    /// </summary>
    /// <param name="argument">The parameter parameterFile of the cluster name.</param>
    /// <returns>An integer success value</returns>
    int Status(string argument);

    /// <summary>
    /// The method <c>Version</c> prints the version of the given cluster.
    /// </summary>
    /// <returns>An integer success value</returns>
    int Version();
}
