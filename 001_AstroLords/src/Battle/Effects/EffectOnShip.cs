/*
 * Effect with a pooled view that follows the ship. Start picks the view by effect type and
 * initialises it with the ship and end time, and Update keeps it on the ship. Stop returns the
 * view to the pool and, for negative effects, follows up with a timed invulnerability to effects.
 */
namespace Battle.Effects
{
	using Assets.Scripts.AstroLords.Config;

	using Battle.Effects.View;

	using static Pool;

	using UnityEngine;

	public abstract class EffectOnShip : Effect
	{
		#region Private Fields

		private EffectType _type;

		/// <summary>
		/// Taken from BattleResourceContainer in Start and pushed back to Pool in Stop.
		/// </summary>
		protected EffectOnShipView _view;

		#endregion

		#region Constructors and Destructors

		public EffectOnShip(ShipBase ship, EffectType type, long endTime) : base(ship, endTime)
		{
			this._type = type;
		}

		#endregion

		#region Public Properties

		public EffectType EffectType
		{
			get
			{
				return this._type;
			}
		}

		public GameObject ViewGameObject
		{
			get
			{
				return this._view == null ? null : this._view.gameObject;
			}
		}

		#endregion

		#region Public Methods

		public override void Start()
		{
			// Disability2 and Bog share the bog view; InvulnerabilityToEffects and Dispel share
			// the dispel view.
			switch (this._type)
			{
				case EffectType.Disability:
					this._view = BattleResourceContainer.Instance.GetDisabilityEffect();
					break;
				case EffectType.Disability2:
					this._view = BattleResourceContainer.Instance.GetBogOnShipEffect();
					break;
				case EffectType.Bog:
					this._view = BattleResourceContainer.Instance.GetBogOnShipEffect();
					break;
				case EffectType.UnlimEnergy:
					this._view = BattleResourceContainer.Instance.GetUnlimEnergyEffect();
					break;
				case EffectType.Invulnerability:
					this._view = BattleResourceContainer.Instance.GetInvulnerabilityEffect();
					break;
				case EffectType.InvulnerabilityToEffects:
				case EffectType.Dispel:
					this._view = BattleResourceContainer.Instance.CreateDispelInstance();
					break;
				case EffectType.ImmortalityAfterJoin:
					this._view = BattleResourceContainer.Instance.GetAfterJoinInvulnerabilityEffect();
					break;
				default:
					Debug.LogError("Effect view not found for " + this._type);
					break;
			}

			this._view.Init(this._ship, this.endTime);
		}

		public override void Stop()
		{
			if (this._view != null)
			{
				Pool.Instance.Push(this._view);
			}

			// Every negative effect grants InvulnerabilityToEffects for the ship's
			// InvulnerabilityToEffectsDuration from now, e.g. tick 20000 with duration 3000 ends
			// at 23000.
			if (CreatesInvulnerabilityToEffects())
			{
				_ship.AddEffect(new InvulnerabilityToEffects(
					_ship,
					EffectType.InvulnerabilityToEffects,
					AppGlobalVariables.SmoothServerTick + _ship.InvulnerabilityToEffectsDuration));
			}
		}

		private bool CreatesInvulnerabilityToEffects()
		{
			return IsNegative;
		}

		public override void Update()
		{
			base.Update();
			// Relies on the view set by Start; AnotherDimension, which has none, overrides Update.
			this._view.transform.position = this._ship.transform.position;
		}

		#endregion
	}
}
