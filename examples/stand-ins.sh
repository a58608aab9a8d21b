# Sourced by the library examples: builds the code, puts the stand-ins of stubs/bin first on PATH
# and makes a fresh KUBEOPSROOT with a kosi config, a kosi login, the plugins, and the package hub
# packed from examples/hub (owner/name_version folders, each packed as one .kosi file) and the
# built if plugin.
set -euo pipefail
repo=$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)
build=$(dotnet build "$repo/KubeOps.sln" -v q -nologo 2>&1) || { echo "$build"; exit 1; }
export PATH=$repo/stubs/bin:$PATH
export KUBEOPSROOT=$(mktemp -d) KUBECTL_STATE=$(mktemp -d) PODMAN_STATE=$(mktemp -d)
export LIMAROOT=$KUBEOPSROOT/lima HELM_RECORD=$KUBEOPSROOT/helm-calls.txt
# What a login session sets; for root, ContainerManager mounts its containers folder.
export XDG_RUNTIME_DIR=${XDG_RUNTIME_DIR:-/run/user/$(id -u)}
mkdir -p "$KUBEOPSROOT/kosi" "$KUBEOPSROOT/plugins" "$KUBEOPSROOT/hub" "/tmp/podman-run-$(id -u)/containers"
built() { echo "$repo/$1/bin/Debug/net10.0/$2"; }
cp "$(built Print print.dll)" "$(built stubs/Cmd cmd.dll)" "$(built Helm helm.dll)" "$KUBEOPSROOT/plugins/"
# The plugin package that an apply puts into the plugin folder.
mkdir -p "$KUBEOPSROOT/hub/kosi"
(cd "$(dirname "$(built PluginIf PluginIf.dll)")" && tar czf "$KUBEOPSROOT/hub/kosi/enterprise-plugins_1.7.1.kosi" PluginIf.dll)
for package in "$repo"/examples/hub/*/*/; do
  owner=$(basename "$(dirname "$package")")
  mkdir -p "$KUBEOPSROOT/hub/$owner"
  (cd "$package" && tar czf "$KUBEOPSROOT/hub/$owner/$(basename "$package").kosi" *)
done
cat > "$KUBEOPSROOT/kosi/config.yaml" <<CONFIG
apiversion: kubeops/kosi/config/v1
spec:
  hub: $KUBEOPSROOT/hub
  plugins: $KUBEOPSROOT/plugins
  workspace: /tmp
  logging: info
  housekeeping: true
  proxy: 'false'
CONFIG
echo "token: stand-in" > "$KUBEOPSROOT/kosi/authentication.yaml"
