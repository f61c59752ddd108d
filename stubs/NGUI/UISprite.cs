// Stands in for the UI kit's sprite widget: a plain stand-in that keeps the sprite's atlas, name and
// fill amount. Nothing is drawn.
using UnityEngine;

public class UISprite : UIWidget
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;
	[SerializeField] float mFillAmount = 1.0f;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}

	/// <summary>
	/// How much of the sprite is shown, from 0 to 1.
	/// </summary>
	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}

	/// <summary>
	/// The atlas entry of the sprite's name, or null when there is none.
	/// </summary>
	public UIAtlas.Sprite GetAtlasSprite()
	{
		return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
	}

	/// <summary>
	/// Scales the widget to the sprite's size in pixels.
	/// </summary>
	public override void MakePixelPerfect()
	{
		UIAtlas.Sprite sp = GetAtlasSprite();
		if (sp != null)
		{
			Vector3 scale = cachedTransform.localScale;
			scale.x = Mathf.RoundToInt(sp.outer.width);
			scale.y = Mathf.RoundToInt(sp.outer.height);
			cachedTransform.localScale = scale;
		}
		base.MakePixelPerfect();
	}
}
