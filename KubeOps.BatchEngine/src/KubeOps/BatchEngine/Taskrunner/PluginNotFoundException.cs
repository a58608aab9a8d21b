/*
 * An exception with only a parameterless constructor, so it carries no message.
 */
namespace KubeOps.BatchEngine.Taskrunner;

public class PluginNotFoundException : Exception
{
    public PluginNotFoundException()
    {
            
    }
}
