using KubeOps.Commons.Interface.Plugin;

namespace Helm
{
    /// <summary>
    /// class providing access to the plugin, by exposing also the version info
    /// </summary>
    public class Info : IPluginInfo
    {
        public object GetInstance(int version)
        {
            return version switch
            {
                1 => new V1(),
                _ => throw new System.Exception("Plugin Helm APIVersion not supported: " + version),
            };
        }

        public IList<int> GetVersionInfo(IList<int> versionList)
        {
            versionList.Add(1);
            return versionList;
        }
    }
}
