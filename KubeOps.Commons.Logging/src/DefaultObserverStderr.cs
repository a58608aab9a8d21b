/*
 * Writes only the tree's "message" element to standard error, prefixed by the local time and the
 * level.
 */
using System;
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Interface.Logging;

namespace KubeOps.Commons.Logging;

public class DefaultObserverStderr : IChannelObserver
{

    private string name = "DefaultObserverStderr";

    public void Trigger(ITree message, LoggingLevel level)
    {

        // The 19-character timestamp is wider than 15, so it is not padded; only the level column
        // aligns, e.g. "Info:" padded to 10.
        string line = string.Format("{0, -15} {1, -10} {2}",
            DateTime.Now.ToString("yyyy-MM-dd HH':'mm':'ss"),
            $"{level}:",
            message.GetElement("message"));

        Console.Error.WriteLine(line);
    }

    public string GetName()
    {
        return name;
    }
}
