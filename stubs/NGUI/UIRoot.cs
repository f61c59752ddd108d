// Stands in for the UI kit's root: a plain stand-in that keeps the list of roots, the height the UI is
// laid out for, scales its transform so that this height spans two world units, and sends messages
// to every object under the roots.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();

	/// <summary>
	/// Whether the UI follows the screen's height (kept within the minimum and maximum) rather than the
	/// manual height.
	/// </summary>
	[SerializeField] bool automatic = false;

	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;

	/// <summary>
	/// The height, in UI units, that the screen shows.
	/// </summary>
	public int activeHeight
	{
		get
		{
			if (!automatic) return Mathf.Max(2, manualHeight);
			return Mathf.Clamp(Screen.height, Mathf.Max(2, minimumHeight), Mathf.Max(minimumHeight, maximumHeight));
		}
	}

	/// <summary>
	/// How many UI units one pixel of a screen of that height stands for.
	/// </summary>
	public float GetPixelSizeAdjustment(int height)
	{
		height = Mathf.Max(2, height);
		if (!automatic) return (float)activeHeight / height;
		if (height < minimumHeight) return (float)minimumHeight / height;
		if (height > maximumHeight) return (float)maximumHeight / height;
		return 1f;
	}

	/// <summary>
	/// The pixel size adjustment of the root above the object, or 1 when it has none.
	/// </summary>
	public static float GetPixelSizeAdjustment(GameObject go)
	{
		UIRoot root = NGUITools.FindInParents<UIRoot>(go);
		return root != null ? root.GetPixelSizeAdjustment(Screen.height) : 1f;
	}

	/// <summary>
	/// Sends the message to every object under every root.
	/// </summary>
	public static void Broadcast(string funcName)
	{
		foreach (UIRoot root in list.ToArray())
			if (root != null) root.BroadcastMessage(funcName, SendMessageOptions.DontRequireReceiver);
	}

	public static void Broadcast(string funcName, object param)
	{
		foreach (UIRoot root in list.ToArray())
			if (root != null) root.BroadcastMessage(funcName, param, SendMessageOptions.DontRequireReceiver);
	}

	void Awake()
	{
		UpdateScale();
	}

	void OnEnable()
	{
		list.Add(this);
	}

	void OnDisable()
	{
		list.Remove(this);
	}

	void Update()
	{
		UpdateScale();
	}

	void UpdateScale()
	{
		float size = 2f / activeHeight;
		transform.localScale = new Vector3(size, size, size);
	}
}
