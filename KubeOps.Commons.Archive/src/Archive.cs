/*
 * Packs files into a gzip-compressed tar archive and unpacks such archives into an existing
 * folder. Compress takes a map from entry name to source file path. The path-based Extract opens
 * the file and hands it to the stream overload, which decompresses and unpacks it.
 */
using System.Text;

using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;

using KubeOps.Commons.Interface.Archive;

namespace KubeOps.Commons.Archive;

/// <summary>
/// The Archive class.
/// </summary>
public class Archive : IArchive
{
    /// <inheritdoc cref="IArchive" />
    public void Compress(Dictionary<string, string> files, string archiveFilePath)
    {
        // An existing archive is removed first, because FileMode.CreateNew below would otherwise
        // throw.
        if (File.Exists(archiveFilePath))
        {
            File.Delete(archiveFilePath);
        }

        using Stream outStream = File.Open(archiveFilePath, FileMode.CreateNew);

        var gzipStream = new GZipOutputStream(outStream);
        // Mid-range deflate level on the 0 to 9 scale.
        gzipStream.SetLevel(5);
        var tarStream = new TarOutputStream(gzipStream, Encoding.UTF8);

        TarArchive tarOutputArchive = TarArchive.CreateOutputTarArchive(tarStream);

        foreach (KeyValuePair<string, string> sourceFile in files)
        {
            TarEntry tarEntry = TarEntry.CreateEntryFromFile(sourceFile.Value);
            // The dictionary key becomes the stored name, replacing the name derived from the
            // source path.
            tarEntry.Name = sourceFile.Key;
            // False means a directory source is not walked recursively.
            tarOutputArchive.WriteEntry(tarEntry, false);
        }

        // Closing the tar stream writes its end blocks; without it the archive is left incomplete.
        tarStream.Close();
    }

    /// <inheritdoc cref="IArchive" />
    public void Extract(Stream inStream, string destinationFolder)
    {
        if (!Directory.Exists(destinationFolder))
        {
            // The target folder is never created here; the caller must create it first.
            throw new DirectoryNotFoundException($"Archive extract directory {destinationFolder} not found.");
        }

        using Stream gzipStream = new GZipInputStream(inStream);

        TarArchive tarArchive = TarArchive.CreateInputTarArchive(gzipStream, Encoding.UTF8);

        tarArchive.ExtractContents(destinationFolder);
        tarArchive.Close();

        gzipStream.Close();
        inStream.Close();
    }

    /// <inheritdoc cref="IArchive" />
    public void Extract(string archiveFilepath, string destinationFolder)
    {
        // Disposed here too, for when the stream overload throws before closing it.
        using Stream fileStream = File.OpenRead(archiveFilepath);
        Extract(fileStream, destinationFolder);
    }
}
