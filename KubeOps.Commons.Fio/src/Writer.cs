/*
 * Turns the tree's map into YAML or indented JSON bytes and can write those bytes to a file. Every
 * Serialize and Write overload ends in Serialize(ITree, string). Overloads without a tree use the
 * one given to the constructor, and those without a format use YAML. Write creates the target file
 * or replaces its whole content.
 */
using KubeOps.Commons.Interface.Fio;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Dynamic;
using System.IO;
using System.Text;
using YamlDotNet.Serialization;

namespace KubeOps.Commons.Fio
{
    public class Writer : IWriter
    {
        private readonly ITree tree;

        public Writer(ITree tree)
        {
            this.tree = tree;
        }

        /// <summary>
        /// Serializes the given Tree-Structure to a defined file-format
        /// </summary>
        /// <param name="tree">Tree that must be serializable</param>
        /// <param name="format">defined file-format as string</param>
        /// <returns>serialized String of the input tree with the desired output file-format</returns>
        /// <exception cref="Exception"></exception>
        public byte[] Serialize(ITree tree, string format)
        {
            // The format check ignores case, so "YAML" and "Json" are accepted too, and any other
            // value throws.
            if (format.ToLower().Equals("yaml"))
            {
                var serializer = new Serializer();

                // The map goes through Newtonsoft JSON and back into an ExpandoObject, which turns
                // it into nested dictionaries and lists that YamlDotNet can write as plain
                // mappings.
                var jsonString = JsonConvert.SerializeObject(tree.Map);

                var converter = new ExpandoObjectConverter();

                dynamic deserializedObject;

                try
                {
                    // DateParseHandling.None keeps strings that look like dates as their original
                    // text, rather than turning them into DateTime values with a different YAML
                    // form.
                    deserializedObject = JsonConvert.DeserializeObject<ExpandoObject>(jsonString, new JsonSerializerSettings { Converters = { converter }, DateParseHandling = DateParseHandling.None });
                }
                catch (Exception ex) when (ex is JsonSerializationException or InvalidCastException)
                {
                    // The message includes the JSON that failed, which shows which tree content
                    // could not be converted.
                    throw new Exception($"[DeserializationError] Couldn't generate object from tree: {jsonString}\n {ex.Message}");
                }


                string yamlString = serializer.Serialize(deserializedObject);

                return Encoding.UTF8.GetBytes(yamlString);
            }
            else if (format.ToLower().Equals("json"))
            {
                // JSON output skips the ExpandoObject step and only reformats the compact string.
                string json = JsonConvert.SerializeObject(tree.Map);

                return Encoding.UTF8.GetBytes(JsonPrettify(json));
            }
            else
            {
                throw new Exception("File format is not supported. Valid file formats are [yaml, json]");
            }
        }

        public byte[] Serialize(string format)
        {
            return Serialize(tree, format);
        }

        public byte[] Serialize(ITree tree)
        {
            return Serialize(tree, "yaml");
        }

        public byte[] Serialize()
        {
            return Serialize(tree, "yaml");
        }

        public void Write(string target, ITree tree, string format)
        {
            byte[] bytes = Serialize(tree, format);
            System.IO.File.WriteAllBytes(target, bytes);
        }

        public void Write(string target, string format)
        {
            Write(target, tree, format);
        }

        public void Write(string target, ITree tree)
        {
            Write(target, tree, "yaml");
        }

        public void Write(string target)
        {
            Write(target, tree, "yaml");
        }

        /// <summary>
        /// Writes JSON prettified to the given file
        /// </summary>
        /// <param name="json">JSON String unprettified</param>
        /// <returns>JSON String prettified</returns>
        private static string JsonPrettify(string json)
        {
            using var stringReader = new StringReader(json);
            using var stringWriter = new StringWriter();
            // Dates are left as raw strings here too, so prettifying never rewrites their text.
            var jsonReader = new JsonTextReader(stringReader) { DateParseHandling = DateParseHandling.None };
            var jsonWriter = new JsonTextWriter(stringWriter) { Formatting = Newtonsoft.Json.Formatting.Indented };
            // WriteToken copies the whole token stream from the reader and writes it out indented,
            // without building an object model in between.
            jsonWriter.WriteToken(jsonReader);
            return stringWriter.ToString();
        }
    }
}
