/*
 * One scoreboard row for a ship, which it looks up by id from the battle's ship manager each time.
 * Show binds the id, sets the name in team colour and resets the cached values. Update rewrites
 * HP, shield and frags only when they change, and a click centres the camera on the ship.
 */
using Battle;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class UserRow : MonoBehaviour
{
	public UILabel UserName;
	public UILabel ShipStats;
	public UILabel Frags;

	private long _shipId;
	private int _shownFrags;
	private int _shownHP;
	private int _shownShield;

	private ShipBase GetShip()
	{
		return BattleInstance.Instance.shipManager.GetShip(_shipId);
	}

	public void Show(long shipId)
	{
		_shipId = shipId;
		ShipBase ship = GetShip();
		UserName.text = ship.ShownShipName;
		UserName.color = AppGlobalConstants.GetTeamColor(ship.UserTeam);

		// -1 never matches a real value, so the next Update writes every field.
		_shownFrags = -1;
		_shownHP = -1;
		_shownShield = -1;
	}

	public void OnClick()
	{
		ShipBase ship = GetShip();
		if (ship != null)
		{
			AstroLords.Battle.BattleCameraController.Instance.CenterCameraOn(ship.Position);
		}
	}

	void Update()
	{
		if (BattleInstance.Instance == null || BattleInstance.Instance.shipManager == null)
			return;

		ShipBase ship = GetShip();
		if (ship == null || ship.IsDestroyed)
		{
			// A missing or destroyed ship shows 0/0, and zero HP also turns the name grey.
			ShowHP(0, 0);
		} else
		{
			ShowHP(ship.CurrHP, ship.CurrShieldHP);

			if (Frags != null && _shownFrags != ship.FragsCount)
			{
				Frags.text = ship.FragsCount.ToString();
				_shownFrags = ship.FragsCount;
			}
		}
	}

	private void ShowHP(int hp, int shield)
	{
		if (_shownHP == hp && _shownShield == shield)
			return;

		_shownHP = hp;
		_shownShield = shield;

		// NGUI colour tags show HP in green, the separator in black and the shield in cyan.
		ShipStats.text = string.Format("[00FF00]{0}[000000]//[00FFFF]{1}", hp.ToString(), shield.ToString());

		if (hp == 0)
		{
			UserName.color = Color.gray;
		}
	}
}
