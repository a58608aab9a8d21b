/*
 * Returns a new V1 or V2 plugin for API version 1 or 2, throws for any other version, and appends
 * both supported versions to the caller's list.
 */
using KubeOps.Commons.Interface.Plugin;

namespace PluginIf;
public class Info : IPluginInfo {
  public object? GetInstance(int version) {
    return version switch {
      1 => new V1(),
      2 => new V2(),
      _ => throw new Exception("Plugin If APIVersion not supported: " + version)
    };
  }

  public IList<int> GetVersionInfo(IList<int> versionList) {
    versionList.Add(1);
    versionList.Add(2);
    return versionList;
  }
}  
