using System.Collections.Generic;
using Json.Schema;
using Newtonsoft.Json.Linq;

namespace KubeOps.Commons.Interface.Fio;

/// <summary>
/// a complete representation of a given file (what is commonly known as a chunk :) )
///
/// note: requires an external component for the actual interpretation of the
/// provided file e.g. an IConnector instance
/// </summary>
public interface IFile
{
    /// <value>
    /// Property <c>Tree</c> represents the actual representation of the file
    /// </value>
    ITree Tree { get; set; }

    /// <value>
    /// Property <c>Reader</c> defines the reader model that is used to read from
    /// the provided source
    /// </value>
    IReader Reader { get; set; }

    /// <value>
    /// Property <c>Writer</c> defines the writer model that is used to write to
    /// the provided target
    /// </value>
    IWriter Writer { get; set; }

    /// <value>
    /// Property <c>Validator</c> defines the validator (schema referece) model that is used to validate the
    /// tree data against a schema
    /// </value>
    IValidator Validator { get; set; }
}

/// <summary>
/// an interface to a specific implementation of handling the Reader
/// functionality required for reading different encoding formats e.g. json and yaml
/// </summary>
public interface IReader
{
    /// <summary>
    /// Names of the formats that the format-taking Read overloads accept, such as json or yaml.
    /// </summary>
    string[] SupportedFormats { get; }

    /// <summary>
    /// reads from the provided source and returns it as the underlying map type
    /// </summary>
    /// <param name="source">e.g. a file URL or text content</param>
    /// <returns>the JContainer tree instance</returns>
    ITree Read(string source);

    /// <summary>
    /// reads from the provided byte[] and returns it as the underlying map type
    /// </summary>
    /// <param name="bytes">a binary format of the underlying content</param>
    /// <returns>the JContainer tree instance</returns>
    ITree Read(byte[] bytes);

    /// <summary>
    /// reads from the provided source (using a specific format) and returns it
    /// as the underlying map type
    /// </summary>
    /// <param name="source">e.g. a file URL or text content</param>
    /// <param name="format">a specific format to use e.g. json or yaml</param>
    /// <returns>the JContainer tree instance</returns>
    ITree Read(string source, string format);

    /// <summary>
    /// reads from the provided byte[] (using a specific format) and returns it
    /// as the underlying map type
    /// </summary>
    /// <param name="bytes">a binary format of the underlying content</param>
    /// <param name="format">a specific format to use e.g. json or yaml</param>
    /// <returns>the JContainer tree instance</returns>
    ITree Read(byte[] bytes, string format);
}

/// <summary>
/// an interface to a specific implementation of handling the Writer
/// functionality required for writing to different encoding formats e.g. json and yaml
/// </summary>
public interface IWriter
{
    /// <summary>
    /// writes to the provided target using a JContainer type instance
    /// </summary>
    /// <param name="target">e.g. a file URL to write to</param>
    /// <param name="tree">the JContainer tree to write</param>
    /// <param name="format">a specific format to use e.g. json or yaml</param>
    void Write(string target, ITree tree, string format);

    /// <summary>
    /// writes to the provided target using the set JContainer type instance
    /// </summary>
    /// <param name="target">e.g. a file URL to write to</param>
    /// <param name="format">a specific format to use e.g. json or yaml</param>
    void Write(string target, string format);

    /// <summary>
    /// writes to the provided target using a JContainer type instance
    /// </summary>
    /// <param name="target">e.g. a file URL to write to</param>
    /// <param name="tree">the JContainer tree to write</param>
    void Write(string target, ITree tree);

    /// <summary>
    /// writes to the provided target using the set JContainer type instance
    /// </summary>
    /// <param name="target">e.g. a file URL to write to</param>
    void Write(string target);

    /// <summary>
    /// serializes the provided JContainer using a specific format
    /// </summary>
    /// <param name="tree">the JContainer tree to serialize</param>
    /// <param name="format">a specific format to use e.g. json or yaml</param>
    /// <returns>the binary format of the JContainer type instance</returns>
    byte[] Serialize(ITree tree, string format);

    /// <summary>
    /// serializes the set JContainer using a specific format
    /// </summary>
    /// <param name="format">a specific format to use e.g. json or yaml</param>
    /// <returns>the binary format of the JContainer type instance</returns>
    byte[] Serialize(string format);

    /// <summary>
    /// serializes the provided JContainer using defaults e.g. json
    /// </summary>
    /// <param name="tree">the JContainer tree to serialize</param>
    /// <returns>the binary format of the JContainer type instance</returns>
    byte[] Serialize(ITree tree);

    /// <summary>
    /// serializes the set JContainer using a defaults e.g. json
    /// </summary>
    /// <returns>the binary format of the JContainer type instance</returns>
    byte[] Serialize();
}

/// <summary>
/// an interface to a specific implementation of handling the schema-validation of Tree elements
/// </summary>
public interface IValidator
{
    /// <summary>
    /// Key of the schema used by the parameterless Validate.
    /// </summary>
    string SchemaKey { get; set; }

    /// <summary>
    /// Schemas are looked up by name here, so this must be called before any Validate overload.
    /// </summary>
    void SetSchemata(IDictionary<string, JsonSchema> schemata);

    /// <summary>
    /// Returns one overall pass or fail against the named schema.
    /// </summary>
    bool Validate(string schema);

    /// <summary>
    /// Gives a result per location instead of a single flag; each key is a list of path segments,
    /// so lookups depend on how the implementation compares lists.
    /// </summary>
    IDictionary<IList<string>, bool> ValidateOutput(string schema);

