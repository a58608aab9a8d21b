/*
 * Defines the classes YamlDotNet maps to and from YAML. Each class is a plain bag of
 * auto-properties, and each YamlMember alias fixes the exact YAML key, so a C# name can differ
 * from its key in case or wording. The *Values classes hold per-component settings and reach
 * nested sections through child classes, for example HarborValues → HarborPersistence →
 * PersistentVolumeClaim → Registry. No class holds logic or shared state; most members are
 * nullable, so a missing key leaves null, while bool members fall back to false. Several nested
 * shapes are reused across sections, such as Limits and PostgresResources, so changing one of them
 * changes every YAML section that uses it.
 */
using System;
using System.Collections.Generic;

namespace Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV5
{
/// <summary>
/// Every member is a nullable string, so numeric-looking values such as a memory size are carried
/// as text and never parsed here.
/// </summary>
public class Worker
{
    [YamlDotNet.Serialization.YamlMember(Alias = "name")]
    public  string? Name { get; set; }

    /// <summary>
    /// The key is matched exactly as the alias spells it, 'ipAdress'. Renaming the property is
    /// harmless, but changing the alias changes the YAML this class reads and writes.
    /// </summary>
    [YamlDotNet.Serialization.YamlMember(Alias = "ipAdress")]
    public string? IpAdress { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "user")]
    public string? User { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "password")]
    public  string? Password { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "kubeversion")]
    public string? Kubeversion { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "status")]
    public string? Status { get; set; }

        /// <summary>
        /// These property names start lower-case and differ from their aliases, but only the alias
        /// decides the key, so systemCPU still maps to 'systemCpu'.
        /// </summary>
        [YamlDotNet.Serialization.YamlMember(Alias = "systemMemory")]
        public string? systemMemory { get; set; }

        [YamlDotNet.Serialization.YamlMember(Alias = "systemCpu")]
        public string? systemCPU { get; set; }
    }
/// <summary>
/// ReplicaCount and LogLevel are long?, so an absent key leaves null rather than 0, and callers can
/// tell unset from zero.
/// </summary>
public class CertmanValues
{
    [YamlDotNet.Serialization.YamlMember(Alias = "namespace")]
    public string? Namespace { get; set; }
    
    [YamlDotNet.Serialization.YamlMember(Alias = "replicaCount")]
    public long? ReplicaCount { get; set; }
    
    [YamlDotNet.Serialization.YamlMember(Alias = "logLevel")]
    public long? LogLevel { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "secretName")]
    public string? secretName { get; set; }

    /// <summary>
    /// The values are typed object, so whatever mapping, list or scalar appears under
    /// 'advancedParameters' is kept without a fixed schema, and callers must check the runtime type
    /// of each value.
    /// </summary>
    [YamlDotNet.Serialization.YamlMember(Alias = "advancedParameters")]
    public IDictionary<string, object>? AdvancedParameters { get; set; }
}
/// <summary>
/// Has only a namespace and the free-form map, so any other setting for this section has to go
/// through AdvancedParameters.
/// </summary>
public class OpaValues
{
    [YamlDotNet.Serialization.YamlMember(Alias = "namespace")]
    public string? Namespace { get; set; }
    [YamlDotNet.Serialization.YamlMember(Alias = "advancedParameters")]
    public IDictionary<string, object>? AdvancedParameters { get; set; }
}
public class IngressValues
{
    [YamlDotNet.Serialization.YamlMember(Alias = "namespace")]
    public string? Namespace { get; set; }

