using System.Collections.Generic;

namespace KubeOps.BatchEngine.Taskrunner
{
    /// <summary>
    /// This interface loads plugins
    /// User can implement his own logic how to load plugins
    /// </summary>
    public interface IPluginRetriever
    {
        /// <summary>
        /// Returns a list of plugins
        /// </summary>
        public IList<IPluginWrapper> Load();
    }
}
