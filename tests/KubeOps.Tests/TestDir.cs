namespace KubeOps.Tests;

internal static class TestDir
{
    public static string New() => Directory.CreateTempSubdirectory("kubeops-test-").FullName;
}
