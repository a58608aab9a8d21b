/*
 * Exercises the commons library through its public interfaces. Fio files are read and written as
 * YAML and JSON, and their trees are walked and changed by dotted or bracketed paths. Files are
 * validated against a named JSON schema, log messages are routed by channel and level, and tar.gz
 * archives and workspace folders are created and removed. Each test builds its own files with
 * TestDir, so no test depends on another's leftovers.
 */
using Json.Schema;
using KubeOps.Commons.Fio;
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Interface.Logging;
using KubeOps.Commons.Logging;
using KubeOps.Commons.Workspace;
using File = KubeOps.Commons.Fio.File;

namespace KubeOps.Tests;

public class FioTests
{
    [Fact]
    public void ReadsYamlAndJsonAndWritesBothFormats()
    {
        var dir = TestDir.With(("a.yaml", "name: demo\nspec:\n  replicas: 2\n  tags: [x, y]\n"), ("b.json", "{\"spec\": {\"replicas\": 3, \"extra\": true}\n}"));

        IFile yaml = new File();
        yaml.Reader.Read(Path.Combine(dir, "a.yaml"));
        IFile json = new File();
        json.Reader.Read(Path.Combine(dir, "b.json"), "json");

        string name = yaml.Tree.GetElement("name");
        Assert.Equal("demo", name);
        Assert.Equal(2, (int)yaml.Tree.GetElement("spec.replicas"));
        Assert.Equal(2, yaml.Tree.GetList("spec.tags").Count);
        // GetAllKeys lists only the direct children of spec (replicas and tags), not the list
        // items under tags, hence 2.
        Assert.Equal(2, yaml.Tree.GetSubTree("spec").GetAllKeys().Count);

        yaml.Tree.SetElement("spec.owner", "me");
        // Merging lets the later tree win per leaf: spec.replicas goes from 2 to 3 and spec.extra
        // is added. spec.owner, set just before, is not in the JSON and survives, as the round
        // trip below checks.
        yaml.Tree.MergeTrees(new List<ITree> { json.Tree });
        Assert.Equal(3, (int)yaml.Tree.GetElement("spec.replicas"));
        Assert.True((bool)yaml.Tree.GetElement("spec.extra"));

        yaml.Writer.Write(Path.Combine(dir, "out.yaml"));
        yaml.Writer.Write(Path.Combine(dir, "out.json"), "json");
        // Both outputs are read back with no format argument, yet the values survive in either
        // file.
        foreach (var written in new[] { "out.yaml", "out.json" })
        {
            IFile back = new File();
            back.Reader.Read(Path.Combine(dir, written));
            Assert.Equal("me", (string)back.Tree.GetElement("spec.owner"));
            Assert.Equal(3, (int)back.Tree.GetElement("spec.replicas"));
        }
    }

    [Fact]
    public void ValidatesAgainstSchemaWithMessages()
    {
        IFile file = new File();
        file.Reader.Read(System.Text.Encoding.UTF8.GetBytes("{\"replicas\": \"many\"}"));
        file.Validator.SetSchemata(new Dictionary<string, JsonSchema>
        {
            ["s"] = JsonSchema.FromText("{\"type\":\"object\",\"properties\":{\"replicas\":{\"type\":\"integer\"}}}")
        });

        // ValidateOutput gives one pair per schema name: Key holds the error lines, Value the
        // verdict. Single holds because only "s" is asked for. The error line begins with the JSON
        // pointer of the failing property.
        var result = file.Validator.ValidateOutput("s").Single();
        Assert.False(result.Value);
        Assert.Contains(result.Key, line => line.StartsWith("- /replicas"));
        Assert.False(file.Validator.Validate("s"));

        // Validation reads the tree as it is now, not as it was read. Setting an integer makes the
        // same file pass with no messages.
        file.Tree.SetElement("replicas", 2);
        Assert.True(file.Validator.Validate("s"));
        Assert.Empty(file.Validator.ValidateOutput("s").Single().Key);
    }

    [Fact]
    public void ReplacesListElementsByIndexAndKeepsDateStrings()
    {
        IFile file = new File();
        file.Reader.Read(System.Text.Encoding.UTF8.GetBytes("tags: [x, y]\nitems:\n  - spec: {a: 1}\n  - other: 2\nlists: [[1], [2]]\n"));
        var tree = file.Tree;

        // A numeric path segment addresses a list item. "tags.1" replaces y with z and keeps the
        // count at 2.
        tree.SetElement("tags.1", "z");
        Assert.Equal(["x", "z"], tree.GetList("tags").Select(t => t.ToString()));
        // Over the list items, only those holding spec are returned, keyed by their index. Here
        // that is item 0 only.
        Assert.Equal([0], tree.GetSubTreeList("items.spec").Keys);
        // "[1]" replaces the second item, {other: 2}, with {b: 3}. SetList likewise turns lists[1]
        // from [2] into [3]. Neither call grows its list, as the counts below show.
        tree.SetSubTree("items", "[1]", new Tree(new Dictionary<string, object> { ["b"] = 3 }));
        tree.SetList("lists", "1", new List<object> { 3 });
        Assert.Equal(3, (int)tree.GetElement("items[1].b"));
        Assert.Equal(3, (int)tree.GetElement("lists[1][0]"));
        Assert.Equal([2, 2], new[] { tree.GetList("items").Count, tree.GetList("lists").Count });
        Assert.Equal(["a"], new Tree(new List<object> { new Dictionary<string, object> { ["a"] = 1 } }).GetAllKeys());

        // A string that looks like a timestamp must come out as the same text in both formats, not
        // reparsed into another date form.
        tree.SetElement("at", "2024-01-01T10:00:00+02:00");
        foreach (var format in new[] { "json", "yaml" })
        {
            Assert.Contains("2024-01-01T10:00:00+02:00", System.Text.Encoding.UTF8.GetString(file.Writer.Serialize(format)));
        }
    }

