using KubeOps.Commons.Interface.Plugin;
using Tasklist;

namespace KubeOps.BatchEngine.Taskrunner;

/// <summary>
/// This is the integrated plugin collection for the batch framework
/// </summary>
public class IntegratedRetriever : IPluginRetriever
{
    
    /// <summary>
    /// Constructor 
    /// </summary>
    public IntegratedRetriever()
    {
    }

    /// <summary>
    /// Load will construct the plugin headers
    /// </summary>
    /// <returns>return a list of plugins</returns>
    public IList<IPluginWrapper> Load()
    {
        IList<IPluginWrapper> plugins = new List<IPluginWrapper>();
        
        // The built-in plugins are added in this order: batchlint, batchrun, then tasklist.
        return 
            LoadPlugin(
                LoadPlugin(
                    LoadPlugin(plugins, new BatchLint.Info()), 
                    new BatchRun.Info()
                    ),
                new Tasklist.Info()
                );
    }
      
    /// <summary>
    /// LoadPlugin the plugin from a plugin information record, to download the object from the framework
    /// </summary>
    /// <param name="list"> The list to add the plugin to</param>
    /// <param name="pluginInfo"> The plugin Info structure</param>
    /// <returns>the list with the added plugin</returns>
    private static IList<IPluginWrapper> LoadPlugin(IList<IPluginWrapper> list, IPluginInfo pluginInfo)
    {
        
        IList<int> versionInfo = new List<int>();
        var versionList = (List<int>) pluginInfo.GetVersionInfo(versionInfo);
        // Sorting has no effect on the outcome, because only the maximum version is used.
        if (versionList.Count > 1) 
        {
            versionList.Sort(
                delegate(int x, int y)
                {
                    return x.CompareTo(y);
                }
                );
        }
        // Only the newest API version is wrapped. Versions other than 1 and 2 are rejected.
        int newestVersion = versionList.Max();
        switch (newestVersion)
        {
            case 1:
                list.Add(new PluginV1Wrapper(pluginInfo.GetInstance(versionList.Max())));
                break;
            case 2:
                list.Add(new PluginV2Wrapper(pluginInfo.GetInstance(versionList.Max())));
                break;
            default:
                throw new Exception("APIVersion not supported: " + versionList.Max());
        }
        return list;
    }
}
