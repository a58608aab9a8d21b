/*
 * Loads the engine's user config at construction, applies its log level and gathers command-line
 * commands under one root command. ReadConfigFile has to run before the switch, which reads the
 * config it builds. A missing file or an apiversion that is too low throws out of the constructor.
 */
using System;
using System.CommandLine;
using KubeOps.Commons.Fio;
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Interface.Logging;
using KubeOps.Commons.Logging;

namespace KubeOps.BatchEngine;

public class BatchEngine
{
	public RootCommand RootCommand;

	public BatchEngineConfig config;
	
	public ILogging Log = LoggingManager.Instance;
	public BatchEngine()
	{
		ReadConfigFile();

		// Unknown or missing levels fall back to Info; matching is exact and case-sensitive.
		switch (config.loglevel)
		{
			case("info"):
				Log.SetLogLevel(LoggingManager.STANDARDREALM,LoggingLevel.Info);
				break;
			case("debug1"):
				Log.SetLogLevel(LoggingManager.STANDARDREALM,LoggingLevel.Debug1);
				break;
			case("debug2"):
				Log.SetLogLevel(LoggingManager.STANDARDREALM,LoggingLevel.Debug2);
				break;
			case("debug3"):
				Log.SetLogLevel(LoggingManager.STANDARDREALM,LoggingLevel.Debug3);
				break;
			default:
				Log.SetLogLevel(LoggingManager.STANDARDREALM,LoggingLevel.Info);
				break;
		}
		
	}
	public void AddCommand(ICommand command)
	{
		// Created on first use, so later calls add to the same root command.
		RootCommand ??= new RootCommand("BatchEngine")
		{
			Name = "BatchEngine"
		};

		RootCommand.AddCommand(command.Command);
	}

	public void ReadConfigFile()
	{
		string userpath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
		userpath = userpath.Replace("//" , "/").Replace("\\\\", "\\");

       
        
		// Collapses doubled separators. For example, the profile "/home/user" gives
		// "/home/user/.batchengine/config.yaml".
		string configfile = string.Join("/", userpath, ".batchengine" , "config.yaml").Replace("//" , "/").Replace("\\\\", "\\");
		
	
		
		if (!System.IO.File.Exists(configfile))
		{
			throw new Exception(string.Join(" " ,"BatchEngine config file: ", configfile, "does not exists"));
		}
		
		IFile yaml = new KubeOps.Commons.Fio.File();

		var batchengineconfig = yaml.Reader.Read(configfile);

		var apiversion = (string) batchengineconfig.GetElement("apiversion");

		// This is a culture-sensitive ordering, not an equality check: any value that sorts at or
		// after the required string passes, while a lower or missing one throws.
		if (String.Compare(apiversion, "mivavia/batchengine/config/v1") < 0)
		{
			throw new Exception(string.Join(" ","BatchEngine Config required apiversion: " , "mivavia/batchengine/config/v1" , " has become " , apiversion));
		}
		
		// Creating both folders first keeps BatchEngineConfig's existence checks from throwing for
		// paths that are configured but absent.
		System.IO.Directory.CreateDirectory((string) yaml.Tree.GetElement("spec.pluginpath"));
		System.IO.Directory.CreateDirectory((string) yaml.Tree.GetElement("spec.workspacepath"));

		var log = (string) yaml.Tree.GetElement("spec.logging");
		
		config = new BatchEngineConfig((string) yaml.Tree.GetElement("spec.pluginpath"), (string) yaml.Tree.GetElement("spec.workspacepath"), log);
	}
}