    /// <summary>
    /// A string array, so the YAML gives a sequence of strings under 'externalIPs'.
    /// </summary>
    [YamlDotNet.Serialization.YamlMember(Alias = "externalIPs")]
    public string[]? externalIPs { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "advancedParameters")]
    public IDictionary<string, object>? AdvancedParameters { get; set; }
}
public class FilebeatValues
{
    [YamlDotNet.Serialization.YamlMember(Alias = "namespace")]
    public string? Namespace { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "advancedParameters")]
    public IDictionary<string, object>? AdvancedParameters { get; set; }
}
/// <summary>
/// Has no namespace or free-form map. Resources reuses PostgresResources, so the storage request
/// sits at resources.requests.storage. The storage class key here is 'storageClassName', whereas
/// Postgres uses 'storageClass', so copying between the two shapes needs the key mapped by hand.
/// </summary>
public class RedisValues
{
    [YamlDotNet.Serialization.YamlMember(Alias = "resources")]
    public PostgresResources? Resources {get;set;}

    [YamlDotNet.Serialization.YamlMember(Alias = "accessModes")]
    public string[]? AccessModes { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "storageClassName")]
    public string? StorageClassName { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "volumeMode")]
    public string? VolumeMode { get; set; }
}
/// <summary>
/// Top of the deepest nesting in the model: harborPersistence leads through persistentVolumeClaim
/// to five volume entries, each with its own size and storage class.
/// </summary>
public class HarborValues
{
    [YamlDotNet.Serialization.YamlMember(Alias = "namespace")]
    public string? Namespace { get; set; }

    /// <summary>
    /// Harborpass, databasePassword and redisPassword are three separate keys; nothing here links
    /// or derives one from another.
    /// </summary>
    [YamlDotNet.Serialization.YamlMember(Alias = "harborpass")]
    public string? Harborpass { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "databasePassword")]
    public string? databasePassword { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "redisPassword")]
    public string? redisPassword { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "externalURL")]
    public string? ExternalUrl { get; set; }

    /// <summary>
    /// long?, so an absent nodePort stays null instead of becoming 0.
    /// </summary>
    [YamlDotNet.Serialization.YamlMember(Alias = "nodePort")]
    public long? NodePort { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "hostname")]
    public string? hostName { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "harborPersistence")]
    public HarborPersistence? HarborPersistence { get; set; }
    [YamlDotNet.Serialization.YamlMember(Alias = "advancedParameters")]
    public IDictionary<string, object>? AdvancedParameters { get; set; }

}
/// <summary>
/// A single-member wrapper that makes the YAML nest as harborPersistence.persistentVolumeClaim;
/// removing it would flatten that key path.
/// </summary>
public class HarborPersistence
{
    [YamlDotNet.Serialization.YamlMember(Alias = "persistentVolumeClaim")]
    public PersistentVolumeClaim? PersistentVolumeClaim { get; set; }
}

/// <summary>
/// Each child is its own class even though most share the same size/storageClass pair. Jobservice
/// alone nests one level deeper.
/// </summary>
public class PersistentVolumeClaim
    {
    [YamlDotNet.Serialization.YamlMember(Alias = "registry")]
    public Registry? Registry { get; set; }
    [YamlDotNet.Serialization.YamlMember(Alias = "jobservice")]
    public Jobservice? Jobservice { get; set; }
    [YamlDotNet.Serialization.YamlMember(Alias = "database")]
    public Database? Database { get; set; }
    [YamlDotNet.Serialization.YamlMember(Alias = "redis")]
    public Redis? Redis { get; set; }
    [YamlDotNet.Serialization.YamlMember(Alias = "trivy")]
    public Trivy? Trivy { get; set; }

}
/// <summary>
/// For example, a block harborPersistence: persistentVolumeClaim: registry: size: 5Gi puts the text
/// '5Gi' in Size; the value is not parsed or checked here.
/// </summary>
public class Registry
{
    [YamlDotNet.Serialization.YamlMember(Alias = "size")]
    public string? Size { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "storageClass")]
    public string? StorageClass { get; set; }
}

