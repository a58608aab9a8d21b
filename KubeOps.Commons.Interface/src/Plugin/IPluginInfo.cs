using System.Collections.Generic;

namespace KubeOps.Commons.Interface.Plugin;

/// <summary>
/// Lets one plugin object offer several contract versions, chosen by a number.
/// </summary>
public interface IPluginInfo
{
    /// <summary>
    /// retrieves the instance required by the caller
    /// </summary>
    /// <param name="version">the version to choose</param>
    /// <returns>the object type for the version requested</returns>
    dynamic GetInstance(int version);

    /// <summary>
    /// Takes the versions the caller supports and returns a list of versions, presumably the ones
    /// both sides share.
    /// </summary>
    IList<int> GetVersionInfo(IList<int> versionList);
}
