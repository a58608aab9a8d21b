#!/usr/bin/env bash
# Builds the engine and its plugins, puts the plugin DLLs into ~/.batchengine/plugins and writes
# ~/.batchengine/config.yaml naming that folder (an existing config is kept).
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build KubeOps.sln
mkdir -p ~/.batchengine/plugins ~/.batchengine/workspace
cp Print/bin/Debug/net10.0/print.dll PluginIf/bin/Debug/net10.0/PluginIf.dll \
   Helm/bin/Debug/net10.0/helm.dll stubs/Cmd/bin/Debug/net10.0/cmd.dll ~/.batchengine/plugins/
[ -f ~/.batchengine/config.yaml ] || cat > ~/.batchengine/config.yaml <<CONFIG
apiversion: mivavia/batchengine/config/v1
spec:
  pluginpath: $HOME/.batchengine/plugins
  workspacepath: $HOME/.batchengine/workspace
  logging: info
CONFIG