/// <summary>
/// Unlike its siblings it has no size of its own; its volume settings sit one level down, under
/// jobLog and scanDataExports.
/// </summary>
public class Jobservice
{
    [YamlDotNet.Serialization.YamlMember(Alias = "jobLog")]
    public JobLog? jobLog { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "scanDataExports")]
    public ScanDataExports? scanDataExports { get; set; }
}
public class JobLog
{
    [YamlDotNet.Serialization.YamlMember(Alias = "size")]
    public string? Size { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "storageClass")]
    public string? StorageClass { get; set; }
}
public class ScanDataExports
{
    [YamlDotNet.Serialization.YamlMember(Alias = "size")]
    public string? Size { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "storageClass")]
    public string? StorageClass { get; set; }
}
/// <summary>
/// Same size/storageClass pair as Registry, JobLog and ScanDataExports, but kept as a separate
/// type, so a change here does not carry over to the others.
/// </summary>
public class Database
{
    [YamlDotNet.Serialization.YamlMember(Alias = "size")]
    public string? Size { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "storageClass")]
    public string? StorageClass { get; set; }
}
/// <summary>
/// This is the volume entry under persistentVolumeClaim.redis and has no link to RedisValues.
/// </summary>
public class Redis
{
    [YamlDotNet.Serialization.YamlMember(Alias = "size")]
    public string? Size { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "storageClass")]
    public string? StorageClass { get; set; }
}
public class Trivy
{
    [YamlDotNet.Serialization.YamlMember(Alias = "size")]
    public string? Size { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "storageClass")]
    public string? StorageClass { get; set; }
}
/// <summary>
/// nodePort is not a direct member here but sits under 'service', so the YAML path is
/// service.nodePort. The property nameSpace still reads the 'namespace' key.
/// </summary>
public class KubeOpsDashboardValues
{
    [YamlDotNet.Serialization.YamlMember(Alias = "namespace")]
    public string? nameSpace { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "hostname")]
    public string? hostName { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "service")]
    public Service? Service { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "advancedParameters")]
    public IDictionary<string, object>? AdvancedParameters { get; set; }

}
/// <summary>
/// Holds only nodePort and is used only by KubeOpsDashboardValues.
/// </summary>
public class Service
{
    [YamlDotNet.Serialization.YamlMember(Alias = "nodePort")]
    public long? NodePort { get; set; }

}
public class LogtashValues
{
    [YamlDotNet.Serialization.YamlMember(Alias = "namespace")]
    public string? Namespace { get; set; }

    /// <summary>
    /// Reuses the Postgres shape, so under 'volumeClaimTemplate' the keys are
    /// resources.requests.storage, accessModes, storageClass and volumeMode.
    /// </summary>
    [YamlDotNet.Serialization.YamlMember(Alias = "volumeClaimTemplate")]
    public Postgres VolumeClaimTemplate { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "advancedParameters")]
    public IDictionary<string, object>? AdvancedParameters { get; set; }

}
/// <summary>
/// Only LogtashValues references this class; its Resources member shares PostgresResources with
/// RedisValues.
/// </summary>
public class Postgres
{
    [YamlDotNet.Serialization.YamlMember(Alias = "resources")]
    public PostgresResources? Resources { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "accessModes")]
    public string[]? AccessModes { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "storageClass")]
    public string? StorageClass { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "volumeMode")]
    public string? VolumeMode { get; set; }

}
/// <summary>
/// A two-level wrapper that nests the storage request as resources.requests.storage. Both
/// RedisValues and Postgres use it, so altering it changes both sections.
/// </summary>
public class PostgresResources
{
    [YamlDotNet.Serialization.YamlMember(Alias = "requests")]
    public Requests? Requests { get; set; }
}
public class Requests
{
    /// <summary>
    /// Free text, e.g. '10Gi'; no unit or format check happens in this model.
    /// </summary>
    [YamlDotNet.Serialization.YamlMember(Alias = "storage")]
    public string? Storage { get; set; }
}
/// <summary>
/// The namespace/nodePort/hostname trio also appears in HarborValues and RookValues, but each class
/// declares its own copy with the same aliases.
/// </summary>
public class OpenSearchDashboardValues
{
    [YamlDotNet.Serialization.YamlMember(Alias = "namespace")]
    public string? Namespace { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "nodePort")]
    public long? NodePort { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "hostname")]
    public string? hostName { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "advancedParameters")]
    public IDictionary<string, object>? AdvancedParameters { get; set; }

}
/// <summary>
/// Gathers the resource, persistence and security sections for this component along with the
/// free-form map.
/// </summary>
public class OpenSearchValues
{
    [YamlDotNet.Serialization.YamlMember(Alias = "namespace")]
    public string? Namespace { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "opensearchJavaOpts")]
    public string? OpensearchJavaOpts { get; set; }

    /// <summary>
    /// Typed string, unlike the long counts in CertmanValues, so a YAML value of 3 is held as the
    /// text '3'.
    /// </summary>
    [YamlDotNet.Serialization.YamlMember(Alias = "replicas")]
    public string? replicas { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "resources")]
    public OpenSearchValuesResources? Resources { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "persistence")]
    public Persistence? Persistence { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "securityConfig")]
    public SecurityConfig? SecurityConfig { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "advancedParameters")]
    public IDictionary<string, object>? AdvancedParameters { get; set; }

}

