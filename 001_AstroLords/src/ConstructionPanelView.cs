/*
 * Keeps the construction panel slots in step with the shown base. It observes
 * BaseView2.ShownBaseChanges and the shown base's construction line. On either notification,
 * UpdateView asks every construction and queue slot to rebind and repositions the layout. It shows
 * the stretched background only while something is being built or queued.
 */
using System;
using System.Collections.Generic;
using AstroLords.Base;
using AstroLords.Observers;
using AstroLords.Player;
using Assets.Scripts.Common;

public class ConstructionPanelView : UnityEngine.MonoBehaviour, IObserver
{
    [UnityEngine.SerializeField]
    private List<Base.GUI.BuildingInConstructionPanel> _constructionPlaceholders;

    [UnityEngine.SerializeField]
    private List<Base.GUI.BuildingInConstructionPanel> _queuePlaceholders;

    [UnityEngine.SerializeField]
    private UITable _table;

    [UnityEngine.SerializeField]
    private UIGrid _grid;

    [UnityEngine.SerializeField]
    private StretchByContent _stretchedBack;

    /// <summary>
    /// Construction line currently observed, with the player name and base id it belongs to; an
    /// empty name or an id of -1 means none is observed.
    /// </summary>
    private IReadonlyConstructionLine _observedConsttructionLine;

    private string _observedPlayerName = string.Empty;
    private long _observedBaseId = -1;

    private void OnEnable()
    {
        if (BaseView2.ShownBase != null)
        {
            UpdateView();
        }

        BaseView2.ShownBaseChanges.AddObserver(this);
        // Starting a scene change runs OnDisable, which removes this handler again.
        Scene.OnSceneChangingStarted += OnDisable;
    }

    private void OnDisable()
    {
        Scene.OnSceneChangingStarted -= OnDisable;

        BaseView2.ShownBaseChanges.RemoveObserver(this);
        RemoveBaseObserver();
    }

    /// <summary>
    /// Called by both observed sources; either one refreshes the whole view.
    /// </summary>
    public void UpdateData(IObservable data)
    {
        UpdateView();
    }

    public void UpdateView()
    {
        // Subscribes to the current line first, so later changes to it also reach this view.
        this.AddBaseObserver();
        foreach (Base.GUI.BuildingInConstructionPanel panel in this._constructionPlaceholders)
        {
            panel.UpdateData();
        }
        foreach (Base.GUI.BuildingInConstructionPanel panel in this._queuePlaceholders)
        {
            panel.UpdateData();
        }

        if (_table != null)
        {
            MonoBehaviourInstance.RepositionAfterSmallDelay(_table);
        }
        if (_grid != null)
        {
            MonoBehaviourInstance.RepositionAfterSmallDelay(_grid);
        }
        if (_stretchedBack != null)
        {
            if (BaseView2.ShownBase.ConstructionLine.BuildingsInLineCount + BaseView2.ShownBase.ConstructionLine.BuildingsInQueueCount > 0)
            {
                _stretchedBack.gameObject.SetActive(true);
                _stretchedBack.StartStretching();
            }
            else
            {
                _stretchedBack.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Resubscribes only when the shown player or base differs from the observed pair, so repeated
    /// updates do not add duplicate observers on the same line.
    /// </summary>
    private void AddBaseObserver()
    {
        if (_observedPlayerName == BaseView2.ShownPlayer.Name && _observedBaseId == BaseView2.ShownBaseId)
        {
            return;
        }
        RemoveBaseObserver();

        _observedPlayerName = BaseView2.ShownPlayer.Name;
        _observedBaseId = BaseView2.ShownBaseId;

        _observedConsttructionLine = PlayerModel.GetPlayer(_observedPlayerName).GetBaseModel(_observedBaseId).ConstructionLine;
        _observedConsttructionLine.AddObserver(this);
    }

    /// <summary>
    /// Does nothing when no line is observed.
    /// </summary>
    private void RemoveBaseObserver()
    {
        if(string.IsNullOrEmpty(_observedPlayerName) || _observedBaseId == -1)
        {
            return;
        }

        _observedConsttructionLine.RemoveObserver(this);

        _observedPlayerName = string.Empty;
        _observedBaseId = -1;
        _observedConsttructionLine = null;
    }
}
