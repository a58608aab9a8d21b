using KubeOps.BatchEngine.Taskrunner;
using KubeOps.Commons.Interface.Fio;

namespace KubeOps.BatchEngine.Data;

/// <summary>
/// What an observer gets for one batch file: its apiversion, the file and, for lint and run, the
/// task runner. The observer that handles the file calls Finish.
/// </summary>
public abstract class BatchData
{
    public string APIVersion { get; }
    public IFile FIOFile { get; }
    public Manager BatchEngine { get; }
    public bool Finished { get; private set; }

    protected BatchData(string apiVersion, IFile file, Manager batchEngine = null)
    {
        APIVersion = apiVersion;
        FIOFile = file;
        BatchEngine = batchEngine;
    }

    public void Finish()
    {
        Finished = true;
    }
}

public class BuildData(string apiVersion, IFile file) : BatchData(apiVersion, file);

public class LintData(string apiVersion, IFile file, Manager batchEngine) : BatchData(apiVersion, file, batchEngine);

public class RunData(string apiVersion, IFile file, Manager batchEngine) : BatchData(apiVersion, file, batchEngine);
