/*
 * Adapts a V2 plugin to the engine's wrapper interfaces. Name, version and run calls are
 * forwarded, with the engine Sandbox placed inside a new SandboxV2Wrapper on each call. Lint
 * results are turned into exceptions.
 */
using System;
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Interface.Plugin.V2;

namespace KubeOps.BatchEngine.Taskrunner;

public class PluginV2Wrapper : IPluginWrapper, IPluginSupportInternal
{
    private IPlugin plugin;

    public PluginV2Wrapper(IPlugin plugin)
    {
        this.plugin = plugin;
    }

    public string GetVersion()
    {
        return this.plugin.GetVersion();
    }

    public string GetName()
    {
        return this.plugin.GetName();
    }

    public T Run<T>(Sandbox sandbox, ITree parameter)
    {
        var sandboxV2Wrapper = new SandboxV2Wrapper(sandbox);
        // The double cast lets any T compile, but it throws InvalidCastException at runtime if the
        // plugin's result is not a T.
        return (T)(object)this.plugin.Run(sandboxV2Wrapper, parameter);
    }

    public Type GetWrappedType()
    {
        // Returns the plugin's runtime type, not the wrapper's.
        return this.plugin.GetType();
    }

    public void Lint(Sandbox sandbox, ITree parameter)
    {
        var sandboxV2Wrapper = new SandboxV2Wrapper(sandbox);
        // A V2 plugin reports its lint in the result's "return"; a failure throws, as a V1 lint does.
        if (this.plugin.Lint(sandboxV2Wrapper, parameter).GetElement("return")?.ToString() != "0")
        {
            // A missing "return" element gives null, which is not "0", so it also fails.
            throw new Exception("Validation for Plugin " + GetName() + " failed");
        }
    }
}
