#!/usr/bin/env bash
# Runs the KubeOpsLib example against the stand-ins: the stand-in cluster has the file's nodes,
# lima's files of that cluster are in place, and an apply prints its progress every 30 s.
source "$(dirname "$0")/../stand-ins.sh"
printf 'master1 127.0.0.1 v1.30.1 true -\nworker1 127.0.0.2 v1.30.1 true -\n' > "$KUBECTL_STATE/nodes"
mkdir -p "$LIMAROOT/packages"
tar xzf "$KUBEOPSROOT/hub/kubeops/remotelist_1.7.0.kosi" -C "$LIMAROOT/packages" remote.yaml
printf 'podSubnet: 192.168.0.0/17\npluginNetwork: calico\n' > "$LIMAROOT/values.yaml"
dotnet run --no-build --project "$repo/examples/dralavio" -- "$repo/examples/dralavio/cluster.yaml" example
