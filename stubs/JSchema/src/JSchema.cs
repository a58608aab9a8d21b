// Replacement for the two members of Newtonsoft.Json.Schema (a package not to be used here) that
// 003's Verify calls: JSchema.Parse and JToken.IsValid. Both hand on to NJsonSchema.
using Newtonsoft.Json.Linq;

namespace Newtonsoft.Json.Schema;

public class JSchema
{
    private NJsonSchema.JsonSchema schema;

    public static JSchema Parse(string json)
    {
        return new JSchema { schema = NJsonSchema.JsonSchema.FromJsonAsync(json).GetAwaiter().GetResult() };
    }

    internal IList<string> Validate(JToken token)
    {
        return schema.Validate(token).Select(error => error.ToString()).ToList();
    }
}

public static class SchemaExtensions
{
    public static bool IsValid(this JToken source, JSchema schema, out IList<string> errorMessages)
    {
        errorMessages = schema.Validate(source);
        return errorMessages.Count == 0;
    }
}
