/*
 * Waiting indicator with a blackout. ShowWaiting activates this object, the optional blackout and
 * a dots child, which is instantiated from the prefab on first use and reactivated afterwards.
 * Hide deactivates the dots and the object itself. The two-argument Hide overload lets it serve as
 * a command response callback.
 */
using UnityEngine;

public class WaitingArrowWithBlackout : MonoBehaviour
{
    [SerializeField]
    private UISprite _blackout;
    [SerializeField]
    GameObject _dotsPrefab;
    GameObject _dotsGameObject;
    [SerializeField]
    GameObject _objectToHandle;
    [SerializeField]
    UIWidget _parentWidget;
    [SerializeField]
    UIPanel _panel;
    [SerializeField]
    Vector3 _dotsScale = Vector3.one;

    private void Update()
    {
    }

    public void ShowWaiting()
    {
        if (_dotsGameObject != null)
        {
            _dotsGameObject.SetActive(true);
        }
        else if (_dotsPrefab != null)
        {
            _dotsGameObject = NGUITools.AddChild(gameObject, _dotsPrefab, false);
            _dotsGameObject.transform.localScale = _dotsScale;
        }

        if (_blackout != null) _blackout.gameObject.SetActive(true);

        gameObject.SetActive(true);
    }

    public void Hide() {
        if (_dotsGameObject != null) {
            _dotsGameObject.SetActive(false);
        }

        // Unity's overloaded null check makes Hide do nothing further on a destroyed component.
        if (this != null && gameObject != null) {
            gameObject.SetActive(false);
        }
    }

    public void Hide(Astrolords.Datatypes.CommandData responseData, Astrolords.Datatypes.CommandData requestData) {
        Hide();
    }

    public bool IsShown { get { return gameObject.activeSelf; } }

    /// <summary>
    /// Once the parent widget's center leaves the panel's visible area, the handled object is
    /// switched off; nothing here switches it back on.
    /// </summary>
    public void LateUpdate()
    {
        if (_parentWidget == null || _panel == null) return;
        if (_objectToHandle != null && !_panel.IsVisibleByCenter(_parentWidget))
        {
            if (_objectToHandle.activeSelf)
                _objectToHandle.SetActive(false);
        }
    }
}
