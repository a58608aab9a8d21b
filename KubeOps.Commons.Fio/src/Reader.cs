using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using YamlDotNet.Core;
using YamlDotNet.Serialization;

using ITree = KubeOps.Commons.Interface.Fio.ITree;
using IReader = KubeOps.Commons.Interface.Fio.IReader;

namespace KubeOps.Commons.Fio
{
    /// <summary>
    /// Class to implement IReader
    /// </summary>
    public class Reader : IReader
    {
        private ITree tree;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="tree">ITree instance</param>
        public Reader(ITree tree)
        {
            this.tree = tree;
        }

        /// <summary>
        /// Property for supported formats for reading.
        /// </summary>
        public string[] SupportedFormats => ["json", "yaml"];

        /// <summary>
        /// Read json and yaml file.
        /// </summary>
        /// <param name="source">The source file path. Only support json or yaml</param>
        /// <returns>A tree instance</returns>
        /// <exception cref="Exception"></exception>
        /// <exception cref="YamlException"></exception>
        public ITree Read(string source)
        {
            byte[] bytes = System.IO.File.ReadAllBytes(source);
            // The byte order mark is stripped before placeholder quoting so the text starts with
            // the first real character.
            var processedBytes = ProcessTemplateValue(CheckAndRemoveByteOrderMark(bytes));
            return Read(processedBytes);
        }

        /// <summary>
        /// Read in byte format
        /// </summary>
        /// <param name="bytes">Byte array</param>
        /// <returns>A tree instance</returns>
        /// <exception cref="YamlException"></exception>
        /// <exception cref="Exception"></exception>
        public ITree Read(byte[] bytes)
        {
            // JSON is tried first, and YAML is only parsed when the bytes are neither a JSON
            // object nor a JSON array.
            var output = TryRead(bytes);

            if (output != null)
            {
                // The last successful read becomes this reader's tree; because TryRead writes into
                // the shared tree's Map, that tree is changed too.
                this.tree = output;
                return output;
            }

            //Whole file possibly YAML - convert to object
            var deserializer = new DeserializerBuilder()
                .WithAttemptingUnquotedStringTypeDeserialization()
                .Build();
            // With unquoted string type deserialization, a plain scalar such as 5 or true
            // becomes a number or bool rather than a string.
            dynamic deserializedYaml = deserializer.Deserialize<dynamic>(
                System.Text.Encoding.UTF8.GetString(bytes));

            //Take object and convert back to JSON string, now in JSON format
            var serializer = new SerializerBuilder().JsonCompatible().Build();
            StringWriter stringWriter = new StringWriter();
            serializer.Serialize(stringWriter, deserializedYaml);
            var result = stringWriter.ToString();

            //Now try to convert JSON string into object
            output = TryRead(System.Text.Encoding.UTF8.GetBytes(result));

            if (output != null)
            {
                this.tree = output;
                return output;
            }

            // The whole converted text is put in the message, so it can be large and holds the
            // file's values.
            throw new Exception("[DeserializationError] Could not convert file to object: " + result);
        }

        /// <summary>
        /// Read with format in string
        /// </summary>
        /// <param name="source">The file path</param>
        /// <param name="format">The format</param>
        /// <returns>A tree instance</returns>
        /// <exception cref="Exception"></exception>
        public ITree Read(string source, string format)
        {
            // The format check is case sensitive, so "JSON" or "Yaml" is refused; the format
            // itself does not change how the file is parsed.
            if (format.Equals("json") ||
                format.Equals("yaml"))
                return Read(source);
            else
                throw new Exception("Format is not supported. Valid formats are [yaml, json]");
        }

        /// <summary>
        /// Read with format in byte format
        /// </summary>
        /// <param name="bytes">Byte array</param>
        /// <param name="format">The format</param>
        /// <returns>A tree instance</returns>
        /// <exception cref="Exception"></exception>
        public ITree Read(byte[] bytes, string format)
        {
            if (format.Equals("json") ||
                format.Equals("yaml"))
                return Read(bytes);
            else
                throw new Exception("Format is not supported. Valid formats are [yaml, json]");
        }

        /// <summary>
        /// Process file line by line to add the double quotes string around 2 brackets.
        /// </summary>
        /// <param name="byteInput">The source byte</param>
        /// <returns>A byte array</returns>
        private static byte[] ProcessTemplateValue(byte[] byteInput)
        {
            var text = System.Text.Encoding.UTF8.GetString(byteInput);
            // If any placeholder is already quoted, the whole file is left as it is, so mixed
            // quoted and unquoted placeholders are not quoted at all.
            if (text.Contains("\"{{") ||
                text.Contains("}}\"") ||
                text.Contains("'{{") ||
                text.Contains("}}'"))
            {
                return System.Text.Encoding.UTF8.GetBytes(text);
            }
            // Every {{ and }} gets a quote, for example a: {{ x }} becomes a: "{{ x }}", so the
            // value parses as a string.
            var result = text.Replace("{{", "\"{{").Replace("}}", "}}\"");

            return System.Text.Encoding.UTF8.GetBytes(result);
        }

        private static byte[] CheckAndRemoveByteOrderMark(byte[] bytes)
        {
            // Utf8 encoding header is 0xEF,0xBB,0xBF - ignore this as not part of JSON
            byte[] byteOrderMarkSkippedBytes;
            // Only a three byte UTF-8 mark is removed; shorter inputs and other encodings pass
            // through unchanged.
            if (bytes.Length > 2
                && bytes[0].Equals(0xEF)
                && bytes[1].Equals(0xBB)
                && bytes[2].Equals(0xBF))
            {
                byteOrderMarkSkippedBytes = bytes.Skip(3).ToArray();
            }
            else
            {
                byteOrderMarkSkippedBytes = bytes;
            }

            return byteOrderMarkSkippedBytes;
        }


        private ITree TryRead(byte[] bytes)
        {

            try
            {
                // This decodes with the platform default encoding, while the YAML path and the
                // file read use UTF-8.
                // Map is replaced on the shared tree even before the caller knows the read worked.
                tree.Map = JsonConvert.DeserializeObject<JObject>(System.Text.Encoding.Default.GetString(bytes));
            }
            catch (Exception ex) when (ex is InvalidCastException || ex is JsonReaderException)
            {
                //try as JArray
                try
                {
                    // A top-level array throws when read as a JObject, so it is retried here as a
                    // JArray.
                    tree.Map = JsonConvert.DeserializeObject<JArray>(System.Text.Encoding.Default.GetString(bytes));
                    return tree;
                }
                catch (Exception)
                {
                    // Null means "not JSON" and lets the caller fall back to YAML.
                    return null;
                }
            }

            return tree;
        }
    }
}
