using System;
using UnityEngine;

/// <summary>
/// One tab of a tab bar: its sprite shows whether it is the active one and it shows its panel
/// while active. A controller that subscribes to onClick decides what a click does; without one a
/// click makes this tab the active one among the tabs beside it.
/// </summary>
public class UITab : MonoBehaviour
{
	[SerializeField]
	protected UISprite _sprite;
	[SerializeField]
	protected string _activeSprite;
	[SerializeField]
	protected string _inActiveSprite;
	[SerializeField]
	protected GameObject _panel;

	public Action<UITab> onClick;

	void OnClick()
	{
		if (onClick != null)
		{
			onClick(this);
		}
		else
		{
			SyncOnClick();
		}
	}

	/// <summary>
	/// Makes this tab the active one and every other tab under the same parent inactive, as a click
	/// on it does, without telling onClick.
	/// </summary>
	public void SyncOnClick()
	{
		if (transform.parent != null)
		{
			foreach (UITab tab in transform.parent.GetComponentsInChildren<UITab>(true))
			{
				if (tab != this && tab.transform.parent == transform.parent)
				{
					tab.SetActive(false);
				}
			}
		}
		SetActive(true);
	}

	public virtual void SetActive(bool active)
	{
		if (_sprite != null)
		{
			_sprite.spriteName = active ? _activeSprite : _inActiveSprite;
		}
		NGUITools.SetActive(_panel, active);
	}
}
