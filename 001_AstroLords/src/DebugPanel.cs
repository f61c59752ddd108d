using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Debug panel switches named by the replay code; the value is the switch number.
/// </summary>
public enum eDebugSwitches
{
    ReplayToTimer1 = 5,
    ReplayToTimer2 = 6
}

/// <summary>
/// The developers' panel: numbered switches that the game's code tests, a few debug overrides,
/// an account clearing button, and the small field helpers that the editors' OnGUI code uses.
/// It shows only while IsActive.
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

    private void OnGUI()
    {
        if (!IsActive)
            return;

        _scrollPosition = GUILayout.BeginScrollView(_scrollPosition);
        for (int i = 0; i < SwitchesCount; i++)
            _switches[i] = GUILayout.Toggle(_switches[i], "Switch " + i);
        DebugFailToShowRobberyMissionCaptains = GUILayout.Toggle(DebugFailToShowRobberyMissionCaptains, "Fail to show robbery mission captains");
        if (GUILayout.Button("Clear account") && OnClearAccount != null)
            OnClearAccount();
        if (GUILayout.Button("Close"))
            IsActive = false;
        GUILayout.EndScrollView();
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
