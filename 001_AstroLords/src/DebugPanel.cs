using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.AstroLords.Net;
using Astrolords.Datatypes;
using AstroLords.Player;

/// <summary>
/// Debug panel switches named by the replay code; the value is the switch number.
/// </summary>
public enum eDebugSwitches
{
    ReplayToTimer1 = 5,
    ReplayToTimer2 = 6
}

/// <summary>
/// The developers' panel: the UI-test recorder, numbered switches that the game's code tests, a few
/// debug overrides, the debug commands to the server, and the small field helpers that the editors'
/// OnGUI code uses. It shows only while IsActive; it drives the recorder every frame.
/// </summary>
public class DebugPanel : MonoBehaviour
{
    public enum Switches
    {
        DISABLE_GENERALS = 1,
        DISABLE_CARDS_EXPIRING = 2
    }

    public enum SwitchType
    {
        GameFlow = 3
    }

    public enum DebugSwitchEnum
    {
        FreezeGame = 4
    }

    private const int SwitchesCount = 32;

    private static readonly bool[] _switches = new bool[SwitchesCount];

    public static DebugPanel Instance { get; private set; }

    public static bool IsActive { get; set; }

    /// <summary>
    /// Raised by the panel's button that clears the account, so that cached state can be dropped.
    /// </summary>
    public static event Action OnClearAccount;

    public static bool DebugFailToShowRobberyMissionCaptains;

    /// <summary>
    /// Shows another building's model in place of the power plant (and the rocket plant), None for
    /// no replacement.
    /// </summary>
    public static EntityType PowerPlantReplacingModel = EntityType.None;
    public static int PowerPlantReplacingUpgradeInd;

    private Vector2 _scrollPosition;

    private static int _entityType = (int)EntityType.Credits;
    private static int _quantity;
    private static int _lordIndex;
    private static int _lordLevel = 1;
    private static string _userName = string.Empty;
    private static string _missionId = string.Empty;

    /// <summary>
    /// Makes the panel's object once; active tells whether the panel shows at once.
    /// </summary>
    public static void Init(bool active)
    {
        if (Instance == null)
        {
            var go = new GameObject("DebugPanel");
            Instance = go.AddComponent<DebugPanel>();
            DontDestroyOnLoad(go);
        }
        IsActive = active;
    }

    public static void DestroyDebugPanel()
    {
        if (Instance != null)
        {
            Destroy(Instance.gameObject);
            Instance = null;
        }
        IsActive = false;
    }

    public static bool GetSwitchEnabled(int switchIndex)
    {
        return switchIndex >= 0 && switchIndex < SwitchesCount && _switches[switchIndex];
    }

    public static bool GetSwitchEnabled(eDebugSwitches debugSwitch)
    {
        return GetSwitchEnabled((int)debugSwitch);
    }

    public static bool GetSwitchEnabled(SwitchType switchType)
    {
        return GetSwitchEnabled((int)switchType);
    }

    public static bool GetSwitchEnabled(DebugSwitchEnum debugSwitch)
    {
        return GetSwitchEnabled((int)debugSwitch);
    }

    private void Update()
    {
        UnitTest.UnitTestDebugPanel.Update();
    }

    private void OnDestroy()
    {
        IsActive = false;
    }

    private void OnGUI()
    {
        if (!IsActive)
            return;

        _scrollPosition = GUILayout.BeginScrollView(_scrollPosition);
        UnitTest.UnitTestDebugPanel.OnGUI();
        for (int i = 0; i < SwitchesCount; i++)
            _switches[i] = GUILayout.Toggle(_switches[i], "Switch " + i);
        DebugFailToShowRobberyMissionCaptains = GUILayout.Toggle(DebugFailToShowRobberyMissionCaptains, "Fail to show robbery mission captains");
        if (GUILayout.Button("Clear account"))
        {
            Send(NetworkCommandsProcessor.GetSendEraseUserDataCommand());
            if (OnClearAccount != null)
                OnClearAccount();
        }
        OnGUICommands();
        if (GUILayout.Button("Close"))
            IsActive = false;
        GUILayout.EndScrollView();
    }

