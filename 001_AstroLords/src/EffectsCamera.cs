/*
 * Exposes switches for a separate effects camera object and its blur, sun shaft and bloom
 * components. The public enabled property hides the component's own flag and activates or
 * deactivates that whole camera object. Awake and Start both apply _isEnabledOnStart, so the
 * camera begins inactive even if another object's Awake turned it on before Start ran.
 */
using UnityEngine;

public sealed class EffectsCamera : MonoBehaviour
{
    [SerializeField]
    private GameObject _effectCameraGameObject;

    [SerializeField]
    private BlurEffect _blur;

    [SerializeField]
    private SunShafts _sunShafts;

    [SerializeField]
    private BloomAndLensFlares _bloomAndLensFlares;

    [SerializeField]
    private MonoBehaviour _glowOutline;

    private bool _isEnabledOnStart = false;

    public bool sunShafts
    {
        get
        {
            return _sunShafts.enabled;
        }
        set
        {
            _sunShafts.enabled = value;
        }
    }

    public bool bloomAndLensFlares
    {
        get
        {
            return _bloomAndLensFlares.enabled;
        }
        set
        {
            _bloomAndLensFlares.enabled = value;
        }
    }

    public bool blur
    {
        get
        {
            return _blur.enabled;
        }
        set
        {
            _blur.enabled = value;
        }
    }

    public bool enabled
    {
        get
        {
            return _effectCameraGameObject.activeSelf;
        }

        set
        {
            _effectCameraGameObject.SetActive(value);
        }
    }

    void Awake()
    {
        _effectCameraGameObject.SetActive(_isEnabledOnStart);
    }

    void Start()
    {
        _effectCameraGameObject.SetActive(_isEnabledOnStart);
    }
}
