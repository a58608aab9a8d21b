/*
 * Appends one line per triggered message to the file path given at construction, and stamps the
 * caller's message tree with its level and time.
 */
using System;
using KubeOps.Commons.Interface.Logging;
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Fio;
using System.IO;

namespace Kubeops.DralaVio.Lib
{
    public class CustomObserverFile : IChannelObserver
    {
        private string filePath = string.Empty;
        private string name = "CustomObserverFile";

        public CustomObserverFile(string filePath) 
        {
            this.filePath = filePath;
        }
        public void Trigger(ITree message, LoggingLevel level)
        {
            IFile output = new KubeOps.Commons.Fio.File();
            // These elements are set on the caller's own tree, so they stay there after Trigger
            // returns.
            message.SetElement("LogLevel", level);
            message.SetElement(
                    "Time",
                    System.DateTime.Now.ToString("yyyy-MM-dd HH':'mm':'ss")
                );
            output.Tree.Map = message.Map;
                // The 19-character timestamp is wider than its width of 15, so it gets no padding;
                // the level plus a colon is padded to 10.
                string logMessage = string.Format("{0, -15} {1, -10} {2}",
                    System.DateTime.Now.ToString("yyyy-MM-dd HH':'mm':'ss"),
                    level + ":", message.GetElement("message"));
                
            // AppendAllText creates the file if it is missing; lines always end in "\n", whatever
            // the platform.
            System.IO.File.AppendAllText(filePath, logMessage + "\n");
        }
        public string GetName()
        {
            return name;
        }

    }
}
