// Stand-in for the game's Job (a coroutine run on JobManager that can be paused and killed).
using System.Collections;

public class Job
{
    private readonly IEnumerator _coroutine;
    private bool _running;
    private bool _paused;
    private bool _completed;

    public Job(IEnumerator coroutine)
    {
        _coroutine = coroutine;
        _running = true;
        JobManager.Instance.StartCoroutine(Run());
    }

    public static Job Make(IEnumerator coroutine)
    {
        return new Job(coroutine);
    }

    // True once the job has ended or been killed.
    public bool Completed
    {
        get { return _completed; }
    }

    public bool Paused
    {
        get { return _paused; }
    }

    // Stops the job; nothing more of it runs, even when it is waiting.
    public void Kill()
    {
        _running = false;
        _completed = true;
    }

    public void Pause()
    {
        _paused = true;
    }

    public void Unpause()
    {
        _paused = false;
    }

    private IEnumerator Run()
    {
        try
        {
            while (_running)
            {
                if (_paused)
                {
                    yield return null;
                    continue;
                }
                if (!_coroutine.MoveNext())
                {
                    break;
                }
                // After a wait ends, the loop checks _running again before going on.
                yield return _coroutine.Current;
            }
        }
        finally
        {
            _running = false;
            _completed = true;
        }
    }
}
