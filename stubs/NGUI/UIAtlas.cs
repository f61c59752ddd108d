// Stands in for the UI kit's sprite atlas: a plain stand-in that keeps a list of named sprites and
// their rectangles. No texture is read.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	[System.Serializable]
	public class Sprite
	{
		public string name = "Unity Bug";
		public Rect outer = new Rect(0f, 0f, 1f, 1f);
		public Rect inner = new Rect(0f, 0f, 1f, 1f);
	}

	[SerializeField] List<Sprite> sprites = new List<Sprite>();

	public List<Sprite> spriteList
	{
		get { return sprites; }
		set { sprites = value; }
	}

	/// <summary>
	/// The sprite of that name, or null when the atlas has none.
	/// </summary>
	public Sprite GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		for (int i = 0; i < sprites.Count; ++i)
			if (sprites[i].name == name) return sprites[i];
		return null;
	}
}
