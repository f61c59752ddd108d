/*
 * Wraps a Unity AsyncOperation as a DLCAction. Each frame it turns the operation's 0–1 progress
 * into a count out of the estimated total, and it marks the action finished once the operation is
 * done.
 */
using System.Collections;
using UnityEngine;

public class DLCAsyncOperationAction : DLCAction
{
    private readonly AsyncOperation _asyncOperation;

    public DLCAsyncOperationAction(AsyncOperation asyncOperation, int estimatedTotalNumOfActions)
    {
        _asyncOperation = asyncOperation;
        TotalNumOfActions = estimatedTotalNumOfActions;
    }

    protected override IEnumerator ExecutingAction()
    {
        while (!_asyncOperation.isDone)
        {
            // For example, progress 0.3 with a total of 10 gives 3; once isDone, the count is
            // forced to the full total.
            ActionsCompleted = Mathf.RoundToInt(_asyncOperation.progress*TotalNumOfActions);
            yield return null;
        }
        ActionsCompleted = TotalNumOfActions;
        _isFinished = true;
    }
}
