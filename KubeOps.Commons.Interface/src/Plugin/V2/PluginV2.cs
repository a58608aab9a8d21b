using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Interface.Logging;

namespace KubeOps.Commons.Interface.Plugin.V2;

/// <summary>
/// Interface for each plugin
/// this is the actual interface to each sub-plugin
/// </summary>
public interface IPlugin
{
    /// <summary>
    /// Return the name of the plugin
    /// its root key inside the configuration asset
    /// </summary>
    string GetName();

    /// <summary>
    /// Return the version of the plugin
    /// </summary>
    string GetVersion();

    /// <summary>
    /// Run the plugin's task
    /// </summary>
    ITree Run(ISandbox sandbox, ITree parameter);

    /// <summary>
    /// Check the parameters for being valid or not and, if another plugin is called
    /// delegate this task to the Sandbox lint interface
    /// </summary>
    ITree Lint(ISandbox sandbox, ITree parameter);

    /// <summary>
    /// a plugin must lint another test as well and pass
    /// the result back to the caller
    /// </summary>
    /// <param name="name">the plugin to run</param>
    /// <param name="parameter">the data to provide</param>
    /// <returns>the result information</returns>
    ITree LintPlugin(string name, ITree parameter);
}

/// <summary>
/// Interface for the sandbox's plugin inside the plugin
/// interface is the API between object and sub-plugins
/// </summary>
public interface ISandbox
{
    /// <summary>
    /// Call another plugin while passing a ITree structure to it and
    /// retrieve a result back
    /// </summary>
    /// <param name="name">name of the plugin within the configuration</param>
    /// <param name="parameter">the parameter ITree structure</param>
    /// <returns>the results of the plugin execution</returns>
    ITree RunPlugin(string name, ITree parameter);

    /// <summary>
    /// Lint another plugin
    /// </summary>
    /// <param name="name">name of the plugin within the configuration</param>
    /// <param name="parameter">the parameter ITree structure</param>
    /// <returns>the linting results</returns>
    int LintPlugin(string name, ITree parameter);

    /// <summary>
    /// Store an important variable within the sandbox
    /// </summary>
    void SetVariable(string name, object parameter);

    /// <summary>
    /// Retrieve a stored variable from within the sandbox
    /// </summary>
    dynamic GetVariable(string name);

    /// <summary>
    /// Create a new ITree Model-Component
    /// </summary>
    IFile NewFio();

    /// <summary>
    /// Create a new ITree Model-Component from a ITree
    /// </summary>
    IFile NewFio(ITree tree);

    /// <summary>
    /// Retrieve a logging-component which the plugin can use to log to
    /// </summary>
    ILogging GetLoggingManager();
}
