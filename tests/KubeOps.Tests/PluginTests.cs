/*
 * Runs the if and helm plugins end to end by loading their built assemblies into an Action and
 * feeding it small batch documents. Run writes a batch and a values file into a fresh folder,
 * empties the shared log recorder first, runs the batch and returns only the messages that run
 * logged. Lint parses a bare run tree and checks it without running anything. The helm test reads
 * back the lines recorded in the file named by HELM_RECORD.
 */
using KubeOps.Commons.Fio;
using KubeOps.Commons.Interface.Fio;
using Action = KubeOps.BatchEngine.Action;

namespace KubeOps.Tests;

public class PluginTests
{
    private static readonly string[] Plugins =
    [
        TestDir.Built("PluginIf", "PluginIf.dll"), TestDir.Built("Helm", "helm.dll"), TestDir.Built(Path.Combine("stubs", "Cmd"), "cmd.dll")
    ];

    private static Action NewAction(string config = "")
    {
        IFile file = new KubeOps.Commons.Fio.File();
        // The config text follows the runDir line, so a config such as "namespace: config-ns"
        // becomes another key in the same document.
        file.Reader.Read(System.Text.Encoding.UTF8.GetBytes("runDir: " + TestDir.New() + "\n" + config));
        return new Action(EngineTests.PluginFolder(Plugins), TestDir.New(), (Tree)file.Tree);
    }

    private static List<string> Run(string tasks, string values = "x: 0\n", string config = "")
    {
        var dir = TestDir.With(("batch.yaml", "apiversion: mivavia/kubeops/batchengine/batch/v1\nimport:\n  files: []\nrun:\n" + tasks), ("values.yaml", values));
        var streams = new List<FileStream> { System.IO.File.OpenRead(Path.Combine(dir, "values.yaml")) };
        // Discards messages left over from earlier tests, so the later Take returns only this
        // run's output.
        LogRecorder.Default.Take();
        try
        {
            NewAction(config).Run(Path.Combine(dir, "batch.yaml"), streams);
        }
        finally
        {
            // Closes the values stream even when Run throws.
            streams[0].Close();
        }
        return LogRecorder.Default.Take();
    }

    private static bool Lint(string tasks)
    {
        IFile file = new KubeOps.Commons.Fio.File();
        file.Reader.Read(System.Text.Encoding.UTF8.GetBytes("run:\n" + tasks));
        return NewAction().Lint(file.Tree);
    }

    /// <summary>
    /// Raw-string indentation is trimmed to the closing quotes, so the task sits two spaces under
    /// run:, and Else lines up beside then, making If + Else one task.
    /// </summary>
    private const string If = """
          - if:
              condition: "$values.x$ = 'yes'"
              then:
                tasks:
                  - print:
                      message: then ran

        """;
    private const string Else = """
              else:
                tasks:
                  - print:
                      message: else ran

        """;

    [Fact]
    public void IfRunsThenOrElseOnAValue()
    {
        Assert.Contains("then ran", Run(If + Else, "x: 'yes'\n"));
        var log = Run(If + Else, "x: 'no'\n");
        Assert.Contains("else ran", log);
        Assert.DoesNotContain("then ran", log);
        log = Run(If, "x: 'no'\n");
        // With no else branch, neither branch's message may appear.
        Assert.DoesNotContain(log, m => m.EndsWith(" ran"));
    }

    [Fact]
    public void IfLintRefusesAParameterWithoutThenAndAFaultyTask()
    {
        // The {0} slot makes the nested helm command the only difference, so the outcome shows
        // that lint checks the tasks inside then.
        const string then = "  - if:\n      condition: 'true'\n      then:\n        tasks:\n          - helm:\n              command: {0}\n";
        Assert.True(Lint(string.Format(then, "delete")));
        Assert.False(Lint(string.Format(then, "rollback")));
        // An if that has else but no then must fail lint.
        Assert.False(Lint("  - if:\n      condition: 'true'\n" + Else));
    }

    [Fact]
    public void HelmBuildsItsCommandLinesAndRunsThemThroughCmd()
    {
        var record = Path.Combine(TestDir.New(), "helm.txt");
        Environment.SetEnvironmentVariable("HELM_RECORD", record);
        Stubs.OnPath();
        Run("""
              - helm:
                  command: install
                  tgz: app.tgz
                  deploymentName: app
                  namespace: task-ns
                  flags: [--wait]
                  values: [a.yaml, b.yaml]
              - helm:
                  command: delete
                  deploymentName: app

            """);
        var log = Run("""
              - helm:
                  command: upgrade
                  tgz: app.tgz
                  deploymentName: app
                  namespace: task-ns

            """, config: "namespace: config-ns\n");

        var lines = System.IO.File.ReadAllLines(record);
        Assert.Matches("^install app --namespace task-ns /.+/app.tgz --wait --values /.+/a.yaml --values /.+/b.yaml$", lines[0]);
        Assert.Equal("delete app", lines[1]);
        // The namespace from the config, config-ns, replaces the task's own task-ns.
        Assert.Matches("^upgrade app --namespace config-ns /.+/app.tgz$", lines[2]);
        Assert.Contains("Helm upgrade successfully.", log);
        Assert.False(Lint("  - helm:\n      command: rollback\n"));
    }
}
