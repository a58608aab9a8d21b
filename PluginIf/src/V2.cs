/*
 * Version 2 of the conditional step reports its outcome through result trees whose "return"
 * element is 0 for success and 1 for failure, instead of throwing. Run and the condition helpers
 * work as in V1; the branch trees are also logged. Lint validates the same schema and then lints
 * each task of the then block through LintChildPlugins. LintPlugin repeats that flow with a
 * single-quoted schema text, but it takes the sandbox from the field. That field is assigned only
 * in Run, so LintPlugin depends on an earlier Run on the same instance.
 */
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Json.Schema;

using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Interface.Plugin.V2;
using KubeOps.Commons.Interface.Logging;
using KubeOps.Commons.Fio;

using Newtonsoft.Json.Linq;
namespace PluginIf;
public class V2 : IPlugin {
  private ISandbox? sandbox;
  /// <summary>
  /// This channel is used only by the Debug1 calls; the other log calls pass "default".
  /// </summary>
  private string channel = ILogging.channelDefault;

  public string? GetName() {
    return "if";
  }

  public string? GetVersion() {
    return GetType().Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
  }


  private string replaceVar(Match m) {
    string replacement;
    string varname = m.Value.Replace('$', ' ').Trim();
    varname = Regex.Replace(varname, "^values", "config.mergedFioFiles");
    sandbox!.GetLoggingManager().Debug3("default", "splittedvarname: " + varname);
    try {
      string[] splittedVarname = varname.Split(".");
      string varElement = splittedVarname[^1];
      sandbox.GetLoggingManager().Debug3("default", "varElement: " + varElement);
      if (splittedVarname.Length > 1) {
        splittedVarname = splittedVarname.Take(splittedVarname.Length - 1).ToArray();
      }
      string combinedVar = string.Join(".", splittedVarname);
      ITree varnameTree = sandbox.GetVariable(combinedVar);
      sandbox.GetLoggingManager().Debug3("default", "varnameTree: " + Convert.ToString(varnameTree.Map));
      replacement = varnameTree.GetElement(varElement);
      replacement = replacement.Trim('\'');
      replacement = "'" + replacement.Replace("'", "''") + "'";
      return replacement;
    } catch (Exception) {
      sandbox.GetLoggingManager().Warning("default", "Matching not successful - Key is not valid");
      return m.Value;
    }
  }

  private bool evaluateCondition(ISandbox sandbox, string condition) {
    MatchEvaluator matchEvaluator = new MatchEvaluator(replaceVar);
    string replaced = Regex.Replace(condition, @"\$.+?\$", matchEvaluator);
    sandbox.GetLoggingManager().Debug1(channel, "condition: " + replaced);
    DataTable table = new DataTable();
    table.Columns.Add("", typeof(bool));
    table.Columns[0].Expression = replaced;
    DataRow row = table.NewRow();
    table.Rows.Add(row);
    return (bool)row[0];
  }

  private void RunChildPlugins(ISandbox sandbox, ITree parameter) {
    sandbox.RunPlugin("tasklist", parameter);
  }
  
