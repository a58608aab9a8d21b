/*
 * Exercises the batch engine from four sides: the built executable run as a child process, the
 * Action entry point for run, lint and build, the PluginEngine on parsed task trees, and the
 * plugin Manager. Tests work in throwaway folders from TestDir, copy the print plugin into a
 * plugin folder, and read what tasks printed through LogRecorder.Default. Each log check first
 * calls Take to drain earlier messages, so only messages from the step under test are inspected.
 * Batch files are the apiversion header V1 or V2 plus the shared PrintTwice body, whose empty
 * import list a test replaces as it needs.
 */
using System.Diagnostics;
using KubeOps.BatchEngine;
using KubeOps.BatchEngine.Taskrunner;
using KubeOps.Commons.Fio;
using KubeOps.Commons.Interface.Fio;
using Action = KubeOps.BatchEngine.Action;

namespace KubeOps.Tests;

public class EngineTests
{
    /// <summary>
    /// First line of a batch file; a file without any apiversion line is refused with an exception,
    /// as RefusesBadBatchFilesAndPlugins shows.
    /// </summary>
    private const string V1 = "apiversion: mivavia/kubeops/batchengine/batch/v1\n";
    private const string V2 = "apiversion: mivavia/kubeops/batchengine/batch/v2\n";
    /// <summary>
    /// Two print tasks in one tasklist, found in the log by the exact messages first and second.
    /// The line files: [] is the anchor tests replace with a list (v1) or a map (v2) of imported
    /// files.
    /// </summary>
    private const string PrintTwice = """
        import:
          files: []
        run:
          - tasklist:
              tasks:
                - print:
                    message: first
                - print:
                    message: second
        """;

    /// <summary>A plugin folder holding print.dll, as the README's install puts it.</summary>
    internal static string PluginFolder(params string[] extra)
    {
        var dir = TestDir.New();
        System.IO.File.Copy(TestDir.Built("Print", "print.dll"), Path.Combine(dir, "print.dll"));
        // Extra files land beside print.dll, so the Manager reads them as plugins too;
        // RefusesBadBatchFilesAndPlugins uses this to add a second copy of the engine assembly.
        foreach (var file in extra)
        {
            System.IO.File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
        }
        return dir;
    }

    /// <summary>
    /// Runs a batch file from dir with the named values files opened as streams in the given order,
    /// and returns only the log messages written during the run. Each call uses fresh plugin and
    /// workspace folders and an empty config Tree.
    /// </summary>
    private static List<string> RunBatch(string dir, string batch, params string[] values)
    {
        // Drains messages from earlier steps so the returned list holds this run's messages alone.
        LogRecorder.Default.Take();
        var streams = values.Select(v => System.IO.File.OpenRead(Path.Combine(dir, v))).ToList();
        new Action(PluginFolder(), TestDir.New(), new Tree()).Run(Path.Combine(dir, batch), streams);
        streams.ForEach(s => s.Close());
        return LogRecorder.Default.Take();
    }

    [Fact]
    public void StartsAndRunsTheExampleBatch()
    {
        var home = TestDir.New();
        var plugins = PluginFolder();
        // A fake home with .batchengine/config.yaml points the executable at the plugin folder and
        // at a workspace inside that home.
        Directory.CreateDirectory(Path.Combine(home, ".batchengine"));
        System.IO.File.WriteAllText(Path.Combine(home, ".batchengine", "config.yaml"),
            $"apiversion: mivavia/batchengine/config/v1\nspec:\n  pluginpath: {plugins}\n  workspacepath: {home}/ws\n  logging: info\n");
        // The working directory is the repo's examples/batch folder, so the relative batch.yaml
        // and values.yaml passed below resolve there.
        var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, WorkingDirectory = Path.Combine(TestDir.Repo, "examples", "batch") };
        foreach (var arg in new[] { TestDir.Built("KubeOps.BatchEngine", "BatchEngine.dll"), "run", "-b", "batch.yaml", "-f", "values.yaml" })
        {
            start.ArgumentList.Add(arg);
        }
        // HOME is replaced so the child reads the config written above rather than the user's own.
        start.Environment["HOME"] = home;

