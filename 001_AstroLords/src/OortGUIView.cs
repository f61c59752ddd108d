/*
 * Holds scene references to the radar, top and bottom panels, UI camera and grid view, and exposes
 * them through read-only properties and a static Instance.
 */
using UnityEngine;

public class OortGUIView : MonoBehaviour
{
	[SerializeField]
	private GameObject _radar;
	[SerializeField]
	private Transform _bottomPanel;
	[SerializeField]
	private Transform _topPanel;
	[SerializeField]
	private Camera _uiCamera;
	[SerializeField]
	private GameObject _gridView;

	void Awake()
	{
		// Instance points at the most recently awakened view and is cleared in OnDestroy.
		Instance = this;
	}

	void OnDestroy()
	{
		Instance = null;
	}

	public GameObject radar {
		get { return _radar; }
	}

	public Transform bottomPanel {
		get { return _bottomPanel; }
	}

	public Transform topPanel {
		get { return _topPanel; }
	}

	public Camera uiCamera {
		get { return _uiCamera; }
	}

	public static OortGUIView Instance { get; private set; }

	public GameObject gridView {
		get {
			return _gridView;
		}
	}
}
