/*
 * Checks the JSON held by a shared tree against named JSON schemas, giving either a yes/no answer
 * or a list of error messages. Schemas must be supplied through SetSchemata before any validation
 * call, because each call indexes that dictionary. The tree is read fresh on every call, so later
 * edits to it are seen. The parameterless Validate reads the schema name from the tree itself, at
 * the element named by SchemaKey.
 */
using Json.Schema;
using KubeOps.Commons.Interface.Fio;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace KubeOps.Commons.Fio
{
    public class Validator : IValidator
    {
        private ITree tree;
        private IDictionary<string, JsonSchema> schemata;

        public string SchemaKey { get; set; }

        public Validator(ITree tree)
        {
            this.tree = tree;
        }

        public void SetSchemata(IDictionary<string, JsonSchema> schemata)
        {
            this.schemata = schemata;
        }

        public bool Validate(string schemaName)
        {
            // The schema is looked up before the null check, so an unknown name throws
            // KeyNotFoundException even when the tree has no map.
            JsonSchema s = schemata[schemaName];

            if (tree.Map == null)
            {
                return false;
            }

            // The map's text form is parsed as JSON, and its raw text is parsed again into the
            // JsonNode that Evaluate takes; text that is not valid JSON throws here.
            JsonElement jsonElement = JsonDocument.Parse(tree.Map.ToString()).RootElement;

            JsonNode? jsonNode = JsonNode.Parse(jsonElement.GetRawText());

            if (jsonNode == null)
            {
                return false;
            }

            return s.Evaluate(jsonNode).IsValid;
        }

        public IDictionary<IList<string>, bool> ValidateOutput(string schemaName)
        {
            // The result always holds one entry, whose key lists the error messages and whose
            // value says whether the document passed.
            IDictionary<IList<string>, bool> dict = new Dictionary<IList<string>, bool>();
            IList<string> summary = new List<string>();
            JsonSchema s = schemata[schemaName];

            if (tree.Map == null)
            {
                summary.Add("No JsonElement for validation.");

                dict.Add(summary, false);

                return dict;
            }

            JsonElement jsonElement = JsonDocument.Parse(tree.Map.ToString()).RootElement;

            JsonNode? jsonNode = JsonNode.Parse(jsonElement.GetRawText());

            if (jsonNode == null)
            {
                summary.Add("No JsonNode for validation.");

                dict.Add(summary, false);

                return dict;
            }

            // List output flattens the nested results into Details, one per evaluated location.
            var result = s.Evaluate(jsonNode, new EvaluationOptions
            {
                OutputFormat = OutputFormat.List
            });

            if (result.Details.Count() > 0)
            {
                var errors = result.Details;
                foreach (var error in errors)
                {
                    if (!error.IsValid && error.HasErrors)
                    {
                        foreach (KeyValuePair<string, string> message in error.Errors!)
                        {
                            summary.Add($"- {error.InstanceLocation}: {message.Value}");
                        }
                    }
                }
            }

            dict.Add(summary, result.IsValid);

            return dict;
        }

        public bool Validate()
        {
            // If the element at SchemaKey holds "deployment", the schema stored under "deployment"
            // is used.
            return Validate(tree.GetElement(SchemaKey).ToString());
        }
    }
}
