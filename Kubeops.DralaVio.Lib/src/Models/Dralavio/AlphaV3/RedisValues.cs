using YamlDotNet.Serialization;

namespace Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV3;

/// <summary>
/// Has the same shape as Postgres but is declared as a separate type. The two must be kept in sync
/// by hand if the claim layout changes.
/// </summary>
public class RedisValues
{
	/// <summary>
	/// Gets or sets the resources for the Redis instance.
	/// </summary>
	/// <value>
	/// The resources.
	/// </value>
	[YamlMember(Alias = "resources")]
	public PostgresResources? Resources { get; set; }
	/// <summary>
	/// Gets or sets the access modes for the Redis instance.
	/// </summary>
	/// <value>
	/// The access modes.
	/// </value>
	[YamlMember(Alias = "accessModes")]
	public string[]? AccessModes { get; set; }
	/// <summary>
	/// Gets or sets the storage class name for the Redis instance.
	/// </summary>
	/// <value>
	/// The storage class name.
	/// </value>
	[YamlMember(Alias = "storageClassName")]
	public string? StorageClassName { get; set; }
	/// <summary>
	/// Gets or sets the volume mode for the Redis instance.
	/// </summary>
	/// <value>
	/// The volume mode.
	/// </value>
	[YamlMember(Alias = "volumeMode")]
	public string? VolumeMode { get; set; }
}
