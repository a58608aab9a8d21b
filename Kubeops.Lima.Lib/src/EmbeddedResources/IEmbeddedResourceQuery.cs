/*
 * Contract for reading embedded resources, with the assembly chosen by type, by reference or by
 * name.
 */
using System.IO;
using System.Reflection;

namespace Kubeops.Lima.Lib.EmbeddedResources;

public interface IEmbeddedResourceQuery
{
	Stream Read<T>(string resource);

	Stream Read(Assembly assembly, string resource);

	Stream Read(string assemblyName, string resource);
}
