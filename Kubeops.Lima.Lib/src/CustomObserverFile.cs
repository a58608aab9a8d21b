/*
 * Appends each log message to a text file as one line holding a timestamp, the level and the
 * tree's "message" element, after stamping the incoming tree with LogLevel and Time entries.
 */
using System;
using KubeOps.Commons.Fio;
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Interface.Logging;
using KubeOps.Commons.Logging;

namespace Kubeops.Lima.Lib
{
    // A custom logging observer that appends log messages to a file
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
		    IFile logMessage = new KubeOps.Commons.Fio.File();

		    // This changes the caller's tree, so later code reading it sees these keys.
		    message.SetElement("LogLevel", level);
		    message.SetElement("Time", DateTime.Now.ToString("yyyy-MM-dd HH':'mm':'ss"));
		    logMessage.Tree.Map = message.Map;

		    // Level "Error" becomes "Error:" left-aligned in 10 columns; the 19-character
		    // timestamp already exceeds its width of 15.
		    string ausgabe = string.Format("{0, -15} {1, -10} {2}", DateTime.Now.ToString("yyyy-MM-dd HH':'mm':'ss"),
		        level.ToString() + ":", message.GetElement("message"));
		    System.IO.File.AppendAllText(filePath, ausgabe + "\n");
        }

		public string GetName()
		{
			return this.name;
		}
	}
}
