using UnityEngine;

/// <summary>
/// Keeps sprites at their set size instead of resizing them to pixel-perfect.
/// </summary>
public class ExtendedSpiteObserverBehaviour : SpriteObserverBehaviour
{
	protected override void makePixelPerfect ()
	{
	}
}
