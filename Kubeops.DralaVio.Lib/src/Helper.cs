/*
 * Helper methods for the rest of the library, extending the Lima helper: they run child processes,
 * convert YAML to JSON, write timestamped files and redirect console output. RunPodman and
 * RunCommand both start a process with redirected pipes. Each reads stderr in the background,
 * reads stdout to the end and then waits for exit. They differ in how they report failure.
 * RunCommand writes through the logger given to the constructor, so it needs an instance built
 * with one.
 */
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Interface.Logging;
using Newtonsoft.Json;
using YamlDotNet.Serialization;
using KubeOps.Commons.Fio;
using System.Text;
using System.Diagnostics;

namespace Kubeops.DralaVio.Lib;

public class Helper : Kubeops.Lima.Lib.Helper
{
    private ILogging Log;

    /// <summary>
    /// Channel for RunCommand's Debug3 and Error entries; its Debug2 command echo goes to a channel
    /// named after the method instead.
    /// </summary>
    private readonly string logchannel = "file";
    public Helper(ILogging loggingmanager)
    {
        Log = loggingmanager;
    }

    public Helper()
    {

    }
    /// <summary>
    /// Converts Yaml-Text to Json
    /// </summary>
    public string YamlToJson<T>(string yaml)
    {
        string json = string.Empty;
        var deserializer = new DeserializerBuilder().Build();
        StringReader reader = new StringReader(yaml);
        var obj = deserializer.Deserialize<T>(reader);
        // Properties that are null after deserialization are left out of the JSON rather than
        // written as null.
        json = JsonConvert.SerializeObject(obj, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

        return json;
    }

    /// <summary>
    /// Each argument is passed separately, so no shell quoting applies. Exit code zero returns the
    /// trimmed stdout; any other exit code returns the raw stderr text in the same string.
    /// </summary>
    public string RunPodman(string fileNameArg, List<string> arguments)
    {
        string result = "";

        var startInfo = new ProcessStartInfo(fileNameArg)
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false
        };

        foreach (string arg in arguments)
        {
            startInfo.ArgumentList.Add(arg);
        }

        using var proc = new Process()
        {
            StartInfo = startInfo,
        };

        proc.Start();
        // Draining stderr in the background while stdout is read keeps the child from blocking on
        // a full stderr pipe.
        var stderrTask = proc.StandardError.ReadToEndAsync();
        result = proc.StandardOutput.ReadToEnd();
        proc.WaitForExit();
        var stderr = stderrTask.Result;
        // Strips quotes and line breaks from both ends, e.g. 'abc' plus a newline becomes abc.
        result = result.Trim('\'', '\r', '\n');
        if (proc.ExitCode != 0)
        {
            return stderr;
        }

        return result;
    }


    /// <summary>
    /// Returns true when stderr holds text other than the three tolerated messages, so true signals
    /// an error. The exit code is not checked. On return, stdout holds the command's stdout
    /// followed by any stderr text.
    /// </summary>
    public bool RunCommand(string command, string workingDirectory, out string stdout,
                           bool useShell = true, bool wait = true, bool secret = false)
    {
        bool retVal = false;

        stdout = string.Empty;

        if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows))
        {
            Log.Error(logchannel, "Microsoft Windows is not supported.");
            return false;
        }

        if (!secret)
        {
            Log.Debug2(nameof(RunCommand), "Command: " + command);
        }

        var psi = new ProcessStartInfo();
        psi.UseShellExecute = false;
        psi.RedirectStandardOutput = true;
        psi.RedirectStandardError = true;
        psi.FileName = "/bin/bash";
         // The whole command is one argument after -c, so bash parses its pipes, quoting and
         // variables.
         psi.ArgumentList.Add("-c");
        if (!secret)
        {
            Log.Debug3(logchannel, "command: " + command);
        }
        psi.ArgumentList.Add(command);

        using (Process myProcess = new Process())
        {
            myProcess.StartInfo = psi;
            myProcess.Start();
            var errorsTask = myProcess.StandardError.ReadToEndAsync();
            stdout = myProcess.StandardOutput.ReadToEnd();
            myProcess.WaitForExit();
            if (!secret)
            {
                Log.Debug3(logchannel, stdout);
            }
            var errors = errorsTask.Result;
            if (!string.IsNullOrEmpty(errors))
            {
                stdout += errors;
                // These messages, from a missing kubectl, an unreachable cluster or an empty
                // result, go to Debug3 and keep the result false. Stderr is logged even when
                // secret is set.
                if (errors.Contains("kubectl: command not found") || errors.Contains("No resources found") || errors.Contains("connection refused"))
                {
                    Log.Debug3(logchannel, errors);
                }
                else
                {
                    Log.Error(logchannel, errors);
                    retVal = true;
                }
            }

        }

        return retVal;
    }

    /// <summary>
    /// extends the given filename by timestamp
    /// </summary>
    /// <returns>path with added Timestamp</returns>
    public string WriteFileWithTimestamp(string path, string SerializedModel)
    {
        // Uses local time. Every ".yaml" in the path is replaced, so "cluster.yaml" becomes
        // "cluster_" + yyyy_MM_dd_HH_mm_ss + ".yaml". A path without ".yaml" gets the stamp and
        // ".yaml" appended. An existing file is overwritten.
        DateTime myDateTime = DateTime.Now;
        path = path.Replace(".yaml", "_") 
            + myDateTime.ToString("yyyy_MM_dd_HH_mm_ss") 
            + ".yaml";
        System.IO.File.WriteAllText(path, SerializedModel);
        return path;
    }

    /// <summary>
    /// Redirects console output to given logWriter
    /// </summary>
    /// <param name="logWriter"></param>
    public void setOutput(StreamWriter logWriter)
    {
        // The caller keeps ownership of logWriter and must flush or dispose it.
        Console.SetOut(logWriter);
    }

    /// <summary>
    /// Redirects console output to stdout
    /// </summary>
    public void resetOutput()
    {
        // AutoFlush makes each write reach stdout at once.
        Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
    }
}
