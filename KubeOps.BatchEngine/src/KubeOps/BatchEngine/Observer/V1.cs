/*
 * Handles build, lint and run requests for batch files as an observer, and acts only when a
 * request's API version equals Version. Each handler validates the file first and finishes an
 * invalid one at once. Build packs the listed include files and batch.yaml from the current
 * directory into a name.batch archive. Lint checks that include files exist, then passes the "run"
 * list to the batchlint plugin. Run builds a template file from the includes and import sections,
 * stores it under "_template" in the engine's "config" variable, then runs batchlint and batchrun
 * on the same run list.
 */
using KubeOps.BatchEngine.Data;
using KubeOps.BatchEngine.Formats;
using KubeOps.BatchEngine.Taskrunner;
using KubeOps.Commons.Archive;
using KubeOps.Commons.Fio;
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Interface.Logging;
using KubeOps.Commons.Logging;

namespace KubeOps.BatchEngine.Observer;

internal class V1 : IObserver<BuildData>, IObserver<LintData>, IObserver<RunData>
{
    /// <summary>
    /// Copies each imported source path during a run request; one instance serves every call on
    /// this observer.
    /// </summary>
    private Assistance assistance = new Assistance();
    /// <summary>
    /// Public and set to the shared logging manager by default, so a caller can swap it before
    /// requests arrive.
    /// </summary>
    public ILogging Log = LoggingManager.Instance;

    /// <summary>
    /// Compared exactly with each request's APIVersion; subclasses override it to accept another
    /// format.
    /// </summary>
    protected virtual string Version => "mivavia/kubeops/batchengine/batch/v1";

    /// <summary>
    /// The entries of import.files, each a map of key to source path.
    /// </summary>
    protected virtual IEnumerable<ITree> ImportFiles(ITree import)
    {
        // Only the values of the returned map are kept and its keys are dropped, so each element
        // is one entry's key-to-path tree.
        return import.GetSubTreeList("files").Values;
    }

    public void OnNext(BuildData value)
    {
        // On a version mismatch the request is left unfinished and only a debug line is logged.
        if (value.APIVersion != Version)
        {
            Log.Debug1("default", "Ignore file .. invalide format");
            return;
        }

        // A file with the right version that fails validation is finished here, unlike a mismatch.
        if (!Validator.Validate(value.FIOFile))
        {
            Log.Error("default", "File is not valid");
            value.Finish();
            return;
        }

        Log.Debug1("default", "Use " + Version + " ");

        // Maps each archive entry name to its absolute path on disk.
        var fileDict = new Dictionary<string, string>();
        // The check matches any key containing "includes", but GetSubTree then asks for the exact
        // "includes" key.
        if (value.FIOFile.Tree.GetAllKeys().FirstOrDefault(s => s.Contains("includes")) != null)
        {
            var includes = value.FIOFile.Tree.GetSubTree("includes");
            if (value.FIOFile.Tree.GetSubTree("includes").GetAllKeys().FirstOrDefault(s => s.Contains("files")) !=
                null)
            {
                // Every value in every entry is a path relative to the current directory; for
                // example, the value "scripts/a.sh" becomes cwd + separator + "scripts/a.sh".
                foreach (var entry in includes.GetSubTreeList("files"))
                foreach (var s in entry.Value.GetAllKeys())
                {
                    var includeFile = (string)entry.Value.GetElement(s);
                    if (!System.IO.File.Exists(Directory.GetCurrentDirectory() + Path.DirectorySeparatorChar + includeFile))
                    {
                        Log.Error("default", "File: " + includeFile + " is missing.");
                        // A missing include ends the build before any archive is written, and
                        // Finish is not called.
                        return;
                    }

                    Log.Debug1("default", "add IncludeFiles " + includeFile);
                    var includePath = Directory.GetCurrentDirectory() + Path.DirectorySeparatorChar + includeFile;
                    // Dictionary.Add throws ArgumentException if the same include path is listed
                    // twice, or if an include is named "batch.yaml" when that name is added below.
                    fileDict.Add(includeFile, includePath);
                }
            }
        }

        var name = (string)value.FIOFile.Tree.GetElement("name");
        var batchfile = Directory.GetCurrentDirectory() + Path.DirectorySeparatorChar + "batch.yaml";
        // batch.yaml is always packed from the current directory, and its existence is not checked
        // here.
        fileDict.Add("batch.yaml", batchfile);
        Log.Debug1("default", "Compress to .batch file");
        // For example, a name of "deploy" gives cwd + separator + "deploy.batch".
        var fileName = Directory.GetCurrentDirectory() + Path.DirectorySeparatorChar + name + ".batch";
        new Archive().Compress(fileDict, fileName);
        value.Finish();
    }

