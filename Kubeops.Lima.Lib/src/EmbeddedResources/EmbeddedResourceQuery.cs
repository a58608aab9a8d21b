/*
 * Opens streams over resources embedded in an assembly; the three overloads only choose the
 * assembly, and all of them share one lookup.
 */
using System.IO;
using System.Reflection;

namespace Kubeops.Lima.Lib.EmbeddedResources;

public class EmbeddedResourceQuery : IEmbeddedResourceQuery
{
	public Stream Read<T>(string resource)
	{
		return ReadInternal(typeof(T).Assembly, resource);
	}

	public Stream Read(Assembly assembly, string resource)
	{
		return ReadInternal(assembly, resource);
	}

	public Stream Read(string assemblyName, string resource)
	{
		return ReadInternal(Assembly.Load(assemblyName), resource);
	}

	internal static Stream ReadInternal(Assembly assembly, string resource)
	{
		// For an assembly named Foo, resource "a.yaml" is looked up as "Foo.a.yaml"; an unmatched
		// name yields null rather than an exception.
		return assembly.GetManifestResourceStream($"{assembly.GetName().Name}.{resource}");
	}
}
