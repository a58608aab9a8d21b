using System.IO;
using Newtonsoft.Json.Linq;

namespace KubeOps.Commons.Interface.Workspace;

/// <summary>
/// Plain holder of a workspace's three identifiers; all three are fixed at construction and never
/// change afterwards.
/// </summary>
public class Info
{
    /// <summary>
    /// The name that is provided externally e.g. for accessing the workspace API
    /// </summary>
    private readonly string name;

    /// <summary>
    /// The data path where the workspace resides
    /// </summary>
    private readonly string path;

    /// <summary>
    /// The name that is provided internally e.g. when provided to the runtimes
    /// </summary>
    private readonly string id;

    /// <summary>
    /// Arguments are stored as given with no null or empty check, so callers must pass usable
    /// values.
    /// </summary>
    public Info(string name, string path, string id)
    {
        this.name = name;
        this.path = path;
        this.id = id;
    }

    /// <value>
    /// Property <c>Name</c> represents a name that is provided
    /// externally e.g. for accessing the workspace API
    /// </value>
    public string Name { get { return name; } }

    /// <value>
    /// Property <c>Path</c> represents the data path where the
    /// workspace resides
    /// </value>
    public string Path { get { return path; } }

    /// <value>
    /// Property <c>Id</c> represents a name that is provided internally
    /// e.g. when provided to the runtimes
    /// </value>
    public string Id { get { return id; } }

    /// <value>
    /// Property <c>Count</c> represents the number of files
    /// in the workspace directory
    /// </value>
    public int Count { get { return Directory.GetFiles(Path).Length; } }
}
