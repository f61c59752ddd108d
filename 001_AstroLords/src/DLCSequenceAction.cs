/*
 * Runs child actions one after another: each is started, yielded on, and counted before the next
 * starts, and a null array finishes at once.
 */
using System.Collections;

public class DLCSequenceAction : DLCCompositionAction
{
    public DLCSequenceAction(DLCAction[] actions) : base(actions)
    {
    }

    protected override IEnumerator ExecutingAction()
    {
        if (_actions != null)
        {
            foreach (DLCAction asyncOperation in _actions)
            {
                asyncOperation.Run();
                yield return asyncOperation;
                UpdateNumOfActionsCompleted();
            }
        }
        _isFinished = true;
    }
}
