using YamlDotNet.Serialization;

namespace Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV3;

/// <summary>
/// Logstash values. The volumeClaimTemplate key maps to a type named Postgres, which is a shared
/// volume-claim shape whose name does not match this use.
/// </summary>
public class LogtashValues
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
    /// Gets or sets the Postgres instance.
    /// </summary>
    /// <value>
    /// The Postgres instance.
    /// </value>
    [YamlMember(Alias = "volumeClaimTemplate")]
	public Postgres? VolumeClaimTemplate { get; set; }
}
/// <summary>
/// Volume claim settings: a requested size, access modes, a storage class and a volume mode, all
/// stored as unchecked strings. RedisValues reuses PostgresResources, so changing it affects both.
/// </summary>
public class Postgres
{
	/// <summary>
	/// Gets or sets the resources for the Postgres instance.
	/// </summary>
	/// <value>
	/// The resources.
	/// </value>
	[YamlMember(Alias = "resources")]
	public PostgresResources? Resources { get; set; }
	/// <summary>
	/// Gets or sets the access modes for the Postgres instance.
	/// </summary>
	/// <value>
	/// The access modes.
	/// </value>
	[YamlMember(Alias = "accessModes")]
	public string[]? AccessModes { get; set; }
	/// <summary>
	/// Gets or sets the storage class name for the Dralavio model.
	/// </summary>
	/// <value>
	/// The storage class name.
	/// </value>
	[YamlMember(Alias = "storageClassName")]
	public string? StorageClassName { get; set; }
	/// <summary>
	/// Gets or sets the volume mode for the Dralavio model.
	/// </summary>
	/// <value>
	/// The volume mode.
	/// </value>
	[YamlMember(Alias = "volumeMode")]
	public string? VolumeMode { get; set; }
}
/// <summary>
/// Shared by Postgres and RedisValues, so a change here alters both YAML shapes.
/// </summary>
public class PostgresResources
{
	/// <summary>
	/// Gets or sets the Requests for the Postgres Resources model.
	/// </summary>
	/// <value>
	/// The Requests for the Postgres Resources model.
	/// </value>
	[YamlMember(Alias = "requests")]
	public Requests? Requests { get; set; }
}
/// <summary>
/// Storage is a size string that is kept verbatim and not parsed.
/// </summary>
public class Requests
{
	/// <summary>
	/// Gets or sets the storage value for the Postgres Requests model.
	/// </summary>
	/// <value>
	/// The storage value for the Postgres Requests model.
	/// </value>
	[YamlMember(Alias = "storage")]
	public string? Storage { get; set; }
}
