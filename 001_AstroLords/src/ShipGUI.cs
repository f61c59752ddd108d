/*
 * Per-ship battle overlay with a health bar and number, a name in friend or enemy colour, a
 * retreat or immortality countdown, a dispel marker and an optional ship-select button. SetShip
 * binds a ship, points the positioning helper at it, sets colour and name and the tutorial
 * showable names, then runs Update at once to fill in the widgets. Later Update calls rewrite only
 * the parts whose values changed. Disabling drops the ship, so SetShip must be called again after
 * re-enabling.
 */
using Battle;
using UnityEngine;
using AstroLords.Tutorial;
using Battle.Effects;

public class ShipGUI : MonoBehaviour
{
	[SerializeField] private UISprite _healthbar;
	[SerializeField] private UILabel _shownHP;

	[SerializeField] private UILabel _shipTitle;
	[SerializeField] private GameObject _retreatParent;
	[SerializeField] private UILabel _retreatRemainigTime;
	[SerializeField] private GameObject _dispellParent;
	[SerializeField] private GuiPanelAutoPosition _shipPositioning;
	[SerializeField] private GameObject _selectShipButtonParent;
	/// <summary>
	/// Last HP written to the widgets; the bar and text are redrawn only when the shown HP differs
	/// from it.
	/// </summary>
	private int _shownHPValue;

	[SerializeField] private WaitingArrowWithBlackout _selectShipWaiting;

	protected ShipBase _ship { get; private set; }

	public virtual void SetShip(ShipBase ship)
	{
		// Rebinding the same ship is a no-op, so colouring and tutorial setup are not repeated.
		if (_ship == ship)
		{
			return;
		}
		// The ship is stored even when the battle instance is missing; setup is then skipped, but
		// Update still refreshes it.
		_ship = ship;
		if (_ship == null || BattleInstance.Instance == null)
		{
			return;
		}

		if ( _shipPositioning != null )
		{
			_shipPositioning.shipRootTransform = _ship.transform;
		}

		Color shipFriendEnemyColor = BattleInstance.Instance.GetFriendEnemyColor(_ship.Id);

		if (_healthbar != null)
		{
			var c = shipFriendEnemyColor;
			// Takes only the team colour's RGB and keeps the bar's own alpha.
			c.a = _healthbar.color.a;
			_healthbar.color = c;
		}
		if (_shipTitle != null)
		{
			_shipTitle.text = _ship.ShownShipName;
			_shipTitle.color = shipFriendEnemyColor;
		}

		if (_selectShipButtonParent != null)
		{
			_selectShipButtonParent.SetActive(_ship.ShipCanBeSelected() && BattleVisualizationConfig.Instance.ShowSelectShip);
		}

		Update();
		InitTutorialArrow();
	}

	protected virtual void OnDisable()
	{
		_ship = null;
	}

	protected virtual void OnEnable() { }

	private void InitTutorialArrow()
	{
		// The current ship gets no tutorial showable names.
		if (_ship.IsCurrent)
			return;

		// For example, an enemy ship gets "ENEMY_<type>" and this overlay gets
		// "ENEMY_<type>_ARROW".
		string showableName = string.Format("{0}_{1}", (_ship.UserTeam == BattleInstance.Instance.shipManager.PlayerTeam ? "ALLY" : "ENEMY"), _ship.Type.ToString());
		// The ship's own control is on the ship; the arrow's is on this overlay.
		TutorialShowableControl control = _ship.GetComponent<TutorialShowableControl>();
		if (control != null)
			control.SetShowableName(showableName);

		showableName += "_ARROW";
		TutorialShowableControl arrowControl = GetComponent<TutorialShowableControl>();
		if (arrowControl != null)
			arrowControl.SetShowableName(showableName);
	}

	protected virtual void Update()
	{
		if (_ship == null) return;

		EffectOnShip immortalityEffect = _ship.GetEffect(EffectType.ImmortalityAfterJoin);
		// Post-join immortality reuses the retreat countdown widgets.
		bool isRetreating = _ship.IsRetreating || immortalityEffect != null; 
		if (_retreatParent != null && _retreatParent.activeSelf != isRetreating)
		{
			_retreatParent.SetActive(isRetreating);
		}

		if (isRetreating && _retreatRemainigTime != null)
		{
			long retreatEndTime;
			if ( _ship.IsRetreating )
			{
				retreatEndTime = _ship.RetreatEndTime;
			}
			else
			{
				retreatEndTime = immortalityEffect.endTime;
			}

			long dayDuration = 24 * 60 * 60 * 1000;
			long remainingRetreatTimeInMilliseconds = retreatEndTime - Assets.Scripts.AstroLords.Config.AppGlobalVariables.ServerTick;
			_retreatRemainigTime.text = remainingRetreatTimeInMilliseconds.ToDayHourMinutesSecondsString();
			// The countdown hides when the remaining time, ahead or overdue, is a full day
			// (86,400,000 ms) or more.
			_retreatRemainigTime.gameObject.SetActive( Mathf.Abs( remainingRetreatTimeInMilliseconds ) < dayDuration );
		}

		int newShownHp = _ship.View.ShownHP;
         // The cached value is updated only when both widgets exist.
         if ( _shownHPValue != newShownHp && _healthbar != null && _shownHP != null)
         {
             _shownHPValue = newShownHp;
             _healthbar.fillAmount = (float)_ship.View.ShownHP / (float)_ship.MaxHP;
             _shownHP.text = _shownHPValue.ToString();
         }

		if (_dispellParent != null && _dispellParent.activeSelf != _ship.DispelExists)
		{
			_dispellParent.SetActive(_ship.DispelExists);
		}
	}

	public void OnSelectShipPressed()
	{
		_selectShipWaiting.ShowWaiting();
		// The waiting arrow is hidden when the callback runs, whether or not the change succeeded.
		BattleClient.Instance.ChangeShip(_ship, (bool success) =>
		{
			_selectShipWaiting.Hide();
		});
	}
}
