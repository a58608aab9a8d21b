/*
 * Finds every .dll in the plugin directory, loads each into its own load context, creates the
 * first type in it that implements IPluginInfo, and wraps that plugin by the highest API version
 * it reports. Version 1 gets a PluginV1Wrapper and version 2 a PluginV2Wrapper. Any other highest
 * version throws, as does an assembly with no IPluginInfo type, so one unusable file stops the
 * whole load.
 */
using System.Reflection;
using KubeOps.Commons.Interface.Logging;
using KubeOps.Commons.Interface.Plugin;
using KubeOps.Commons.Logging;

namespace KubeOps.BatchEngine.Taskrunner;

public class FileRetriever : IPluginRetriever
{
    private string pluginDirectory;
    private ILogging Log;

    public FileRetriever(string absPath)
    {
        pluginDirectory = absPath;
        this.Log = LoggingManager.Instance;

    }
    public IList<IPluginWrapper> Load()
    {
        IList<IPluginWrapper> wrapperPlugins = new List<IPluginWrapper>();

        // Create an instance of plugin types
        var dllFiles = Directory.GetFiles(pluginDirectory, "*.dll");
        foreach (var absDllPath in dllFiles)
        {
            Assembly pluginAssembly = LoadPlugin(absDllPath);
            IPluginInfo pluginInfo =  CreatePlugin(pluginAssembly);
            
            IList<int> versionInfo = new List<int>();
            // The cast needs the plugin to hand back a List<int>, and Max throws if that list is
            // empty; for example versions [1, 2] give 2, so the V2 wrapper is chosen.
            var versionList = (List<int>) pluginInfo.GetVersionInfo(versionInfo);
            switch (versionList.Max())
            {
                case 1:
                    KubeOps.Commons.Interface.Plugin.V1.IPlugin pluginV1 = pluginInfo.GetInstance(versionList.Max());
                    wrapperPlugins.Add(new PluginV1Wrapper(pluginV1));
                    break;
                case 2:
                    KubeOps.Commons.Interface.Plugin.V2.IPlugin pluginV2 = pluginInfo.GetInstance(versionList.Max());
                    wrapperPlugins.Add(new PluginV2Wrapper(pluginV2));
                    break;
                default:
                    throw new Exception("APIVersion not supported: " + versionList.Max());
            }
        }

        return wrapperPlugins;
        
    }
    
   
    private Assembly LoadPlugin(string absDllPath)
    {
        this.Log.AddChannelObserver("kosi", new DefaultObserverStdout());
        this.Log.Debug3(ILogging.channelDefault, "Load Plugin from: \"" + absDllPath + "\"");
        
        // Each dll gets its own context built from its path, so its dependencies resolve next to
        // it; the assembly name comes from the file name, so foo.dll loads assembly foo.
        PluginLoadContext loadContext = new PluginLoadContext(absDllPath);
        return loadContext.LoadFromAssemblyName(new AssemblyName(Path.GetFileNameWithoutExtension(absDllPath)));
    }
    
    private IPluginInfo CreatePlugin(Assembly assembly)
    {
        foreach (Type type in assembly.GetTypes())
        {
            if (typeof(IPluginInfo).IsAssignableFrom(type))
            {
                // The first type assignable to IPluginInfo is created with its parameterless
                // constructor and returned, and any later matches are never looked at.
                if (Activator.CreateInstance(type) is IPluginInfo result)
                {
                    return result;
                }
            }
        }
        
        var availableTypes = string.Join(",", assembly.GetTypes().Select(t => t.FullName));
        throw new ApplicationException(
            $"Can't find any type which implements ICommand in {assembly}.\n" +
            $"Available types: {availableTypes}");
     }
}
