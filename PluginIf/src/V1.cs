/*
 * Implements a conditional step for the plugin host. Lint checks the parameter tree against an
 * inline JSON schema that requires a string condition and a then object holding a tasks array; it
 * logs every error and throws on failure. Run replaces each $...$ reference in the condition with
 * a quoted variable value, evaluates the text as a DataTable boolean expression, and passes the
 * then or else block to the tasklist plugin. Run stores its sandbox in a field before evaluating,
 * because the regex callback replaceVar cannot take it as an argument.
 */
using System.Data;
using System.Reflection;
using System.Text.RegularExpressions;
using Json.Schema;

using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Interface.Plugin.V1;
using KubeOps.Commons.Interface.Logging;
using KubeOps.Commons.Fio;
namespace PluginIf;
public class V1 : IPlugin {
  private ISandbox? sandbox;

  public string? GetName() {
    return "if";
  }

  public string? GetVersion() {
    return GetType().Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
  }

  public void Lint(ISandbox sandbox, ITree parameter) {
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
              ""required"": [
                ""condition"",
                ""then""
              ],
              ""additionalProperties"": false
            }
            ");
    IDictionary<string, JsonSchema> schemata = new Dictionary<string, JsonSchema> {
        { "schema", schema }
    };
    // The validator wraps the raw parameter tree, and ValidateOutput is keyed by the name
    // registered in schemata.
    File file = new File();
    file.Validator = new Validator(parameter);
    file.Validator.SetSchemata(schemata);
    IDictionary<IList<string>, bool> results = file.Validator.ValidateOutput("schema");
    // Each entry pairs a list of error messages with a success flag; the first failing entry logs
    // its messages and stops the lint.
    foreach (var res in results) {
      var errors = res.Key;
      var success = res.Value;
      if (!success) {
        foreach (var error in errors) {
          sandbox.GetLoggingManager().Error("default", error);
        }
        // V1 signals a lint failure only by throwing, since Lint returns nothing.
        throw new Exception("Validation for Plugin if failed");
      }
    }
  }

  public void Run(ISandbox sandbox, ITree parameter) {
    // This must come before evaluateCondition, because replaceVar reads the field.
    this.sandbox = sandbox;
    string condition = parameter.GetElement("condition");

    if (evaluateCondition(sandbox, condition)) {
      var thenParam = parameter.GetSubTree("then");
      RunChildPlugins(sandbox, thenParam);
    } else {
      // A missing else block surfaces as an exception from GetSubTree; any exception here ends
      // Run, so a false condition with no else runs nothing.
      ITree elseParam;
      try {
        elseParam = parameter.GetSubTree("else");
      } catch (Exception) {
        //no else section
        return;
      }
      RunChildPlugins(sandbox, elseParam);
    }
  }

  /// <summary>
  /// Turns one $...$ match into a quoted literal. For "$values.a.b$", every '$' is removed,
  /// "values" is rewritten to "config.mergedFioFiles", the last segment "b" becomes the element,
  /// and "config.mergedFioFiles.a" is the variable looked up. A value x comes back as 'x'. A
  /// reference with a single segment, such as "$foo$", uses "foo" as both the variable and the
  /// element.
  /// </summary>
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
      // Surrounding single quotes are stripped, and inner ones are doubled so the value forms one
      // DataTable string literal. For example, it's becomes 'it''s'.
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
    // The non-greedy pattern pairs dollar signs left to right, so "$a.x$ = $b.y$" yields two
    // separate replacements.
    string replaced = Regex.Replace(condition, @"\$.+?\$", matchEvaluator);
    sandbox.GetLoggingManager().Debug1("default", "condition: " + replaced);
    // A computed column's Expression is evaluated when the row is added, so the cast reads the
    // condition's result. For example, "'on' = 'on'" gives true. A parse or type error from
    // DataTable is not caught and propagates out of Run.
    DataTable table = new DataTable();
    table.Columns.Add("", typeof(bool));
    table.Columns[0].Expression = replaced;
    DataRow row = table.NewRow();
    table.Rows.Add(row);
    return (bool)row[0];
  }

  private void RunChildPlugins(ISandbox sandbox, ITree parameter) {
    // The whole branch object, including its tasks array, is handed to the tasklist plugin.
    sandbox.RunPlugin("tasklist", parameter);
  }
}
