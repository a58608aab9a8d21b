using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Dynamic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Scriban;
using KubeOps.Commons.Interface.Logging;
using KubeOps.Commons.Logging;
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Fio;
using File = KubeOps.Commons.Fio.File;

namespace KubeOps.BatchEngine;

using KubeOps.BatchEngine.Taskrunner;
using Scriban.Parsing;
using Scriban.Runtime;

/// <summary>
/// This class implements a high level inerface to the task runner to help the user to run plugins.
/// </summary>
public class PluginEngine
{
  /// <summary>
  /// Log is the logging object interface, to emmit log messages.
  /// </summary>
  public ILogging Log = LoggingManager.Instance;
	
  /// <summary>
  /// The task runner will run the plugins, it is a high level interface for that.
  /// </summary>
  private Manager taskrunner;
  
  /// <summary>
  /// The input object is containing information which are used to build up the context for the templateing engine.
  /// </summary>
  private IFile input = new File();
  
  /// <summary>
  /// The workspace is the current directory in which the plugins are run.
  /// </summary>
  private string workspace;

  /// <summary>
  /// Constructor of the PluginEngine
  /// </summary>
  /// <param name="pluginfolder"> the folder where the plugins are located </param>
  /// <param name="workspace">The worksapce folder, which is relevant for the plugins to find their local files.</param>
  /// <param name="varConfig">The config value for the plugins.</param>
  public PluginEngine(string pluginfolder, string workspace, Tree varConfig)
  {
    // Re-read from the shared logging manager, so both the field initializer and the constructor
    // use the same instance.
    Log = LoggingManager.Instance;
    ITree varVars = new Tree();
    // The vars tree gets a placeholder entry so that it is not empty when it is later merged into
    // the template input.
    varVars.SetElement("dummy","dummy");
    // The manager loads every plugin while it is being constructed, so a duplicate or unsupported
    // plugin fails here.
    taskrunner = new Manager(pluginfolder);
    taskrunner.SetVariable("config", varConfig);
    taskrunner.SetVariable("vars",varVars);

    this.workspace = workspace;
  }
  
  /// <summary>
  /// This method lints the tasks of the task tree with the lint plugin
  /// </summary>
  /// <param name="taskTree"> the task tree with the tasks to lint </param>
  /// <returns> true if plugin is okay, false if not </returns>
  public bool Lint(ITree taskTree)
  {
    // Plugins resolve their local files relative to the workspace, so the current directory is
    // reset before each call.
    Directory.SetCurrentDirectory(this.workspace);
    Log.Debug1(ILogging.channelDefault,"Calling the taskrunner");
    ITree varParameter = new Tree();
    varParameter.SetList("run",taskTree.GetList("tasks"));
    ITree lintres = taskrunner.RunPlugin<ITree>("batchlint",varParameter);
    // The lint plugin must put a "return" element holding an integer string into its result; any
    // other value throws.
    if (!int.TryParse((string)lintres.GetElement("return"),out int ret_digit))
    {
      throw new Exception("Cannot parse return value.");
    }
    // Only a return code of 0 counts as passing; any other number fails the lint.
    return ret_digit == 0; // has to exists and has to be true
  }
  
  
  /// <summary>
  /// The run method will execute the taskrunner for the context and the task Tree
  /// </summary>
  /// <param name="taskTree">the task tree to run. It will be render with the context given in the PluginEngine constructor before</param>
  public void Run(ITree taskTree)
  {
    Directory.SetCurrentDirectory(this.workspace);
    Log.Debug1(ILogging.channelDefault,"Calling the taskrunner");

    
    Log.Debug1(ILogging.channelDefault,"Start templating tasks");
    Log.Debug3(ILogging.channelDefault,"task-tree: "+taskTree.Map);
    
    // Each top-level task is rendered and run on its own, so the templating cannot reach the
    // subtask trees nested inside the whole list.
    var foreachlist_raw = taskTree.Map.SelectToken("tasks").ToList();
    
    foreach (var foreachtask in foreachlist_raw)
    {
      // build up a jobject
      Newtonsoft.Json.Linq.JArray taskTree_jarray = new();
      // make this as list
      taskTree_jarray.Add(foreachtask);
      // we have easy to encode this now as list
      var taskTree_jarray_list = taskTree_jarray.ToObject<List<Object>>();
      // This tree holds only the rendered task under "run", which is the shape the run plugin
      // expects.
      ITree tree_toponly = new Tree();
      ITree treeParameter = new Tree(); // took also into account all subelements
      // just on the whole task list would be too much, because we would have templated all functions in the subtask trees as well
      treeParameter.SetList("tasks", taskTree_jarray_list);
      // templateing the Parameter
      ITree templated_treeParameter = templateTaskTree(treeParameter);
      // get the run part out of the templated_tasklist, could be nested into a foreach loop
      tree_toponly.SetList("run", templated_treeParameter.GetList("tasks") );
      Log.Debug3("kosi","Running Plugin: "+getPluginName(tree_toponly));
      Log.Debug3("kosi","Plugin parameter for plugin "+getPluginName(tree_toponly)+":");
      Log.Debug3("kosi",tree_toponly.Map.ToString());

      // The task is linted after rendering, so placeholders are resolved before the syntax is
      // checked.
      if(!Lint(templated_treeParameter))
      {
        Log.Error(ILogging.channelDefault, "Plugin: "+templated_treeParameter.Map);
        throw new Exception("Plugin "+ getPluginName(tree_toponly)+ " could not be linted, check your package syntax.");
      }
      taskrunner.RunPlugin<ITree>("batchrun",tree_toponly);
    } // end foreach
    
    Log.Debug1(ILogging.channelDefault,"Finish templating tasks");
  }


