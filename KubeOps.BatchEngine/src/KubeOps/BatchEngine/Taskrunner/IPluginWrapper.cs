using System;
using KubeOps.Commons.Interface.Fio;

namespace KubeOps.BatchEngine.Taskrunner
{
    /// <summary>     
    /// Implementation for a plugin wrapper that can work with all types of plugins.     
    /// Wrappers are used to call generic functions and bridge over the limitation of
    /// not being able to do something like a reinterpret cast.
    /// </summary>
    public interface IPluginWrapper
    {
        /// <summary>
        /// Runs the run step of the plugin
        /// </summary>
        T Run<T>(Sandbox sandbox, ITree parameter);
        /// <summary>
        /// Runs the lint step of the plugin
        /// </summary>
        void Lint(Sandbox sandbox, ITree parameter);
        /// <summary>
        /// Get names os the plugin
        /// </summary>
        string GetName();
        /// <summary>
        /// Get the version of the plugins
        /// </summary>
        string GetVersion();
    }

    /// <summary>
    /// Implementation for a plugin wrapper that can work with all types of plugins.
    /// This wrapper can be retrieved to get the inner type of the plugin loaded.
    /// </summary>
    internal interface IPluginSupportInternal
    {
        /// <summary>
        /// Get the wrapped type stored inside this plugin.
        /// </summary>
        Type GetWrappedType();
    }
}
