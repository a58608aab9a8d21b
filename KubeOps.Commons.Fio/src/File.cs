using KubeOps.Commons.Interface.Fio;

namespace KubeOps.Commons.Fio;

/// <summary>
///     Class to provide file tree and validation implementation
/// </summary>
public class File : IFile
{
    public ITree Tree { get; set; }
    public IReader Reader { get; set; }
    public IWriter Writer { get; set; }
    public IValidator Validator { get; set; }

    /// <summary>
    ///     Constructor
    /// </summary>
    public File()
    {
        // Reader, Writer and Validator all receive this same Tree, so a read through Reader is
        // visible to the other two.
        Tree      = new Tree();
        Reader    = new Reader(Tree);
        Writer    = new Writer(Tree);
        Validator = new Validator(Tree);
    }
}
