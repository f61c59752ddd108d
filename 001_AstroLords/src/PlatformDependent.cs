using UnityEngine;

public class PlatformDependent : MonoBehaviour
{
    public bool disableOnIOS = true;
    public bool disableOnAndroid = true;
    public bool enableInEditor = true;

    public bool disableByDefault;
    public bool disableInUnityPersonal;
    public bool enableByDefault;
    public bool enableOnIOS;
    public bool enableOnAndroid;

    public GameObject _objToControl;

	void Awake()
	{
        if (_objToControl == null)
        {
            _objToControl = gameObject;
        }

        bool disable = false;
        bool enable = false;

        if (!(Application.isEditor && enableInEditor))
        {
#if UNITY_IOS
            if (disableOnIOS)
            {
                _objToControl.SetActive(false);
                disable = true;
            }
            if (enableOnIOS)
            {
                _objToControl.SetActive(true);
                enable = true;
            }
#elif UNITY_ANDROID
            if (disableOnAndroid)
            {
                _objToControl.SetActive(false);
                disable = true;
            }
            if (enableOnAndroid)
            {
                _objToControl.SetActive(true);
                enable = true;
            }
#endif
        }

        // On a non-Pro license the object is hidden, and the enable-by-default step below is
        // skipped.
        if (disableInUnityPersonal && !Application.HasProLicense())
        {
            _objToControl.SetActive(false);
            disable = true;
        }

        if (!disable && enableByDefault)
        {
            _objToControl.SetActive(true);
        }

        // Runs after the enable step, so disableByDefault wins when both flags are set.
        if (!enable && disableByDefault)
        {
            _objToControl.SetActive(false);
        }
    }
}
