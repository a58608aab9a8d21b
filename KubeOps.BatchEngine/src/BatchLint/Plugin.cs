/*
 * Lints each task of a batch run list through the sandbox and reports one pass/fail flag. Info
 * hands out a V2 instance for interface version 2 only. V2.Run walks the "run" list, where each
 * entry is a map whose key names a plugin and whose value holds that plugin's parameters, and asks
 * the sandbox to lint that plugin with those parameters. Failures are logged and recorded but
 * never stop the loop, so every task is checked. The result tree's "return" is "0" when all tasks
 * pass and "1" otherwise.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Loader;
using Newtonsoft.Json.Linq;
using KubeOps.Commons.Fio;
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Interface.Logging;
using KubeOps.Commons.Interface.Plugin.V2;
using KubeOps.Commons.Logging;

namespace BatchLint;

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

    /// <summary>
    /// Appends 2 to the caller's list and returns that same list, so one list can gather the
    /// versions of several plugins.
    /// </summary>
    public IList<int> GetVersionInfo(IList<int> versionList)
    {
        versionList.Add(2);
        return versionList;
    }
}

public class V2 : KubeOps.Commons.Interface.Plugin.V2.IPlugin
{

    public string GetVersion()
    {
        throw new NotImplementedException("Not implemented");
    }

    public string GetName()
    {
        return "batchlint";
    }
    public ITree Run(ISandbox sandbox, ITree parameter)
    {
        sandbox.GetLoggingManager().Debug1(LoggingManager.STANDARDREALM, "Run " + GetName());
        
        int linterror = 0;
        
        var tasks = parameter.GetList("run");
        for (int i = 0; i < tasks.Count; i++)
        {
            string key = "";

            var subtree = parameter.GetSubTree($"run[{i}]");

            // Keeps the last key enumerated; an entry should hold one key, and with several only
            // the last one is linted.
            foreach (var prop in JObject.FromObject(subtree.Map))
            {
                key = prop.Key;
            }

            var newtree = subtree.GetSubTree(key);
            var fio = sandbox.NewFio(newtree);


            sandbox.GetLoggingManager().Debug1(LoggingManager.STANDARDREALM, GetName() + " try lint " + key);

            try
            {
                // The sandbox turns a failed lint into a non-zero result.
                if (sandbox.LintPlugin(key, fio.Tree) != 0)
                {
                    sandbox.GetLoggingManager().Error(LoggingManager.STANDARDREALM, "Error while validating plugin " + key + ".");
                    // Set to 1 and never reset, so one failing task fails the whole run while
                    // later tasks are still linted.
                    linterror = 1;
                }
            }
            catch (Exception ex) // plugin dont have implemnted lint -> NotImplementedException
            {
                sandbox.GetLoggingManager().Info(LoggingManager.STANDARDREALM, "Errormessage: " + ex.Message);

                // Matches the exact type only: a subclass of NotImplementedException takes the
                // general error branch.
                if (ex.GetType() == typeof(NotImplementedException))
                {
                    sandbox.GetLoggingManager().Error(LoggingManager.STANDARDREALM, "Plugin " + key + " has no validation functionality.");
                }
                else
                {
                   sandbox.GetLoggingManager().Error(LoggingManager.STANDARDREALM, "Error while validating plugin " + key + ": " + ex.Message); 
                }
                
                linterror = 1;
            }
        }
           
        ITree result = new Tree();
        // Stored as the string "0" or "1"; Action.Lint compares it against the string "0".
        result.SetElement("return", linterror.ToString());
        return result;
    }

    ITree KubeOps.Commons.Interface.Plugin.V2.IPlugin.Lint(ISandbox sandbox, ITree parameter)
    {
        throw new NotImplementedException();
    }

    ITree KubeOps.Commons.Interface.Plugin.V2.IPlugin.LintPlugin(string name, ITree parameter)
    {
        throw new NotImplementedException();
    }
}
