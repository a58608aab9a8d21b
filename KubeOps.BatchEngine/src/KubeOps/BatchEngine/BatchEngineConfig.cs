/*
 * Holds the plugin folder, workspace folder and log level read from the user config, and refuses
 * construction unless both folders already exist.
 */
using System;
using System.Runtime.CompilerServices;

namespace KubeOps.BatchEngine;

public class BatchEngineConfig
{
    private readonly string pluginpath;
    private readonly string workspacepath;
    public readonly string loglevel;

    public BatchEngineConfig(string pluginpath, string workspacepath,string loglevel)
    {
        if (!System.IO.Directory.Exists(pluginpath))
        {
            throw new Exception(string.Join(" ","BatchEngineConfig PluginPath does not Exists: " , pluginpath));
        }
        
        if (!System.IO.Directory.Exists(workspacepath))
        {
            throw new Exception(string.Join(" ","BatchEngineConfig WorkspacePath does not Exists: " , workspacepath));
        }

        this.pluginpath = pluginpath;
        this.workspacepath = workspacepath;
        // loglevel is stored unchecked; BatchEngine maps any unrecognized value to Info.
        this.loglevel = loglevel;
    }

    public string PluginPath => pluginpath;

    public string WorkspacePath => workspacepath;

    public string LogLevel => loglevel;
}
