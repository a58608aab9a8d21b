/*
 * Uses the same line format as the standard-error observer, written to standard output instead;
 * other tree fields are ignored.
 */
using System;
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Interface.Logging;

namespace KubeOps.Commons.Logging;


public class DefaultObserverStdout : IChannelObserver
{
    private string name = "DefaultObserverStdout";

    public void Trigger(ITree message, LoggingLevel level)
    {
        // Columns are left-aligned: "Warning:" fills 8 of its 10 characters, and the timestamp is
        // wider than 15, so it is not padded.
        string line = string.Format("{0, -15} {1, -10} {2}",
            DateTime.Now.ToString("yyyy-MM-dd HH':'mm':'ss"),
            $"{level}:",
            message.GetElement("message"));

        Console.Out.WriteLine(line);
    }

    public string GetName()
    {
        return name;
    }
}
