using System.Linq;
using KubeOps.Commons.Fio;
using KubeOps.Commons.Interface.Logging;
using KubeOps.Commons.Logging;

namespace KubeOps.BatchEngine;

public class Assistance
{
    public ILogging Log = LoggingManager.Instance;

    public Assistance()
    {
    }
    
    /// <summary>
    /// src is relative to the current directory; the copy lands in the current directory under its
    /// last "/"-separated segment, replacing any file there; a file already in place is left.
    /// </summary>
    public void CopyFile(string src)
    {
        if (!System.IO.File.Exists($"{System.IO.Directory.GetCurrentDirectory()}{System.IO.Path.DirectorySeparatorChar}{src}"))
        {
            Log.Error(LoggingManager.STANDARDREALM, "File: " + src + " is missing.");
            return;
        }
        
        var filePath = $"{System.IO.Directory.GetCurrentDirectory()}{System.IO.Path.DirectorySeparatorChar}{src}";
        // Splits only on "/", so a src using "\" keeps its full path as the destination name.
        var destPath = $"{System.IO.Directory.GetCurrentDirectory()}{System.IO.Path.DirectorySeparatorChar}{src.Split("/").Last()}";

        Log.Debug1(LoggingManager.STANDARDREALM, "filePath BE: " + filePath);
        Log.Debug1(LoggingManager.STANDARDREALM, "destPath BE: " + destPath);
        
        if (filePath != destPath)
        {
            System.IO.File.Copy(filePath, destPath, true);
        }
    }
}