        using var process = Process.Start(start)!;
        // Stdout is read to the end before WaitForExit so a full pipe cannot stall the child;
        // empty entries are dropped so the array holds just the printed lines.
        var output = process.StandardOutput.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries);
        process.WaitForExit();

        Assert.Equal(0, process.ExitCode);
        Assert.Equal(["Hello from the batch engine", "The values are merged into mergedUserValues.yaml"], output);
    }

    [Fact]
    public void RunsV1BatchWithTwoValuesFiles()
    {
        // In v1 the import files are a sequence of single-key maps; the key greeting names
        // data/greeting.yaml.
        var dir = TestDir.With(("batch.yaml", V1 + PrintTwice.Replace("files: []", "files:\n    - greeting: data/greeting.yaml")),
            ("data/greeting.yaml", "text: hi\n"), ("a.yaml", "x: 1\ny: 1\n"), ("b.yaml", "y: 2\n"));

        // a.yaml comes before b.yaml, and both set y; the merged file keeps x: 1 from a and y: 2
        // from b, so the later file wins.
        var log = RunBatch(dir, "batch.yaml", "a.yaml", "b.yaml");

        Assert.Equal(["first", "second"], log.Where(m => m is "first" or "second"));
        IFile merged = new KubeOps.Commons.Fio.File();
        merged.Reader.Read(Path.Combine(dir, "mergedUserValues.yaml"));
        Assert.Equal(1, (int)merged.Tree.GetElement("x"));
        Assert.Equal(2, (int)merged.Tree.GetElement("y"));
        // The imported file is copied next to the batch file under its bare file name, without
        // data/.
        Assert.True(System.IO.File.Exists(Path.Combine(dir, "greeting.yaml")));
        // A log message starting with templatev1 shows the import key mapped to that bare file
        // name.
        Assert.Contains(log, m => m.Contains("\"greeting\": \"greeting.yaml\"") && m.StartsWith("templatev1"));
    }

    [Fact]
    public void RunsV2Batch()
    {
        // In v2 the import files are a single map of key to path instead of a list.
        var dir = TestDir.With(("batch.yaml", V2 + PrintTwice.Replace("files: []", "files:\n    greeting: data/greeting.yaml\n    local: local.yaml")),
            ("data/greeting.yaml", "text: hi\n"), ("local.yaml", "text: here\n"));

        var log = RunBatch(dir, "batch.yaml");

        Assert.Equal(["first", "second"], log.Where(m => m is "first" or "second"));
        Assert.True(System.IO.File.Exists(Path.Combine(dir, "greeting.yaml")));
        // No "not supported" message means the v2 apiversion was accepted.
        Assert.DoesNotContain(log, m => m.Contains("not supported"));
    }

    [Fact]
    public void LintReportsAFaultyTask()
    {
        var config = new Tree();
        // The config passed to the Action carries a fresh runDir for the lint steps below.
        config.SetElement("runDir", TestDir.New());
        var action = new Action(PluginFolder(), TestDir.New(), config);
        IFile good = new KubeOps.Commons.Fio.File();
        good.Reader.Read(System.Text.Encoding.UTF8.GetBytes(PrintTwice));
        IFile bad = new KubeOps.Commons.Fio.File();
        bad.Reader.Read(System.Text.Encoding.UTF8.GetBytes("run:\n  - nothere:\n      a: b\n"));

        // Linting a good tree must leave the process's working directory where it was.
        var current = Directory.GetCurrentDirectory();
        Assert.True(action.Lint(good.Tree));
        Assert.Equal(current, Directory.GetCurrentDirectory());
        // nothere names no plugin, so lint of that tree returns false.
        Assert.False(action.Lint(bad.Tree));

        var dir = TestDir.With(("batch.yaml", V1 + "run:\n  - nothere:\n      a: b\n"));
        LogRecorder.Default.Take();
        // Lint also takes a batch file path; the unknown plugin is reported in the log, which is
        // what this step checks.
        action.Lint(Path.Combine(dir, "batch.yaml"));
        Assert.Contains("Error while validating plugin nothere.", LogRecorder.Default.Take());
    }

    [Fact]
    public void BuildsABatchArchiveAndRefusesAMissingInclude()
    {
        // includes.files lists chart.tgz, and name: demo gives the archive its name demo.batch,
        // written next to the batch file.
        var dir = TestDir.With(("batch.yaml", V1 + "name: demo\nincludes:\n  files:\n    - chart: chart.tgz\n" + PrintTwice), ("chart.tgz", "chart"));
        var action = new Action(PluginFolder(), TestDir.New(), new Tree());

        action.Build(Path.Combine(dir, "batch.yaml"));
        var extracted = TestDir.New();
        // Extracting the archive shows it holds both the included file with its content and
        // batch.yaml itself.
        new KubeOps.Commons.Archive.Archive().Extract(Path.Combine(dir, "demo.batch"), extracted);
        Assert.Equal("chart", System.IO.File.ReadAllText(Path.Combine(extracted, "chart.tgz")));
        Assert.True(System.IO.File.Exists(Path.Combine(extracted, "batch.yaml")));

        System.IO.File.Delete(Path.Combine(dir, "chart.tgz"));
        // The earlier archive is deleted so that its absence below shows the second Build wrote
        // none.
        System.IO.File.Delete(Path.Combine(dir, "demo.batch"));
        LogRecorder.Default.Take();
        action.Build(Path.Combine(dir, "batch.yaml"));
        Assert.False(System.IO.File.Exists(Path.Combine(dir, "demo.batch")));
        Assert.Contains("File: chart.tgz is missing.", LogRecorder.Default.Take());
    }

    [Fact]
    public void PluginEngineRendersLintsAndRunsTasks()
    {
        IFile config = new KubeOps.Commons.Fio.File();
        // Template data comes from the config: _template.name renders as package.name and
        // mergedFioFiles as values, so the first message renders to "hello from pkg".
        config.Reader.Read(System.Text.Encoding.UTF8.GetBytes("_template:\n  name: pkg\nmergedFioFiles:\n  greeting: hello\nrunDir: /tmp\n"));
        var engine = new PluginEngine(PluginFolder(), TestDir.New(), (Tree)config.Tree);
        IFile tasks = new KubeOps.Commons.Fio.File();
        tasks.Reader.Read(System.Text.Encoding.UTF8.GetBytes(
            "tasks:\n  - tasklist:\n      tasks:\n        - print:\n            message: '{{ values.greeting }} from {{ package.name }}'\n        - print:\n            message: 'tag \"[INFO]\" shown'\n"));

        LogRecorder.Default.Take();
        engine.Run(tasks.Tree);
        var log = LogRecorder.Default.Take();
        Assert.Contains("hello from pkg", log);
        Assert.Contains("tag \"[INFO]\" shown", log);

        IFile faulty = new KubeOps.Commons.Fio.File();
        faulty.Reader.Read(System.Text.Encoding.UTF8.GetBytes("tasks:\n  - nothere: {}\n"));
        // An unknown task makes Lint return false but makes Run throw.
        Assert.False(engine.Lint(faulty.Tree));
        Assert.Throws<Exception>(() => engine.Run(faulty.Tree));
    }

    [Fact]
    public void RefusesBadBatchFilesAndPlugins()
    {
        // none.yaml has no apiversion, other.yaml an unsupported one, and unknown.yaml a valid
        // header with a task no plugin provides.
        var dir = TestDir.With(("none.yaml", PrintTwice), ("other.yaml", "apiversion: other/v9\n" + PrintTwice),
            ("unknown.yaml", V1 + "import: {}\nrun:\n  - nothere:\n      a: b\n"));

        var ex = Assert.Throws<Exception>(() => RunBatch(dir, "none.yaml"));
        Assert.Equal("yaml file has no APIVersion", ex.Message);
        // An unsupported apiversion is logged rather than thrown, unlike the missing one above.
        Assert.Contains("apiversion: other/v9 not supported.", RunBatch(dir, "other.yaml"));
        ex = Assert.Throws<Exception>(() => RunBatch(dir, "unknown.yaml"));
        Assert.Equal("plugin not found [ nothere ]", ex.Message);

        // The engine's own assembly holds the built-in plugins: a second copy repeats their names.
        ex = Assert.Throws<Exception>(() => new Manager(PluginFolder(typeof(Manager).Assembly.Location)));
        Assert.StartsWith("doublicate plugin found with name", ex.Message);
    }
}