    private static void OnGUICommands()
    {
        GUILayout.BeginHorizontal();
        GUILayout.Label("Type");
        NumericTextField(ref _entityType);
        GUILayout.Label("Quantity");
        NumericTextField(ref _quantity);
        if (GUILayout.Button("Set resources"))
            Send(NetworkCommandsProcessor.GetSendSetResourcesCommand((EntityType)_entityType, _quantity));
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("Lord index");
        NumericTextField(ref _lordIndex);
        GUILayout.Label("Level");
        NumericTextField(ref _lordLevel);
        if (GUILayout.Button("Set lord level"))
            Send(NetworkCommandsProcessor.GetSetFakeLordLevelCommand(PlayerModel.CurrPlayer.GetGeneralByInd(_lordIndex).Id, _lordLevel));
        GUILayout.EndHorizontal();

        if (GUILayout.Button("Complete all constructions"))
            Send(NetworkCommandsProcessor.GetSendComepleteAllConstructionsCommand());
        if (GUILayout.Button("Set new base"))
            Send(NetworkCommandsProcessor.GetSendSetNewBaseCommand());
        if (GUILayout.Button("Set fake data"))
            Send(NetworkCommandsProcessor.GetSendSetFakeDataCommand());
        if (GUILayout.Button("Set fake data for publishers"))
            Send(NetworkCommandsProcessor.GetSendSetFakeDataForPublishersCommand());
        if (GUILayout.Button("Freeze bots"))
            Send(NetworkCommandsProcessor.GetSendFreezeBotsCommand());
        if (GUILayout.Button("Unfreeze bots"))
            Send(NetworkCommandsProcessor.GetSendUnfreezeBotsCommand());
        if (GUILayout.Button("Daily bonus: add a day"))
            Send(NetworkCommandsProcessor.GetSendDailyBonusAddDaysDebugRequestCommand());

        GUILayout.BeginHorizontal();
        GUILayout.Label("Player name");
        _userName = GUILayout.TextField(_userName);
        GUILayout.Label("Mission id");
        _missionId = GUILayout.TextField(_missionId);
        GUILayout.EndHorizontal();
        if (GUILayout.Button("Remove all interactive missions"))
            Send(NetworkCommandsProcessor.GetRemoveAllInteractiveMissionsFromGamerCommand(_userName));
        if (GUILayout.Button("Remove all standalone missions"))
            Send(NetworkCommandsProcessor.GetRemoveAllStandaloneMissionsFromGamerCommand(_userName));
        if (GUILayout.Button("Remove interactive mission"))
            Send(NetworkCommandsProcessor.GetRemovePointedInteractiveMissionsFromGamerCommand(_userName, _missionId));
        if (GUILayout.Button("Remove standalone mission"))
            Send(NetworkCommandsProcessor.GetRemovePointedStandaloneMissionsFromGamerCommand(_userName, _missionId));
        // These two send the command themselves and hand it to the recorder on their own.
        if (GUILayout.Button("Recount player"))
            NetworkCommandsProcessor.SendRecounPlayer(_userName, _quantity);
        if (GUILayout.Button("Turn off premium"))
            NetworkCommandsProcessor.SendTurnOffPremium(_userName);
    }

    /// <summary>
    /// Sends a debug command, first handing it to the UI-test recorder so that a recording holds it.
    /// </summary>
    public static void Send(CommandData data)
    {
        UnitTest.UnitTestDebugPanel.OnDebugPanelCommandReceived(data);
        NetworkCommandsProcessor.SendToServer(data);
    }

    #region Field helpers

    public static void NumericTextField(ref int value)
    {
        int parsed;
        if (int.TryParse(GUILayout.TextField(value.ToString()), out parsed))
            value = parsed;
    }

    public static void NumericTextField(ref float value)
    {
        float parsed;
        if (float.TryParse(GUILayout.TextField(value.ToString()), out parsed))
            value = parsed;
    }

    public static void Vector2InputField(ref Vector2 value)
    {
        GUILayout.BeginHorizontal();
        NumericTextField(ref value.x);
        NumericTextField(ref value.y);
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// A toolbar broken into rows of perRow buttons; gives the index selected over all rows.
    /// </summary>
    public static int ToolbarMultiline(int selected, string[] texts, int perRow)
    {
        int result = selected;
        for (int start = 0; start < texts.Length; start += perRow)
        {
            int count = Math.Min(perRow, texts.Length - start);
            var row = new string[count];
            Array.Copy(texts, start, row, 0, count);
            int rowSelected = selected >= start && selected < start + count ? selected - start : -1;
            int newSelected = GUILayout.Toolbar(rowSelected, row);
            if (newSelected != rowSelected && newSelected >= 0)
                result = start + newSelected;
        }
        return result;
    }

    #endregion

    #region Drawing

    private const int CircleSegments = 32;

    /// <summary>
    /// Draws a circle in the x-y plane for the given seconds (0: this frame).
    /// </summary>
    public static void DrawCircle(Vector3 center, float radius, Color color, float duration = 0f)
    {
        DrawArc(center, radius, 0f, 2f * Mathf.PI, color, duration);
    }

    /// <summary>
    /// Draws the half of a circle that lies towards forward.
    /// </summary>
    public static void DrawHalfCircle(Vector2 center, float radius, Vector2 forward, Color color, float duration)
    {
        float forwardAngle = Mathf.Atan2(forward.y, forward.x);
        DrawArc(center, radius, forwardAngle - Mathf.PI * 0.5f, Mathf.PI, color, duration);
    }

    private static void DrawArc(Vector3 center, float radius, float startAngle, float angle, Color color, float duration)
    {
        Vector3 prev = center + new Vector3(Mathf.Cos(startAngle), Mathf.Sin(startAngle), 0f) * radius;
        for (int i = 1; i <= CircleSegments; i++)
        {
            float a = startAngle + angle * i / CircleSegments;
            Vector3 next = center + new Vector3(Mathf.Cos(a), Mathf.Sin(a), 0f) * radius;
            Debug.DrawLine(prev, next, color, duration);
            prev = next;
        }
    }

    #endregion
}
