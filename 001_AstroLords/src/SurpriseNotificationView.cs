/*
 * Pops up a short floating notice for an item, with an icon, a text and, for shells, a weapon
 * bubble, then moves it and fades it out. Create instantiates the prefab under the
 * world-positioned GUI parent. It places the notice at the screen point of the given world
 * position and starts MoveAndDestroy, whose progress reports drive every sprite's alpha from 1
 * down to 0.
 */
using System;
using Math = System.Math;
using UnityEngine;

public class SurpriseNotificationView : FloatingFadingNotification
{
	[SerializeField]
	private UILabel _label;

	[SerializeField]
	private UISprite _pic;

	[SerializeField]
	private UISprite _bouble;

	public static void Create(EntityType type, int count, Vector3 pos)
	{
		// A count of 5 shows as "+5".
		Create(type, "+" + count.ToString(), pos);
	}

	public static void Create(EntityType type, string name, Vector3 pos)
	{
		SurpriseNotificationView notification = ClassUtils.Instantiate(BattleGUIView.Instance.SurpriseNotificationPrefab, approved:false) as SurpriseNotificationView;
		notification.transform.parent = BattleGUIView.Instance.WorldPositionedParent.transform;
		notification.transform.localScale = Vector3.one;
		// Depth is zeroed before the point is projected to the screen.
		pos.z = 0;
		notification.transform.position = AstroLords.Battle.BattleCameraController.Instance.camera.WorldToScreenPoint(pos);
		notification._label.text = name;
		notification._pic.spriteName = AtlasManager.GetEntityPicName(type);

		if (notification._bouble != null)
		{
			// Only shell entities show the bubble; for any other entity a bubble from an earlier
			// notice is switched off.
			if (Entity.EntityTypeToCategory(type) == EntityCategory.Shell)
			{
				notification._bouble.gameObject.SetActive(true);
				notification._bouble.spriteName = AtlasManager.GetWeaponBubblePicName(type);
			} else
			{
				notification._bouble.gameObject.SetActive(false);
			}
		}
		
		notification.MoveAndDestroy(pos, 3, Vector3.zero, new Vector3(0.08f, 0.18f, 0) * 300.1f);
	}

	protected override void OnMovingAndDestroyingProgress(float progress)
	{
		// Alpha falls linearly; progress 0.25 gives 0.75.
		_label.alpha = 1 - progress;
		_pic.alpha = 1 - progress;
		if (_bouble != null)
		{
			_bouble.alpha = 1 - progress;
		}
	}
}
