/*
 * Gives V1 plugins their view of a Sandbox by forwarding each call to it. Plugin runs discard the
 * result, since the V1 interface returns nothing.
 */
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Interface.Logging;
using KubeOps.Commons.Interface.Plugin.V1;

namespace KubeOps.BatchEngine.Taskrunner;

public class SandboxV1Wrapper : ISandbox
{
    private readonly Sandbox sandbox;

    public SandboxV1Wrapper(Sandbox sandbox)
    {
        this.sandbox = sandbox;
    }

    public object GetVariable(string name)
    {
        return sandbox.GetVariable(name);
    }

    public void SetVariable(string name, object parameter)
    {
        // The dynamic cast keeps overload choice at runtime, as in Sandbox.SetVariable.
        sandbox.SetVariable(name, (dynamic)parameter);
    }

    public void RunPlugin(string name, ITree parameter)
    {
        // Runs with ITree as the result type, then drops the result.
        sandbox.RunPlugin<ITree>(name, parameter);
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
}
