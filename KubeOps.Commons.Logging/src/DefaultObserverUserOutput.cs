/*
 * Prints messages for a user: the bare message text for levels ordered below Debug1, and a line
 * with time and level for Debug1 and above.
 */
using System;
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Interface.Logging;

namespace KubeOps.Commons.Logging;

public class DefaultObserverUserOutput : IChannelObserver
{

    private string name = "DefaultObserverUserOutput";

    public void Trigger(ITree message, LoggingLevel level)
    {
        string output = string.Empty;
        // Levels compare by their values: Debug1 and above get a timestamp and level prefix.
        if (level >= LoggingLevel.Debug1)
        {
            // Width 20 leaves one trailing space after the 19-character timestamp, unlike the
            // other text observers.
            output = string.Format("{0, -20} {1, -10} {2}",
                DateTime.Now.ToString("yyyy-MM-dd HH':'mm':'ss"),
                $"{level}:",
                message.GetElement("message"));
        }
        else
        {
            output = message.GetElement("message");
        }

        Console.WriteLine(output);
    }

    public string GetName()
    {
        return name;
    }
}
