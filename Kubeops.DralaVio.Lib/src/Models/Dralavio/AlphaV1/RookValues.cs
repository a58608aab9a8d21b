using YamlDotNet.Serialization;

namespace Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV1;

/// <summary>
/// Represents the values for configuring Rook and Ceph.
/// </summary>
public class RookValues
{
    /// <summary>
    /// Gets or sets the namespace for the Rook/Ceph dashboard.
    /// </summary>
    [YamlMember(Alias = "namespace")]
    public string? Namespace { get; set; }

    /// <summary>
    /// Gets or sets the NodePort for accessing Rook/Ceph.
    /// </summary>
    [YamlMember(Alias = "nodePort")]
    public long NodePort { get; set; }

    /// <summary>
    /// Gets or sets the hostname for the Rook/Ceph dashboard.
    /// </summary>
    [YamlMember(Alias = "hostname")]
    public string? hostName { get; set; }

    /// <summary>
    /// Gets or sets the Rook/Ceph cluster values.
    /// </summary>
    [YamlMember(Alias = "cluster")]
    public Cluster? Cluster { get; set; }

    /// <summary>
    /// Gets or sets the Rook/Ceph operator values.
    /// </summary>
    [YamlMember(Alias = "operator")]
    public Operator? Operator { get; set; }

    /// <summary>
    /// Gets or sets the Rook/Ceph block storage class values.
    /// </summary>
    [YamlMember(Alias = "blockStorageClass")]
    public BlockStorageClass? BlockStorageClass { get; set; }
}

/// <summary>
/// Represents the block storage class values for Rook/Ceph.
/// </summary>
public class BlockStorageClass
{
    /// <summary>
    /// Gets or sets the parameters for the block storage class.
    /// </summary>
    [YamlMember(Alias = "parameters")]
    public Parameters? Parameters { get; set; }
}

/// <summary>
/// Represents the parameters for the block storage class.
/// </summary>
public class Parameters
{
    /// <summary>
    /// Gets or sets the filesystem type.
    /// </summary>
    [YamlMember(Alias = "fstype")]
    public string? Fstype { get; set; }
}

/// <summary>
/// Represents the Rook/Ceph cluster values.
/// </summary>
public class Cluster
{
    /// <summary>
    /// Gets or sets the specification of the Rook/Ceph cluster.
    /// </summary>
    [YamlMember(Alias = "spec")]
    public Spec? Spec { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether to remove OSDs if out and safe to remove.
    /// </summary>
    [YamlMember(Alias = "removeOSDsIfOutAndSafeToRemove")]
    public bool RemoveOsDsIfOutAndSafeToRemove { get; set; }

    /// <summary>
    /// Gets or sets the storage configuration for the Rook/Ceph cluster.
    /// </summary>
    [YamlMember(Alias = "storage")]
    public Storage? Storage { get; set; }

    /// <summary>
    /// Gets or sets the resource configuration for the Rook/Ceph cluster.
    /// </summary>
    [YamlMember(Alias = "resources")]
    public ClusterResources? Resources { get; set; }
}

/// <summary>
/// Represents the resource configuration for the Rook/Ceph cluster.
/// </summary>
public class ClusterResources
{
    /// <summary>
    /// Gets or sets the MGR (Manager) resources.
    /// </summary>
    [YamlMember(Alias = "mgr")]
    public Mgr? Mgr { get; set; }

    /// <summary>
    /// Gets or sets the MON (Monitor) resources.
    /// </summary>
    [YamlMember(Alias = "mon")]
    public Mgr? Mon { get; set; }

    /// <summary>
    /// Gets or sets the OSD (Object Storage Daemon) resources.
    /// </summary>
    [YamlMember(Alias = "osd")]
    public Mgr? Osd { get; set; }
}

/// <summary>
/// Represents the resource requests and limits for a component.
/// </summary>
public class Mgr
{
    /// <summary>
    /// Gets or sets the resource requests.
    /// </summary>
    [YamlMember(Alias = "requests")]
    public Limits? Requests { get; set; }
}

/// <summary>
/// Represents the specification of the Rook/Ceph cluster.
/// </summary>
public class Spec
{
    /// <summary>
    /// Gets or sets the data directory host path.
    /// </summary>
    [YamlMember(Alias = "dataDirHostPath")]
    public string? DataDirHostPath { get; set; }
}

/// <summary>
/// Represents the storage configuration for the Rook/Ceph cluster.
/// </summary>
public class Storage
{
    /// <summary>
    /// Gets or sets a value indicating whether to use all nodes for storage.
    /// </summary>
    [YamlMember(Alias = "useAllNodes")]
    public bool UseAllNodes { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether to use all devices for storage.
    /// </summary>
    [YamlMember(Alias = "useAllDevices")]
    public bool UseAllDevices { get; set; }

    /// <summary>
    /// Gets or sets the device filter for storage.
    /// </summary>
    [YamlMember(Alias = "deviceFilter")]
    public string? DeviceFilter { get; set; }

    /// <summary>
    /// Gets or sets the configuration for storage.
    /// </summary>
    [YamlMember(Alias = "config")]
    public Config? Config { get; set; }

    /// <summary>
    /// Gets or sets the nodes for storage.
    /// </summary>
    [YamlMember(Alias = "nodes")]
    public Node[]? Nodes { get; set; }
}

/// <summary>
/// Represents the configuration for storage.
/// </summary>
public class Config
{
    /// <summary>
    /// Gets or sets the metadata device for storage.
    /// </summary>
    [YamlMember(Alias = "metadataDevice")]
    public string? MetadataDevice { get; set; }
}

/// <summary>
/// Represents a node for storage.
/// </summary>
public class Node
{
    /// <summary>
    /// Gets or sets the name of the node.
    /// </summary>
    [YamlMember(Alias = "name")]
    public string? Name { get; set; }

    /// <summary>
    /// Gets or sets the devices for storage.
    /// </summary>
    [YamlMember(Alias = "devices")]
    public Device[]? Devices { get; set; }

    /// <summary>
    /// Gets or sets the device filter for storage.
    /// </summary>
    [YamlMember(Alias = "deviceFilter")]
    public string? DeviceFilter { get; set; }

    /// <summary>
    /// Gets or sets the configuration for storage.
    /// </summary>
    [YamlMember(Alias = "config")]
    public Config? Config { get; set; }
}

/// <summary>
/// Represents a device for storage.
/// </summary>
public class Device
{
    /// <summary>
    /// Gets or sets the name of the device.
    /// </summary>
    [YamlMember(Alias = "name")]
    public string? Name { get; set; }
}

/// <summary>
/// Represents the Rook/Ceph operator values.
/// </summary>
public class Operator
{
    /// <summary>
    /// Gets or sets the data for the operator.
    /// </summary>
    [YamlMember(Alias = "data")]
    public Data? Data { get; set; }
}

/// <summary>
/// Represents the data for the operator.
/// </summary>
public class Data
{
    /// <summary>
    /// Gets or sets the log level for Rook.
    /// </summary>
    [YamlMember(Alias = "rookLogLevel")]
    public string? RookLogLevel { get; set; }
}
