/*
 * Holds the package references, each a "name:tag" string, that this library uses for platform
 * setup, cluster creation and the optional tools. Every entry is a public, writable instance
 * field, so each Plattform object starts with these values and any holder of it can replace one.
 */
namespace Kubeops.DralaVio.Lib
{
    public class Plattform
    {
        /// <summary>
        /// The plugin package has a different repository prefix and tag from the rest, so a release
        /// change does not move it with them.
        /// </summary>
        public string pluginPackage = "kosi/enterprise-plugins:1.7.1";
        /// <summary>
        /// The remaining fields share one tag, which lives in each string, so changing the release
        /// means editing every one of them.
        /// </summary>
        public string setupPackage = "kubeops/setup:1.7.9_RC0";
        public string clustercreatePackage = "kubeops/clustercreate:1.7.9_RC0";
        public string rookCephPkg = "kubeops/rook-ceph:1.7.9_RC0";
        public string harborPkg = "kubeops/harbor:1.7.9_RC0";
        public string openSearchPkg = "kubeops/opensearch-os:1.7.9_RC0";
        public string openSearchDashboardPkg = "kubeops/opensearch-dashboards:1.7.9_RC0";
        public string logstashPkg = "kubeops/logstash-os:1.7.9_RC0";
        public string filebeatPkg = "kubeops/filebeat-os:1.7.9_RC0";
        public string prometheusPkg = "kubeops/kube-prometheus-stack:1.7.9_RC0";
        public string opaPkg = "kubeops/opa-gatekeeper:1.7.9_RC0";
        public string kubeOpsDashboardPkg = "kubeops/kubeops-dashboard:1.7.9_RC0";
        public string certmanPkg = "kubeops/cert-manager:1.7.9_RC0";
        public string ingressPkg = "kubeops/ingress-nginx:1.7.9_RC0";
        public string keyCloakPkg = "kubeops/keycloak:1.7.9_RC0";
        public string veleroPkg = "kubeops/velero:1.7.9_RC0";
    }
}
