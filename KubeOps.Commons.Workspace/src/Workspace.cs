/*
 * Manages a root directory and hands out one uniquely named subfolder per caller-chosen name,
 * tracked in an in-memory map. Create makes a GUID-named folder under the root and records it, and
 * GetWorkspace looks a record up by name. Cleanup walks every record, deletes its folder when
 * cleanup is enabled, and returns the records either way.
 */
using KubeOps.Commons.Interface.Workspace;

namespace KubeOps.Commons.Workspace;

public class Workspace : IWorkspace
{
    private readonly string workspace;
    /// <summary>
    /// Entries are never removed, so Cleanup sees every folder created so far.
    /// </summary>
    private Dictionary<string, Info> storage;

    private bool cleanup;


    /// <summary>
    /// Creates a new workspace if it does not exist already.
    /// </summary>
    /// <param name="path">Path to the workspace</param>
    public Workspace(string path, bool cleanup = true)
    {
        var info = Directory.CreateDirectory(path);
        workspace = info.FullName;
        storage = new Dictionary<string, Info>();
        this.cleanup = cleanup;
    }

    public List<Info> Cleanup()
    {
        var cleanedUpList = new List<Info>();


        foreach (var kvp in storage)
        {
            // When false, folders stay on disk and are only reported.
            if (cleanup)
            {
                // Read-only entries would make the recursive delete fail, so attributes are reset
                // first.
                ClearAttributes(kvp.Value.Path);
                Directory.Delete(kvp.Value.Path, true);
            }


            cleanedUpList.Add(kvp.Value);
        }


        return cleanedUpList;
    }

    public Info Create(string name)
    {
        // The GUID, not the caller's name, becomes the folder name.
        var tempFolderName = Guid.NewGuid().ToString();
        // Replacing doubled separators handles a root that already ends in a separator.
        var newFolder = Directory.CreateDirectory(string.Join("/", workspace, tempFolderName).Replace("//", "/")
            .Replace("\\\\", "\\"));

        var info = new Info(name,
            string.Join("/", newFolder.FullName.Replace("//", "/").Replace("\\\\", "\\")), tempFolderName);

        // Add throws if the name is already recorded.
        storage.Add(name, info);
        return GetWorkspace(name);
    }

    public Info GetWorkspace(string name)
    {
        if (storage.ContainsKey(name))
        {
            storage.TryGetValue(name, out var value);


            return value;
        }


        throw new Exception($"No Workspace with name '{name}' found.");
    }


    private static void ClearAttributes(string currentDir)
    {
        if (Directory.Exists(currentDir))
        {
            File.SetAttributes(currentDir, FileAttributes.Normal);
            var subDirs = Directory.GetDirectories(currentDir);


            foreach (var dir in subDirs)
            {
                ClearAttributes(dir);
            }


            var files = Directory.GetFiles(currentDir);


            foreach (var file in files)
            {
                File.SetAttributes(file, FileAttributes.Normal);
            }
        }
    }
}
