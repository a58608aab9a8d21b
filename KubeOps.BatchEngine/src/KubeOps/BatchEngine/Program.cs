using System.CommandLine;
using KubeOps.BatchEngine;
using KubeOps.BatchEngine.Commands;
using KubeOps.Commons.Interface.Logging;
using KubeOps.Commons.Logging;

var batchEngine = new BatchEngine();
batchEngine.Log.AddChannelObserver(ILogging.channelDefault, new DefaultObserverUserOutput());
// FileRetriever's stdout observer for "kosi" would land on "default" without its own channel.
batchEngine.Log.AddChannel("kosi");
batchEngine.AddCommand(new Run(batchEngine));
return batchEngine.RootCommand.Invoke(args);
