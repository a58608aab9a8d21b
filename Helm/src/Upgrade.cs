/*
 * Turns a task's run configuration into one helm command line and hands it to the "cmd" plugin to
 * run. Execute reads the sandbox's "config" variable for runDir and an optional namespace. It then
 * reads tgz, namespace, deploymentName, flags and values from the task, logging an error and
 * returning false when one of the wrapped reads throws. CommandString assembles the final string.
 * Install and Delete reuse the whole reading path and change only Verb, NeedsChart or
 * CommandString. Nothing is kept between calls.
 */
using System;
using System.Collections.Generic;
using KubeOps.Commons.Interface.Plugin.V1;
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Fio;

namespace Helm
{
    public class Upgrade
    {
        /// <summary>
        /// helm's subcommand; Install and Delete read the task as Upgrade does.
        /// </summary>
        protected virtual string Verb => "upgrade";

        /// <summary>
        /// Whether the task must name a chart tgz.
        /// </summary>
        protected virtual bool NeedsChart => true;

        /// <summary>
        /// Returns true only when the cmd plugin call does not throw. The config cast and the
        /// runDir read are outside any try, so a missing or non-tree "config" variable escapes as
        /// an exception instead of returning false.
        /// </summary>
        public bool Execute(ISandbox sandbox, ITree runConfiguration)
        {
            string absworkingpath = string.Empty;

            // Read the config variable
            
            sandbox.GetLoggingManager().Debug1("plugin-helm", "Read variable config.");
            var config = (ITree)sandbox.GetVariable("config");
            sandbox.GetLoggingManager().Debug3("plugin-helm", "Variable config " + config.Map);
            // runDir is later prefixed to the chart path and to every values file.
            absworkingpath = config.GetElement("runDir")!;
            sandbox.GetLoggingManager().Debug1("plugin-helm","read variable absworkingpath "+absworkingpath);

            // Read the chart path
            string chartPath = string.Empty;
            try
            {
                // Read for every verb, so a throwing read returns false even where NeedsChart is
                // false.
                chartPath = runConfiguration.GetElement("tgz")!;
            }
            catch (Exception )
            {
                sandbox.GetLoggingManager().Error("plugin-helm","Failed to get tgz from package.kosi");
                return false;
            }

            // An empty chart path is accepted only when NeedsChart is false, as for Delete.
            if (NeedsChart && string.IsNullOrEmpty(chartPath))
            {
                sandbox.GetLoggingManager().Error("plugin-helm", "No chart tgz found.");
                return false;
            }
            // Read the Kubernetes namespace
            string kubernetesNamespace = string.Empty;
            try
            {
                // Config's namespace wins unless it is empty or "default", in which case the
                // task's namespace is taken if present. Example: config "prod" and task "web"
                // gives "prod"; config "default" and task "web" gives "web"; config "default" with
                // no task namespace keeps "default".
                if(config.GetAllKeys().Contains("namespace")){
                    kubernetesNamespace = config.GetElement("namespace")!;
                }
                if(string.IsNullOrEmpty(kubernetesNamespace) || kubernetesNamespace.Equals("default")){
                    if(runConfiguration.GetAllKeys().Contains("namespace")){
                        kubernetesNamespace = runConfiguration.GetElement("namespace")!;
                    }
                }
            }
            catch (Exception )
            {
                sandbox.GetLoggingManager().Error("plugin-helm","Failed to get namespace from package.kosi");
                return false;
            }

            // An empty namespace makes CommandString leave out --namespace, so helm picks its own
            // default.
            if (string.IsNullOrEmpty(kubernetesNamespace))
            {
                sandbox.GetLoggingManager().Debug1("plugin-helm","Will use default namespace");
            }
            // Read the deployment name
            string deploymentname = string.Empty;
            try
            {
                // The name is placed right after the verb in every command shape.
                deploymentname = runConfiguration.GetElement("deploymentName")!; 
            }
            catch(Exception)
            {
                sandbox.GetLoggingManager().Error("plugin-helm","Failed to get deploymentName from package.yaml");
                return false;
            }

            string flagsParams = string.Empty;

            try
            {
            
                // flagsParams
                if(runConfiguration.GetAllKeys().Contains("flags")){
                    var flags = runConfiguration.GetList("flags")!; 
                    // Each element must expose a Value member; otherwise the dynamic access throws
                    // and is caught below. Each flag gets a leading space, so
                    // ["--wait","--atomic"] gives " --wait --atomic".
                    foreach (dynamic flag in flags)
                    {
                        flagsParams+= " " + flag.Value.ToString();
                    }
                }
            }
            catch (Exception)
            {
                sandbox.GetLoggingManager().Error("plugin-helm","Failed to get flags from package.kosi");
                return false;
            }
            // valuesParams
            string valuesParams = string.Empty;
            try{
                IList<string> keyList=runConfiguration.GetAllKeys();
                if (keyList.Contains("values"))
                {
                    var values = runConfiguration.GetList("values")!; 
                    // Each entry becomes " --values <runDir>/<entry>". Example: runDir "/run" and
                    // values ["a.yaml"] give " --values /run/a.yaml".
                    foreach (dynamic value in values)
                    {
                        valuesParams += " --values ";
                        valuesParams = valuesParams + absworkingpath + "/";
                        valuesParams+= value.Value.ToString();
                    }
                }

            }
            catch (Exception )
            {
                sandbox.GetLoggingManager().Error("plugin-helm","Failed to get values from package.kosi");
                return false;
            }
            if (string.IsNullOrEmpty(valuesParams))
            {
                sandbox.GetLoggingManager().Debug1("plugin-helm", "No values for helm chart found");
            }
            
            sandbox.GetLoggingManager().Debug1("plugin-helm", $"yaml-params: {chartPath} --- {valuesParams} --- {kubernetesNamespace}");

            // Built even when no chart is needed. With an empty tgz it is "<runDir>/", which
            // Delete's CommandString ignores.
            var fullchartpath = absworkingpath + "/" + chartPath;

            string commandString = CommandString(deploymentname, kubernetesNamespace, fullchartpath, flagsParams, valuesParams);
            sandbox.GetLoggingManager().Debug1("plugin-helm", "commandString: " + commandString);
            // The cmd plugin gets a fresh tree holding only "command". An exception from it is
            // logged and turned into false.
            var cmdFio = sandbox.NewFio();
            cmdFio.Tree.SetElement("command", commandString);
            try
            {
                sandbox.RunPlugin("cmd", cmdFio.Tree);
            }
            catch (Exception e)
            {
                sandbox.GetLoggingManager().Error("plugin-helm", "call cmd plugin error: " + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Picks one of four shapes by whether the namespace is non-blank and values are non-empty.
        /// Whitespace-only namespaces are dropped here though Execute only tests for empty.
        /// Example: upgrade, "app", "web", "/run/c.tgz", flags " --wait", no values gives "helm
        /// upgrade app --namespace web /run/c.tgz  --wait".
        /// </summary>
        protected virtual string CommandString(string deploymentname, string kubernetesNamespace, string fullchartpath, string flagsParams, string valuesParams)
        {
            string commandString = string.Empty;
            if(!string.IsNullOrWhiteSpace(kubernetesNamespace)){
                if(!string.IsNullOrEmpty(valuesParams)){
                    commandString = $"helm {Verb} {deploymentname} --namespace {kubernetesNamespace} {fullchartpath} {flagsParams} {valuesParams}";
                }
                else{
                    commandString = $"helm {Verb} {deploymentname} --namespace {kubernetesNamespace} {fullchartpath} {flagsParams}";
                }
                
            }else{
                 
                if(!string.IsNullOrEmpty(valuesParams)){
                    commandString = $"helm {Verb} {deploymentname} {fullchartpath} {flagsParams} {valuesParams}";
                }
                else{
                    commandString = $"helm {Verb} {deploymentname} {fullchartpath} {flagsParams}";
                }
              
            }
            return commandString;
        }
    }
}