/// <summary>
/// Enabled and EnableInitChown are plain bool, so a missing key reads as false and cannot be told
/// apart from an explicit false. Labels.Enabled and SecurityConfig.Enabled behave the same way.
/// </summary>
public class Persistence
{
    [YamlDotNet.Serialization.YamlMember(Alias = "size")]
    public string? Size { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "enabled")]
    public bool Enabled { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "enableInitChown")]
    public bool EnableInitChown { get; set; }

    /// <summary>
    /// A wrapper that nests as labels.enabled rather than a bare bool key.
    /// </summary>
    [YamlDotNet.Serialization.YamlMember(Alias = "labels")]
    public Labels? Labels { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "storageClass")]
    public string? StorageClass { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "accessModes")]
    public string[]? AccessModes { get; set; }
}
public class Labels
{
    [YamlDotNet.Serialization.YamlMember(Alias = "enabled")]
    public bool Enabled { get; set; }
}
/// <summary>
/// Both requests and limits use the Limits type, so each has a cpu and a memory string. For
/// example, requests: {cpu: '1', memory: 2Gi} sets Requests.Cpu to '1' and Requests.Memory to
/// '2Gi'.
/// </summary>
public class OpenSearchValuesResources
{
    [YamlDotNet.Serialization.YamlMember(Alias = "requests")]
    public Limits? Requests { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "limits")]
    public Limits? Limits { get; set; }
}
/// <summary>
/// Also used by Mgr.Requests, so these two keys appear in several sections; adding a key here adds
/// it to all of them.
/// </summary>
public class Limits
{
    [YamlDotNet.Serialization.YamlMember(Alias = "cpu")]
    public string? Cpu { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "memory")]
    public string? Memory { get; set; }
}
public class SecurityConfig
{
    [YamlDotNet.Serialization.YamlMember(Alias = "enabled")]
    public bool Enabled { get; set; }
}
/// <summary>
/// Settings for the two parts are split into GrafanaResources and PrometheusResources, each with
/// its own storage, nodePort and hostname keys.
/// </summary>
public class PrometheusValues
{ 
    [YamlDotNet.Serialization.YamlMember(Alias = "namespace")]
    public string? Namespace { get; set; }