    [Fact]
    public void RefusesUnsupportedFormatsAndMissingLists()
    {
        IFile file = new File();
        // An unknown format fails on read and on serialize alike. The two missing-path lookups
        // below fail with different exception types, so callers catching one will not catch the
        // other.
        Assert.Throws<Exception>(() => file.Reader.Read("x.xml", "xml"));
        Assert.Throws<Exception>(() => file.Writer.Serialize("xml"));
        file.Tree.SetElement("a", "b");
        Assert.Throws<InvalidOperationException>(() => file.Tree.GetList("missing"));
        Assert.Throws<KeyNotFoundException>(() => file.Tree.GetSubTreeList("zzz"));
    }
}

public class LoggingTests
{
    [Fact]
    public void MessagesReachObserversByLevelAndUnknownChannelsFallBack()
    {
        // A fresh manager rather than LoggingManager.Instance, so channels and observers added
        // here do not leak into other tests.
        var log = new LoggingManager();
        var main = new Recorder("main");
        var fallback = new Recorder("fallback");
        // main passes Info and Debug1 but drops Debug2. A message for an unknown channel goes to
        // default at default's own level, which lets Info through but not Debug1.
        log.AddChannel("main", LoggingLevel.Debug1);
        log.AddChannelObserver("main", main);
        log.AddChannelObserver("default", fallback);

        log.Info("main", "shown");
        log.Debug1("main", "detail");
        log.Debug2("main", "hidden");
        log.Info("nowhere", "to default");
        log.Debug1("nowhere", "below default level");

        Assert.Equal(new[] { "shown", "detail" }, main.Messages);
        Assert.Equal(new[] { "to default" }, fallback.Messages);
    }

    [Fact]
    public void ChannelWithoutObserverThrows()
    {
        var log = new LoggingManager();
        // Logging fails when the channel has no observer, even at Debug3. The exact message is
        // part of what is checked.
        var ex = Assert.Throws<Exception>(() => log.Debug3("default", "x"));
        Assert.Equal("there is no observer active in channel default", ex.Message);
    }

    private class Recorder(string name) : IChannelObserver
    {
        public List<string> Messages { get; } = new();
        public string GetName() => name;
        /// <summary>
        /// Stores only the "message" element of each logged tree, so the asserts compare plain
        /// texts in arrival order.
        /// </summary>
        public void Trigger(ITree message, LoggingLevel level) => Messages.Add((string)message.GetElement("message"));
    }
}

public class ArchiveAndWorkspaceTests
{
    [Fact]
    public void CompressesAndExtractsTarGz()
    {
        var dir = TestDir.With(("one.txt", "first"), ("two.txt", "second"));
        var archive = new KubeOps.Commons.Archive.Archive();
        var target = Path.Combine(dir, "a.tar.gz");

        // Keys are entry names inside the archive and values are source files. The "sub/two.txt"
        // entry comes back as a subfolder on extract.
        archive.Compress(new Dictionary<string, string>
        {
            ["one.txt"] = Path.Combine(dir, "one.txt"),
            ["sub/two.txt"] = Path.Combine(dir, "two.txt")
        }, target);
        var outDir = Directory.CreateDirectory(Path.Combine(dir, "out")).FullName;
        archive.Extract(target, outDir);

        Assert.Equal("first", System.IO.File.ReadAllText(Path.Combine(outDir, "one.txt")));
        Assert.Equal("second", System.IO.File.ReadAllText(Path.Combine(outDir, "sub", "two.txt")));
        // Extracting into a folder that does not exist throws rather than creating it.
        Assert.Throws<DirectoryNotFoundException>(() => archive.Extract(target, Path.Combine(dir, "none")));
    }

    [Fact]
    public void CreatesNamedFoldersAndCleansThemUp()
    {
        var dir = TestDir.New();
        var workspace = new Workspace(dir);
        var first = workspace.Create("first");
        workspace.Create("second");
        Assert.True(Directory.Exists(first.Path));
        Assert.Equal(first.Path, workspace.GetWorkspace("first").Path);
        Assert.Throws<Exception>(() => workspace.GetWorkspace("third"));

        // Cleanup returns one entry per folder created, here 2, and deletes them.
        Assert.Equal(2, workspace.Cleanup().Count);
        Assert.False(Directory.Exists(first.Path));

        // With cleanup off, Cleanup still reports the folder but leaves it on disk.
        var keeping = new Workspace(dir, cleanup: false);
        var kept = keeping.Create("kept");
        Assert.Single(keeping.Cleanup());
        Assert.True(Directory.Exists(kept.Path));
    }
}