    public void OnNext(LintData value)
    {
        if (value.APIVersion != Version)
        {
            Log.Debug1("default", "Ignore file .. invalide format");
            return;
        }

        if (!Validator.Validate(value.FIOFile))
        {
            Log.Error("default", "File is not valid");
            value.Finish();
            return;
        }

        if (value.FIOFile.Tree.GetAllKeys().FirstOrDefault(s => s.Contains("includes")) != null)
        {
            ITree includes = value.FIOFile.Tree.GetSubTree("includes");
            // This inner block runs only if some key of includes contains "includes.files".
            if (includes.GetAllKeys().FirstOrDefault(s => s.Contains("includes.files")) != null)
            {
                foreach (var entry in includes.GetSubTreeList("files"))
                foreach (var s in entry.Value.GetAllKeys())
                {
                    var includeFile = (string)entry.Value.GetElement(s);
                    if (!System.IO.File.Exists(Directory.GetCurrentDirectory() + Path.DirectorySeparatorChar + includeFile))
                    {
                        // Lint only logs a missing include and keeps going, so the plugin still
                        // runs.
                        Log.Error("default", "File: " + includeFile + " is missing.");
                    }
                }
            }
        }

        Log.Debug1(ILogging.channelDefault, "Calling the taskrunner");
        // The plugin receives only the "run" list and none of the file's other sections.
        var runTree = new Tree();
        runTree.SetList("run", value.FIOFile.Tree.GetList("run"));
        value.BatchEngine.RunPlugin<ITree>("batchlint", runTree);
        value.Finish();
    }

    public void OnNext(RunData value)
    {
        if (value.APIVersion != Version)
        {
            Log.Debug1("default", "Ignore file .. invalide format");
            return;
        }

        if (!Validator.Validate(value.FIOFile))
        {
            Log.Error("default", "File is not valid");
            value.Finish();
            return;
        }

        // A fresh template file that gets a fixed plugin template API version, then the includes
        // and import data.
        IFile fioFile = new Commons.Fio.File();
        fioFile.Tree.SetElement("apiversion", "mivavia/kubeops/batchengine/plugin/template/v1");
        ITree includes = new Tree();
        if (value.FIOFile.Tree.GetAllKeys().FirstOrDefault(s => s.Contains("includes")) != null)
        {
            includes = value.FIOFile.Tree.GetSubTree("includes");
            // The same includes tree object is attached to the template.
            fioFile.Tree.SetSubTree("includes", includes);
        }

        if (value.FIOFile.Tree.GetAllKeys().FirstOrDefault(s => s.Contains("import")) != null)
        {
            // When an import section is present, the "includes" set on the template above is
            // replaced at the end of this block.
            var import = value.FIOFile.Tree.GetSubTree("import");
            var importIncludes = new Tree();
            if (import.GetAllKeys().FirstOrDefault(s => s.Contains("files")) != null)
            {
                IList<object> files = new List<object>();
                foreach (var entry in ImportFiles(import))
                {
                    ITree file = new Tree();
                    // Only the last key of each entry is used; for example, {script:
                    // "dir/sub/run.sh"} yields script: "run.sh" in the template, and
                    // "dir/sub/run.sh" is copied.
                    var key = entry.GetAllKeys().Last();
                    string sourcePath = entry.GetElement(key);
                    file.SetElement(key, sourcePath.Split("/").Last());
                    assistance.CopyFile(sourcePath);
                    // The list holds each tree's raw map, not the tree object itself.
                    files.Add(file.Map);
                }

                importIncludes.SetList("files", files);
            }

            if (import.GetAllKeys().FirstOrDefault(s => s.Contains("containers")) != null)
            {
                var containers = import.GetSubTree("containers");

                importIncludes.SetSubTree("containers", containers);
            }
            fioFile.Tree.SetSubTree("includes", importIncludes);
            
            Log.Debug1(Commons.Interface.Logging.ILogging.channelDefault, "templatev1 " + fioFile.Tree.Map);
        }

        // If "config" holds something other than a Tree, the cast throws InvalidCastException; if
        // it holds null, SetSubTree throws NullReferenceException.
        var config = (Tree)value.BatchEngine.GetVariable("config");

        config.SetSubTree("_template", fioFile.Tree);
        value.BatchEngine.SetVariable("config", config);
        Log.Debug1(ILogging.channelDefault, "Calling the taskrunner");
        var runTree = new Tree();
        runTree.SetList("run", value.FIOFile.Tree.GetList("run"));
        // Lint runs before run on the same run tree, so a lint exception stops batchrun from
        // starting.
        value.BatchEngine.RunPlugin<ITree>("batchlint", runTree);
        value.BatchEngine.RunPlugin<ITree>("batchrun", runTree);
        value.Finish();
    }

    /// <summary>
    /// Completion needs no work; each request is finished by its own handler.
    /// </summary>
    public void OnCompleted()
    {
    }

    /// <summary>
    /// Errors from the observed source are ignored.
    /// </summary>
    public void OnError(Exception error)
    {
    }
}
