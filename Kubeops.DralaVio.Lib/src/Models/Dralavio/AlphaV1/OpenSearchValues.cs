using YamlDotNet.Serialization;

namespace Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV1;

/// <summary>
/// Represents the values for configuring OpenSearch.
/// </summary>
public class OpenSearchValues
{
    /// <summary>
    /// Gets or sets the namespace for the OpenSearch instance.
    /// </summary>
    [YamlMember(Alias = "namespace")]
    public string? Namespace { get; set; }

    /// <summary>
    /// Gets or sets the JVM options for OpenSearch.
    /// </summary>
    [YamlMember(Alias = "opensearchJavaOpts")]
    public string? OpensearchJavaOpts{ get; set; }

    /// <summary>
    /// Gets or sets the replica count in the OpenSearch cluster.
    /// </summary>
    [YamlMember(Alias = "replicas")]
    public string? replicas { get; set; }

    /// <summary>
    /// Gets or sets the resource requirements for OpenSearch nodes.
    /// </summary>
    [YamlMember(Alias = "resources")]
    public OpenSearchValuesResources? Resources { get; set; }

    /// <summary>
    /// Gets or sets the persistence configuration for OpenSearch.
    /// </summary>
    [YamlMember(Alias = "persistence")]
    public Persistence? Persistence { get; set; }

    /// <summary>
    /// Gets or sets the security configuration for OpenSearch.
    /// </summary>
    [YamlMember(Alias = "securityConfig")]
    public SecurityConfig? SecurityConfig { get; set; }
}

/// <summary>
/// Represents the persistence configuration for OpenSearch.
/// </summary>
public class Persistence
{
    /// <summary>
    /// Gets or sets the size of the persistent storage.
    /// </summary>
    [YamlMember(Alias = "size")]
    public string? Size { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether persistence is enabled.
    /// </summary>
    [YamlMember(Alias = "enabled")]
    public bool Enabled { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether to enable changing the ownership of persistent volumes.
    /// </summary>
    [YamlMember(Alias = "enableInitChown")]
    public bool EnableInitChown { get; set; }

    /// <summary>
    /// Gets or sets the labels associated with the persistence configuration.
    /// </summary>
    [YamlMember(Alias = "labels")]
    public Labels? Labels { get; set; }

    /// <summary>
    /// Gets or sets the storage class for the persistent storage.
    /// </summary>
    [YamlMember(Alias = "storageClass")]
    public string? StorageClass { get; set; }

    /// <summary>
    /// Gets or sets the access modes for the persistent storage.
    /// </summary>
    [YamlMember(Alias = "accessModes")]
    public string[]? AccessModes { get; set; }
}

/// <summary>
/// Represents labels associated with the persistence configuration.
/// </summary>
public class Labels
{
    /// <summary>
    /// Gets or sets a value indicating whether labels are enabled.
    /// </summary>
    [YamlMember(Alias = "enabled")]
    public bool Enabled { get; set; }
}

/// <summary>
/// Represents the resource requirements for OpenSearch nodes.
/// </summary>
public class OpenSearchValuesResources
{
    /// <summary>
    /// Gets or sets the resource requests for OpenSearch nodes.
    /// </summary>
    [YamlMember(Alias = "requests")]
    public Limits? Requests { get; set; }

    /// <summary>
    /// Gets or sets the resource limits for OpenSearch nodes.
    /// </summary>
    [YamlMember(Alias = "limits")]
    public Limits? Limits { get; set; }
}

/// <summary>
/// Represents resource limits for OpenSearch nodes.
/// </summary>
public class Limits
{
    /// <summary>
    /// Gets or sets the CPU limit for OpenSearch nodes.
    /// </summary>
    [YamlMember(Alias = "cpu")]
    public string? Cpu { get; set; }

    /// <summary>
    /// Gets or sets the memory limit for OpenSearch nodes.
    /// </summary>
    [YamlMember(Alias = "memory")]
    public string? Memory { get; set; }
}

/// <summary>
/// Represents the security configuration for OpenSearch.
/// </summary>
public class SecurityConfig
{
    /// <summary>
    /// Gets or sets a value indicating whether security is enabled.
    /// </summary>
    [YamlMember(Alias = "enabled")]
    public bool Enabled { get; set; }
}
