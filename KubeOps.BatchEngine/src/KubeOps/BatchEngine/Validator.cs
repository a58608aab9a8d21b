using Json.Schema;
using KubeOps.BatchEngine.Formats;
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Logging;

namespace KubeOps.BatchEngine;

/// <summary>
/// Checks batch files before the engine acts on them.
/// </summary>
public static class Validator
{
    public static bool HasApiversion(IFile file)
    {
        return file.Tree.GetElement("apiversion") != null;
    }

    /// <summary>
    /// Validates a v1 or v2 batch file against the format's schema and logs each error.
    /// </summary>
    public static bool Validate(IFile file)
    {
        file.Validator.SetSchemata(new Dictionary<string, JsonSchema> { ["batch"] = JsonSchema.FromText(Definition.Schema) });
        var result = file.Validator.ValidateOutput("batch").Single();
        if (!result.Value)
        {
            foreach (var message in result.Key)
            {
                LoggingManager.Instance.Error(LoggingManager.STANDARDREALM, message);
            }
        }
        return result.Value;
    }
}
