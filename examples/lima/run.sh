#!/usr/bin/env bash
# Runs the LimaLib example against the stand-ins: the cluster user is the user running it, and
# kubernetes 1.30.1 is pulled already (its image list in the lima package folder).
source "$(dirname "$0")/../stand-ins.sh"
mkdir -p "$LIMAROOT/packages/kubernetes-1.30.1"
cp "$repo/examples/lima/imagelist.yaml" "$LIMAROOT/packages/kubernetes-1.30.1/"
sed "s/masterUser: root/masterUser: $(whoami)/" "$repo/examples/lima/cluster.yaml" > "$KUBEOPSROOT/cluster.yaml"
dotnet run --no-build --project "$repo/examples/lima" -- "$KUBEOPSROOT/cluster.yaml"
