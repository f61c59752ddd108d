/*
 * Runs child actions in parallel: every child is started before any is waited on, and then the
 * routine yields on each in array order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DLCSpawnAction : DLCCompositionAction
{
    public DLCSpawnAction(DLCAction[] actions) : base(actions)
    {
    }

    protected override IEnumerator ExecutingAction()
    {
        Debug.Log("DLCSpawnAction: start executing.");
        var runningAsyncOperations = new List<DLCAction>();

        if (_actions != null)
        {
            foreach (DLCAction asyncOperation in _actions)
            {
                Debug.Log("DLCSpawnAction: run asyncOperation " + asyncOperation);
                asyncOperation.Run();
                runningAsyncOperations.Add(asyncOperation);
            }
        }

        // Because waiting follows list order, a child that finishes early is counted only after
        // every earlier child has been reached, so the progress count can lag.
        foreach (var asyncOperation in runningAsyncOperations)
        {
            yield return asyncOperation;
            Debug.Log("DLCSpawnAction: finished running asyncOperation " + asyncOperation);
            UpdateNumOfActionsCompleted();
        }
        _isFinished = true;
        Debug.Log("DLCSpawnAction: end executing.");
    }
}
