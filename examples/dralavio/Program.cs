// Example for KubeOpsLib: applies a cluster description file, then prints the cluster's status.
using Kubeops.DralaVio.Lib;
using KubeOps.Commons.Interface.Logging;

var kubeops = new KubeOpsLib(LoggingLevel.Info);
var applied = kubeops.Apply(args[0]);
Console.WriteLine($"Apply: {applied}");
kubeops.Status("cluster/" + args[1]);
