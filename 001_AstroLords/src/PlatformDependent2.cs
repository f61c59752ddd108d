/*
 * Decides once in Awake whether to enable the controlled object. It starts from enabledByDefault
 * and lets enabledInStandalone override it when defined. A NotDefined result leaves the object
 * untouched, and subclasses can change what enabling means by overriding SetSetting.
 */
using UnityEngine;

public class PlatformDependent2 : MonoBehaviour
{
    /// <summary>
    /// NotDefined means no preference, so the setting is skipped rather than forced to false.
    /// </summary>
    public enum ExtendedBoolean
    {
        NotDefined,
        True,
        False
    }

    public ExtendedBoolean enabledByDefault = ExtendedBoolean.NotDefined;
    public ExtendedBoolean enabledOnIOS = ExtendedBoolean.NotDefined;
    public ExtendedBoolean enabledOnAndroid = ExtendedBoolean.NotDefined;
    public ExtendedBoolean enabledInStandalone = ExtendedBoolean.NotDefined;
    public ExtendedBoolean enabledInWeb = ExtendedBoolean.NotDefined;
    public ExtendedBoolean enabledInEditor = ExtendedBoolean.NotDefined;

    public GameObject _objToControl;

    void Awake()
    {
        var platformEnable = enabledByDefault;

        if (enabledInStandalone != ExtendedBoolean.NotDefined)
        {
            platformEnable = enabledInStandalone;
        }

        if (platformEnable == ExtendedBoolean.NotDefined)
        {
            return;
        }

        SetSetting(platformEnable == ExtendedBoolean.True);
    }

    /// <summary>
    /// The base behavior toggles _objToControl, which must be assigned because this class has no
    /// fallback to its own GameObject.
    /// </summary>
    protected virtual void SetSetting(bool enabled)
    {
        _objToControl.SetActive(enabled);
    }
}
