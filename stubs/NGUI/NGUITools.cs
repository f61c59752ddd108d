// Stands in for the UI kit's helper functions: a plain stand-in for making children from prefabs,
// adding widgets and colliders, finding components up the hierarchy, switching objects on and off
// and destroying them.
using UnityEngine;

public static class NGUITools
{
	/// <summary>
	/// Makes a copy of the prefab under the parent, on the parent's layer, at the parent's origin with
	/// no rotation and unit scale.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		return AddChild(parent, prefab, false);
	}

	/// <summary>
	/// Makes a copy of the prefab under the parent, on the parent's layer; with keepPrefabTransform the
	/// copy keeps the prefab's own position, rotation and scale, else it sits at the parent's origin
	/// with no rotation and unit scale.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab, bool keepPrefabTransform)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			Transform source = prefab.transform;
			t.parent = parent.transform;
			if (keepPrefabTransform)
			{
				t.localPosition = source.localPosition;
				t.localRotation = source.localRotation;
				t.localScale = source.localScale;
			}
			else
			{
				t.localPosition = Vector3.zero;
				t.localRotation = Quaternion.identity;
				t.localScale = Vector3.one;
			}
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>
	/// Adds a new child object with a widget of that kind, drawn above every widget already under the
	/// object.
	/// </summary>
	public static T AddWidget<T>(GameObject go) where T : UIWidget
	{
		int depth = CalculateNextDepth(go);
		GameObject child = new GameObject(typeof(T).Name);
		child.layer = go.layer;
		Transform t = child.transform;
		t.parent = go.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		T widget = child.AddComponent<T>();
		widget.depth = depth;
		return widget;
	}

	/// <summary>
	/// Gives the object a box collider that covers its widgets (or fits an existing one to them), so that
	/// it takes clicks.
	/// </summary>
	public static BoxCollider AddWidgetCollider(GameObject go)
	{
		if (go == null) return null;
		BoxCollider box = go.GetComponent<BoxCollider>();
		if (box == null)
		{
			if (go.GetComponent<Collider>() != null) return null;
			box = go.AddComponent<BoxCollider>();
		}
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(go.transform);
		box.center = b.center;
		box.size = new Vector3(b.size.x, b.size.y, 0f);
		return box;
	}

	/// <summary>
	/// One more than the highest depth of the widgets under the object (0 when there are none).
	/// </summary>
	public static int CalculateNextDepth(GameObject go)
	{
		int depth = -1;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>())
			depth = Mathf.Max(depth, w.depth);
		return depth + 1;
	}

	/// <summary>
	/// Takes an object out of its parent and destroys it; anything else is just destroyed.
	/// </summary>
	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		Object.Destroy(obj);
	}

	public static void DestroyImmediate(Object obj)
	{
		if (obj != null) Object.DestroyImmediate(obj);
	}

	/// <summary>
	/// The colour as six hex digits (red, green, blue), the form that labels read inside brackets.
	/// </summary>
	public static string EncodeColor(Color c)
	{
		int r = Mathf.RoundToInt(Mathf.Clamp01(c.r) * 255f);
		int g = Mathf.RoundToInt(Mathf.Clamp01(c.g) * 255f);
		int b = Mathf.RoundToInt(Mathf.Clamp01(c.b) * 255f);
		return ((r << 16) | (g << 8) | b).ToString("X6");
	}

	/// <summary>
	/// How many characters a colour code takes at that place in the text ([rrggbb] or [-]), or 0 when
	/// there is none.
	/// </summary>
	internal static int ParseSymbol(string text, int index)
	{
		if (text[index] != '[') return 0;
		if (index + 2 < text.Length && text[index + 1] == '-' && text[index + 2] == ']') return 3;
		if (index + 7 < text.Length && text[index + 7] == ']')
		{
			for (int i = index + 1; i < index + 7; ++i)
				if (!System.Uri.IsHexDigit(text[i])) return 0;
			return 8;
		}
		return 0;
	}

	/// <summary>
	/// The first component of that kind on the object or on one of its parents.
	/// </summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	/// <summary>
	/// Tells the widgets under the object's parent that their layout changed.
	/// </summary>
	public static void MarkParentAsChanged(GameObject go)
	{
		Transform parent = go.transform.parent;
		if (parent == null) return;
		foreach (UIWidget w in parent.GetComponentsInChildren<UIWidget>())
			w.MarkAsChanged();
	}

	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}

	/// <summary>
	/// Puts the object and everything under it on the layer.
	/// </summary>
	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform child in go.transform)
			SetLayer(child.gameObject, layer);
	}
}
