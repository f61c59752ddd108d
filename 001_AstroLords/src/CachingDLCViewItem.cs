/*
 * Shows one scene's caching progress through a sprite's fill amount.
 */
using UnityEngine;

public class CachingDLCViewItem : MonoBehaviour
{
	[SerializeField] private UISprite _progressbar;

	public void UpdateProgress(float progress)
	{
		_progressbar.fillAmount = progress;
	}
}