    /// <summary>
    /// A bool, so an absent key leaves false.
    /// </summary>
    [YamlDotNet.Serialization.YamlMember(Alias = "privateRegistry")]
    public bool PrivateRegistry { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "grafanaUsername")]
    public string? GrafanaUsername { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "grafanaPassword")]
    public string? GrafanaPassword { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "grafanaResources")]
    public GrafanaResources? GrafanaResources { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "prometheusResources")]
    public PrometheusResources? PrometheusResources { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "advancedParameters")]
    public IDictionary<string, object>? AdvancedParameters { get; set; }

}
public class GrafanaResources
{
    [YamlDotNet.Serialization.YamlMember(Alias = "storageClass")]
    public string? StorageClass { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "storage")]
    public string? Storage { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "nodePort")]
    public long? NodePort { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "hostname")]
    public string? hostName { get; set; }

}
/// <summary>
/// Retention and RetentionSize are free text; this model enforces no format on them.
/// </summary>
public class PrometheusResources
{
    [YamlDotNet.Serialization.YamlMember(Alias = "storageClass")]
    public string? StorageClass { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "storage")]
    public string? Storage { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "retention")]
    public string? Retention { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "retentionSize")]
    public string? RetentionSize { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "nodePort")]
    public long? NodePort { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "hostname")]
    public string? hostName { get; set; }

}
/// <summary>
/// Has no AdvancedParameters of its own; free-form settings go under cluster.advancedParameters or
/// operator.advancedParameters instead.
/// </summary>
public class RookValues
{
    [YamlDotNet.Serialization.YamlMember(Alias = "namespace")]
    public string? Namespace { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "nodePort")]
    public long? NodePort { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "hostname")]
    public string? hostName { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "cluster")]
    public Cluster? Cluster { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "operator")]
    public Operator? Operator { get; set; }


}
public class Cluster
{
    [YamlDotNet.Serialization.YamlMember(Alias = "spec")]
    public Spec? Spec { get; set; }

    /// <summary>
    /// The C# name differs in case from the alias; only the alias 'removeOSDsIfOutAndSafeToRemove'
    /// is matched, and an absent key reads as false.
    /// </summary>
    [YamlDotNet.Serialization.YamlMember(Alias = "removeOSDsIfOutAndSafeToRemove")]
    public bool RemoveOsDsIfOutAndSafeToRemove { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "storage")]
    public Storage? Storage { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "resources")]
    public ClusterResources? Resources { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "advancedParameters")]
    public IDictionary<string, object>? AdvancedParameters { get; set; }

}
/// <summary>
/// mgr, mon and osd all use the Mgr type, so each reads a requests block with cpu and memory, e.g.
/// osd.requests.memory.
/// </summary>
public class ClusterResources
{
    [YamlDotNet.Serialization.YamlMember(Alias = "mgr")]
    public Mgr? Mgr { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "mon")]
    public Mgr? Mon { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "osd")]
    public Mgr? Osd { get; set; }
}

