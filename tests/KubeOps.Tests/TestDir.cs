using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Interface.Logging;
using KubeOps.Commons.Logging;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KubeOps.Tests;

internal static class TestDir
{
    public static string New() => Directory.CreateTempSubdirectory("kubeops-test-").FullName;

    /// <summary>The checkout's root, found from the test assembly's bin folder.</summary>
    public static readonly string Repo = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));

    /// <summary>The build configuration the tests run in, e.g. Debug.</summary>
    public static readonly string Configuration = new DirectoryInfo(Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory)).Parent!.Name;

    /// <summary>A project's built file, e.g. Built("Print", "print.dll").</summary>
    public static string Built(string project, string file) => Path.Combine(Repo, project, "bin", Configuration, "net10.0", file);

    /// <summary>Writes files given as name and text into a new folder.</summary>
    public static string With(params (string name, string text)[] files)
    {
        var dir = New();
        foreach (var (name, text) in files)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dir, name))!);
            System.IO.File.WriteAllText(Path.Combine(dir, name), text);
        }
        return dir;
    }
}

/// <summary>Records what reaches the shared "default" logging channel.</summary>
internal class LogRecorder : IChannelObserver
{
    public static readonly LogRecorder Default = Attach();

    /// <summary>The program joins an observer to "default" before it logs; so do the tests.</summary>
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void AttachDefault() => Default.Take();
    private readonly List<string> messages = new();

    private static LogRecorder Attach()
    {
        var recorder = new LogRecorder();
        LoggingManager.Instance.SetLogLevel(ILogging.channelDefault, LoggingLevel.Debug3);
        LoggingManager.Instance.AddChannelObserver(ILogging.channelDefault, recorder);
        return recorder;
    }

    public string GetName() => "TestRecorder";

    public void Trigger(ITree message, LoggingLevel level)
    {
        lock (messages) messages.Add((string)message.GetElement("message"));
    }

    /// <summary>The messages logged since the last call.</summary>
    public List<string> Take()
    {
        // The libraries set the shared default channel's level when they start.
        LoggingManager.Instance.SetLogLevel(ILogging.channelDefault, LoggingLevel.Debug3);
        lock (messages)
        {
            var taken = messages.ToList();
            messages.Clear();
            return taken;
        }
    }
}

/// <summary>The stand-ins for hosts these machines lack, in stubs/bin.</summary>
internal static class Stubs
{
    public static readonly string Bin = Path.Combine(TestDir.Repo, "stubs", "bin");

    /// <summary>Puts stubs/bin first on PATH, for this process and what it starts.</summary>
    public static void OnPath()
    {
        var path = Environment.GetEnvironmentVariable("PATH")!;
        if (!path.StartsWith(Bin))
        {
            Environment.SetEnvironmentVariable("PATH", Bin + ":" + path);
        }
    }
}
