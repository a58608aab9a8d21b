/*
 * Runs each task of a batch run list as a named plugin through the sandbox, in list order. Info
 * exposes only interface version 2. V2 has two Run forms that walk the same "run" list, where each
 * entry is a single-key map that names a plugin and carries its parameters. The generic form
 * reports progress in a "return" element of a fresh fio tree, while the ITree form returns an
 * empty tree and discards the plugins' results. The lint members either do nothing or throw
 * NotImplementedException.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using KubeOps.Commons.Fio;
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Interface.Logging;
using KubeOps.Commons.Interface.Plugin.V2;
using KubeOps.Commons.Logging;

namespace BatchRun;

public class Info : KubeOps.Commons.Interface.Plugin.IPluginInfo
{
    public object GetInstance(int version)
    {
        return version switch
        {
            2 => new V2(),
            _ => throw new Exception("Plugin Tasklist not supported: " + version)
        };
    }
    public IList<int> GetVersionInfo(IList<int> versionList)
    {
        versionList.Add(2);
        return versionList;
    }
}
public class V2 : KubeOps.Commons.Interface.Plugin.V2.IPlugin
{
    
    public void Lint(ISandbox sandbox, ITree parameter)
    {
        // if needed
    }

    public string GetVersion()
    {
        throw new NotImplementedException("Not implemented");
    }

    public string GetName()
    {
        return "batchrun";
    }
    public T Run<T>(ISandbox sandbox, ITree parameter)
    {
        var file = sandbox.NewFio();
        // Starts at 1, so an empty run list returns 1; each completed task then sets it to 0.
        file.Tree.SetElement("return", 1); // not finish
        sandbox.GetLoggingManager().Debug1(LoggingManager.STANDARDREALM, "Run " + GetName());
        IList<object> run 	 = parameter.GetList("run");
        
        for (int i = 0; i < run.Count; i++)
        {
            string key = "";
            
            var subtree = parameter.GetSubTree($"run[{i}]");
            
            foreach (var prop in JObject.FromObject(subtree.Map))
            {
                key = prop.Key;
            }

            var newtree = subtree.GetSubTree(key);
            var fio = sandbox.NewFio(newtree);
            
            
            sandbox.GetLoggingManager().Debug1(LoggingManager.STANDARDREALM, GetName() + " try run " + key);
            sandbox.GetLoggingManager().Debug1(LoggingManager.STANDARDREALM, "Run batchrun plugin");
           
            // Nothing catches here, so a throwing plugin ends the loop and the exception leaves
            // Run<T>; the tasks after it do not run.
            sandbox.RunPlugin(key, fio.Tree);
            
            file.Tree.SetElement("return", 0);
        }
        
        sandbox.GetLoggingManager().Debug1(LoggingManager.STANDARDREALM, "return batchrun plugin");
        
        // Casting through object lets any T compile; a T the tree cannot be cast to throws
        // InvalidCastException at run time.
        return (T)(object)file.Tree;
    }

    public ITree Run(ISandbox sandbox, ITree parameter)
    {
        var result = new KubeOps.Commons.Fio.Tree();
        
       
        sandbox.GetLoggingManager().Debug1(LoggingManager.STANDARDREALM, "Run " + GetName());
        IList<object> run 	 = parameter.GetList("run");
            
        for (int i = 0; i < run.Count; i++)
        {
            string key = "";
            
            var subtree = parameter.GetSubTree($"run[{i}]");
            
            foreach (var prop in JObject.FromObject(subtree.Map))
            {
                key = prop.Key;
            }

            var newtree = subtree.GetSubTree(key);
            var fio = sandbox.NewFio(newtree);
            
            
            sandbox.GetLoggingManager().Debug1(LoggingManager.STANDARDREALM, GetName() + " try run " + key);
           
            sandbox.RunPlugin(key, fio.Tree);
           
        }
        // Nothing is written into result, so callers of this form always get an empty tree.
        return result;
    }

    public void LintPlugin(string name, ITree parameter)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// The public Lint and LintPlugin above do not implement the interface, so callers going
    /// through IPlugin reach these explicit members, and both throw.
    /// </summary>
    ITree KubeOps.Commons.Interface.Plugin.V2.IPlugin.Lint(ISandbox sandbox, ITree parameter)
    {
        throw new NotImplementedException();
    }

    ITree KubeOps.Commons.Interface.Plugin.V2.IPlugin.LintPlugin(string name, ITree parameter)
    {
        throw new NotImplementedException();
    }
}