    /// <summary>
    /// Uses SchemaKey, so that key must name one of the schemata already set.
    /// </summary>
    bool Validate();
}

/// <summary>
/// an interface to a specific implementation for handling a generic
/// data structure following Json definitions and principles
/// </summary>
public interface ITree
{
    /// <summary>
    /// a getter for a list of keys found under the current
    /// tree branch
    /// </summary>
    /// <returns>a list of keys as strings</returns>
    IList<string> GetAllKeys();
    
    /// <value>
    /// The <c>Map</c> field represents the underlying data
    /// structure e.g. Newtonsoft.Json.Linq.JContainer. If the data
    /// structure should (or can) be kept generic you can cast it
    /// to a C# generic type {..} As of today we use the NuGet
    /// Newtonsoft.Json.Linq.JContainer type. See .Csproj for details.
    /// </value>
    JContainer Map { get; set; }

    /// <summary>
    /// a getter for data containing an array of strings
    /// representing the keys e.g. of a map
    /// </summary>
    /// <returns>the data value</returns>
    dynamic GetElement(string[] keys);

    /// <summary>
    /// a getter for data containing a string representing
    /// the full key e.g. of a map using '.' to separate
    /// any keys
    /// </summary>
    /// <returns>the data value</returns>
    dynamic GetElement(string keys);

    /// <summary>
    /// a setter for storing data containing a string representing
    /// the full key e.g. of a map using '.' to separate any keys
    /// </summary>
    void SetElement(string keys, object value);

    /// <summary>
    /// a setter for storing data containing an array of strings
    /// representing the keys e.g. of a map
    /// </summary>
    void SetElement(string[] keys, object value);

    /// <summary>
    /// a setter for storing complete lists of data containing a
    /// string representing the full key e.g. of a map (using '.' to
    /// separate any keys) the last key representing the list of data
    /// values
    /// </summary>
    void SetElement(string keys, string key, object value);

    /// <summary>
    /// a getter for lists of data containing an array of strings
    /// representing the keys e.g. of a map
    /// </summary>
    /// <param name="keys">an array of keys</param>
    /// <returns>the list of data values</returns>
    IList<object> GetList(string[] keys);

    /// <summary>
    /// a getter for data lists of containing a string representing
    /// the full key e.g. of a map using '.' to separate any keys
    /// </summary>
    /// <param name="keys">a list of keys separated by '.'</param>
    /// <returns>the list of data values</returns>
    IList<object> GetList(string keys);

    /// <summary>
    /// a setter for lists containing a string representing the full
    /// key e.g. of a map using '.' to separate any keys where the
    /// last key does not represent a map of data but a list of
    /// values instead
    /// </summary>
    /// <param name="keys">a list of keys separated by '.'</param>
    /// <param name="value">the list of data values to store</param>
    void SetList(string keys, IList<object> value);

    /// <summary>
    /// a setter for lists containing an array of strings representing
    /// the keys e.g. of a map
    /// </summary>
    /// <param name="keys">an array of keys</param>
    /// <param name="value">the list of data values to store</param>
    void SetList(string[] keys, IList<object> value);

    /// <summary>
    /// a setter for storing complete lists containing a string representing
    /// the full key e.g. of a map using '.' to separate any keys, the
    /// last key representing the list of data values
    /// </summary>
    void SetList(string keys, string key, IList<object> value);

    /// <summary>
    /// a getter for subtrees of data containing an array of strings
    /// representing the keys e.g. of a map
    /// </summary>
    /// <param name="keys">an array of keys</param>
    /// <returns>the subtree instance</returns>
    ITree GetSubTree(string[] keys);

    /// <summary>
    /// a getter for subtrees of data containing a string representing
    /// the full key e.g. of a map using '.' to separate any keys
    /// </summary>
    /// <param name="keys">a list of keys separated by '.'</param>
    /// <returns>the subtree instance</returns>
    ITree GetSubTree(string keys);

    /// <summary>
    /// Result is keyed by integer, which suggests list indexes of subtrees found under the dotted
    /// path.
    /// </summary>
    Dictionary<int, ITree> GetSubTreeList(string keys);

    /// <summary>
    /// a setter for subtrees containing a string representing the full
    /// key e.g. of a map using '.' to separate any keys where the
    /// last key does not represent a map of data but a subtree instead
    /// </summary>
    void SetSubTree(string keys, ITree value);

    /// <summary>
    /// a setter for subtrees containing an array of strings representing
    /// the keys of the parent e.g. of a map where the value is a subtree
    /// </summary>
    /// <param name="keys">a list of keys of the parent</param>
    /// <param name="value">the subtree instance</param>
    void SetSubTree(string[] keys, ITree value);

    /// <summary>
    /// a setter for storing complete subtrees containing a string representing
    /// the full key e.g. of a map using '.' to separate any keys, the
    /// last key representing the list of data values
    /// </summary>
    /// <param name="key">a key in the queried keys path e.g. root.key.subv</param>
    /// <param name="value">the subtree instance</param>
    void SetSubTree(string keys, string key, ITree value);

    /// <summary>
    /// a setter for merging subtrees based on the order of provided subtrees
    /// (index-wise) providing a list of subtrees e.g. a JSON/YAML structure
    /// consisting of lists followed by a map. merging such a list will have
    /// its lists first merged into one as all other lists are not found in
    /// the map !and, the map is at the end
    /// if using interleaved lists and maps: each nth list is merged with the nth map
    /// !and no other combination is accepted!
    /// </summary>
    void MergeTrees(IList<ITree> trees);
}
