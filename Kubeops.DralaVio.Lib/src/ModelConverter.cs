/*
 * Upgrades Dralavio configuration models one version step at a time, from V1 up to V5, with one
 * static method per step. Each method builds a fresh AutoMapper configuration that pairs each
 * old-version type with its same-named next-version type, validates it, maps the whole object
 * graph in one call, and then sets the target ApiVersion string. Most members are copied by name.
 * Members the next version adds are ignored (left at the new type's default), filled from a
 * constant, or taken from a differently named source member. The methods share no state, so going
 * from V1 to V5 means calling V1ToV2, V2ToV3, V3ToV4 and V4ToV5 in that order, each on the
 * previous result.
 */
using AutoMapper;
using AlphaV1 = Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV1;
using AlphaV2 = Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV2;
using AlphaV3 = Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV3;
using AlphaV4 = Kubeops.DralaVio.Lib.Models.Dralavio.AlphaV4;
using model = Kubeops.DralaVio.Lib.Models.Dralavio;

namespace Kubeops.DralaVio.Lib;

/// <summary>
/// Provides methods for converting different versions of the Dralavio model.
/// </summary>
public static class ModelConverter
{

    /// <summary>
    /// Converts the Dralavio model from version 4 to version 5.
    /// </summary>
    /// <param name="dralavioModelV4">The Dralavio model version 4 to convert.</param>
    /// <returns>The converted Dralavio model version 5.</returns>
    public static model.AlphaV5.DralavioModel ConvertDralavioModelV4ToV5(AlphaV4.DralavioModel dralavioModelV4)
    {
        // The configuration is rebuilt on each call and kept nowhere, so each conversion pays for
        // building and validating all the maps. Each class reachable from the top-level model
        // needs its own CreateMap here; a nested type pair with no map makes validation or mapping
        // throw instead of being copied.
        var configV4 = new MapperConfiguration(cfg =>
        {
            // The top-level map has no overrides, so each V5 root member must find a V4 member of
            // the same name. The ApiVersion copied this way is replaced after mapping.
            cfg.CreateMap<AlphaV4.DralavioModel, model.AlphaV5.DralavioModel>();
            // RookValues is mapped by plain name matching with no Ignore, so validation requires
            // each V5 RookValues member to find a V4 source.
            cfg.CreateMap<AlphaV4.RookValues, model.AlphaV5.RookValues>();
            cfg.CreateMap<AlphaV4.Zone, model.AlphaV5.Zone>();
            cfg.CreateMap<AlphaV4.Nodes, model.AlphaV5.Nodes>();
            cfg.CreateMap<AlphaV4.Master, model.AlphaV5.Master>();
            cfg.CreateMap<AlphaV4.Worker, model.AlphaV5.Worker>();
            // AdvancedParameters is not copied from V4 and stays at the V5 Cluster type's default
            // value. The same Ignore on Operator, HarborValues and the value types further down
            // means none of them carry AdvancedParameters across this step.
            cfg.CreateMap<AlphaV4.Cluster, model.AlphaV5.Cluster>()
            .ForMember(dest => dest.AdvancedParameters, opt => opt.Ignore());
            cfg.CreateMap<AlphaV4.Spec, model.AlphaV5.Spec>();
            cfg.CreateMap<AlphaV4.Storage, model.AlphaV5.Storage>();
            cfg.CreateMap<AlphaV4.Config, model.AlphaV5.Config>();
            cfg.CreateMap<AlphaV4.Node, model.AlphaV5.Node>();
            cfg.CreateMap<AlphaV4.Device, model.AlphaV5.Device>();
            cfg.CreateMap<AlphaV4.Operator, model.AlphaV5.Operator>()
                .ForMember(dest => dest.AdvancedParameters, opt => opt.Ignore());
            cfg.CreateMap<AlphaV4.Data, model.AlphaV5.Data>();
            cfg.CreateMap<AlphaV4.Keycloak, model.AlphaV5.Keycloak>();
            cfg.CreateMap<AlphaV4.KeycloakAuth, model.AlphaV5.KeycloakAuth>();
            cfg.CreateMap<AlphaV4.Postgresql, model.AlphaV5.Postgresql>();
            cfg.CreateMap<AlphaV4.PostgresqlAuth, model.AlphaV5.PostgresqlAuth>();
            cfg.CreateMap<AlphaV4.PostgresResources, model.AlphaV5.PostgresResources>();
            cfg.CreateMap<AlphaV4.ClusterResources, model.AlphaV5.ClusterResources>();
            cfg.CreateMap<AlphaV4.Mgr, model.AlphaV5.Mgr>();
            cfg.CreateMap<AlphaV4.Limits, model.AlphaV5.Limits>();
            cfg.CreateMap<AlphaV4.Requests, model.AlphaV5.Requests>();
            cfg.CreateMap<AlphaV4.HarborValues, model.AlphaV5.HarborValues>()
            .ForMember(dest => dest.AdvancedParameters, opt => opt.Ignore());
            cfg.CreateMap<AlphaV4.HarborPersistence, model.AlphaV5.HarborPersistence>();
            cfg.CreateMap<AlphaV4.PersistentVolumeClaim, model.AlphaV5.PersistentVolumeClaim>();
            cfg.CreateMap<AlphaV4.Registry, model.AlphaV5.Registry>();
            cfg.CreateMap<AlphaV4.Jobservice, model.AlphaV5.Jobservice>();
            cfg.CreateMap<AlphaV4.JobLog, model.AlphaV5.JobLog>();
            cfg.CreateMap<AlphaV4.ScanDataExports, model.AlphaV5.ScanDataExports>();
            cfg.CreateMap<AlphaV4.Database, model.AlphaV5.Database>();
            cfg.CreateMap<AlphaV4.Redis, model.AlphaV5.Redis>();
            cfg.CreateMap<AlphaV4.Trivy, model.AlphaV5.Trivy>();
            cfg.CreateMap<AlphaV4.Postgres, model.AlphaV5.Postgres>();
            cfg.CreateMap<AlphaV4.OpenSearchValuesResources, model.AlphaV5.OpenSearchValuesResources>();
            cfg.CreateMap<AlphaV4.Persistence, model.AlphaV5.Persistence>();
            cfg.CreateMap<AlphaV4.Labels, model.AlphaV5.Labels>();
            cfg.CreateMap<AlphaV4.SecurityConfig, model.AlphaV5.SecurityConfig>();
            cfg.CreateMap<AlphaV4.GrafanaResources, model.AlphaV5.GrafanaResources>();
            cfg.CreateMap<AlphaV4.PrometheusResources, model.AlphaV5.PrometheusResources>();
            cfg.CreateMap<AlphaV4.Service, model.AlphaV5.Service>();
            cfg.CreateMap<AlphaV4.VeleroBackupLocationConfig, model.AlphaV5.VeleroBackupLocationConfig>();
            // Each of the chart value types from here down gets the same AdvancedParameters
            // Ignore. A value type added to this list whose AdvancedParameters has no V4 source
            // needs the same Ignore, or AssertConfigurationIsValid throws.
            cfg.CreateMap<AlphaV4.FilebeatValues, model.AlphaV5.FilebeatValues>()
            .ForMember(dest => dest.AdvancedParameters, opt => opt.Ignore());
            cfg.CreateMap<AlphaV4.LogtashValues, model.AlphaV5.LogtashValues>()
            .ForMember(dest => dest.AdvancedParameters, opt => opt.Ignore());
            cfg.CreateMap<AlphaV4.OpenSearchValues, model.AlphaV5.OpenSearchValues>()
            .ForMember(dest => dest.AdvancedParameters, opt => opt.Ignore());
            cfg.CreateMap<AlphaV4.OpenSearchDashboardValues, model.AlphaV5.OpenSearchDashboardValues>()
            .ForMember(dest => dest.AdvancedParameters, opt => opt.Ignore());
            cfg.CreateMap<AlphaV4.PrometheusValues, model.AlphaV5.PrometheusValues>()
            .ForMember(dest => dest.AdvancedParameters, opt => opt.Ignore());
            cfg.CreateMap<AlphaV4.OpaValues, model.AlphaV5.OpaValues>()
            .ForMember(dest => dest.AdvancedParameters, opt => opt.Ignore());
            cfg.CreateMap<AlphaV4.KubeOpsDashboardValues, model.AlphaV5.KubeOpsDashboardValues>()
            .ForMember(dest => dest.AdvancedParameters, opt => opt.Ignore());
            cfg.CreateMap<AlphaV4.CertmanValues, model.AlphaV5.CertmanValues>()
            .ForMember(dest => dest.AdvancedParameters, opt => opt.Ignore());
            cfg.CreateMap<AlphaV4.IngressValues, model.AlphaV5.IngressValues>()
            .ForMember(dest => dest.AdvancedParameters, opt => opt.Ignore());
            cfg.CreateMap<AlphaV4.KeycloakValues, model.AlphaV5.KeycloakValues>()
            .ForMember(dest => dest.AdvancedParameters, opt => opt.Ignore());
            cfg.CreateMap<AlphaV4.VeleroValues, model.AlphaV5.VeleroValues>()
            .ForMember(dest => dest.AdvancedParameters, opt => opt.Ignore());

        });

        // Throws AutoMapperConfigurationException listing any destination member that has no
        // source match and no Ignore or MapFrom. Source members with no destination are dropped
        // silently and do not fail it. Running it before Map makes a model mismatch fail every
        // conversion up front, rather than leaving members unset without notice.
        configV4.AssertConfigurationIsValid();

        // Create the mapper
        var mapperV4 = new Mapper(configV4);

        // Map the v4 model to the v5 model
        model.AlphaV5.DralavioModel dralavioModelV5 = mapperV4.Map<model.AlphaV5.DralavioModel>(dralavioModelV4);

        // Overwrites whatever ApiVersion the mapper set, such as the V4 source's own version
        // string, so the result declares V5. If dralavioModelV4 is null, Map returns null and this
        // assignment throws NullReferenceException, so callers must pass a model.
        dralavioModelV5.ApiVersion = "kubeops/dralavio/alpha/v5";

        // The V4 input is only read by the mapper; the returned V5 graph is what later steps or
        // callers work on.
        return dralavioModelV5;
    }