/// <summary>
/// Its single member is typed Limits, so requests here carries the same cpu and memory keys as in
/// OpenSearchValuesResources.
/// </summary>
public class Mgr
{
    [YamlDotNet.Serialization.YamlMember(Alias = "requests")]
    public Limits? Requests { get; set; }
}
public class Spec
{
    [YamlDotNet.Serialization.YamlMember(Alias = "dataDirHostPath")]
    public string? DataDirHostPath { get; set; }
}
/// <summary>
/// Device settings exist at two levels: the cluster-wide deviceFilter and config here, and per-node
/// values in Nodes, where each Node repeats deviceFilter and config. UseAllNodes and UseAllDevices
/// read as false when absent.
/// </summary>
public class Storage
{
    [YamlDotNet.Serialization.YamlMember(Alias = "useAllNodes")]
    public bool UseAllNodes { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "useAllDevices")]
    public bool UseAllDevices { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "deviceFilter")]
    public string? DeviceFilter { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "config")]
    public Config? Config { get; set; }

    /// <summary>
    /// For example, nodes: [{name: n1, devices: [{name: d1}]}] gives one Node named 'n1' whose
    /// Devices array holds one Device named 'd1'.
    /// </summary>
    [YamlDotNet.Serialization.YamlMember(Alias = "nodes")]
    public Node[]? Nodes { get; set; }
}
public class Config
{
    [YamlDotNet.Serialization.YamlMember(Alias = "metadataDevice")]
    public string? MetadataDevice { get; set; }
}
public class Node
{
    [YamlDotNet.Serialization.YamlMember(Alias = "name")]
    public string? Name { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "devices")]
    public Device[]? Devices { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "deviceFilter")]
    public string? DeviceFilter { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "config")]
    public Config? Config { get; set; }
}
public class Device
{
    [YamlDotNet.Serialization.YamlMember(Alias = "name")]
    public string? Name { get; set; }
}
/// <summary>
/// The log level sits one level down as data.rookLogLevel, next to this section's own free-form
/// map.
/// </summary>
public class Operator
{
    [YamlDotNet.Serialization.YamlMember(Alias = "data")]
    public Data? Data { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "advancedParameters")]
    public IDictionary<string, object>? AdvancedParameters { get; set; }
}
public class Data
{
    [YamlDotNet.Serialization.YamlMember(Alias = "rookLogLevel")]
    public string? RookLogLevel { get; set; }
}
/// <summary>
/// Credentials are split across two nested auth blocks, keycloak.auth and postgresql.auth. The
/// nodePort property is named lower-case but still maps to 'nodePort'.
/// </summary>
public class KeycloakValues
{
    [YamlDotNet.Serialization.YamlMember(Alias = "namespace")]
    public string? Namespace { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "storageClass")]
    public string? StorageClass { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "nodePort")]
    public long? nodePort { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "hostname")]
    public string? hostName { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "keycloak")]
    public Keycloak? Keycloak { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "postgresql")]
    public Postgresql? Postgresql { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "advancedParameters")]
    public IDictionary<string, object>? AdvancedParameters { get; set; }

}
public class Keycloak
{
    [YamlDotNet.Serialization.YamlMember(Alias = "auth")]
    public KeycloakAuth? Auth { get; set; }
}
/// <summary>
/// Holds both explicit admin credentials and an existingSecret name. The model does not choose
/// between them; whichever keys are present are read.
/// </summary>
public class KeycloakAuth
{
    [YamlDotNet.Serialization.YamlMember(Alias = "adminUser")]
    public string? AdminUser { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "adminPassword")]
    public string? AdminPassword { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "existingSecret")]
    public string? ExistingSecret { get; set; }
}
public class Postgresql
{
    [YamlDotNet.Serialization.YamlMember(Alias = "auth")]
    public PostgresqlAuth? Auth { get; set; }
}
/// <summary>
/// postgresPassword and password are separate keys with separate properties, next to username,
/// database and existingSecret.
/// </summary>
public class PostgresqlAuth
{
    [YamlDotNet.Serialization.YamlMember(Alias = "postgresPassword")]
    public string? PostgresPassword { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "username")]
    public string? Username { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "password")]
    public string? Password { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "database")]
    public string? Database { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "existingSecret")]
    public string? ExistingSecret { get; set; }
}
/// <summary>
/// The three bool switches, useNodeAgent, defaultVolumesToFsBackup and useVolumeSnapshots, read as
/// false when their keys are absent.
/// </summary>
public class VeleroValues
{
    //Global
    [YamlDotNet.Serialization.YamlMember(Alias = "namespace")]
    public string? Namespace { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "accessKeyId")]
    public string? AccessKeyId { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "secretAccessKey")]
    public string? SecretAccessKey { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "useNodeAgent")]
    public bool UseNodeAgent { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "defaultVolumesToFsBackup")]
    public bool DefaultVolumesToFsBackup { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "provider")]
    public string? Provider { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "bucket")]
    public string? Bucket { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "useVolumeSnapshots")]
    public bool UseVolumeSnapshots { get; set; }

    //logilcal Backup storage location configuration

    [YamlDotNet.Serialization.YamlMember(Alias = "backupLocationConfig")]
    public VeleroBackupLocationConfig? VeleroBackupLocationConfig { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "advancedParameters")]
    public IDictionary<string, object>? AdvancedParameters { get; set; }

}
/// <summary>
/// S3ForcePathStyle reads as false when absent; Region and S3Url are free text with no format check
/// here.
/// </summary>
public class VeleroBackupLocationConfig
{
    [YamlDotNet.Serialization.YamlMember(Alias = "region")]
    public string? Region { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "s3ForcePathStyle")]
    public bool S3ForcePathStyle { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "s3Url")]
    public string? S3Url { get; set; }
}

}
