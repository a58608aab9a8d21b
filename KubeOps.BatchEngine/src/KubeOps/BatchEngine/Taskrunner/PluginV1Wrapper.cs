/*
 * Adapts a version 1 plugin to the common wrapper interface: the name and the version pass
 * straight through, and Run and Lint wrap the engine sandbox in a SandboxV1Wrapper before calling
 * the plugin.
 */
using KubeOps.Commons.Fio;
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Interface.Plugin.V1;

namespace KubeOps.BatchEngine.Taskrunner;

public class PluginV1Wrapper : IPluginWrapper, IPluginSupportInternal
{
    private IPlugin plugin;

    public PluginV1Wrapper(IPlugin plugin)
    {
        this.plugin = plugin;
    }

    public String GetVersion()
    {
        return this.plugin.GetVersion();
    }

    public String GetName()
    {
        return this.plugin.GetName();
    }

    public T Run<T>(Sandbox sandbox, ITree parameter)
    {
        // The value Run returns is this new Tree cast to T, not anything the plugin produces, and
        // the cast throws if T is not a type a Tree converts to.
        ITree res = new Tree();
        // build the sandbox wrapper
        SandboxV1Wrapper sandboxV1Wrapper = new SandboxV1Wrapper(sandbox);
        // run the plugin
        this.plugin.Run(sandboxV1Wrapper, parameter);
        return (T) res;
    }
    
    public Type GetWrappedType()
    {
        return this.plugin.GetType();
    }

    public void Lint(Sandbox sandbox, ITree parameter)
    {
        SandboxV1Wrapper sandboxV1Wrapper = new SandboxV1Wrapper(sandbox);
        this.plugin.Lint(sandboxV1Wrapper, parameter);
    }
}
