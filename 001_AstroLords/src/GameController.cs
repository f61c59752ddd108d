/*
 * A persistent singleton that drives the per-frame updates of the game controllers once the player
 * is logged in, and defers actions until a condition holds. Awake keeps the first instance across
 * scene loads and destroys later copies. Each instance subscribes to the web login response and
 * unsubscribes in OnDestroy. The deferral helper queues actions and runs them at once if its
 * condition is already true; otherwise a coroutine on MonoBehaviourInstance polls the condition at
 * the end of each frame. Two shared waiters cover popup readiness and being outside battle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Base.Logic;
using Astrolords.Datatypes;
using UnityEngine;
using AstroLords.Fractions;
using AstroLords.Generals;
using AstroLords.OortCloud;
using AstroLords.Premium;
using AstroLords.Quests;
using AstroLords.Science;
using AstroLords.Shop;

public class GameController : MonoBehaviour
{
    public static GameController Instance { get; private set; }

    /// <summary>
    /// True once popups are initialized outside a scene transition and no loading scene is pending.
    /// </summary>
    private WaitingConditionAndCallAction _popupsInitedWaiter = new WaitingConditionAndCallAction(
        () => (PopUpController.Instance.PopupsInitedNotBetweenScene && string.IsNullOrEmpty(LoadingSceneController.Instance.LoadingSceneName)));

    /// <summary>
    /// True outside the fight scene, or inside it while the battle has not been entered.
    /// </summary>
    private WaitingConditionAndCallAction _notBattleWaiter = new WaitingConditionAndCallAction(
        () => Scene.CurrentSceneName != "fight" || !BattleClient.BattleEntered);
    
    void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            BaseClient.DontDestroyOnLoad(gameObject);        
        }

        // Also runs on a copy that is being destroyed; its OnDestroy removes the handler again.
        NetworkCommandsProcessor.Instance.OnLoginWiaWeb += this.OnLoginWiaWebResponse;
    }

    void OnDestroy()
    {
        NetworkCommandsProcessor.Instance.OnLoginWiaWeb -= this.OnLoginWiaWebResponse;
    }

    private void OnLoginWiaWebResponse(CommandData data)
    {
        bool isLoginSuccessful = NetworkCommandsProcessor.GetSuccess(data);

        if (!isLoginSuccessful)
        {
            Debug.Log("OnLoginWiaWeb failed");
        }
    }
    
    void Start()
    {
    }

    void Update()
    {
        // The debug freeze switch or a missing login skips every controller update for that frame.
        if (DebugPanel.GetSwitchEnabled(DebugPanel.DebugSwitchEnum.FreezeGame))
            return;

        if (!BaseModel.LoggedIn)
            return;

        // Only some controllers are null-checked; the others are called unconditionally, in this
        // fixed order.
        if (PremiumServicesController.Instance != null)
        {
            PremiumServicesController.Instance.Update();
        }
        QuestsController.Instance.Update();
        GeneralController.Update();
        OortController2.Update();
        ScienceController2.Update();
        BuildingStateVisualizationController.UpdateDebug();
        BuildingStateVisualizationView.Instance.Update();
        if (ShopController2.Instance != null) 
        {
            ShopController2.Instance.Update();
        }
        PlayerShortInfoManager.Update();
        MissionController.Update();
        FractionController.Update();
        QuestNotificationsManager.Update();
        CaptainsPanel.ShowHireFirstGeneralPopupIfNeeded();
        
        if (AdvisorNotificationController.Instance != null)
        {
            AdvisorNotificationController.Instance.Update();
        }
    }
    
    public void WaitForPopupsInitedAndCall(Action method)
    {
        _popupsInitedWaiter.Enqueue(method);
    }

    public void WaitForNotBattleAndCall(Action method)
    {
        _notBattleWaiter.Enqueue(method);
    }
    
    public static void ExecuteAfterConditionSatisfied(Func<bool> condition, Action action)
    {
        // If the condition is false, the coroutine started by Enqueue keeps this waiter referenced
        // until the action runs.
        WaitingConditionAndCallAction wait = new WaitingConditionAndCallAction(condition);
        wait.Enqueue(action);
    }
    
    class WaitingConditionAndCallAction
    {
        private Func<bool> _condition;
        private List<Action> _actions = new List<Action>();

        public WaitingConditionAndCallAction(Func<bool> condition)
        {
            _condition = condition;
        }

        /// <summary>
        /// Several Enqueue calls made while the condition is false each start a coroutine. The
        /// first coroutine to see the condition true runs every queued action, and later ones run
        /// only what has been queued since, often nothing.
        /// </summary>
        public void Enqueue(Action action)
        {
            _actions.Add(action);

            if (_condition())
            {                
                CallMethods();                
            }            
            else
            {
                MonoBehaviourInstance.Instance.StartCoroutine(WaitingForConditionAndCallAction());
            }            
        }

        IEnumerator WaitingForConditionAndCallAction()
        {            
            // Checks once per frame, after rendering; the loop never ends if the condition stays
            // false.
            while (!_condition())
            {
                yield return new WaitForEndOfFrame();
            }

            CallMethods();            
        }

        private void CallMethods()
        {
            // Cleared before running so each action runs only once.
            List<Action> actions = new List<Action>(_actions);
            _actions.Clear();

            foreach (Action msg in actions)
            {
                if (msg != null)
                {
                    msg();
                }
            }
        }
    }
}
