/*
 * Drives package install, update and pull against a hub that LimaEnv sets up, using the
 * KosiManager types of two libraries. Hub registers one package demo/app:1.0.0 whose install tasks
 * write values.x to $KUBEOPSROOT/installed.txt and print a message, and whose update command
 * writes updated.txt, so files and log show which steps ran.
 */
using KubeOps.Commons.Logging;

namespace KubeOps.Tests;

public class KosiTests
{
    /// <summary>
    /// Returns a fresh environment and a manager built after the log was drained, so each test
    /// reads only its own messages.
    /// </summary>
    private static (LimaEnv env, Kubeops.Lima.Lib.KosiManager kosi) Hub()
    {
        var env = new LimaEnv();
        env.Package("demo", "app", "1.0.0", """

                - cmd:
                    command: echo "{{ values.x }}" > "$KUBEOPSROOT/installed.txt"
                - tasklist:
                    tasks:
                      - print:
                          message: "installing {{ package.name }} {{ values.x }}"
            """, LimaEnv.Cmd("echo updated > \"$KUBEOPSROOT/updated.txt\""));
        LogRecorder.Default.Take();
        return (env, new Kubeops.Lima.Lib.KosiManager(LoggingManager.Instance));
    }

    [Fact]
    public void InstallsAPackageFromTheHubOnceAndThenUpdatesIt()
    {
        var (env, kosi) = Hub();
        var values = env.File("values.yaml", "x: forty-two\n");

        Assert.True(kosi.Install("demo/app:1.0.0", [values], false, "kubeops", "app"));
        Assert.Equal("forty-two\n", System.IO.File.ReadAllText(Path.Combine(env.Root, "installed.txt")));
        Assert.Contains("installing app forty-two", LogRecorder.Default.Take());
        // The install is recorded in kosi/deployment.yaml under the deployment name app.
        Assert.Contains("app: app:1.0.0", System.IO.File.ReadAllText(Path.Combine(env.Root, "kosi", "deployment.yaml")));

        // A second install under the same name throws; changing it goes through Update, which runs
        // the package's update command.
        var ex = Assert.Throws<Exception>(() => kosi.Install("demo/app:1.0.0", [values], false, "kubeops", "app"));
        Assert.Contains("already exists", ex.Message);
        Assert.True(new Kubeops.DralaVio.Lib.KosiManager(env.Root, LoggingManager.Instance, null).Update("demo/app:1.0.0", [values], false, "kubeops", "app"));
        Assert.True(System.IO.File.Exists(Path.Combine(env.Root, "updated.txt")));
    }

    [Fact]
    public void PullsAPackageAndInstallsItFromThere()
    {
        var (env, kosi) = Hub();
        var target = Path.Combine(env.Root, "pulled", "app.kosi");

        Assert.True(kosi.Pull("demo/app:1.0.0", target, null, null));
        Assert.True(System.IO.File.Exists(target));
        // A pulled file is installed by its path rather than by hub reference.
        Assert.True(kosi.Install(target, [env.File("values.yaml", "x: local\n")], true));
        Assert.Equal("local\n", System.IO.File.ReadAllText(Path.Combine(env.Root, "installed.txt")));

        // Pulling an unknown package throws with a message naming the reference.
        var ex = Assert.Throws<Exception>(() => kosi.Pull("demo/nothere:1.0.0", target, null, null));
        Assert.StartsWith("Package demo/nothere:1.0.0 not found in hub", ex.Message);
    }

    [Fact]
    public void WritesADefaultConfigWhenThereIsNone()
    {
        var (env, _) = Hub();
        // With config.yaml gone, constructing a manager alone writes a default config that turns
        // housekeeping on.
        System.IO.File.Delete(Path.Combine(env.Root, "kosi", "config.yaml"));

        new Kubeops.Lima.Lib.KosiManager(LoggingManager.Instance);
        Assert.Contains("housekeeping: true", System.IO.File.ReadAllText(Path.Combine(env.Root, "kosi", "config.yaml")));
    }
}
