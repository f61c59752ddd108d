/*
 * Overlay that follows one ship in battle, showing its name in friend or enemy colour and its
 * health as a bar fill and a number. Start finds the child labels named "name" and "hp". Setup
 * waits until both the battle instance and ShipBase exist, and runs again after every re-enable.
 * Each frame the overlay destroys itself once the ship is gone, or is dead and cannot respawn.
 */
using UnityEngine;

/// <summary>
///  Simple script to display ship's' health
/// </summary>
public class OtherShipsGui : MonoBehaviour
{
	private Battle.ShipBase _shipBase;
	[SerializeField] private UISprite _healthBar;
	private UILabel _userName;
	private UILabel _hpLabel;
	public GameObject DispelSprite;
	public UILabel _retreatLabel;

	private bool _inited;
	/// <summary>
	/// Shared by all overlays, so each newly set up overlay gets a different depth.
	/// </summary>
	private static float _nextZOrder;

	public Battle.ShipBase ShipBase {
		get {
			return _shipBase;
		}
		set {
			_shipBase = value;
		}
	}

	private void Start()
	{
		UILabel[] labels = this.GetComponentsInChildren<UILabel>();
		foreach (UILabel label in labels)
		{
			if (label.gameObject.name == "name") _userName = label;
			if (label.gameObject.name == "hp") _hpLabel = label;
		}

		InitIfNeeded();
	}

	public Vector2 GetShipGuiPos()
	{
		Transform t = _healthBar.gameObject.transform;
		Transform p = t.parent;
		return p.InverseTransformPoint(t.position);
	}

	private void Update()
	{
		InitIfNeeded();
		
		if (ShipBase)
		{
			if ( ShipBase.CurrHP == 0 && ! ShipBase.CanBeRespawned )
			{
				if(ShipBase.Id == 9) Debug.Log("hi");
				GameObject.Destroy(this.gameObject);
			}
		}
		else
		{
			GameObject.Destroy(this.gameObject);
		}

		// Destroy takes effect at the end of the frame, so this frame still refreshes the bar and
		// label.
		if (ShipBase != null)
		{
			if (_healthBar != null)
			{
				// Uses the view's shown HP, not CurrHP; for example, 250 shown of 1000 max gives a
				// fill of 0.25.
				_healthBar.fillAmount = (float)ShipBase.View.ShownHP / (float)ShipBase.MaxHP;
			}

			if (_hpLabel != null)
			{
				_hpLabel.text = ShipBase.View.ShownHP.ToString();
			}
		}
	}

	void OnDisable()
	{
		// Clearing the flag makes the next Update reapply colour, name and depth.
		_inited = false;
	}

	void OnEnable()
	{
		if (_retreatLabel != null)
			_retreatLabel.gameObject.SetActive(false);
	}

	void InitIfNeeded()
	{
		if (_inited)
			return;

		if (Battle.BattleInstance.Instance == null || ShipBase == null)
		{
			return;
		}

		_inited = true;

		Color shipFriendEnemyColor = Battle.BattleInstance.Instance.GetFriendEnemyColor(ShipBase.Id);

		// Steps by 5 and wraps after 100: 5, 10, …, 100, 0, 5, so stacked overlays sit at
		// different z depths.
		_nextZOrder = _nextZOrder >= 100 ? 0 : _nextZOrder + 5;

		transform.localPosition = Vector3.forward * _nextZOrder;
		_userName.color = shipFriendEnemyColor;
		if (_healthBar != null)
			_healthBar.color = shipFriendEnemyColor;
		_userName.text = ShipBase.ShownShipName;
	}
}
