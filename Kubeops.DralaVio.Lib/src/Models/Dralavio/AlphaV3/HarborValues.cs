using YamlDotNet.Serialization;

namespace Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV3;

/// <summary>
/// Values for the Harbor registry add-on. It holds three passwords in plain text inside the
/// document. NodePort is nullable, so null means no port was set, which is different from port 0.
/// Storage sizes live under harborPersistence, then persistentVolumeClaim.
/// </summary>
public class HarborValues
{
	/// <summary>
	/// Gets or sets the name of the namespace.
	/// </summary>
	/// <value>
	/// A <see cref="string"/> representing the name of the namespace.
	/// </value>
	[YamlMember(Alias = "namespace")]
	public string? Namespace { get; set; }
	/// <summary>
	/// Gets or sets the Harbor password.
	/// </summary>
	/// <value>
	/// The Harbor password.
	/// </value>
	[YamlMember(Alias = "harborpass")]
	public string? Harborpass { get; set; }
	/// <summary>
	/// Gets or sets the database password for the Dralavio model.
	/// </summary>
	/// <value>
	/// The database password.
	/// </value>
	[YamlMember(Alias = "databasePassword")]
	public string? databasePassword { get; set; }
	/// <summary>
	/// Gets or sets the Redis password for the Dralavio model.
	/// </summary>
	/// <value>
	/// The Redis password.
	/// </value>
	[YamlMember(Alias = "redisPassword")]
	public string? redisPassword { get; set; }
	/// <summary>
	/// Gets or sets the external URL for the Dralavio model.
	/// </summary>
	/// <value>
	/// The external URL.
	/// </value>
	[YamlMember(Alias = "externalURL")]
	public string? ExternalUrl { get; set; }
	/// <summary>
	/// Gets or sets the node port for the Dralavio model.
	/// </summary>
	/// <value>
	/// The node port.
	/// </value>
	[YamlMember(Alias = "nodePort")]
	public long? NodePort { get; set; }
	/// <summary>
	/// Gets or sets the hostname for the Dralavio model.
	/// </summary>
	/// <value>
	/// The hostname.
	/// </value>
	[YamlMember(Alias = "hostname")]
	public string? hostName { get; set; }

	/// <summary>
	/// Gets or sets the HarborPersistence for the Harbor model.
	/// </summary>
	/// <value>
	/// The HarborPersistence.
	/// </value>
	[YamlMember(Alias = "harborPersistence")]
	public HarborPersistence? HarborPersistence { get; set; }
}

/// <summary>
/// A wrapper node that exists only to match the nesting harborPersistence, then
/// persistentVolumeClaim, in the YAML.
/// </summary>
public class HarborPersistence
{
	/// <summary>
	/// Gets or sets the PersistentVolumeClaim for the Harbor model.
	/// </summary>
	/// <value>
	/// The PersistentVolumeClaim.
	/// </value>
	[YamlMember(Alias = "persistentVolumeClaim")]
	public PersistentVolumeClaim? PersistentVolumeClaim { get; set; }
}
