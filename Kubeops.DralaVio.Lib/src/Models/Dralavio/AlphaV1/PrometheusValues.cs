using YamlDotNet.Serialization;

namespace Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV1;

/// <summary>
/// Represents the values for configuring Prometheus.
/// </summary>
public class PrometheusValues
{
    /// <summary>
    /// Gets or sets the namespace for Prometheus.
    /// </summary>
    [YamlMember(Alias = "namespace")]
    public string? Namespace { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether a private registry is used.
    /// </summary>
    [YamlMember(Alias = "privateRegistry")]
    public bool PrivateRegistry { get; set; }

    /// <summary>
    /// Gets or sets the username for accessing the Grafana dashboard.
    /// </summary>
    [YamlMember(Alias = "grafanaUsername")]
    public string? GrafanaUsername { get; set; }

    /// <summary>
    /// Gets or sets the password for accessing the Grafana dashboard.
    /// </summary>
    [YamlMember(Alias = "grafanaPassword")]
    public string? GrafanaPassword { get; set; }

    /// <summary>
    /// Gets or sets the resources configuration for Grafana.
    /// </summary>
    [YamlMember(Alias = "grafanaResources")]
    public GrafanaResources? GrafanaResources { get; set; }

    /// <summary>
    /// Gets or sets the resources configuration for Prometheus.
    /// </summary>
    [YamlMember(Alias = "prometheusResources")]
    public PrometheusResources? PrometheusResources { get; set; }
}

/// <summary>
/// Represents resources configuration for Grafana.
/// </summary>
public class GrafanaResources
{
    /// <summary>
    /// Gets or sets the storage class for Grafana.
    /// </summary>
    [YamlMember(Alias = "storageClass")]
    public string? StorageClass { get; set; }

    /// <summary>
    /// Gets or sets the storage capacity for Grafana.
    /// </summary>
    [YamlMember(Alias = "storage")]
    public string? Storage { get; set; }

    /// <summary>
    /// Gets or sets the node port configuration for Grafana.
    /// </summary>
    [YamlMember(Alias = "nodePort")]
    public long NodePort { get; set; }

    /// <summary>
    /// Gets or sets the hostname for Grafana.
    /// </summary>
    [YamlMember(Alias = "hostname")]
    public string? hostName { get; set; }
}

/// <summary>
/// Represents resources configuration for Prometheus.
/// </summary>
public class PrometheusResources
{
    /// <summary>
    /// Gets or sets the storage class for Prometheus.
    /// </summary>
    [YamlMember(Alias = "storageClass")]
    public string? StorageClass { get; set; }

    /// <summary>
    /// Gets or sets the storage capacity for Prometheus.
    /// </summary>
    [YamlMember(Alias = "storage")]
    public string? Storage { get; set; }

    /// <summary>
    /// Gets or sets the retention period for Prometheus metrics.
    /// </summary>
    [YamlMember(Alias = "retention")]
    public string? Retention { get; set; }

    /// <summary>
    /// Gets or sets the retention size for Prometheus metrics.
    /// </summary>
    [YamlMember(Alias = "retentionSize")]
    public string? RetentionSize { get; set; }

    /// <summary>
    /// Gets or sets the node port configuration for Prometheus.
    /// </summary>
    [YamlMember(Alias = "nodePort")]
    public long NodePort { get; set; }

    /// <summary>
    /// Gets or sets the hostname for Prometheus.
    /// </summary>
    [YamlMember(Alias = "hostname")]
    public string? hostName { get; set; }
}
