using System.Collections.Generic;
using System.IO;

namespace KubeOps.Commons.Interface.Archive;

/// <summary>
/// Both Extract overloads write into a destination folder rather than returning the contents, so
/// callers read the results from disk.
/// </summary>
public interface IArchive
{
    /// <summary>
    /// Extracts an archive from a stream
    /// </summary>
    /// <param name="inStream">the stream to read from</param>
    /// <param name="destinationFolder">the folder containing the extract archive</param>
    void Extract(Stream inStream, string destinationFolder);

    /// <summary>
    /// Extracts an archive (identified by the filepath) into the specified folder
    /// </summary>
    /// <param name="archiveFilepath">filepath to the archive</param>
    /// <param name="destinationFolder">the folder containing the extract archive</param>
    void Extract(string archiveFilepath, string destinationFolder);

    /// <summary>
    /// Creates an archive from a list of files and stores it at the target filepath
    /// </summary>
    /// <param name="files">a dictionary containing the MD5 hashes as keys and filepathes as values</param>
    /// <param name="archiveFilePath">the filepath of the archive that will be created</param>
    void Compress(Dictionary<string, string> files, string archiveFilePath);
}
