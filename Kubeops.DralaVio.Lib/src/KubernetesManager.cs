/*
 * Runs kubectl as a child process and turns its text output into node-name lists and
 * node-to-version maps for the callers. ExecuteCommand is the single point that starts a process:
 * it returns stdout, logs stderr, and returns null when the process cannot be run. The query
 * methods build kubectl argument strings, call ExecuteCommand, and then parse the column output
 * line by line. They return null on empty output or a rejected argument, so callers must check for
 * null. Before any caller-supplied text is pasted into an argument string, it is passed through
 * IsSafeArgument.
 */
using System.Diagnostics;
using System.Text.RegularExpressions;
using KubeOps.Commons.Interface.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Kubeops.DralaVio.Lib;


public class KubernetesManager
{
    /// <summary>
    /// Logger shared by every method; all messages go to the "file" channel.
    /// </summary>
    private ILogging Log;
    private const string logChannel = "file";
    
    public KubernetesManager(ILogging Log)
    {
        this.Log = Log;
    }
    
    
    /// <summary>
    /// Callers see only stdout. Text on stderr is logged but does not change the result, so a
    /// command that fails while printing nothing to stdout shows up as an empty string. Any
    /// exception, such as the executable not being found, gives null.
    /// </summary>
    public string ExecuteCommand(string command, string arguments)
    {
        try
        {
            ProcessStartInfo startInfo = new ProcessStartInfo
            {
                FileName = command,
                Arguments = arguments,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true
            };

            using (Process process = new Process())
            {
                process.StartInfo = startInfo;
                process.Start();

                // Stderr is read in the background while stdout is read to its end, so neither pipe
                // can fill up and stall the child.
                var errorTask = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                string error = errorTask.Result;
                // The wait runs after both streams are drained, so the exit is not awaited while
                // the child is still blocked writing.
                process.WaitForExit();

                if (!string.IsNullOrEmpty(error))
                {
                    Log.Error(logChannel, "Error occurred while executing the command:\n " + error);
                }

                return output;
            }
        }
        catch (Exception e)
        {
            Log.Error(logChannel, "Error executing the command:: " + e.Message);
            return null;
        }
    }
    
