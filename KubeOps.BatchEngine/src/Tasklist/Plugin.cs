/*
 * Runs a list of named plugin tasks through the sandbox, in order, under interface version 1. Info
 * creates V1 for version 1 only. V1.Run reads the "tasks" list, takes each entry's key as the
 * plugin name and its value as that plugin's parameters, and runs the plugins one after another.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Interface.Logging;
using KubeOps.Commons.Interface.Plugin.V1;
using KubeOps.Commons.Logging;



namespace Tasklist;

public class Info : KubeOps.Commons.Interface.Plugin.IPluginInfo
{
    public object GetInstance(int version)
    {
        return version switch
        {
            1 => new V1(),
            _ => throw new Exception("Plugin Tasklist not supported: " + version)
        };
    }
    /// <summary>
    /// Appends 1 to the caller's list and returns that same list.
    /// </summary>
    public IList<int> GetVersionInfo(IList<int> versionList)
    {
        versionList.Add(1);
        return versionList;
    }
}
public class V1 : KubeOps.Commons.Interface.Plugin.V1.IPlugin
{
    public void Lint(ISandbox sandbox, ITree parameter)
    {
        // if needed
    }
    
    public void Run(ISandbox sandbox, ITree parameter)
    {
        sandbox.GetLoggingManager().Debug1(LoggingManager.STANDARDREALM, "Run " + GetName());
        sandbox.GetLoggingManager().Debug3("kosi", $"tasklist-parameter-tree: {parameter.Map}");
        
        IList<object> tasks = parameter.GetList("tasks");
        
        for (int i = 0; i < tasks.Count; i++)
        {
            string key = "";
            
            var subtree = parameter.GetSubTree($"tasks[{i}]");
            
            // When an entry holds more than one key, only the last key enumerated is run.
            foreach (var prop in JObject.FromObject(subtree.Map))
            {
               key = prop.Key;
            }

            var newtree = subtree.GetSubTree(key);
            var fio = sandbox.NewFio(newtree);
            
            
            sandbox.GetLoggingManager().Debug1(LoggingManager.STANDARDREALM, GetName() + " try run " + key);
            
            // Nothing catches here, so an exception from a task ends the loop and the remaining
            // tasks are skipped.
            sandbox.RunPlugin(key, fio.Tree);
           
        }

    }

    public string GetVersion()
    {
        throw new NotImplementedException("Not implemented");
    }

    public string GetName()
    {
        return "tasklist";
    }
}
