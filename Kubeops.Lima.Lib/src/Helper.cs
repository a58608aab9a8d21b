using System.Diagnostics;
using System.Text;
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Interface.Logging;
using Newtonsoft.Json;
using YamlDotNet.Serialization;

namespace Kubeops.Lima.Lib;

/// <summary>
/// Format conversion between models, YAML, JSON and Fio files, and the running of programs.
/// </summary>
public class Helper
{
    private ILogging Log;

    private const string logchannel = "lima";

    public Helper(ILogging loggingmanager)
    {
        Log = loggingmanager;
    }

    public Helper()
    {
    }

    public string JsonToYaml<T>(string json)
    {
        string yaml = string.Empty;
        // The JSON is read into T before being written as YAML, so the YAML carries T's member
        // names and shape.
        T? jsonObject = JsonConvert.DeserializeObject<T>(json);
        var serializer = new Serializer();
        using (var writer = new StringWriter())
        {
            serializer.Serialize(writer, jsonObject);
            yaml = writer.ToString();
        }
        return yaml;

    }
    /// <summary>
    /// Converts Yaml-Text to an Object defined by Type T (For example ClusterModel)
    /// </summary>
    /// <typeparam name="T">Type of the Object the Yaml is parsed to</typeparam>
    /// <param name="yamlText">A String which transports the text of the Yaml</param>
    public T YamlToModel<T>(string yamlText)
    {
        string json = string.Empty;
        var deserializer = new DeserializerBuilder().Build();
        StringReader reader = new StringReader(yamlText);
        var obj = deserializer.Deserialize(reader);
        json = JsonConvert.SerializeObject(obj, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        return JsonConvert.DeserializeObject<T>(json);

    }

    /// <summary>
    /// Converts FileIO IFile to Object defined by Type T
    /// </summary>
    /// <typeparam name="T">Type of the Model the Json of the file is converted into</typeparam>
    /// <param name="myFile">Interface File which transports the json of the object.</param>
    public T FioFileToModel<T>(IFile myFile)
    {
        // The file's tree map is rendered as text and read back as JSON into T.
        return JsonConvert.DeserializeObject<T>(myFile.Tree.Map.ToString());
    }

    /// <summary>
    /// Converts Object defined by Type T (for example V1Pod) to FileIO IFile
    /// </summary>
    /// <typeparam name="T">Type of the Model to Convert into Json Object Model</typeparam>
    /// <param name="model">Object to Convert</param>

    public IFile ModelToFioFile<T>(T model)
    {
        IFile file = new KubeOps.Commons.Fio.File();
        string json = JsonConvert.SerializeObject(model, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        // The model goes in as UTF-8 JSON bytes through the file's reader.
        byte[] bytes = Encoding.UTF8.GetBytes(json);
        file.Reader.Read(bytes);
        return file;

    }

    /// <summary>
    /// Runs a program, through bash -c when useShell is set, else as the command's first word with
    /// the rest split into arguments as a command line is (double quotes group words and are
    /// removed). Returns true when it exits with 0; on failure stderr is added to stdout. With wait
    /// off it returns true at once.
    /// </summary>
    public bool RunCommand(string command, string workingDirectory, out string stdout, bool useShell, bool wait)
    {
        stdout = string.Empty;
        Log.Debug2(logchannel, "Command: " + command);
        var psi = new ProcessStartInfo
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            WorkingDirectory = string.IsNullOrEmpty(workingDirectory) ? Directory.GetCurrentDirectory() : workingDirectory
        };
        if (useShell)
        {
            psi.FileName = "/bin/bash";
            psi.ArgumentList.Add("-c");
            psi.ArgumentList.Add(command);
        }
        else
        {
            var parts = command.Split(' ', 2);
            psi.FileName = parts[0];
            psi.Arguments = parts.Length > 1 ? parts[1] : string.Empty;
        }

        using Process process = Process.Start(psi)!;
        if (!wait)
        {
            return true;
        }
        var errorsTask = process.StandardError.ReadToEndAsync();
        stdout = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        Log.Debug3(logchannel, stdout);
        if (process.ExitCode != 0)
        {
            stdout += errorsTask.Result;
            return false;
        }
        return true;
    }
}
