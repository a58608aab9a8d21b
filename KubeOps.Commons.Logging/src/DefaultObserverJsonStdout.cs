/*
 * Stamps and serializes messages the same way as the JSON file observer, but prints each one as a
 * line on standard output.
 */
using KubeOps.Commons.Fio;
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Interface.Logging;
using System;
using System.Text;

namespace KubeOps.Commons.Logging;

public class DefaultObserverJsonStdout : IChannelObserver
{

    private string name = "DefaultObserverJsonStdout";

    public void Trigger(ITree message, LoggingLevel level)
    {
        IFile file = new File();
        // Like the file observer, this adds LogLevel and Time to the shared message tree.
        message.SetElement("LogLevel", level);
        message.SetElement("Time", DateTime.Now.ToString("yyyy-MM-dd HH':'mm':'ss"));
        file.Tree.Map = message.Map;
        var json = file.Writer.Serialize("json");
        Console.WriteLine(Encoding.Default.GetString(json));
    }

    public string GetName()
    {
        return name;
    }
}