    /// <summary>
    /// Converts the Dralavio model from version 3 to version 4.
    /// </summary>
    /// <param name="dralavioModelV3">The Dralavio model version 3 to convert.</param>
    /// <returns>The converted Dralavio model version 4.</returns>
    public static model.AlphaV4.DralavioModel ConvertDralavioModelV3ToV4(AlphaV3.DralavioModel dralavioModelV3)
    {
        // Besides redirecting the dashboard members, this step fills RpmServer with a constant
        // regardless of input. It leaves Postgres.StorageClass and
        // VeleroValues.VeleroBackupLocationConfig at their V4 defaults.
        var configV4 = new MapperConfiguration(cfg =>
        {
            // RpmServer is always the constant "local". KubeOpsDashboard takes the V3 Headlamp
            // value unchanged, and KubeOpsDashboardValues is built from the V3 HeadlampValues
            // object through the HeadlampValues map below. For example, a V3 model with Headlamp
            // set and HeadlampValues filled yields a V4 model with the same Headlamp value under
            // KubeOpsDashboard.
            cfg.CreateMap<AlphaV3.DralavioModel, model.AlphaV4.DralavioModel>()
                .ForMember(dest => dest.RpmServer, opt => opt.MapFrom(src => "local"))
                .ForMember(dest => dest.KubeOpsDashboard, opt => opt.MapFrom(src => src.Headlamp))
                .ForMember(dest => dest.KubeOpsDashboardValues, opt => opt.MapFrom(src => src.HeadlampValues));
            // The remaining pairs map by identical names. A V4 member with no V3 counterpart on
            // any of them needs an Ignore or MapFrom, as Postgres and VeleroValues have below.
            cfg.CreateMap<AlphaV3.Zone, model.AlphaV4.Zone>();
            cfg.CreateMap<AlphaV3.Nodes, model.AlphaV4.Nodes>();
            cfg.CreateMap<AlphaV3.Master, model.AlphaV4.Master>();
            cfg.CreateMap<AlphaV3.Worker, model.AlphaV4.Worker>();
            cfg.CreateMap<AlphaV3.RookValues, model.AlphaV4.RookValues>();
            cfg.CreateMap<AlphaV3.Cluster, model.AlphaV4.Cluster>();
            cfg.CreateMap<AlphaV3.Spec, model.AlphaV4.Spec>();
            cfg.CreateMap<AlphaV3.Storage, model.AlphaV4.Storage>();
            cfg.CreateMap<AlphaV3.Config, model.AlphaV4.Config>();
            cfg.CreateMap<AlphaV3.Node, model.AlphaV4.Node>();
            cfg.CreateMap<AlphaV3.Device, model.AlphaV4.Device>();
            cfg.CreateMap<AlphaV3.Operator, model.AlphaV4.Operator>();
            cfg.CreateMap<AlphaV3.Data, model.AlphaV4.Data>();
            cfg.CreateMap<AlphaV3.Postgresql, model.AlphaV4.Postgresql>();
            cfg.CreateMap<AlphaV3.PostgresqlAuth, model.AlphaV4.PostgresqlAuth>();
            cfg.CreateMap<AlphaV3.PostgresResources, model.AlphaV4.PostgresResources>();
            cfg.CreateMap<AlphaV3.ClusterResources, model.AlphaV4.ClusterResources>();
            cfg.CreateMap<AlphaV3.Mgr, model.AlphaV4.Mgr>();
            cfg.CreateMap<AlphaV3.Limits, model.AlphaV4.Limits>();
            cfg.CreateMap<AlphaV3.Requests, model.AlphaV4.Requests>();
            cfg.CreateMap<AlphaV3.HarborValues, model.AlphaV4.HarborValues>();
            cfg.CreateMap<AlphaV3.HarborPersistence, model.AlphaV4.HarborPersistence>();
            cfg.CreateMap<AlphaV3.PersistentVolumeClaim, model.AlphaV4.PersistentVolumeClaim>();
            cfg.CreateMap<AlphaV3.Registry, model.AlphaV4.Registry>();
            cfg.CreateMap<AlphaV3.Jobservice, model.AlphaV4.Jobservice>();
            cfg.CreateMap<AlphaV3.JobLog, model.AlphaV4.JobLog>();
            cfg.CreateMap<AlphaV3.ScanDataExports, model.AlphaV4.ScanDataExports>();
            cfg.CreateMap<AlphaV3.Database, model.AlphaV4.Database>();
            cfg.CreateMap<AlphaV3.Redis, model.AlphaV4.Redis>();
            cfg.CreateMap<AlphaV3.Trivy, model.AlphaV4.Trivy>();
            cfg.CreateMap<AlphaV3.FilebeatValues, model.AlphaV4.FilebeatValues>();
            cfg.CreateMap<AlphaV3.LogtashValues, model.AlphaV4.LogtashValues>();
            cfg.CreateMap<AlphaV3.OpenSearchDashboardValues, model.AlphaV4.OpenSearchDashboardValues>();
            cfg.CreateMap<AlphaV3.OpenSearchValues, model.AlphaV4.OpenSearchValues>();
            cfg.CreateMap<AlphaV3.OpenSearchValuesResources, model.AlphaV4.OpenSearchValuesResources>();
            cfg.CreateMap<AlphaV3.Persistence, model.AlphaV4.Persistence>();
            cfg.CreateMap<AlphaV3.Labels, model.AlphaV4.Labels>();
            cfg.CreateMap<AlphaV3.SecurityConfig, model.AlphaV4.SecurityConfig>();
            cfg.CreateMap<AlphaV3.PrometheusValues, model.AlphaV4.PrometheusValues>();
            cfg.CreateMap<AlphaV3.GrafanaResources, model.AlphaV4.GrafanaResources>();
            cfg.CreateMap<AlphaV3.PrometheusResources, model.AlphaV4.PrometheusResources>();
            cfg.CreateMap<AlphaV3.OpaValues, model.AlphaV4.OpaValues>();
            cfg.CreateMap<AlphaV3.Service, model.AlphaV4.Service>();
            cfg.CreateMap<AlphaV3.CertmanValues, model.AlphaV4.CertmanValues>();
            cfg.CreateMap<AlphaV3.IngressValues, model.AlphaV4.IngressValues>();
            // StorageClass gets no value from V3 and keeps the V4 Postgres type's default value.
            cfg.CreateMap<AlphaV3.Postgres, model.AlphaV4.Postgres>()
            .ForMember(dest => dest.StorageClass, opt => opt.Ignore());
            // Cross-name map used by the KubeOpsDashboardValues MapFrom above. Without it the
            // mapper has no way to turn a HeadlampValues object into KubeOpsDashboardValues, and
            // validation fails.
            cfg.CreateMap<AlphaV3.HeadlampValues, model.AlphaV4.KubeOpsDashboardValues>();
            cfg.CreateMap<AlphaV3.KeycloakValues, model.AlphaV4.KeycloakValues>();
            cfg.CreateMap<AlphaV3.Keycloak, model.AlphaV4.Keycloak>();
            cfg.CreateMap<AlphaV3.KeycloakAuth, model.AlphaV4.KeycloakAuth>();
            // VeleroBackupLocationConfig is not filled in this step. The V4ToV5 step maps that
            // type by name, so it copies whatever this member holds by then.
            cfg.CreateMap<AlphaV3.VeleroValues, model.AlphaV4.VeleroValues>()
                .ForMember(dest => dest.VeleroBackupLocationConfig, opt => opt.Ignore());
            
        });

        // Same destination-side check as in the V4ToV5 step, here over the V3-to-V4 maps including
        // the constant and renamed members.
        configV4.AssertConfigurationIsValid();

        // Create the mapper
        var mapperV4 = new Mapper(configV4);

        // Map the v3 model to the v4 model
        model.AlphaV4.DralavioModel dralavioModelV4 = mapperV4.Map<model.AlphaV4.DralavioModel>(dralavioModelV3);

        // Replaces the version string copied from V3 so the result declares V4. As in the other
        // steps, a null input makes Map return null and this line throw.
        dralavioModelV4.ApiVersion = "kubeops/dralavio/alpha/v4";

        return dralavioModelV4;
    }

    
    /// <summary>
    /// Converts the Dralavio model from version 2 to version 3.
    /// </summary>
    /// <param name="dralavioModelV2">The Dralavio model version 2 to convert.</param>
    /// <returns>The converted Dralavio model version 3.</returns>
    public static model.AlphaV3.DralavioModel ConvertDralavioModelV2ToV3(AlphaV2.DralavioModel dralavioModelV2)
    {
        // Only two maps need overrides in this step: the top-level model, whose new members are
        // handled as described below, and CertmanValues.
        var configV3 = new MapperConfiguration(cfg =>
        {
            // Fields new in V3 are handled in three ways. createCluster and UpdateRegistry become
            // the string "true". Velero becomes the string "false", so converted configs do not
            // enable it. KubeOpsRoot, LimaRoot and VeleroValues are left unset.
            cfg.CreateMap<AlphaV2.DralavioModel, model.AlphaV3.DralavioModel>()
                .ForMember(dest => dest.createCluster, opt => opt.MapFrom(src => "true"))
                .ForMember(dest => dest.UpdateRegistry, opt => opt.MapFrom(src => "true"))
                .ForMember(dest => dest.KubeOpsRoot, opt => opt.Ignore())
                .ForMember(dest => dest.LimaRoot, opt => opt.Ignore())
                .ForMember(dest => dest.Velero, opt => opt.MapFrom(src => "false"))
                .ForMember(dest => dest.VeleroValues, opt => opt.Ignore());
            // Everything below the root is copied member by member under matching names. Apart
            // from CertmanValues, none of these maps has an Ignore, so a V3-only member on any of
            // them would make validation throw.
            cfg.CreateMap<AlphaV2.Zone, model.AlphaV3.Zone>();
            cfg.CreateMap<AlphaV2.Nodes, model.AlphaV3.Nodes>();
            cfg.CreateMap<AlphaV2.Master, model.AlphaV3.Master>();
            cfg.CreateMap<AlphaV2.Worker, model.AlphaV3.Worker>();
            cfg.CreateMap<AlphaV2.RookValues, model.AlphaV3.RookValues>();
            cfg.CreateMap<AlphaV2.Cluster, model.AlphaV3.Cluster>();
            cfg.CreateMap<AlphaV2.Spec, model.AlphaV3.Spec>();
            cfg.CreateMap<AlphaV2.Storage, model.AlphaV3.Storage>();
            cfg.CreateMap<AlphaV2.Config, model.AlphaV3.Config>();
            cfg.CreateMap<AlphaV2.Node, model.AlphaV3.Node>();
            cfg.CreateMap<AlphaV2.Device, model.AlphaV3.Device>();
            cfg.CreateMap<AlphaV2.Operator, model.AlphaV3.Operator>();
            cfg.CreateMap<AlphaV2.Data, model.AlphaV3.Data>();
            cfg.CreateMap<AlphaV2.KeycloakValues, model.AlphaV3.KeycloakValues>();
            cfg.CreateMap<AlphaV2.Keycloak, model.AlphaV3.Keycloak>();
            cfg.CreateMap<AlphaV2.KeycloakAuth, model.AlphaV3.KeycloakAuth>();
            cfg.CreateMap<AlphaV2.Postgresql, model.AlphaV3.Postgresql>();
            cfg.CreateMap<AlphaV2.PostgresqlAuth, model.AlphaV3.PostgresqlAuth>();
            cfg.CreateMap<AlphaV2.PostgresResources, model.AlphaV3.PostgresResources>();
            cfg.CreateMap<AlphaV2.ClusterResources, model.AlphaV3.ClusterResources>();
            cfg.CreateMap<AlphaV2.Mgr, model.AlphaV3.Mgr>();
            cfg.CreateMap<AlphaV2.Limits, model.AlphaV3.Limits>();
            cfg.CreateMap<AlphaV2.Requests, model.AlphaV3.Requests>();
            cfg.CreateMap<AlphaV2.HarborValues, model.AlphaV3.HarborValues>();
            cfg.CreateMap<AlphaV2.HarborPersistence, model.AlphaV3.HarborPersistence>();
            cfg.CreateMap<AlphaV2.PersistentVolumeClaim, model.AlphaV3.PersistentVolumeClaim>();
            cfg.CreateMap<AlphaV2.Registry, model.AlphaV3.Registry>();
            cfg.CreateMap<AlphaV2.Jobservice, model.AlphaV3.Jobservice>();
            cfg.CreateMap<AlphaV2.JobLog, model.AlphaV3.JobLog>();
            cfg.CreateMap<AlphaV2.ScanDataExports, model.AlphaV3.ScanDataExports>();
            cfg.CreateMap<AlphaV2.Database, model.AlphaV3.Database>();
            cfg.CreateMap<AlphaV2.Redis, model.AlphaV3.Redis>();
            cfg.CreateMap<AlphaV2.Trivy, model.AlphaV3.Trivy>();
            cfg.CreateMap<AlphaV2.FilebeatValues, model.AlphaV3.FilebeatValues>();
            cfg.CreateMap<AlphaV2.LogtashValues, model.AlphaV3.LogtashValues>();
            cfg.CreateMap<AlphaV2.OpenSearchDashboardValues, model.AlphaV3.OpenSearchDashboardValues>();
            cfg.CreateMap<AlphaV2.OpenSearchValues, model.AlphaV3.OpenSearchValues>();
            cfg.CreateMap<AlphaV2.OpenSearchValuesResources, model.AlphaV3.OpenSearchValuesResources>();
            cfg.CreateMap<AlphaV2.Persistence, model.AlphaV3.Persistence>();
            cfg.CreateMap<AlphaV2.Labels, model.AlphaV3.Labels>();
            cfg.CreateMap<AlphaV2.SecurityConfig, model.AlphaV3.SecurityConfig>();
            cfg.CreateMap<AlphaV2.PrometheusValues, model.AlphaV3.PrometheusValues>();
            cfg.CreateMap<AlphaV2.GrafanaResources, model.AlphaV3.GrafanaResources>();
            cfg.CreateMap<AlphaV2.PrometheusResources, model.AlphaV3.PrometheusResources>();
            cfg.CreateMap<AlphaV2.OpaValues, model.AlphaV3.OpaValues>();
            cfg.CreateMap<AlphaV2.Service, model.AlphaV3.Service>();
            cfg.CreateMap<AlphaV2.HeadlampValues, model.AlphaV3.HeadlampValues>();
            // secretName is not copied from V2 and keeps the V3 CertmanValues type's default
            // value.
            cfg.CreateMap<AlphaV2.CertmanValues, model.AlphaV3.CertmanValues>()
            .ForMember(dest => dest.secretName,opt => opt.Ignore());
            cfg.CreateMap<AlphaV2.IngressValues, model.AlphaV3.IngressValues>();
            cfg.CreateMap<AlphaV2.Postgres, model.AlphaV3.Postgres>();

        });

        // Checks that every V3 destination member is either name-matched, given a constant, or
        // ignored. The root's KubeOpsRoot, LimaRoot and VeleroValues pass only because of their
        // Ignore calls.
        configV3.AssertConfigurationIsValid();

        // Create the mapper
        var mapperV3 = new Mapper(configV3);

        // Map the v2 model to the v3 model
        model.AlphaV3.DralavioModel dralavioModelV3 = mapperV3.Map<model.AlphaV3.DralavioModel>(dralavioModelV2);

        // Sets the V3 version string after mapping. The createCluster, UpdateRegistry and Velero
        // strings set by MapFrom are not touched again.
        dralavioModelV3.ApiVersion = "kubeops/dralavio/alpha/v3";

        return dralavioModelV3;
    }

