// Replacement for the outside "cmd" plugin that the helm plugin calls: runs the task's "command"
// with /bin/sh in the current folder (the task runner's runDir), logs its output and throws when
// the command exits non-zero.
using System.Diagnostics;
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Interface.Logging;
using KubeOps.Commons.Interface.Plugin;
using KubeOps.Commons.Interface.Plugin.V1;

namespace Cmd;

public class Info : IPluginInfo
{
    public object GetInstance(int version)
    {
        return version switch
        {
            1 => new V1(),
            _ => throw new Exception("Plugin cmd APIVersion not supported: " + version),
        };
    }

    public IList<int> GetVersionInfo(IList<int> versionList)
    {
        versionList.Add(1);
        return versionList;
    }
}

public class V1 : IPlugin
{
    public string GetName()
    {
        return "cmd";
    }

    public string GetVersion()
    {
        return typeof(V1).Assembly.GetName().Version!.ToString();
    }

    public void Lint(ISandbox sandbox, ITree parameter)
    {
        if (parameter.GetElement("command") == null)
        {
            throw new Exception("Validation for Plugin cmd failed: no command");
        }
    }

    public void Run(ISandbox sandbox, ITree parameter)
    {
        string command = parameter.GetElement("command");
        var log = sandbox.GetLoggingManager();
        var start = new ProcessStartInfo("/bin/sh") { RedirectStandardOutput = true, RedirectStandardError = true };
        start.ArgumentList.Add("-c");
        start.ArgumentList.Add(command);
        log.Debug1(ILogging.channelDefault, "cmd: " + command);

        using var process = Process.Start(start)!;
        var error = process.StandardError.ReadToEndAsync();
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();

        if (output.Trim().Length > 0)
        {
            log.Info(ILogging.channelDefault, output.TrimEnd());
        }
        if (error.Result.Trim().Length > 0)
        {
            log.Error(ILogging.channelDefault, error.Result.TrimEnd());
        }
        if (process.ExitCode != 0)
        {
            throw new Exception($"cmd: '{command}' exited with {process.ExitCode}");
        }
    }
}
