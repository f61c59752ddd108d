// Stands in for the UI kit's event camera: a plain stand-in that keeps the state of the UI's input
// (the current camera and touch, the hovered and selected objects) and passes messages on. It reads
// no mouse or touch and casts no rays; a run or a test clicks a widget by sending it the message that
// this camera would send (go.SendMessage("OnClick"), "OnPress", "OnHover", "OnSelect", "OnInput").
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>
	/// One pointer's state: where it is and which object it pressed.
	/// </summary>
	public class MouseOrTouch
	{
		public Vector2 pos;
		public GameObject pressed;
	}

	static List<UICamera> mList = new List<UICamera>();
	static GameObject mSel;

	public static UICamera current;
	public static Camera currentCamera;
	public static MouseOrTouch currentTouch;

	/// <summary>
	/// Which pointer sent the current event: -1 the left mouse button, 0 and up a finger; -100 when
	/// there is none.
	/// </summary>
	public static int currentTouchID = -100;

	public static GameObject hoveredObject;
	public static RaycastHit lastHit;

	/// <summary>
	/// Whether a press stays with the object it began on while the pointer moves away.
	/// </summary>
	public bool stickyPress = true;

	/// <summary>
	/// The camera of the first UI event camera.
	/// </summary>
	public static Camera mainCamera
	{
		get
		{
			for (int i = 0; i < mList.Count; ++i)
				if (mList[i] != null) return mList[i].GetComponent<Camera>();
			return null;
		}
	}

	/// <summary>
	/// The object that takes typed input. Changing it tells the old one it lost the selection and the
	/// new one that it has it (the "OnSelect" message).
	/// </summary>
	public static GameObject selectedObject
	{
		get { return mSel; }
		set
		{
			if (mSel == value) return;
			GameObject old = mSel;
			mSel = value;
			if (old != null) Notify(old, "OnSelect", false);
			if (mSel != null && mSel == value) Notify(mSel, "OnSelect", true);
		}
	}

	/// <summary>
	/// Whether an input field holds the selection, so keys go to it.
	/// </summary>
	public static bool inputHasFocus
	{
		get { return mSel != null && mSel.activeInHierarchy && mSel.GetComponent<UIInput>() != null; }
	}

	public static bool IsHighlighted(GameObject go)
	{
		return go != null && hoveredObject == go;
	}

	/// <summary>
	/// Sends the message to the object, if it is there and active.
	/// </summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null && go.activeInHierarchy) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Finds the UI object under a screen point; no rays are cast here, so there is never one.
	/// </summary>
	public static bool Raycast(Vector3 inPos, out RaycastHit hit)
	{
		hit = lastHit;
		return false;
	}

	void Awake()
	{
		mList.Add(this);
		if (current == null) current = this;
		if (currentCamera == null) currentCamera = GetComponent<Camera>();
	}

	void OnDestroy()
	{
		mList.Remove(this);
		if (current == this) current = null;
	}
}
