namespace KubeOps.BatchEngine.Taskrunner;

using System.Runtime.CompilerServices;
using KubeOps.Commons.Interface.Logging;
using KubeOps.Commons.Logging;
using KubeOps.Commons.Fio;
using KubeOps.Commons.Interface.Fio;

/// <summary>
/// This is an empty type that can serve as the result type parameter of RunPlugin.
/// </summary>
public class NoResponse {}

/// <summary>
/// Manager class is responsible to prepare the run environment for the plugins and return the context data within a variable store.
/// This class is designed to be thread safe, because it get initialized before the parallel environment started and it input and output data passiv.
/// 
/// It cannot load a plugin anymore at runtime, this must be done before
/// </summary>
public class Manager
{
    public Manager(string absPluginPath)
    {
        this.Log = LoggingManager.Instance;
        varstore = new Tree();
        plugins = new Dictionary<string, IPluginWrapper>();
        
        IPluginRetriever pluginRetriever = new IntegratedRetriever();
        FileRetriever fileRetriever = new FileRetriever(absPluginPath);
        
        // The built-in plugins are registered before the folder plugins, so a folder plugin that
        // reuses a built-in name causes a duplicate error.
        IList<IPluginWrapper> integratedPlugins = pluginRetriever.Load();
        IList<IPluginWrapper> dynamicPlugins = fileRetriever.Load();
        this.LoadPlugins(ref integratedPlugins);
        this.LoadPlugins(ref dynamicPlugins);
    }

    public ITree GetVariable(string key)
    {
        return varstore.GetSubTree(key);
    }

    public void SetVariable(string key, dynamic value)
    {
        if (value is ITree)
        {
            this.varstore.SetSubTree(key, (ITree)value);
        }
        else if (value is IList<Object> )
        {
            this.varstore.SetList(key,(IList<Object>)value);
        }
        else
        {
            this.varstore.SetElement(key, value);
        }
    }
    
    public T RunPlugin<T>(string name, ITree parameter)
    {
        var baseDirBefore = Directory.GetCurrentDirectory();
        
        // The plugin name is checked before the sandbox is built, so an unknown name fails without
        // side effects.
        if (!plugins.ContainsKey(name))
        {
            throw new Exception("plugin not found [ " + name + " ]");
        }
      
        Sandbox sandbox = new Sandbox(this, Log);
        
        ITree configVar = (ITree) sandbox.GetVariable("config");
        // The config must contain a "runDir" element. The process directory is changed to it for
        // the plugin run and restored afterwards.
        string runDir = (string) configVar.GetElement("runDir");
        Log.Debug3(ILogging.channelDefault,"Config-Tree: "+configVar.Map);
        Log.Debug1(ILogging.channelDefault,"Current Directory of Plugin: "+runDir);
        
        IPluginWrapper plugin = plugins.GetValueOrDefault(name);
        
        Directory.SetCurrentDirectory(runDir);
        
        try
        {
            return plugin.Run<T>(sandbox, parameter);
        }
        finally
        {
            Directory.SetCurrentDirectory(baseDirBefore);
        }
    }

    public void LintPlugin(string name, ITree parameter)
    {
        if (!plugins.ContainsKey(name))
        {
            throw new Exception("plugin not found [ " + name + " ]");
        }

        Sandbox sandbox = new Sandbox(this, Log);
        
        IPluginWrapper plugin = plugins.GetValueOrDefault(name);
        plugin.Lint(sandbox, parameter);
    }
    
    public ITree GetVarstoreAll()
    {
        return varstore;
    }
        
    /// <summary>
    /// Plugin names must be unique across all retrievers. A repeated name throws after the wrapped
    /// type has been logged.
    /// </summary>
    private void LoadPlugins(ref IList<IPluginWrapper> wrapperPlugins)
    {
        foreach (IPluginWrapper pluginWrapper in wrapperPlugins)
        {
            string name = pluginWrapper.GetName();
            // A duplicate name requires the wrapper to implement IPluginSupportInternal so the
            // wrapped type can be logged.
            if (plugins.ContainsKey(name))
            {
                Type wrappedType = ((IPluginSupportInternal)pluginWrapper).GetWrappedType();
                Log.Error(ILogging.channelDefault, "Plugin Fullname with Error : "+ wrappedType.FullName);
                throw new Exception("doublicate plugin found with name [ " + name + " ]");
            }

            plugins.Add(name, pluginWrapper);
        }
    }

    private ITree? internal_varstore;
    /// <summary>
    /// The accessors are synchronized on the Manager instance, which guards swapping the store
    /// reference but not changes made inside the tree.
    /// </summary>
    private ITree varstore { [MethodImpl(MethodImplOptions.Synchronized)] get => internal_varstore; [MethodImpl(MethodImplOptions.Synchronized)] set => internal_varstore = value; }
    private ILogging Log;
    private readonly Dictionary<string, IPluginWrapper> plugins;
}
