/*
 * Holds one package entry: name, version, type, file name and status.
 */
namespace Kubeops.Lima.Lib.Package;

public class Package
{
	public string name {get;set;}
	public string version {get;set;}
	public PackageType type {get; set;}
	public string packageName {get;set;}
	public PackageStatus status {get;set;}

	public Package(string name,string version,string type,string packageName)
	{
		this.name = name;
		this.version = version;
		// Enum.Parse throws when the text names no PackageType member.
		this.type = (PackageType)Enum.Parse(typeof(PackageType),type);
		this.packageName = packageName;
	}
}
