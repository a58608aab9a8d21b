/*
 * Maps settings for Velero backups: access credentials for an object store, provider and bucket,
 * three switches, and a nested backup location block with region, path-style flag and endpoint
 * URL.
 */
using YamlDotNet.Serialization;

namespace Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV3;

public class VeleroValues
{
    [YamlMember(Alias = "namespace")]
    public string? Namespace { get; set; }

    [YamlMember(Alias = "accessKeyId")]
    public string? AccessKeyId { get; set; }

    [YamlMember(Alias = "secretAccessKey")]
    public string? SecretAccessKey { get; set; }

    /// <summary>
    /// The three switches are plain bools, so each reads as false when its key is missing.
    /// </summary>
    [YamlMember(Alias = "useNodeAgent")]
    public bool UseNodeAgent { get; set; }

    [YamlMember(Alias = "defaultVolumesToFsBackup")]
    public bool DefaultVolumesToFsBackup { get; set; }

    [YamlMember(Alias = "provider")]
    public string? Provider { get; set; }

    [YamlMember(Alias = "bucket")]
    public string? Bucket { get; set; }

    [YamlMember(Alias = "useVolumeSnapshots")]
    public bool UseVolumeSnapshots { get; set; }

    [YamlMember(Alias = "backupLocationConfig")]
    public VeleroBackupLocationConfig? VeleroBackupLocationConfig { get; set; }
}

/// <summary>
/// s3ForcePathStyle also defaults to false when absent, while region and s3Url stay null.
/// </summary>
public class VeleroBackupLocationConfig
{
    [YamlMember(Alias = "region")]
    public string? Region { get; set; }

    [YamlMember(Alias = "s3ForcePathStyle")]
    public bool S3ForcePathStyle { get; set; }

    [YamlMember(Alias = "s3Url")]
    public string? S3Url { get; set; }
}
