using Json.Schema;
using KubeOps.Commons.Interface.Fio;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace KubeOps.Commons.Fio
{
    public class Validator : IValidator
    {
        private ITree valMap;
        private IDictionary<string, JsonSchema> schema;

        public string SchemaKey { get; set; }

        public Validator(ITree tree)
        {
            valMap = tree;
        }

        public void SetSchemata(IDictionary<string, JsonSchema> schemata)
        {
            schema = schemata;
        }

        public bool Validate(string schemaJson)
        {
            // The schema is looked up before the tree is checked, so an unknown name throws
            // KeyNotFoundException even when the tree has no map.
            JsonSchema s = schema[schemaJson];

            if (valMap.Map == null)
            {
                return false;
            }

            // The map is round-tripped through its string form into System.Text.Json, because
            // JsonSchema.Net evaluates JsonNode values, not the tree's own type.
            JsonElement jsonElement = JsonDocument.Parse(valMap.Map.ToString()).RootElement;

            JsonNode? jsonNode = JsonNode.Parse(jsonElement.GetRawText());

            if (jsonNode == null)
            {
                return false;
            }

            return s.Evaluate(jsonNode).IsValid;
        }

        /// <summary>
        /// Returns a single-entry dictionary whose key is the list of error lines and whose value
        /// is the overall pass/fail result.
        /// </summary>
        public IDictionary<IList<string>, bool> ValidateOutput(string schemaJson)
        {
            IDictionary<IList<string>, bool> dict = new Dictionary<IList<string>, bool>();
            IList<string> summery = new List<string>();
            JsonSchema s = schema[schemaJson];

            if (valMap.Map == null)
            {
                summery.Add("No JsonElement for validation.");

                dict.Add(summery, false);

                return dict;
            }

            JsonElement jsonElement = JsonDocument.Parse(valMap.Map.ToString()).RootElement;

            JsonNode? jsonNode = JsonNode.Parse(jsonElement.GetRawText());

            if (jsonNode == null)
            {
                summery.Add("No JsonNode for validation.");

                dict.Add(summery, false);

                return dict;
            }

            // List output flattens nested results into Details, so each failing location can be
            // reported on its own line.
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
                            // Each line reads like "- /spec/replicas: Value is not an integer",
                            // one per error message at that location.
                            summery.Add($"- {error.InstanceLocation}: {message.Value}");
                        }
                    }
                }
            }

            // A passing tree yields an empty list with true.
            dict.Add(summery, result.IsValid);

            return dict;
        }

        /// <summary>
        /// Reads the schema name from the tree itself under SchemaKey, so SchemaKey must be set and
        /// present in the tree before calling.
        /// </summary>
        public bool Validate()
        {
            string schemaName;
            try
            {
                schemaName = valMap.GetElement(SchemaKey).ToString();
            }
            catch (Exception)
            {
                throw;
            }
            return Validate(schemaName);
        }
    }
}
