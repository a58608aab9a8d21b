/*
 * Serves the helm plugin through interface version 1. Run first passes the parameter tree through
 * Lint, which throws on a schema mismatch, so an invalid task never reaches helm. It then reads
 * "command" and hands the tree to a new Install, Upgrade or Delete. The outcome of Execute is only
 * logged, never thrown or returned. GetName and GetVersion read the assembly's own metadata.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using KubeOps.Commons.Fio;
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Interface.Plugin.V1;
namespace Helm;

public class V1 : IPlugin
{
    public string GetName()
    {
        return typeof(V1).Assembly.GetName().Name!;
    }

    public string GetVersion()
    {
        // The null-forgiving access throws if the assembly has no informational version attribute.
        return typeof(V1).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()!.InformationalVersion;
    }

    public void Lint(ISandbox sandbox, ITree runConfiguration)
    {
        // Only "command" is required, and additionalProperties false makes any key outside this
        // list fail. The enum values match the cases of Run's switch.
        var schema = Json.Schema.JsonSchema.FromText(@"{
              ""$schema"": ""http://json-schema.org/draft-07/schema#"",
              ""type"": ""object"",
              ""properties"": {
                ""command"": {
                  ""type"": ""string"",
                  ""enum"": [
                    ""install"",
                    ""delete"",
                    ""upgrade""
                  ]
                },
                ""tgz"": {
                  ""type"": ""string""
                },
                ""flags"": {
                  ""type"": ""array""
                },
                ""values"": {
                  ""type"": ""array""
                },
                ""namespace"": {
                  ""type"": ""string""
                },
                ""deploymentName"": {
                  ""type"": ""string""
                }
              },
              ""required"": [
                ""command""
              ],
              ""additionalProperties"": false
            }
            ");
        var schemata = new Dictionary<string, Json.Schema.JsonSchema>();
        schemata.Add("schema", schema);
        var fio = new KubeOps.Commons.Fio.File();
        fio.Validator = new Validator(runConfiguration);
        // set schemata do validate against
        fio.Validator.SetSchemata(schemata);
            
        // Each result pairs a list of messages with a pass flag. At the first failing entry, all
        // its messages are logged and the exception ends linting.
        var result = fio.Validator.ValidateOutput("schema");
        foreach (var output in result)
        {
            if (!output.Value)
            {
                foreach (var item in output.Key)
                {
                    sandbox.GetLoggingManager().Error("default", item);
                }
                throw new Exception("Validation for Plugin helm failed");
            }
        }
    }
    public void Run(ISandbox sandbox, ITree parameter)
    {
        sandbox.GetLoggingManager()
                .Debug3("default", $"run plugin {this.GetName()}, version {this.GetVersion()} with parameter: \n{parameter.Map}");
        // Lint runs before "command" is read, so a schema failure propagates out of Run.
        Lint(sandbox, parameter);
        var command = string.Empty;
        try{
             // If this read throws, command stays empty and falls to the default case below.
             command = (string)parameter.GetElement("command")!;
        }
        catch (Exception)
        {
            sandbox.GetLoggingManager().Error("default", "Unable to read the value of command key.");
        }
        // Each case builds a new command object. A false from Execute only logs an error, and Run
        // still returns normally.
        switch (command)
        {
            case "install":
                var install = new Install();
                var succeed = install.Execute(sandbox, parameter);
                if (succeed)
                {
                    sandbox.GetLoggingManager().Info("default", "Helm install successfully.");
                }
                else
                {
                    sandbox.GetLoggingManager().Error("default", "Helm install failed.");
                }
                break;
            case "upgrade":
                var upgrade = new Upgrade();
                var success = upgrade.Execute(sandbox, parameter);
                if (success)
                {
                    sandbox.GetLoggingManager().Info("default", "Helm upgrade successfully.");
                }
                else
                {
                    sandbox.GetLoggingManager().Error("default", "Helm upgrade failed.");
                }
                break;
            case "delete":
                var delete = new Delete();
                if (delete.Execute(sandbox, parameter))
                {
                    sandbox.GetLoggingManager().Info("default", "Helm delete successfully.");
                }
                else
                {
                    sandbox.GetLoggingManager().Error("default", "Helm delete failed.");
                }
                break;
            default:
                sandbox.GetLoggingManager().Error("default", "Could not find command " + command);
                break;
        }
    }
}
