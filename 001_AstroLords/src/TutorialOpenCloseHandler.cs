/*
 * Gives one-shot callbacks tied to this object's enable and disable. Actions added through
 * SubscribeOnOpen run on the next OnEnable and those added through SubscribeOnClose on the next
 * OnDisable, after which each is removed from its event, so an action subscribed once runs once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Obsolete]
public class TutorialOpenCloseHandler : MonoBehaviour
{
    private List<Action> _openActions;
    private List<Action> _closeActions;

    public bool IsOpened;


    private event Action OnOpened;
    private event Action OnClosed;

    /// <summary>
    /// IsOpened is set before firing so callbacks see the new state; InitLists here also makes sure
    /// the lists exist before OnDisable iterates them.
    /// </summary>
    void OnEnable()
    {
        IsOpened = true;
        InitLists();
        if (OnOpened != null) OnOpened();
        UnsubscribeOnOpen();
    }

    private void InitLists()
    {
        if (_closeActions == null)
        {
            _closeActions = new List<Action>();
        }

        if (_openActions == null)
        {
            _openActions = new List<Action>();
        }
    }

    void OnDisable()
    {
        IsOpened = false;
        if (OnClosed != null) OnClosed();
        UnsubscribeOnClose();
    }

    public void SubscribeOnOpen(Action action)
    {
        InitLists();
        _openActions.Add(action);
        OnOpened += action;
    }

    public void SubscribeOnClose(Action action)
    {
        InitLists();
        _closeActions.Add(action);
        OnClosed += action;
    }

    /// <summary>
    /// Removes each recorded action from the event; the lists themselves keep their entries.
    /// </summary>
    public void UnsubscribeOnOpen()
    {
        foreach (var action in _openActions)
        {
            OnOpened -= action;
        }
    }

    public void UnsubscribeOnClose()
    {
        foreach (var action in _closeActions)
        {
            OnClosed -= action;
        }
    }
}
