/*
 * Lets each engine command expose its System.CommandLine command.
 */
using System.CommandLine;

namespace KubeOps.BatchEngine
{
    public interface ICommand
    {
        Command Command { get; set; }
    }
}
