using YamlDotNet.Serialization;

namespace Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV3;

/// <summary>
/// Values for the OpenSearch add-on. replicas is a string, not a number, so a YAML integer is read
/// as text. Resources uses the Limits type for both requests and limits.
/// </summary>
public class OpenSearchValues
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
    /// Gets or sets the open search java opts for the Dralavio model.
    /// </summary>
    /// <value>
    /// The open search java opts.
    /// </value>
    [YamlMember(Alias = "opensearchJavaOpts")]
    public string? OpensearchJavaOpts { get; set; }
    /// <summary>
    /// Gets or sets the number of replicas for the Dralavio model.
    /// </summary>
    /// <value>
    /// The number of replicas.
    /// </value>
    [YamlMember(Alias = "replicas")]
    public string? replicas { get; set; }
    /// <summary>
    /// Gets or sets the resources for the Dralavio model.
    /// </summary>
    /// <value>
    /// The resources.
    /// </value>
    [YamlMember(Alias = "resources")]
    public OpenSearchValuesResources? Resources { get; set; }
    /// <summary>
    /// Gets or sets the persistence configuration for the Dralavio model.
    /// </summary>
    /// <value>
    /// The persistence configuration.
    /// </value>
    [YamlMember(Alias = "persistence")]
    public Persistence? Persistence { get; set; }
    /// <summary>
    /// Gets or sets the security configuration for the Dralavio model.
    /// </summary>
    /// <value>
    /// The security configuration.
    /// </value>
    [YamlMember(Alias = "securityConfig")]
    public SecurityConfig? SecurityConfig { get; set; }
}
/// <summary>
/// Enabled, EnableInitChown and the other booleans are non-nullable, so a missing key reads as
/// false.
/// </summary>
public class Persistence
{
    /// <summary>
    /// Gets or sets the size of the data volume in the OpenSearch instance.
    /// </summary>
    /// <value>
    /// The size of the data volume.
    /// </value>
    [YamlMember(Alias = "size")]
    public string? Size { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the data volume is enabled in the OpenSearch instance.
    /// </summary>
    /// <value>
    /// True if the data volume is enabled, false otherwise.
    /// </value>
    [YamlMember(Alias = "enabled")]
    public bool Enabled { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether to enable Init Chown for the data volume in the OpenSearch instance.
    /// </summary>
    /// <value>
    /// True if Init Chown is enabled, false otherwise.
    /// </value>
    [YamlMember(Alias = "enableInitChown")]
    public bool EnableInitChown { get; set; }

    /// <summary>
    /// Gets or sets the labels for the data volume in the OpenSearch instance.
    /// </summary>
    /// <value>
    /// The labels for the data volume.
    /// </value>
    [YamlMember(Alias = "labels")]
    public Labels? Labels { get; set; }

    /// <summary>
    /// Gets or sets the storage class for the data volume in the OpenSearch instance.
    /// </summary>
    /// <value>
    /// The storage class for the data volume.
    /// </value>
    [YamlMember(Alias = "storageClass")]
    public string? StorageClass { get; set; }

    /// <summary>
    /// Gets or sets the access modes for the data volume in the OpenSearch instance.
    /// </summary>
    /// <value>
    /// The access modes for the data volume.
    /// </value>
    [YamlMember(Alias = "accessModes")]
    public string[]? AccessModes { get; set; }
}
/// <summary>
/// A missing "enabled" key reads as false.
/// </summary>
public class Labels
{
    /// <summary>
    /// Gets or sets a value indicating whether the labels are enabled in the OpenSearch instance.
    /// </summary>
    /// <value>
    /// True if the labels are enabled, false otherwise.
    /// </value>
    [YamlMember(Alias = "enabled")]
    public bool Enabled { get; set; }
}
/// <summary>
/// Requests and limits share the Limits type, each holding CPU and memory strings.
/// </summary>
public class OpenSearchValuesResources
{
    /// <summary>
    /// Gets or sets the requests for the OpenSearch instance resources.
    /// </summary>
    /// <value>
    /// The requests for the OpenSearch instance resources.
    /// </value>
    [YamlMember(Alias = "requests")]
    public Limits? Requests { get; set; }

    /// <summary>
    /// Gets or sets the limits for the OpenSearch instance resources.
    /// </summary>
    /// <value>
    /// The limits for the OpenSearch instance resources.
    /// </value>
    [YamlMember(Alias = "limits")]
    public Limits? Limits { get; set; }
}
/// <summary>
/// Quantity strings are kept as written and not parsed.
/// </summary>
public class Limits
{
    /// <summary>
    /// Gets or sets the CPU requests/limits for the OpenSearch instance resources.
    /// </summary>
    /// <value>
    /// The CPU requests/limits for the OpenSearch instance resources.
    /// </value>
    [YamlMember(Alias = "cpu")]
    public string? Cpu { get; set; }

    /// <summary>
    /// Gets or sets the memory requests/limits for the OpenSearch instance resources.
    /// </summary>
    /// <value>
    /// The memory requests/limits for the OpenSearch instance resources.
    /// </value>
    [YamlMember(Alias = "memory")]
    public string? Memory { get; set; }
}
/// <summary>
/// A missing "enabled" key reads as false, so the security configuration is off unless it is set.
/// </summary>
public class SecurityConfig
{
    /// <summary>
    /// Gets or sets a value indicating whether the security configuration is enabled in the OpenSearch instance.
    /// </summary>
    /// <value>
    /// True if the security configuration is enabled, false otherwise.
    /// </value>
    [YamlMember(Alias = "enabled")]
    public bool Enabled { get; set; }
}
