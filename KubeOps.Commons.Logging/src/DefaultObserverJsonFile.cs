/*
 * Appends each message forwarded by a channel to a file as one JSON line, after stamping the tree
 * with its level and local time and serializing it through a new File's writer.
 */
using KubeOps.Commons.Fio;
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Interface.Logging;
using Newtonsoft.Json;
using System;
using System.Text;

namespace KubeOps.Commons.Logging;

public class DefaultObserverJsonFile : IChannelObserver
{
    private string filePath = string.Empty;
    private string name = "DefaultObserverJsonFile";

    public DefaultObserverJsonFile(string filePath)
    {
        this.filePath = filePath;
    }

    public void Trigger(ITree message, LoggingLevel level)
    {
        IFile file = new File();
        // These fields are written into the caller's tree, so observers triggered later on the
        // same channel see them too.
        message.SetElement("LogLevel", level);
        message.SetElement("Time", DateTime.Now.ToString("yyyy-MM-dd HH':'mm':'ss"));
        file.Tree.Map = message.Map;
        var json = file.Writer.Serialize("json");

        System.IO.File.AppendAllText(filePath, Encoding.Default.GetString(json) + "\n");
    }

    public string GetName()
    {
        return name;
    }
}
