using System.Reflection;

namespace Kubeops.Lima.Lib.EmbeddedResources;

/// <summary>
/// Contract for opening embedded resources as streams, located by type, assembly or assembly name.
/// </summary>
public interface IEmbeddedResourceQuery {
    Stream Read<T>(string resource);
    Stream Read(Assembly assembly, string resource);
    Stream Read(string assemblyName, string resource);    
}
