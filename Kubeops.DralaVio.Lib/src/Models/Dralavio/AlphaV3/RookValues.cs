/*
 * Maps the Rook values section. It holds namespace and exposure settings, then a cluster block
 * with the data path, storage device selection and per-daemon resource requests, and an operator
 * block with its log level. Storage can be set cluster-wide in Storage or per node, since Node
 * repeats deviceFilter and config from Storage.
 */
using YamlDotNet.Serialization;

namespace Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV3;

public class RookValues
{
    [YamlMember(Alias = "namespace")]
    public string? Namespace { get; set; }

    [YamlMember(Alias = "nodePort")]
    public long? NodePort { get; set; }

    [YamlMember(Alias = "hostname")]
    public string? hostName { get; set; }

    [YamlMember(Alias = "cluster")]
    public Cluster? Cluster { get; set; }

    [YamlMember(Alias = "operator")]
    public Operator? Operator { get; set; }
}

public class Cluster
{
    [YamlMember(Alias = "spec")]
    public Spec? Spec { get; set; }

    /// <summary>
    /// The alias removeOSDsIfOutAndSafeToRemove must be matched exactly. The value is non-nullable,
    /// so an absent key reads as false.
    /// </summary>
    [YamlMember(Alias = "removeOSDsIfOutAndSafeToRemove")]
    public bool RemoveOsDsIfOutAndSafeToRemove { get; set; }

    [YamlMember(Alias = "storage")]
    public Storage? Storage { get; set; }

    [YamlMember(Alias = "resources")]
    public ClusterResources? Resources { get; set; }
}

/// <summary>
/// mgr, mon and osd all use the Mgr type, so each is written as a requests block of the same shape.
/// </summary>
public class ClusterResources
{
    [YamlMember(Alias = "mgr")]
    public Mgr? Mgr { get; set; }

    [YamlMember(Alias = "mon")]
    public Mgr? Mon { get; set; }

    [YamlMember(Alias = "osd")]
    public Mgr? Osd { get; set; }
}

public class Mgr
{
    [YamlMember(Alias = "requests")]
    public Limits? Requests { get; set; }
}

public class Spec
{
    [YamlMember(Alias = "dataDirHostPath")]
    public string? DataDirHostPath { get; set; }
}

/// <summary>
/// useAllNodes and useAllDevices are false when left out. nodes is a list of named entries, each
/// with its own devices list.
/// </summary>
public class Storage
{
    [YamlMember(Alias = "useAllNodes")]
    public bool UseAllNodes { get; set; }

    [YamlMember(Alias = "useAllDevices")]
    public bool UseAllDevices { get; set; }

    [YamlMember(Alias = "deviceFilter")]
    public string? DeviceFilter { get; set; }

    [YamlMember(Alias = "config")]
    public Config? Config { get; set; }

    [YamlMember(Alias = "nodes")]
    public Node[]? Nodes { get; set; }
}

public class Config
{
    [YamlMember(Alias = "metadataDevice")]
    public string? MetadataDevice { get; set; }
}

/// <summary>
/// Per-node fields that mirror the deviceFilter and config of Storage. For example, the path nodes,
/// first item, devices, first item, name maps to Nodes[0].Devices[0].Name.
/// </summary>
public class Node
{
    [YamlMember(Alias = "name")]
    public string? Name { get; set; }

    [YamlMember(Alias = "devices")]
    public Device[]? Devices { get; set; }
    
    [YamlMember(Alias = "deviceFilter")]
    public string? DeviceFilter { get; set; }

    [YamlMember(Alias = "config")]
    public Config? Config { get; set; }
}

public class Device
{
    [YamlMember(Alias = "name")]
    public string? Name { get; set; }
}

public class Operator
{
    [YamlMember(Alias = "data")]
    public Data? Data { get; set; }
}

public class Data
{
    [YamlMember(Alias = "rookLogLevel")]
    public string? RookLogLevel { get; set; }
}
