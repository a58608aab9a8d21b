/*
 * Holds one package's name, version, kind and package name, with the kind converted from text to
 * the PackageType enum when the object is built.
 */
using Kubeops.DralaVio.Lib.Package;
using KubeOps.Commons.Interface.Logging;
using System;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;
using YamlDotNet.Core;
using YamlDotNet.Core.Events;
using YamlDotNet.Serialization.ObjectFactories;

using KubeOps.Commons.Fio;
using KubeOps.Commons.Interface.Fio;

namespace Kubeops.DralaVio.Lib.Package;

public class Package
{
    public string name { get; set; }
    public string version { get; set; }
    public PackageType type { get; set; }

    public string packageName { get; set; }
    public PackageStatus status { get; set; }

    public Package(string name, string version, string type, string packageName)
    {
        this.name = name;
        this.version = version;
        // Enum.Parse is case-sensitive here and throws ArgumentException for a name that
        // PackageType does not define. The status property is not set by this constructor.
        this.type = (PackageType)Enum.Parse(typeof(PackageType), type);
        this.packageName = packageName;
    }
}
