using KubeOps.BatchEngine.Data;

namespace KubeOps.BatchEngine.Observable;

/// <summary>
/// Hands a batch file's data to every subscribed observer; each observer acts only on the
/// apiversion it knows.
/// </summary>
public abstract class Observable<T> where T : BatchData
{
    private readonly List<IObserver<T>> observers = new();

    public void Subscribe(IObserver<T> observer)
    {
        observers.Add(observer);
    }

    /// <returns>whether an observer handled the data, i.e. called its Finish</returns>
    public bool Start(T data)
    {
        foreach (var observer in observers)
        {
            observer.OnNext(data);
        }
        return data.Finished;
    }
}

public class Build : Observable<BuildData>;

public class Lint : Observable<LintData>;

public class Run : Observable<RunData>;