  /// <summary>
  /// This methode will execute the templateing engine to replace the variables within the tasktree.
  /// The context for the templating engine will used from the object, which was given to the object.
  /// </summary>
  /// <param name="taskTree">the task tree for the plugins</param>
  /// <returns>return the templated task tree which can run by the task runner directly</returns>
  private ITree templateTaskTree(ITree taskTree)
  {
    // The template input is rebuilt from the current config and vars on every call, so changes
    // made by earlier tasks to the variable store are seen.
    var config = this.taskrunner.GetVariable("config");
    var configPackage = config.GetSubTree("_template");
    var configValues = config.GetSubTree("mergedFioFiles");
    var configVars = this.taskrunner.GetVariable("vars");
    this.input.Tree.SetSubTree("package", configPackage);
    this.input.Tree.SetSubTree("values", configValues);
    this.input.Tree.SetSubTree("vars", configVars);
    byte[] bytes = this.input.Writer.Serialize("json");
    string json = Encoding.UTF8.GetString(bytes);

    // The whole task tree is used as a Scriban template after being converted to text.
    Template template = Template.Parse(taskTree.Map.ToString());

    // The JSON is turned into an ExpandoObject so its nested objects can be changed into
    // ScriptObjects.
    dynamic inputObject = JsonConvert.DeserializeObject<ExpandoObject>(json);
    ScriptObject inputScriptObject = BuildScriptObject(inputObject);

    Log.Debug3(ILogging.channelDefault,"config-tree:"+config.Map);
    Log.Debug3("kosi","input-tree:"+this.input.Tree.Map);
    Log.Debug3("kosi","variable-tree:"+configVars.Map);
    
    TemplateContext render_context = new TemplateContext();
    // The loop and recursion limits stop the rendering of runaway templates; a template that goes
    // over them fails to render.
    render_context.LoopLimit=100000;
    render_context.RecursiveLimit=1000;
    // Relaxed access lets a template read a missing member or index without throwing an error.
    render_context.EnableRelaxedFunctionAccess=true;
    render_context.EnableRelaxedIndexerAccess=true;
    render_context.EnableRelaxedMemberAccess=true;
    render_context.EnableRelaxedTargetAccess=true;
    render_context.CurrentGlobal.Import(inputScriptObject);
    
    string renderString = template.Render(render_context);
    // A list rendered inside quotes comes out as "[...]", so the quotes are removed to let YAML
    // read it as a sequence. An escaped quote before a bracket, as in text, stays.
    if (renderString.Contains("\"[") || renderString.Contains("]\""))
    {
      string processedStr = Regex.Replace(renderString, @"(?<!\\)""\[", "[").Replace("]\"", "]");
      Log.Debug3(ILogging.channelDefault,"templated processedStr task Tree "+processedStr);
      return new File().Reader.Read(Encoding.UTF8.GetBytes(processedStr), "yaml");
    }
    else
    {
      Log.Debug3(ILogging.channelDefault,"templated task Tree " + renderString);
      return new File().Reader.Read(Encoding.UTF8.GetBytes(renderString), "yaml");
    }


  }


  /// <summary>
  /// This returns the last key of the last item under "run". It returns an empty string when there
  /// are no items.
  /// </summary>
  private string getPluginName(ITree runtree)
  {
    string function_name = String.Empty;
    var run_count = runtree.GetList("run").Count;
    for( int i = 0; i < run_count ;i++)
    {
      JObject itemAsObject = JObject.FromObject(runtree.GetSubTree("run["+i.ToString()+"]").Map);
      foreach (var function in itemAsObject)
      {
        function_name = function.Key;
      }
    }
    return function_name;
  }

  /// <summary>
  /// Nested ExpandoObjects are converted recursively. Lists and scalar values are added unchanged.
  /// </summary>
  private ScriptObject BuildScriptObject(ExpandoObject expando)
  {
    var dictionary = (IDictionary<string, object>)expando;
    var scriptObject = new ScriptObject();

    foreach (var pair in dictionary)
    {
      if (pair.Value is ExpandoObject nestedExpando)
      {
        scriptObject.Add(pair.Key, BuildScriptObject(nestedExpando));
      }
      else
      {
        scriptObject.Add(pair.Key, pair.Value);
      }
    }
    return scriptObject;
  }
}
