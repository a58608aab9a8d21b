namespace KubeOps.BatchEngine.Formats;

/// <summary>
/// The batch file format, v1 and v2, as a JSON schema of what the engine reads from a batch file.
/// v2's import.files is a map of key to path, where v1's is a list of such maps.
/// </summary>
public class Definition
{
    public const string Schema = """
        {
          "type": "object",
          "required": ["apiversion", "run"],
          "properties": {
            "apiversion": { "enum": ["mivavia/kubeops/batchengine/batch/v1", "mivavia/kubeops/batchengine/batch/v2"] },
            "name": { "type": "string" },
            "includes": { "type": "object", "properties": { "files": { "$ref": "#/$defs/fileList" } } },
            "import": { "type": "object", "properties": { "containers": { "type": "object" } } },
            "run": { "type": "array", "items": { "type": "object", "minProperties": 1 } }
          },
          "if": { "properties": { "apiversion": { "const": "mivavia/kubeops/batchengine/batch/v2" } } },
          "then": { "properties": { "import": { "properties": { "files": { "$ref": "#/$defs/fileMap" } } } } },
          "else": { "properties": { "import": { "properties": { "files": { "$ref": "#/$defs/fileList" } } } } },
          "$defs": {
            "fileMap": { "type": "object", "additionalProperties": { "type": "string" } },
            "fileList": { "type": "array", "items": { "$ref": "#/$defs/fileMap" } }
          }
        }
        """;
}
