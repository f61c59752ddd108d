using System;
using UnityEngine;
using AstroLords.Player;


/// <summary>
/// This script will be attached to all GUI panels that can be moved with mouse or finger touch.
/// </summary>
public class DraggableInterface : MonoBehaviour
{
    [SerializeField]
    string _playerPrefsKey;
	bool _draggingEnabled = false;
    /// <summary>
    /// Interface can be dragged only with finger\mouse hold on collider
    /// </summary>
    [SerializeField]
    Collider _draggingCollider;

    /// <summary>
    /// this vector will shift targetable object during the drag action 
    /// on all next positions (while iteface is dragging)
    /// </summary>
    [SerializeField]
    Vector3 _onDragShift;

    bool _isDragging = false;
    bool _prevPressed = false;

    [SerializeField]
    float _size = 50.0f;

    public float Size { get { return _size; } }

	public bool DraggingEnabled { 
		get { return _draggingEnabled; }
		set { _draggingEnabled = value;}
	}

    /// <summary>
    /// Initialization function.
    /// On default - it will have position that is stored in scene in the editor.
    /// Otherwise, it will have the position where it was last dragged to.
    /// This script uses PlayerPrefs to store the lastly changed position for the current player.
    /// </summary>
    /// <param name="defaultOrSavedPositions">
    /// If true - the panel will have the position that it has in the scene in the editor.
    /// If false - it will have the position that it was left with the last time.
    /// </param>
    /// <param name="playerPrefsKey">
    /// Key to store the position with.
    /// </param>
    public void Init(bool defaultOrSavedPositions, string playerPrefsKey)
    {
        // The key is stored even when the editor position is kept, so OnEnable and SavePosition
        // use it afterwards.
        _playerPrefsKey = playerPrefsKey;
        // Passing true keeps the scene position; false loads the saved one if any exists.
        if(!defaultOrSavedPositions)
        {
            LoadPosition();
        }
    }

    void OnEnable()
    {
        // An empty key means positions are never loaded here; a serialized key loads on every
        // enable.
        if (SavesInPrefs)
        {
            LoadPosition();
        }
    }

    void OnDisable()
    {
    }

	void Update () 
    {
		if (_draggingEnabled)
        {
            UpdateDragging();
        }
	}

    public bool IsDragging { get { return _isDragging;} }

    void UpdateDragging()
    {
        if (_isDragging)
        {
            // Follows the pointer each frame while dragging; the shift is added in screen pixels
            // before conversion to world space.
            Vector3 pos = UICamera.currentCamera.camera.ScreenToWorldPoint(AstroInput.mousePosition + _onDragShift);
            // Keeps the panel's own depth so dragging never changes its z.
            pos.z = transform.position.z;
            transform.position = pos;
        }

        bool pressed = AstroInput.GetMouseButton(0) || AstroInput.touchCount > 0;
        // A drag may start only on the frame the press begins, and only if the press hits the
        // handle collider.
        if (!_prevPressed && pressed)
        {
            Collider clickedCollider = InertialCameraManager.GetUICollider(AstroInput.mousePosition);
            _isDragging = clickedCollider == _draggingCollider;
        }

        // Releasing always ends the drag, even if the pointer left the handle.
        if (!pressed)
        {
            _isDragging = false;
        }
        _prevPressed = pressed;
    }

    bool SavesInPrefs { get { return !String.IsNullOrEmpty(_playerPrefsKey); } }

    string GetPrefsKey()
    {
        // The current player's name is prefixed, so each player keeps separate positions for the
        // same panel key.
        return PlayerModel.CurrPlayerName + "_" + _playerPrefsKey;
    }

    void LoadPosition()
    {
        string prefsKey = GetPrefsKey();
        // Only the X key is checked; a missing Y would read as zero.
        if (!PlayerPrefs.HasKey(prefsKey + "X")) return;
        Vector3 loadedPos = new Vector3(
            PlayerPrefs.GetFloat(prefsKey + "X"), 
            PlayerPrefs.GetFloat(prefsKey + "Y"), 
            0.0f);
        // Saved values are fractions of the screen, so a position survives resolution changes:
        // 0.25 on a 1280-wide screen gives x = 320.
        loadedPos.x *= Screen.width;
        loadedPos.y *= Screen.height;
        // Z is reset to zero on load; the saved position has no depth.
        transform.localPosition = loadedPos;
    }

    public void SavePosition()
    {
        Vector3 currPos = transform.localPosition;
        // Stored as a screen fraction: x = 320 on a 1280-wide screen saves 0.25.
        currPos.x /= Screen.width;
        currPos.y /= Screen.height;
        string prefsKey = GetPrefsKey();
        PlayerPrefs.SetFloat(prefsKey + "X", currPos.x);
        PlayerPrefs.SetFloat(prefsKey + "Y", currPos.y);
    }
}
