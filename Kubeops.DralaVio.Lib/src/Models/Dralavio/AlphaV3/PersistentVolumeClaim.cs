using YamlDotNet.Serialization;

namespace Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV3;

/// <summary>
/// Harbor volume claims, one for each component. Every entry is optional, and a missing component
/// leaves its entry null.
/// </summary>
public class PersistentVolumeClaim
{
    /// <summary>
    /// Gets or sets the Registry for the PersistentVolumeClaim.
    /// </summary>
    /// <value>
    /// The Registry.
    /// </value>
    [YamlMember(Alias = "registry")]
    public Registry? Registry { get; set; }
    /// <summary>
    /// Gets or sets the Jobservice for the PersistentVolumeClaim.
    /// </summary>
    /// <value>
    /// The Jobservice.
    /// </value>
    [YamlMember(Alias = "jobservice")]
    public Jobservice? Jobservice { get; set; }
    /// <summary>
    /// Gets or sets the Database for the PersistentVolumeClaim.
    /// </summary>
    /// <value>
    /// The Database.
    /// </value>
    [YamlMember(Alias = "database")]
    public Database? Database { get; set; }
    /// <summary>
    /// Gets or sets the Redis for the PersistentVolumeClaim.
    /// </summary>
    /// <value>
    /// The Redis.
    /// </value>
    [YamlMember(Alias = "redis")]
    public Redis? Redis { get; set; }
    /// <summary>
    /// Gets or sets the Trivy for the PersistentVolumeClaim.
    /// </summary>
    /// <value>
    /// The Trivy.
    /// </value>
    [YamlMember(Alias = "trivy")]
    public Trivy? Trivy { get; set; }
}
/// <summary>
/// Registry storage. The member docs mention Database, but this type maps only the "size" and
/// "storageClass" keys under "registry".
/// </summary>
public class Registry
{
    /// <summary>
    /// Gets or sets the storage size for the Database in the Harbor PersistentVolumeClaim.
    /// </summary>
    /// <value>
    /// The storage size for the Database.
    /// </value>
    [YamlMember(Alias = "size")]
    public string? Size { get; set; }
    /// <summary>
    /// Gets or sets the storage class for the Database in the Harbor PersistentVolumeClaim.
    /// </summary>
    /// <value>
    /// The storage class for the Database.
    /// </value>
    [YamlMember(Alias = "storageClass")]
    public string? StorageClass { get; set; }
}
/// <summary>
/// Jobservice has two separate claims, jobLog and scanDataExports.
/// </summary>
public class Jobservice
{
    /// <summary>
    /// Gets or sets the job log for the Jobservice PersistentVolumeClaim.
    /// </summary>
    /// <value>
    /// The job log.
    /// </value>
    [YamlMember(Alias = "jobLog")]
    public JobLog? jobLog { get; set; }
    /// <summary>
    /// Gets or sets the scan data exports for the Jobservice PersistentVolumeClaim.
    /// </summary>
    /// <value>
    /// The scan data exports.
    /// </value>
    [YamlMember(Alias = "scanDataExports")]
    public ScanDataExports? scanDataExports { get; set; }
}
/// <summary>
/// Size and storage class are both unchecked strings.
/// </summary>
public class JobLog
{
    /// <summary>
    /// Gets or sets the storage size for the JobLog in the Harbor PersistentVolumeClaim.
    /// </summary>
    /// <value>
    /// The storage size for the JobLog.
    /// </value>
    [YamlMember(Alias = "size")]
    public string? Size { get; set; }
    /// <summary>
    /// Gets or sets the storage class for the JobLog in the Harbor PersistentVolumeClaim.
    /// </summary>
    /// <value>
    /// The storage class for the JobLog.
    /// </value>
    [YamlMember(Alias = "storageClass")]
    public string? StorageClass { get; set; }
}
/// <summary>
/// Size and storage class are both unchecked strings.
/// </summary>
public class ScanDataExports
{
    /// <summary>
    /// Gets or sets the storage size for the ScanDataExports in the Harbor PersistentVolumeClaim.
    /// </summary>
    /// <value>
    /// The storage size for the ScanDataExports.
    /// </value>
    [YamlMember(Alias = "size")]
    public string? Size { get; set; }
    /// <summary>
    /// Gets or sets the storage class for the ScanDataExports in the Harbor PersistentVolumeClaim.
    /// </summary>
    /// <value>
    /// The storage class for the ScanDataExports.
    /// </value>
    [YamlMember(Alias = "storageClass")]
    public string? StorageClass { get; set; }
}
/// <summary>
/// Has the same shape as the other component claim types.
/// </summary>
public class Database
{
    /// <summary>
    /// Gets or sets the storage size for the Database in the Harbor PersistentVolumeClaim.
    /// </summary>
    /// <value>
    /// The storage size for the Database.
    /// </value>
    [YamlMember(Alias = "size")]
    public string? Size { get; set; }
    /// <summary>
    /// Gets or sets the storage class for the Database in the Harbor PersistentVolumeClaim.
    /// </summary>
    /// <value>
    /// The storage class for the Database.
    /// </value>
    [YamlMember(Alias = "storageClass")]
    public string? StorageClass { get; set; }
}
/// <summary>
/// This is separate from RedisValues and holds only a size and a storage class.
/// </summary>
public class Redis
{
    /// <summary>
    /// Gets or sets the storage size for the Redis in the Harbor PersistentVolumeClaim.
    /// </summary>
    /// <value>
    /// The storage size for the Redis.
    /// </value>
    [YamlMember(Alias = "size")]
    public string? Size { get; set; }
    /// <summary>
    /// Gets or sets the storage class for the Redis in the Harbor PersistentVolumeClaim.
    /// </summary>
    /// <value>
    /// The storage class for the Redis.
    /// </value>
    [YamlMember(Alias = "storageClass")]
    public string? StorageClass { get; set; }
}
/// <summary>
/// Has the same shape as the other Harbor component claim types.
/// </summary>
public class Trivy
{
    /// <summary>
    /// Gets or sets the storage size for the Trivy PersistentVolumeClaim.
    /// </summary>
    /// <value>
    /// The storage size for the Trivy PersistentVolumeClaim.
    /// </value>
    [YamlMember(Alias = "size")]
    public string? Size { get; set; }

    /// <summary>
    /// Gets or sets the storage class for the Trivy PersistentVolumeClaim.
    /// </summary>
    /// <value>
    /// The storage class for the Trivy PersistentVolumeClaim.
    /// </value>
    [YamlMember(Alias = "storageClass")]
    public string? StorageClass { get; set; }
}
