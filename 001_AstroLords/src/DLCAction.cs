using System.Collections;

/// <summary>
/// One step of content loading. Run starts it on the DLC object; a coroutine that yields the action
/// waits until it has finished. TotalNumOfActions and ActionsCompleted give its progress.
/// </summary>
public abstract class DLCAction : IEnumerator
{
    protected bool _isFinished;

    public int TotalNumOfActions { get; protected set; }
    public int ActionsCompleted { get; protected set; }

    public void Run()
    {
        DLC.Instance.StartCoroutine(ExecutingAction());
    }

    protected abstract IEnumerator ExecutingAction();

    // A coroutine yielding this action goes on waiting a frame at a time until it has finished.
    bool IEnumerator.MoveNext()
    {
        return !_isFinished;
    }

    object IEnumerator.Current
    {
        get { return null; }
    }

    void IEnumerator.Reset()
    {
    }
}
