using YamlDotNet.Serialization;

namespace Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV4;

/// <summary>
/// Velero values are declared in the AlphaV4 namespace. The storage access keys are stored in plain
/// text. All the flags are non-nullable and default to false when their key is missing.
/// </summary>
public class VeleroValues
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
    /// Gets or sets the AccessKeyId for the Velero instance.
    /// </summary>
    /// <value>
    /// The AccessKeyId.
    /// </value>
    [YamlMember(Alias = "accessKeyId")]
    public string? AccessKeyId { get; set; }
    /// <summary>
    /// Gets or sets the SecretAccessKey for the Velero instance.
    /// </summary>
    /// <value>
    /// The SecretAccessKey.
    /// </value>
    [YamlMember(Alias = "secretAccessKey")]
    public string? SecretAccessKey { get; set; }
    /// <summary>
    /// Gets or sets a value indicating whether the NodeAgent is used for the Velero instance.
    /// </summary>
    /// <value>
    /// True if NodeAgent is used, false otherwise.
    /// </value>
    [YamlMember(Alias = "useNodeAgent")]
    public bool UseNodeAgent { get; set; }
    /// <summary>
    /// Gets or sets a value indicating whether the DefaultVolumesToFsBackup is enabled for the Velero instance.
    /// </summary>
    /// <value>
    /// True if DefaultVolumesToFsBackup is enabled, false otherwise.
    /// </value>
    [YamlMember(Alias = "defaultVolumesToFsBackup")]
    public bool DefaultVolumesToFsBackup { get; set; }
    /// <summary>
    /// Gets or sets the Provider for the Velero instance.
    /// </summary>
    /// <value>
    /// The Provider.
    /// </value>
    [YamlMember(Alias = "provider")]
    public string? Provider { get; set; }
    /// <summary>
    /// Gets or sets the Bucket for the Velero instance.
    /// </summary>
    /// <value>
    /// The Bucket.
    /// </value>
    [YamlMember(Alias = "bucket")]
    public string? Bucket { get; set; }
    /// <summary>
    /// Gets or sets a value indicating whether the VolumeSnapshots are used for the Velero instance.
    /// </summary>
    /// <value>
    /// True if VolumeSnapshots are used, false otherwise.
    /// </value>
    [YamlMember(Alias = "useVolumeSnapshots")]
    public bool UseVolumeSnapshots { get; set; }
    /// <summary>
    /// Gets or sets the BackupLocationConfig for the Velero instance.
    /// </summary>
    /// <value>
    /// The BackupLocationConfig.
    /// </value>
    [YamlMember(Alias = "backupLocationConfig")]
    public VeleroBackupLocationConfig? VeleroBackupLocationConfig { get; set; }
}
/// <summary>
/// Backup location settings. S3ForcePathStyle defaults to false when its key is absent.
/// </summary>
public class VeleroBackupLocationConfig
{
    /// <summary>
    /// Gets or sets the Region for the Velero BackupLocationConfig.
    /// </summary>
    /// <value>
    /// The Region.
    /// </value>
    [YamlMember(Alias = "region")]
    public string? Region { get; set; }
    /// <summary>
    /// Gets or sets a value indicating whether the S3ForcePathStyle is used for the Velero BackupLocationConfig.
    /// </summary>
    /// <value>
    /// True if S3ForcePathStyle is used, false otherwise.
    /// </value>
    [YamlMember(Alias = "s3ForcePathStyle")]
    public bool S3ForcePathStyle { get; set; }
    /// <summary>
    /// Gets or sets the S3Url for the Velero BackupLocationConfig.
    /// </summary>
    /// <value>
    /// The S3Url.
    /// </value>
    [YamlMember(Alias = "s3Url")]
    public string? S3Url { get; set; }
}
