/*
 * Drives the batch engine's build, lint and run steps for one batch YAML file. Each entry point
 * reads the file and requires an apiversion. It then switches the process's current directory to
 * the file's folder, hands a data object to an observable that has V1 and V2 subscribers, and
 * restores the previous directory. A shared Manager holds the plugin folder and a "config"
 * variable. Run adds merged user values and paths to that variable before it starts, so the
 * plugins run afterwards can see them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using KubeOps.BatchEngine.Data;
using KubeOps.BatchEngine.Observable;
using KubeOps.BatchEngine.Observer;
using KubeOps.BatchEngine.Taskrunner;
using KubeOps.Commons.Fio;
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Logging;
using KubeOps.Commons.Interface.Plugin.V2;
using File = System.IO.File;

namespace KubeOps.BatchEngine;

public class Action
{
	private Manager taskrunner;
	private string workspace;
	public KubeOps.Commons.Interface.Logging.ILogging Log = LoggingManager.Instance;
	
	private readonly Build ObservableBuild = new Build();
	private readonly Lint ObservableLint = new Lint();
	private readonly Run ObservableRun = new Run();
	
	/// <summary>
	/// Each observable gets a V1 and a V2 subscriber; Lint and Run log a false return from Start as
	/// an unsupported apiversion.
	/// </summary>
	public Action( string pluginfolder, string workspace, Tree varConfig)
	{
		Log = LoggingManager.Instance;
		
		taskrunner = new Manager(pluginfolder);
		taskrunner.SetVariable("config", varConfig);
		
		Log.Debug1(LoggingManager.STANDARDREALM, "Batch-Engine-Action-pluginfolder: " + pluginfolder);
		Log.Debug1(LoggingManager.STANDARDREALM, "Batch-Engine-Action-Workspace: " + workspace);
		
		this.workspace = workspace;
		
		
		ObservableBuild = new Build();
		ObservableBuild.Subscribe(new V1());
		ObservableBuild.Subscribe(new V2());
		
		ObservableLint = new Lint();
		ObservableLint.Subscribe(new V1());
		ObservableLint.Subscribe(new V2());
		
		ObservableRun = new Run();
		ObservableRun.Subscribe(new V1());
		ObservableRun.Subscribe(new V2());
	}
	
	/// <summary>
	/// Unlike Lint and Run, this checks first for no file; File.OpenRead throws for a missing path.
	/// </summary>
	public void Build(string batchyaml)
	{
		string currentdir = Directory.GetCurrentDirectory();
		
		Log.Debug1(LoggingManager.STANDARDREALM, "BatchEngine Build process start");

		using FileStream fs = File.OpenRead(batchyaml);
		IFile file = ValidateHasAPIVersion(fs);
		fs.Close();
		
		var apiversion = (string)file.Tree.GetElement("apiversion");

		// fs.Name stays readable after Close. The directory change makes relative paths used while
		// processing the batch file resolve next to it.
		var workingpath = Path.GetDirectoryName(fs.Name);
		Directory.SetCurrentDirectory(workingpath);
		
		Log.Debug1(LoggingManager.STANDARDREALM, "BatchEngine set workspace directory to: " + workingpath + " ");
		
		var data = new BuildData(apiversion, file);
		ObservableBuild.Start(data);

		Log.Debug1(LoggingManager.STANDARDREALM, "Build process finishing.");
		
		Directory.SetCurrentDirectory(currentdir);
		fs.Close();
	}
	
	public void Lint(string batchyaml)
	{
		string currentdir = Directory.GetCurrentDirectory();
		
		Log.Debug1(LoggingManager.STANDARDREALM, "BatchEngine Lint process start");
		
		// A missing file logs and returns before the current directory changes, so nothing needs
		// restoring.
		if (!File.Exists(batchyaml))
		{
			Log.Error(LoggingManager.STANDARDREALM, "BatchEngine missing batch.yaml inside " + batchyaml);

			return;
		}
		
		using FileStream fs = File.OpenRead(batchyaml);
		IFile file = ValidateHasAPIVersion(fs);
		fs.Close();
		
		var apiversion = (string)file.Tree.GetElement("apiversion");

		var workingpath = Path.GetDirectoryName(fs.Name);
		Directory.SetCurrentDirectory(workingpath);
		
		Log.Debug1(LoggingManager.STANDARDREALM, "BatchEngine set workspace directory to: " + workingpath + " ");

		var data = new LintData(apiversion, file, taskrunner);

		if (!ObservableLint.Start(data))
		{
			Log.Error(LoggingManager.STANDARDREALM, "apiversion: " + apiversion + " not supported.");
		}
		
		Log.Debug1(LoggingManager.STANDARDREALM, "Lint process finishing.");
		
		Directory.SetCurrentDirectory(currentdir);
	}

	/// <summary>
	/// True only when the batchlint plugin's result has "return" equal to "0", that is, when every
	/// listed task linted without an error or an exception.
	/// </summary>
	public bool Lint(ITree runTree)
	{
		// Runs "batchlint" by plugin name; its result's "return" is "0" when every task passed.
		ITree result = taskrunner.RunPlugin<ITree>("batchlint",runTree);
		
		return (string)result.GetElement("return") == "0";
	}
	public void Run(string batchyaml, List<System.IO.FileStream> list)
	{
		string currentdir = Directory.GetCurrentDirectory();
		
		Log.Debug1(LoggingManager.STANDARDREALM, "BatchEngine Run process start");
		
		if (!File.Exists(batchyaml))
		{
			Log.Error(LoggingManager.STANDARDREALM, "BatchEngine missing batch.yaml inside " + batchyaml);

			return;
		}
		
		using FileStream fs = File.OpenRead(batchyaml);
		
		IFile file = ValidateHasAPIVersion(fs);
		
		var apiversion = (string)file.Tree.GetElement("apiversion");
		
		var workingpath = Path.GetDirectoryName(fs.Name);
		Directory.SetCurrentDirectory(workingpath);
		
		Log.Debug1(LoggingManager.STANDARDREALM, "BatchEngine set workspace directory to: " + workingpath + " ");
		
		ITree userimports = new Tree();
		
		// Picks the import section by apiversion: the v1 batch version reads "import" and the v2
		// one reads "import.files". Any other value is only logged, and the run still goes on to
		// merging and Start.
		switch (apiversion)
		{
			case("mivavia/kubeops/batchengine/batch/v1"):
				
				userimports = file.Tree.GetSubTree("import");
				
				
				if ((userimports.GetAllKeys().FirstOrDefault(s => s.Contains("files")) != null))
				{
					try
					{
						var test = (IList<string>)userimports.GetList("files");
					}
					catch
					{
					}
				}
				
				break;
				
			case ("mivavia/kubeops/batchengine/batch/v2"):

				userimports = file.Tree.GetSubTree("import.files");
				break;
			
			default:
				
				Log.Error(LoggingManager.STANDARDREALM, "apiversion not supported");
				break;
		}
		// merge fio files from list
		
		var valuesTrees = new List<ITree>();
		
		// Each values file is read again from its path rather than through the open stream; the
		// list order is the order handed to MergeTrees.
		foreach (var valuesStream in list) 
		{
			valuesTrees.Add(new Commons.Fio.File().Reader.Read(valuesStream.Name));
		}
		
		IFile mergedValues = new Commons.Fio.File();
		mergedValues.Tree.MergeTrees(valuesTrees);
		
		var destination = workingpath + Path.DirectorySeparatorChar + "mergedUserValues.yaml";
		// Set after the merge, so the written file carries this marker whatever the inputs held.
		mergedValues.Tree.SetElement("_operator", "batchengine");
		mergedValues.Writer.Write(destination);
		
		// A hard cast: the config variable must be the Tree set in the constructor or by a later
		// SetVariable.
		ITree config = (Tree)taskrunner.GetVariable("config");
		
		config.SetElement("mergeduserfile" ,destination);
		
		config.SetSubTree("mergedFioFiles",mergedValues.Tree);	
		
		Log.Debug1(LoggingManager.STANDARDREALM, "current-workspace: " + workspace);
		config.SetElement("runDir" ,  this.workspace);
		// Receives batchyaml exactly as it was passed, which may be a relative path.
		config.SetElement("absworkingpath", batchyaml); 
		
		Log.Debug3(LoggingManager.STANDARDREALM, "taskrunner-config: " + config.Map);

		// Written back before RunData is built, so the observers and the plugins run through
		// taskrunner see the new keys.
		taskrunner.SetVariable("config", config);
		
		var data = new RunData(apiversion, file, taskrunner);

		if (!ObservableRun.Start(data))
		{
			Log.Error(LoggingManager.STANDARDREALM, "apiversion: " + apiversion + " not supported.");
		}
		
		Log.Debug1(LoggingManager.STANDARDREALM, "Run process finishing.");
		
		Directory.SetCurrentDirectory(currentdir);
	}

	private Commons.Interface.Fio.IFile ValidateHasAPIVersion(FileStream fs)
	{
		var file = new Commons.Fio.File();
		
		// Only fs.Name is used; the file is reread from disk by its path, so the caller's stream
		// position does not matter.
		file.Reader.Read(fs.Name);
		
		if (!Validator.HasApiversion(file))
		{
			throw new Exception("yaml file has no APIVersion");
		}
		return file;
	}
}
