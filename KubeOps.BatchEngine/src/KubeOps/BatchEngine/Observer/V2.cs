using KubeOps.Commons.Fio;
using KubeOps.Commons.Interface.Fio;

namespace KubeOps.BatchEngine.Observer;

/// <summary>
/// Handles batch/v2 definitions as V1 handles v1; v2's import.files is one map of key to path.
/// </summary>
internal class V2 : V1
{
    protected override string Version => "mivavia/kubeops/batchengine/batch/v2";

    protected override IEnumerable<ITree> ImportFiles(ITree import)
    {
        var files = import.GetSubTree("files");
        foreach (var key in files.GetAllKeys())
        {
            ITree entry = new Tree();
            entry.SetElement(key, (string)files.GetElement(key));
            yield return entry;
        }
    }
}
