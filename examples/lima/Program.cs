// Example for LimaLib: creates the cluster of a cluster config file, then prints the packages
// table that GetPackages writes to the lima log.
using Kubeops.Lima.Lib;

var lima = new LimaLib();
Console.WriteLine($"CreateCluster: {lima.CreateCluster(args[0])}");
Console.WriteLine($"GetPackages: {lima.GetPackages()}");
var log = Directory.GetFiles(Environment.GetEnvironmentVariable("KUBEOPSROOT")!, "lima_log_*.txt").Max()!;
foreach (var line in File.ReadLines(log).Where(line => line.StartsWith('|')))
{
    Console.WriteLine(line);
}