    /// <summary>
    /// Converts the Dralavio model from version 1 to version 2.
    /// </summary>
    /// <param name="dralavioModelV1">The Dralavio model version 1 to convert.</param>
    /// <returns>The converted Dralavio model version 2.</returns>
    public static model.AlphaV2.DralavioModel ConvertDralavioModelV1ToV2(AlphaV1.DralavioModel dralavioModelV1)
    {
        // This step fills the Harbor passwords. The mapper fills them with a placeholder constant,
        // and the code after Map replaces them with the V1 root's Postgrespass and Redispass.
        var configV1 = new MapperConfiguration(cfg =>
        {
            // The root map has no overrides. The V1 root's Postgrespass and Redispass are read
            // directly after mapping, not through this map.
            cfg.CreateMap<AlphaV1.DralavioModel, model.AlphaV2.DralavioModel>();
            cfg.CreateMap<AlphaV1.Zone, model.AlphaV2.Zone>();
            cfg.CreateMap<AlphaV1.Nodes, model.AlphaV2.Nodes>();
            cfg.CreateMap<AlphaV1.Master, model.AlphaV2.Master>();
            cfg.CreateMap<AlphaV1.Worker, model.AlphaV2.Worker>();
            cfg.CreateMap<AlphaV1.RookValues, model.AlphaV2.RookValues>();
            cfg.CreateMap<AlphaV1.Cluster, model.AlphaV2.Cluster>();
            cfg.CreateMap<AlphaV1.Spec, model.AlphaV2.Spec>();
            cfg.CreateMap<AlphaV1.Storage, model.AlphaV2.Storage>();
            cfg.CreateMap<AlphaV1.Config, model.AlphaV2.Config>();
            cfg.CreateMap<AlphaV1.Node, model.AlphaV2.Node>();
            cfg.CreateMap<AlphaV1.Device, model.AlphaV2.Device>();
            cfg.CreateMap<AlphaV1.Operator, model.AlphaV2.Operator>();
            cfg.CreateMap<AlphaV1.Data, model.AlphaV2.Data>();
            cfg.CreateMap<AlphaV1.KeycloakValues, model.AlphaV2.KeycloakValues>();
            cfg.CreateMap<AlphaV1.Keycloak, model.AlphaV2.Keycloak>();
            cfg.CreateMap<AlphaV1.KeycloakAuth, model.AlphaV2.KeycloakAuth>();
            cfg.CreateMap<AlphaV1.Postgresql, model.AlphaV2.Postgresql>();
            cfg.CreateMap<AlphaV1.PostgresqlAuth, model.AlphaV2.PostgresqlAuth>();
            cfg.CreateMap<AlphaV1.PostgresResources, model.AlphaV2.PostgresResources>();
            cfg.CreateMap<AlphaV1.ClusterResources, model.AlphaV2.ClusterResources>();
            cfg.CreateMap<AlphaV1.Mgr, model.AlphaV2.Mgr>();
            cfg.CreateMap<AlphaV1.Limits, model.AlphaV2.Limits>();
            cfg.CreateMap<AlphaV1.Postgres, model.AlphaV2.Postgres>();
            cfg.CreateMap<AlphaV1.Requests, model.AlphaV2.Requests>();
            // The constant "password" gives both members a source so validation passes. After Map,
            // both are overwritten by the assignments below, so the converted model never keeps
            // this value.
            cfg.CreateMap<AlphaV1.HarborValues, model.AlphaV2.HarborValues>()
            .ForMember(dest => dest.databasePassword, opt => opt.MapFrom(src => "password"))
            .ForMember(dest => dest.redisPassword, opt => opt.MapFrom(src => "password"));
            cfg.CreateMap<AlphaV1.HarborPersistence, model.AlphaV2.HarborPersistence>();
            cfg.CreateMap<AlphaV1.PersistentVolumeClaim, model.AlphaV2.PersistentVolumeClaim>();
            cfg.CreateMap<AlphaV1.Registry, model.AlphaV2.Registry>();
            cfg.CreateMap<AlphaV1.Jobservice, model.AlphaV2.Jobservice>();
            cfg.CreateMap<AlphaV1.JobLog, model.AlphaV2.JobLog>();
            cfg.CreateMap<AlphaV1.ScanDataExports, model.AlphaV2.ScanDataExports>();
            cfg.CreateMap<AlphaV1.Database, model.AlphaV2.Database>();
            cfg.CreateMap<AlphaV1.Redis, model.AlphaV2.Redis>();
            cfg.CreateMap<AlphaV1.Trivy, model.AlphaV2.Trivy>();
            cfg.CreateMap<AlphaV1.FilebeatValues, model.AlphaV2.FilebeatValues>();
            cfg.CreateMap<AlphaV1.LogtashValues, model.AlphaV2.LogtashValues>();
            cfg.CreateMap<AlphaV1.OpenSearchDashboardValues, model.AlphaV2.OpenSearchDashboardValues>();
            cfg.CreateMap<AlphaV1.OpenSearchValues, model.AlphaV2.OpenSearchValues>();
            cfg.CreateMap<AlphaV1.OpenSearchValuesResources, model.AlphaV2.OpenSearchValuesResources>();
            cfg.CreateMap<AlphaV1.Persistence, model.AlphaV2.Persistence>();
            cfg.CreateMap<AlphaV1.Labels, model.AlphaV2.Labels>();
            cfg.CreateMap<AlphaV1.SecurityConfig, model.AlphaV2.SecurityConfig>();
            cfg.CreateMap<AlphaV1.PrometheusValues, model.AlphaV2.PrometheusValues>();
            cfg.CreateMap<AlphaV1.GrafanaResources, model.AlphaV2.GrafanaResources>();
            cfg.CreateMap<AlphaV1.PrometheusResources, model.AlphaV2.PrometheusResources>();
            cfg.CreateMap<AlphaV1.OpaValues, model.AlphaV2.OpaValues>();
            cfg.CreateMap<AlphaV1.HeadlampValues, model.AlphaV2.HeadlampValues>();
            cfg.CreateMap<AlphaV1.Service, model.AlphaV2.Service>();
            cfg.CreateMap<AlphaV1.CertmanValues, model.AlphaV2.CertmanValues>();
            cfg.CreateMap<AlphaV1.IngressValues, model.AlphaV2.IngressValues>();

        });

        // Fails the conversion up front if a V2 destination member has no source, as in the other
        // steps.
        configV1.AssertConfigurationIsValid();

        // Create the mapper
        var mapperV1 = new Mapper(configV1);

        // Map the v1 model to the v2 model
        model.AlphaV2.DralavioModel dralavioModelV2 = mapperV1.Map<model.AlphaV2.DralavioModel>(dralavioModelV1);
        // When the V1 model has no HarborValues, the mapper leaves the V2 member null. An empty
        // HarborValues is created here to hold the passwords; without it the next line would throw
        // NullReferenceException.
        dralavioModelV2.HarborValues ??= new model.AlphaV2.HarborValues();
        // Example: Postgrespass "pg1" and Redispass "rd1" on the V1 root end up as
        // HarborValues.databasePassword "pg1" and redisPassword "rd1", replacing the "password"
        // placeholders. A null Postgrespass writes null.
        dralavioModelV2.HarborValues.databasePassword = dralavioModelV1.Postgrespass;
        dralavioModelV2.HarborValues.redisPassword = dralavioModelV1.Redispass;
        // Set after the password copies so the result declares V2. As in the other steps, a null
        // dralavioModelV1 makes Map return null, and the HarborValues line above then throws.
        dralavioModelV2.ApiVersion = "kubeops/dralavio/alpha/v2";
        return dralavioModelV2;
    }
}
