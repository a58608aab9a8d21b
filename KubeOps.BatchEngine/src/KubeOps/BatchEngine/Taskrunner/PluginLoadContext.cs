/*
 * Loads a plugin assembly and its dependencies by resolving them against the plugin's own
 * dependency information through AssemblyDependencyResolver. A managed or native name the resolver
 * cannot place returns null or IntPtr.Zero, which leaves the default context to supply it, as with
 * shared framework assemblies.
 */
using System.Reflection;
using System.Runtime.Loader;

namespace KubeOps.BatchEngine.Taskrunner;

public class PluginLoadContext : AssemblyLoadContext
{
    private AssemblyDependencyResolver _resolver;

    public PluginLoadContext(string pluginPath)
    {
       _resolver = new AssemblyDependencyResolver(pluginPath);
    }

    protected override Assembly? Load(AssemblyName assemblyName)
    {
        string? assemblyPath = _resolver.ResolveAssemblyToPath(assemblyName);
        if (assemblyPath != null)
        {
            return LoadFromAssemblyPath(assemblyPath);
        }
        
        return null;
    }

    protected override IntPtr LoadUnmanagedDll(String unmanagedDllName)
    {
        string? libraryPath = _resolver.ResolveUnmanagedDllToPath(unmanagedDllName);
        if (libraryPath != null)
        {
            return LoadUnmanagedDllFromPath(libraryPath);
        }

        return IntPtr.Zero;
    }
}
