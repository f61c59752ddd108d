// Stands in for the UI kit's sliced, tiled and filled sprites: plain stand-ins, kinds of sprite that
// draw their picture differently; here they hold the same state as any sprite. Nothing is drawn.
using UnityEngine;

/// <summary>
/// A sprite stretched by its border: its scale is its size, so pixel-perfect only rounds its position.
/// </summary>
public class UISlicedSprite : UISprite
{
	public override void MakePixelPerfect()
	{
		Vector3 pos = cachedTransform.localPosition;
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		cachedTransform.localPosition = pos;
	}
}

/// <summary>
/// A sprite repeated to fill its size.
/// </summary>
public class UITiledSprite : UISlicedSprite
{
}

/// <summary>
/// A sprite shown in part, by its fill amount.
/// </summary>
public class UIFilledSprite : UISprite
{
}