    /// <summary>
    /// Lints each task's parameters with the plugin named by its key. The return code is 1 when a
    /// child lint fails.
    /// </summary>
    private int LintChildPlugins(ISandbox sandbox, ITree parameter) {
    var tasks = parameter.GetList("tasks");
    int returncode = 0;
    for(int i = 0; i < tasks.Count; i++){
      string pluginname = "";
      // Each task is addressed by an indexed path such as "tasks[0]".
      ITree subTask = parameter.GetSubTree("tasks["+ i +"]");
      JObject o = JObject.FromObject(subTask.Map);
      // The loop keeps the last key it sees, so a task shaped like {"shell": {...}} names the
      // plugin "shell". An empty task map leaves the name as "".
      foreach (var pair in o) {
        pluginname = pair.Key;
      }
      ITree subTaskparam = subTask.GetSubTree(pluginname);
      // The task's parameters are wrapped in a new Fio, and its tree is what the child lint
      // receives.
      IFile subTaskparamfio = sandbox.NewFio(subTaskparam);
      sandbox.GetLoggingManager().Debug1("default", GetName() + " try run " + pluginname);
      // A failure does not stop the loop, so every task is still linted and logged.
      if (sandbox.LintPlugin(pluginname, subTaskparamfio.Tree) != 0) {
        returncode = 1;
      }
    }
    return returncode;
  }

/// <summary>
/// "return" starts at 1 and becomes 0 only after a branch finishes without throwing.
/// </summary>
ITree IPlugin.Run(ISandbox sandbox, ITree parameter) {
  IFile result = sandbox.NewFio();
  result.Tree.SetElement("return", 1);
  // The field must be set before evaluateCondition, because replaceVar reads it.
  this.sandbox = sandbox;
  string condition = parameter.GetElement("condition");

  if (evaluateCondition(sandbox, condition)) {
    var thenParam = parameter.GetSubTree("then");
    sandbox.GetLoggingManager().Debug1(channel, "then-tree: "+ thenParam.Map);
    RunChildPlugins(sandbox, thenParam);
    result.Tree.SetElement("return", 0);
    return result.Tree;
  } else {
    ITree elseParam;
    try {
      // A missing else block is detected by GetSubTree throwing. Run then returns with "return"
      // still 1, so a false condition with no else reports failure.
      elseParam = parameter.GetSubTree("else");
    } catch (Exception) {
      //no else section
      return result.Tree;
    }
    sandbox.GetLoggingManager().Debug1(channel, "else-tree: "+ elseParam.Map);
    RunChildPlugins(sandbox, elseParam);
    // 0 is set whenever RunChildPlugins returns normally; an exception from the child run
    // propagates to the caller.
    result.Tree.SetElement("return", 0);
    return result.Tree;
  }
}

ITree IPlugin.Lint(ISandbox sandbox, ITree parameter) {
  IFile result = sandbox.NewFio();
  result.Tree.SetElement("return", 1);
  var schema = JsonSchema.FromText(@"{
              ""$schema"": ""http://json-schema.org/draft-07/schema#"",
              ""type"": ""object"",
              ""properties"": {
                ""condition"": {
                  ""type"": ""string""
                },
                ""then"": {
                  ""type"": ""object"",
                  ""properties"": {
                    ""tasks"": {
                      ""type"": ""array"",
                      ""items"": {}
                    }
                  },
                  ""additionalProperties"": false,
                  ""required"": [
                    ""tasks""
                  ]
                },
                ""else"": {
                  ""type"": ""object"",
                  ""properties"": {
                    ""tasks"": {
                      ""type"": ""array"",
                      ""items"": {}
                    }
                  },
                  ""additionalProperties"": false,
                  ""required"": [
                    ""tasks""
                  ]
                }
              },
              ""additionalProperties"": false,
              ""required"": [
                ""condition"",
                ""then""
              ]
            }
            ");
  IDictionary<string, JsonSchema> schemata = new Dictionary<string, JsonSchema> {
      { "schema", schema }
  };
  File file = new File();
  file.Validator = new Validator(parameter);
  file.Validator.SetSchemata(schemata);
  // Each entry pairs a list of error messages with a success flag; the first failing entry logs
  // its messages and returns 1.
  IDictionary<IList<string>, bool> results = file.Validator.ValidateOutput("schema");
  foreach (var res in results) {
    var errors = res.Key;
    var success = res.Value;
    if (!success) {
      foreach (var error in errors) {
        sandbox.GetLoggingManager().Error("default", error);
      }
      result.Tree.SetElement("return", 1);
      return result.Tree;
    }
  }
  // Only the "then" tasks are linted here.
  int retval = LintChildPlugins(sandbox, parameter.GetSubTree("then"));
  if(retval == 0){
    result.Tree.SetElement("return", 0);
  }else{
    result.Tree.SetElement("return", 1);
  }
  return result.Tree;
}
  public ITree LintPlugin(string name, ITree parameter) {
    // This call uses the sandbox field, which only Run assigns.
    IFile result = sandbox!.NewFio();
    result.Tree.SetElement("return", 1);
    var schema = JsonSchema.FromText(@"{
                'type': 'object',
                'properties': {
                    'condition': {
                        'type': 'string'
                    },
                    'then': {
                        'type': 'object',
                        'properties': {
                            'tasks': {
                                'type': 'array',
                                'items': { }
                            }
                        },
                    'additionalProperties': false,
                    'required': [
                        'tasks'
                    ]
                },
                    'else': {
                        'type': 'object',
                        'properties': {
                            'tasks': {
                                'type': 'array',
                                'items': { }
                            }
                        },
                        'additionalProperties': false,
                        'required': [
                            'tasks'
                        ]
                    },
                    
                },
                'additionalProperties': false,
                'required': [
                    'condition',
                    'then',
                ]
            }");
    IDictionary<string, JsonSchema> schemata = new Dictionary<string, JsonSchema> {
        { "schema", schema }
    };
    File file = new File();
    file.Validator = new Validator(parameter);
    file.Validator.SetSchemata(schemata);
    IDictionary<IList<string>, bool> results = file.Validator.ValidateOutput("schema");
    foreach (var res in results) {
      var errors = res.Key;
      var success = res.Value;
      if (!success) {
        foreach (var error in errors) {
          sandbox.GetLoggingManager().Error("default", error);
        }
        // Unlike Lint, this path logs a summary line after the individual errors.
        sandbox.GetLoggingManager().Error("default", "Validation for Plugin if failed");
        result.Tree.SetElement("return", 1);
        return result.Tree;
      }
    }
    // Any failing child lint makes the overall result 1.
    int retval = LintChildPlugins(sandbox, parameter.GetSubTree("then"));
    if(retval == 0){
      result.Tree.SetElement("return", 0);
    }else{
      result.Tree.SetElement("return", 1);
    }
    return result.Tree;
  }
}