    /// <summary>
    /// Expects JSON shaped like the kubectl node list, with items[].metadata.name and
    /// items[].status.nodeInfo.kubeletVersion. The dynamic lookups throw when a member is missing
    /// or the text is not JSON; the catch turns that into null rather than a partial map.
    /// </summary>
    public Dictionary<string, string> ProcessKubernetesVersionOutput(string output)
    {
        Dictionary<string, string> nodeVersions = new Dictionary<string, string>();

        try
        {
            dynamic response = JsonConvert.DeserializeObject(output);

            foreach (dynamic item in response.items)
            {
                string name = item.metadata.name;
                string version = item.status.nodeInfo.kubeletVersion;
                
                Log.Debug1(logChannel, "Node: " + name + ", Kubernetes Version: " + version);
                // Trim strips 'v' from both ends, so "v1.28.2" becomes "1.28.2". A duplicate node
                // name overwrites the earlier entry.
                nodeVersions[name] = version.Trim('v');
            }

            return nodeVersions;
        }
        catch (Exception e)
        {
            Log.Error(logChannel, "Error parsing Kubernetes output: " + e.Message);
            return null;
        }
    }
    /// <summary>
    /// Reads the space-padded custom-columns table, not JSON. For the output "NAME VERSION\nnode1
    /// v1.28.2\n", the result is {node1: "1.28.2"}.
    /// </summary>
    public Dictionary<string, string> KubernetesVersion()
    {
        string command = "kubectl";
        string arguments = " get nodes -o custom-columns=\"NAME:.metadata.name,VERSION:.status.nodeInfo.kubeletVersion\""; 
        
        string output = ExecuteCommand(command, arguments);
        if (string.IsNullOrEmpty(output))
        {
            Log.Error(logChannel,"No output received.");
            return null;
        }
        
        Dictionary <string, string> NodeNameVersion = new Dictionary<string, string>();
        // Skip(1) drops the NAME/VERSION header and SkipLast(1) drops the empty string left after
        // the trailing newline.
        foreach(String item in output.Split('\n').Skip(1).ToArray().SkipLast(1).ToArray())
        {
            // RemoveEmptyEntries collapses the column padding, so split[0] is the name and
            // split[1] is the version.
            string[] split = item.Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);
            string key = split[0];
            string value = split[1];
            NodeNameVersion[key] = value.Trim('v');
        }
        return NodeNameVersion;
    }
    
    /// <summary>
    /// Gives the name of the first node whose first listed address equals ip, or null when no line
    /// matches.
    /// </summary>
    public string NodeNameFromIP(string ip)
    {
        string command = "kubectl";
        string arguments = "get nodes -o custom-columns=\"NAME:.metadata.name,INTERNAL-IP:.status.addresses[0].address\""; 
        
        string output = ExecuteCommand(command, arguments);
        if (string.IsNullOrEmpty(output))
        {
            Log.Error(logChannel,"No output received.");
            return null;
        }
        
        foreach(String item in output.Split('\n'))
        {
            // This split keeps the empty strings produced by the padding. First() is still the
            // name and Last() is still the address column, so the padding does not matter here.
            var split = item.Split(" ").ToList();
            // The match must be exact: ip is compared with the whole last token.
            if(split.Last().Equals(ip)) return split.First();
        }
        
        return null;
    }

    /// <summary>
    /// Lists the nodes whose kubeops-zone label equals label. The label is checked first and is
    /// inserted inside the quoted --selector value.
    /// </summary>
    public List<string> NodeNamesFromLabel(string label)
    {
        if (!IsSafeArgument(label))
        {
            Log.Error(logChannel, "Invalid label: " + label);
            return null;
        }
        string command = "kubectl";
        string arguments = "get nodes -o custom-columns=\"NAME:.metadata.name\" --selector=\"kubeops-zone=" + label + "\""; 
        
        string output = ExecuteCommand(command, arguments);
        if (string.IsNullOrEmpty(output))
        {
            Log.Error(logChannel,"No output received.");
            return null;
        }
        
        // The first line is the NAME header; the node names follow, one per line.
        var split = output.Split('\n', StringSplitOptions.RemoveEmptyEntries).ToList();
        split.RemoveAt(0);
        return split;
    }
    /// <summary>
    /// name is placed as a positional argument after "get nodes", so several space-separated names
    /// each pass the check and are all queried. An empty name yields "get nodes  -o ...", which
    /// lists every node.
    /// </summary>
    public List<string> NodeNamesFromCluster(string name)
    {
        if (!IsSafeArgument(name))
        {
            Log.Error(logChannel, "Invalid node name: " + name);
            return null;
        }
        string command = "kubectl";
        string arguments = "get nodes " + name + " -o custom-columns=\"NAME:.metadata.name\""; 
        
        string output = ExecuteCommand(command, arguments);
        if (string.IsNullOrEmpty(output))
        {
            Log.Error(logChannel,"No output received.");
            return null;
        }
        
        var split = output.Split('\n', StringSplitOptions.RemoveEmptyEntries).ToList();
        split.RemoveAt(0);
        return split;
    }

    /// <summary>
    /// Splits on '\n' and drops empty lines; the name follows the header line.
    /// </summary>
    public List<string> NodeNameFromName(string name)
    {
        if (!IsSafeArgument(name))
        {
            Log.Error(logChannel, "Invalid node name: " + name);
            return null;
        }
        string command = "kubectl";
        string arguments = "get nodes " + name + " -o custom-columns=\"NAME:.metadata.name\"";

        string output = ExecuteCommand(command, arguments);
        if (string.IsNullOrEmpty(output))
        {
            Log.Error(logChannel,"No output received.");
            return null;
        }

        var split = output.Split('\n', StringSplitOptions.RemoveEmptyEntries).ToList();
        split.RemoveAt(0);
        return split;
    }

    /// <summary>
    /// Null or empty input returns true. Otherwise each space-separated part must start with a
    /// letter or digit and contain only letters, digits, '.', '_' or '-'. For example, "zone-a
    /// worker.1" passes, while "a;b" and "-x" fail.
    /// </summary>
    private static bool IsSafeArgument(string value)
    {
        if (string.IsNullOrEmpty(value)) return true;
        return value.Split(' ', StringSplitOptions.RemoveEmptyEntries)
            .All(part => Regex.IsMatch(part, "^[A-Za-z0-9][A-Za-z0-9._-]*$"));
    }
}
