/*
 * Gives plugins their access to the engine. Plugin runs, lints and variables go to the Manager.
 * The sandbox also creates new FIO files and returns the logger it was built with.
 */
using KubeOps.Commons.Fio;
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Interface.Logging;

namespace KubeOps.BatchEngine.Taskrunner;

public class Sandbox
{
    private readonly Manager manager;
    private ILogging log;

    public Sandbox(Manager manager, ILogging log)
    {
        this.manager = manager;
        this.log = log;
    }

    public T RunPlugin<T>(string name, ITree parameter)
    {
       return manager.RunPlugin<T>(name, parameter);
    }

    public void LintPlugin(string name, ITree parameter)
    {
        manager.LintPlugin(name, parameter);
    }


    public void SetVariable(string key, object value)
    {
        // Casting to dynamic makes the Manager's overload be chosen at runtime from the value's
        // actual type.
        manager.SetVariable(key, (dynamic)value);
    }

    public object GetVariable(string key)
    {
        return manager.GetVariable(key);
    }

    public IFile NewFio()
    {
        return new Commons.Fio.File();
    }

    public IFile NewFio(ITree tree)
    {
        // The given tree becomes the new file's tree in place of its default one.
        return new Commons.Fio.File { Tree = tree };
    }

    public ILogging GetLoggingManager()
    {
        return this.log;
    }
}
