/*
 * Wraps one coroutine as a single-step DLCAction that runs on DLC.Instance and counts as done when
 * the routine ends.
 */
using System.Collections;
using UnityEngine;

public class DLCSingleAction : DLCAction
{
    private readonly IEnumerator _routine;

    public DLCSingleAction(IEnumerator routine)
    {
        _routine = routine;
        TotalNumOfActions = 1;
    }

    protected override IEnumerator ExecutingAction()
    {
        Debug.Log("Executing action: " + _routine);
        yield return DLC.Instance.StartCoroutine(_routine);
        ActionsCompleted = 1;
        _isFinished = true;
    }
}
