/*
 * Builds a "run" subcommand that takes a batch file path, defaulting to batch.yaml, and optional
 * extra YAML file paths. The handler opens each extra file and passes both the batch path and the
 * open streams to an Action built from the engine's plugin and workspace paths. Any exception is
 * logged rather than rethrown, and every stream that was opened is disposed in the finally block.
 */
using System;
using System.Collections.Generic;
using System.CommandLine;
using System.CommandLine.Invocation;
using System.IO;

namespace KubeOps.BatchEngine.Commands
{ 
    public class Run : ICommand
    {
        public Command Command { get; set; }

        public Run(BatchEngine batchEngine)
        {
            var runCommand = new Command(name: "run","")
            {
                new Option<string>
                (
                    aliases: new string[] { "-b", "--file" },
                    getDefaultValue: () => "batch.yaml",
                    description: "YAML file"
                )
                {
                    // Handler parameters are bound by these option names, so this name must stay
                    // in step with the lambda's parameter.
                    Name = "batch",
                    AllowMultipleArgumentsPerToken = true,
                    IsRequired = false
                },
                new Option<string[]>("-f", "YAML File")
                {
                    Name = "files",
                    AllowMultipleArgumentsPerToken = true,
                    IsRequired = false
                }
            };

            Command = runCommand;

            Command.Handler = CommandHandler.Create((string batch, string[] files) =>
            {
                // The list is declared outside the try so that finally can close the streams
                // opened before a failure; for example, if the third of three files fails to open,
                // the first two are still disposed.
                List<FileStream> fileStreams = [];
                try
                {
                    batchEngine.Log.Debug1("default", string.Join(" ", "Start BatchEngine Run."));
                    batchEngine.Log.Debug1("default", string.Join(" ", "Read batchfile ", batch));

                    Action action = new Action(batchEngine.config.PluginPath, batchEngine.config.WorkspacePath, new Commons.Fio.Tree());
                    // When -f is not given, files may be null or empty, and Run then receives an
                    // empty list.
                    if (files != null && files.Length > 0)
                    {
                        foreach (var file in files)
                        {
                            // All files are opened before action.Run, so a missing file ends the
                            // run in the catch before any processing starts.
                            fileStreams.Add(File.OpenRead(file));
                        }
                    }
                    batchEngine.Log.Debug1("default", string.Join(" ", "Run files list with count:", fileStreams.Count.ToString()));
                    batchEngine.Log.Debug1("default", string.Join(" ", "Start BatchEngine Process."));
                    action.Run(batch, fileStreams);
                }
                catch (Exception exp)
                {
                    batchEngine.Log.Error("default", string.Join(" ", "Error: ", exp.Message));
                }
                finally
                {
                    // This handler owns the streams, so they are closed here after action.Run
                    // returns or throws.
                    fileStreams.ForEach(stream => stream.Dispose());
                }
            });
        }
    }
}
