/*
 * Holds references to one weapon slot's UI pieces (icon, ammo count, cooldown fill, highlight and
 * state parents) for other code to drive; its click handler does nothing.
 */
using Assets.Scripts.AstroLords.Tutorial;
using Assets.Scripts.AstroLords.Tutorial.Tips;
using Battle.Weapons;
using UnityEngine;
using Battle;

public class WeaponSlotWidgets : MonoBehaviour
{
	public UISprite ammoFrame;
	public UISprite highlight;
	public UISprite weaponIco;
	public UISprite weaponIcoFrame;
	public GameObject dimmer;
	public UILabel ammoCount;
	public UIFilledSprite cooldown;
	public UISprite droneLimit;
	public GameObject _onCooldownParent;
	public GameObject _successParent;
	public GameObject _otherRestrictionsBlinkParent;

	private void OnClick()
	{
	}
}
