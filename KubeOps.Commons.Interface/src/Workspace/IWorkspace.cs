using System.Collections.Generic;

namespace KubeOps.Commons.Interface.Workspace
{
    /// <summary>
    /// Workspaces are looked up by their external name; Create returns the existing one rather than
    /// making a duplicate.
    /// </summary>
    public interface IWorkspace
    {
        /// <summary>
        /// creates a workspace if it cannot be found.
        /// creates a new workspace and returns its Info
        /// if a workspace is found, instead its Info is returned. 
        /// </summary>
        Info Create(string name);

        /// <summary>
        /// retrieves a workspace instance and returns its Info
        /// </summary>
        Info GetWorkspace(string name);

        /// <summary>
        /// removes all workspaces which 'lock' profile has expired the timeout
        /// </summary>
        /// <returns>a list of removed workspaces</returns>
        List<Info> Cleanup();
    }
}
