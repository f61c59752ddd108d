/*
 * A scene-persistent singleton that drives the game's per-frame work and provides scheduling
 * helpers. Awake keeps the first instance across scene loads and destroys any later copy. Update
 * runs, in a fixed order: the network, queued main-thread actions, settings and DLC, then game
 * controllers, but only while logged in. After those come input, globals, loggers, the debug
 * gesture, resolution tracking and login. Static helpers queue work for the main thread, defer it
 * by a frame or a delay, or reposition tables. A pause handler requests a full sync after a long
 * time in the background.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using AstroLords.Base;
using AstroLords.Datatypes;
using AstroLords.Domain.Diplomacy;
using AstroLords.Player;
using AstroLords.Quests;
using AstroLords.Tutorial;
using AutomatedTesting;
using Assets.Scripts.App;
using Assets.Scripts.Base;

using Assets.Scripts.Base.Buildings;
using Assets.Scripts.Base.Cache;
using Assets.Scripts.Base.Logic;

using Assets.Scripts.Base.Science;
using Med;
using Purchasing;
using UnityEngine;
using Panel = Assets.Scripts.Base.Buildings.Panel;
using Timer = System.Timers.Timer;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Base.Ships;

public class MonoBehaviourInstance : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake. Every helper that starts a coroutine needs it and drops its action
    /// while it is null.
    /// </summary>
    public static MonoBehaviourInstance Instance { get; private set; }

    public const float SmallDelay = 0.03f;

    private int _prevWidth;
    private int _prevHeight;

    private bool _prevPressed;
    private Vector2 _startPos;

    private static bool _executingInMainThread;
    private static List<Action> _actionsToExecuteInMainThread = new List<Action>();
    private static readonly object _actionsToExecuteInMainThreadLock = new object();

    private DateTime timeOnStart;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            // A copy destroys its own GameObject and returns before the Init calls, so those run
            // only once.
            Destroy(gameObject);
            return;
        }
        AdvisorNotificationController.Init();
        HungryGeneralsOnArenaAlert.Init();
    }

    private void Update()
    {
        // The network updates before the queue is drained, so actions queued during that update
        // run in the same frame.
        ALNetwork.Update();

        UpdateExecuteInMainThread();
        SettingsController.Update();

        if(DLC.Instance != null)
            DLC.Instance.Update();

        // The game controllers update only while logged in.
        if (BaseModel.LoggedIn)
        {
            PlayerController.Update();
            ArenaController.Update();
            MissionBattleAtSameBalancerController.Update();
            TutorialController.Update();
            BaseModel.Update();

            ProfileController2.Update();
        }

        AstroInput.Update();

        AppGlobalVariables.Update();

        ProblemLoggerController.Update();
        NetworkDelayStatisticsLogger.Update();

        UpdateDebugGesture();
        UpdateResolutionHack();
        LoginController.Update();
    }

    private void UpdateResolutionHack()
    {
        // The resolution is re-applied only when the screen size changes. The new size is recorded
        // first, so it is not applied again on the next frame.
        if (_prevWidth != Screen.width || _prevHeight != Screen.height)
        {
            SetCurrResolution();
        }
    }

    public void SetCurrResolution()
    {
        _prevWidth = Screen.width;
        _prevHeight = Screen.height;
        Screen.SetResolution(Screen.width, Screen.height, Screen.fullScreen);
    }

    void OnDebugGesture() {}

    private void LogFreeMemory()
    {
        // GetTotalMemory(true) forces a garbage collection before measuring; both values are
        // printed in megabytes.
        Debug.Log (string.Format ("allocated memory = {0}/{1} Mb", GC.GetTotalMemory (true) / 1024 / 1024, SystemInfo.systemMemorySize));
    }

    private void UpdateDebugGesture()
    {
        // A touch or a held left mouse button both count as pressed. The start position is taken
        // on the press edge and the end position on the release edge.
        bool pressed = (AstroInput.touchCount > 0) || (AstroInput.GetMouseButton(0));
        if (pressed && !_prevPressed)
        {
            if (AstroInput.touchCount > 0)
                _startPos = AstroInput.GetTouch(0).position;
            else
                _startPos = AstroInput.mousePosition;
        }

        if (!pressed && _prevPressed)
        {
            Vector2 endPos;
            // On release the touch may already be gone, and then the mouse position is used.
            if (AstroInput.touchCount > 0)
                endPos = AstroInput.GetTouch(0).position;
            else
                endPos = AstroInput.mousePosition;
            // The gesture needs a drag longer than 90% of the screen height: more than 972 px on a
            // 1080-pixel-high screen.
            if (Vector2.Distance(_startPos, endPos) > Screen.height * 0.9f)
            {
                OnDebugGesture();
            }
        }
        _prevPressed = pressed;
    }
    #region Util

    /// <summary>
    /// The action runs in queue order during the next Update. Null entries are skipped. Network
    /// threads call this, so the queue is only touched under its lock.
    /// </summary>
    public static void ExecuteInMainThread(Action action)
    {
        lock (_actionsToExecuteInMainThreadLock)
            _actionsToExecuteInMainThread.Add(action);
    }

    private static void UpdateExecuteInMainThread()
    {
        _executingInMainThread = true;

        // Count is re-read on every pass, so actions queued by a running action also run in this
        // pass, before Clear; the count is read and the queue cleared under the lock.
        for (int i = 0; ; ++i)
        {
            Action action;
            lock (_actionsToExecuteInMainThreadLock)
            {
                if (i >= _actionsToExecuteInMainThread.Count)
                {
                    _actionsToExecuteInMainThread.Clear();
                    break;
                }
                action = _actionsToExecuteInMainThread[i];
            }
            if (action != null)
                action();
        }

        _executingInMainThread = false;
    }

    /// <summary>
    /// When called before rendering, the action runs after rendering of the current frame, since
    /// the coroutine resumes at WaitForEndOfFrame.
    /// </summary>
    public static void ExecuteAtNextFrame(Action action)
    {
        if (Instance == null)
        {
            return;
        }
        Instance.StartCoroutine(WaitingOneFrameAndExecute(action));
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so the delay stretches with Time.timeScale.
    /// </summary>
    public static void ExecuteAfterDelay(float delay, Action action)
    {
        if (Instance == null)
        {
            return;
        }
        Instance.StartCoroutine(WaitingSecondsAndExecute(delay, action));
    }

    private static IEnumerator WaitingOneFrameAndExecute(Action action)
    {
        yield return new WaitForEndOfFrame();
        if (action != null)
            action();
    }

    private static IEnumerator WaitingSecondsAndExecute(float delay, Action action)
    {
        yield return new WaitForSeconds(delay);
        if (action != null)
            action();
    }

    #endregion
    private void OnApplicationPause(bool pauseStatus)
    {
        ApplicationIsPaused = pauseStatus;
        if (pauseStatus)
        {
            //запомнить время, когда игра ушла в паузу
            timeOnStart = DateTime.Now;
        }
        else
        {
            // Measured with the local clock from the moment pause began.
            TimeSpan timeInBackground = DateTime.Now - timeOnStart;
            Debug.Log("timeInBackground = " + timeInBackground.TotalSeconds);
            if (BaseModel.LoggedIn)
            {
                // Only a logged-in session that was away longer than the configured number of
                // seconds shows the waiting popup and requests a full sync.
                if (timeInBackground.TotalSeconds > ConfigGeneralVisualization.Instance.secondWithoutSynch)
                {
                    WaitingTimerPopup.Show();
                    SyncCommand.SendUpdateEverything();
                }
            }
        }
    }

    public static bool ApplicationIsPaused { get; private set; }

    public static void DebugPause()
    {
    }

    #region Util

    public static void RepositionAfterSmallDelay(IRepositionable table)
    {
        // SmallDelay is 0.03 s, so this waits 0.03 s and the double variant waits 0.06 s.
        RepositionAfterDelay(table, SmallDelay);
    }

    public static void RepositionAfterDoubleSmallDelay(IRepositionable table)
    {
        RepositionAfterDelay(table, SmallDelay * 2.0F);
    }

    public static void RepositionAfterDelay(IRepositionable table, float delay)
    {
        if (table == null)
        {
            return;
        }
        // The table is repositioned at once. On mobile UI it is repositioned again after the
        // delay.
        table.RepositionNow();

        if (AppGlobalVariables.MobileUI)
        {
            ExecuteAfterDelay(delay, () =>
            {
                table.RepositionNow();
            });
        }
    }

    #endregion
}
