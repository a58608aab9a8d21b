/*
 * Gives V2 plugins their view of a Sandbox by forwarding each call. Plugin runs return their tree
 * result. Linting reports a status code in place of an exception.
 */
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Interface.Logging;
using KubeOps.Commons.Interface.Plugin.V2;

namespace KubeOps.BatchEngine.Taskrunner;

public class SandboxV2Wrapper:ISandbox
{
    private readonly Sandbox sandbox;

    public SandboxV2Wrapper(Sandbox sandbox)
    {
        this.sandbox = sandbox;
    }

    public object GetVariable(string name)
    {
        return sandbox.GetVariable(name);
    }

    public void SetVariable(string name, object parameter)
    {
        sandbox.SetVariable(name, (dynamic)parameter);
    }


    public IFile NewFio()
    {
        return sandbox.NewFio();
    }

    public IFile NewFio(ITree tree)
    {
        return sandbox.NewFio(tree);
    }

    public ILogging GetLoggingManager()
    {
        return sandbox.GetLoggingManager();
    }

    public ITree RunPlugin(string name, ITree parameter)
    {
        return sandbox.RunPlugin<ITree>(name, parameter);
    }

    /// <summary>
    /// Explicit implementation, so it is reachable only through ISandbox. It returns 0 when the
    /// Manager's lint completes and 1 for any exception, and the exception's details are discarded.
    /// </summary>
    int ISandbox.LintPlugin(string name, ITree parameter)
    {
        try
        {
            sandbox.LintPlugin(name, parameter);
            return 0;
        }
        catch 
        {
            return 1;
        }
    }
}
