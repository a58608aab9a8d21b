/*
 * Prints the "message" element of each triggered message to the console and ignores the logging
 * level.
 */
using System;
using KubeOps.Commons.Interface.Logging;
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Fio;
using System.IO;

namespace Kubeops.DralaVio.Lib
{
    public class CustomObserverUserOutput : IChannelObserver
    {
        private string name = "CustomObserverUserOutput";

        public void Trigger(ITree message, LoggingLevel level)
        {
            IFile output = new KubeOps.Commons.Fio.File();
            output.Tree.Map = message.Map;
            // The text is left-aligned in 15 characters and followed by a space, so short messages
            // end in padding.
            string log = string.Format("{0, -15} ", message.GetElement("message"));
            Console.WriteLine(log);
        }

        public string GetName()
        {
            return name;
        }
    }
}
