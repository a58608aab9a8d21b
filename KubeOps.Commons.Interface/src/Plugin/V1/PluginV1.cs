using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Interface.Logging;

namespace KubeOps.Commons.Interface.Plugin.V1;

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
    void Run(ISandbox sandbox, ITree parameter);

    /// <summary>
    /// Check the parameters for being valid or not and, if another plugin is called
    /// delegate this task to the Sandbox lint interface
    /// </summary>
    void Lint(ISandbox sandbox, ITree parameter);
}

/// <summary>
/// Interface for the sandbox's plugin inside the plugin
/// interface is the API between object and sub-plugins
/// </summary>
public interface ISandbox
{
    /// <summary>
    /// Call another plugin while passing a ITree structure to it
    /// </summary>
    void RunPlugin(string name, ITree parameter);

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
