/*
 * Holds the player's fraction state: the current and pending fraction names, when a pending change
 * ends, when the own-fraction attack block ends, and the attack aftereffects that give bonuses or
 * penalties. Each mutating method updates these fields and then calls NotifyObservers, which is
 * how views such as the fraction list refresh. Private lists back the public read-only wrappers,
 * and UpdateFrom replaces both with fresh copies of another model's lists.
 */
using System.Collections.Generic;
using AstroLords.Buffs;
using AstroLords.Datatypes;
using AstroLords.Domain;
using AstroLords.Observers;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;
using Astrolords.Datatypes;

namespace AstroLords.Fractions
{
	public class FractionModel : Observable
	{
		public ReadonlyList<FractionModel.AttackAfterEffect> PenaltiesFractions = null;

		public ReadonlyList<FractionModel.AttackAfterEffect> BonusesFractions = null;

		List<FractionModel.AttackAfterEffect> _penaltiesFractions;

		List<FractionModel.AttackAfterEffect> _bonusesFractions;

		List<BuffConfig> _activeBuffs = new List<BuffConfig>();

		public long _blockedByAttackOwnFractionEndTime;


		/// <summary>
		/// A fresh model has no pending change (end time long.MaxValue), no aftereffects and a
		/// block end of 0, so IsBlocked is false for any positive server tick.
		/// </summary>
		public FractionModel(string name) : this (name, string.Empty, long.MaxValue, new List<FractionModel.AttackAfterEffect>(), new List<FractionModel.AttackAfterEffect>(), 0)
		{
		}

		public FractionModel (string name, string futureName, long changeFractionTime, List<FractionModel.AttackAfterEffect> penaltiesFractions, List<FractionModel.AttackAfterEffect> bonusesFractions, long blockedTill)
		{
			Name = name;
			FutureName = futureName;
			ChangeFractionEndTime = changeFractionTime;
			_blockedByAttackOwnFractionEndTime = blockedTill;

			_penaltiesFractions = penaltiesFractions;
			_bonusesFractions = bonusesFractions;
			PenaltiesFractions = new ReadonlyList<AttackAfterEffect>(penaltiesFractions);
			BonusesFractions = new ReadonlyList<AttackAfterEffect>(bonusesFractions);
		}

		public string Name { get; private set; }
		public string FutureName { get; private set; }
		public long ChangeFractionEndTime { get; private set; }

		/// <summary>
		/// While a change is pending, the block lasts until the change completes; otherwise the
		/// attack block end applies. Example: not changing, block end 5000 and tick 4000 give
		/// IsBlocked true.
		/// </summary>
		public long BlockedTill
		{
			get
			{
				if (IsChanging)
					return ChangeFractionEndTime;
				else
					return _blockedByAttackOwnFractionEndTime;
			}
		}

		public bool IsBlocked { get { return BlockedTill > AppGlobalVariables.ServerTick; } }

		/// <summary>
		/// long.MaxValue is the no-change sentinel, which CompleteChangeFraction restores.
		/// </summary>
		public bool IsChanging { get { return ChangeFractionEndTime != long.MaxValue; } }

		public FractionsConfig.Fraction Config { get { return FractionsConfig.Instance.Fractions [Name]; } }

		public string LocalizedName { get { return Config.LocalizedName; } }

		public string LocalizedFutureName { get { return FractionsConfig.Instance.Fractions [FutureName].LocalizedName; } }

		public void UpdateFrom(FractionModel updatedFraction)
		{
			Name = updatedFraction.Name;
			FutureName = updatedFraction.FutureName;
			ChangeFractionEndTime = updatedFraction.ChangeFractionEndTime;
			_blockedByAttackOwnFractionEndTime = updatedFraction._blockedByAttackOwnFractionEndTime;

			// New lists are built, so later edits here do not touch the source model's lists; the
			// effect objects themselves are shared.
			_penaltiesFractions = new List<AttackAfterEffect>();
			foreach (var item in updatedFraction.PenaltiesFractions)
			{
				_penaltiesFractions.Add(item);
			}
			PenaltiesFractions = new ReadonlyList<AttackAfterEffect>(_penaltiesFractions);

			_bonusesFractions = new List<AttackAfterEffect>();
			foreach (var item in updatedFraction.BonusesFractions)
			{
				_bonusesFractions.Add(item);
			}
			BonusesFractions = new ReadonlyList<AttackAfterEffect>(_bonusesFractions);

			NotifyObservers();
		}

		public void CompleteChangeFraction()
		{
			// FutureName becomes the current name, and the pending change, the attack block and
			// all aftereffects are cleared before the fraction buffs are refreshed.
			Name = FutureName;
			ChangeFractionEndTime = long.MaxValue;
			FutureName = string.Empty;
			_blockedByAttackOwnFractionEndTime = 0;

			// Clear empties the lists the public wrappers were created over instead of replacing
			// them.
			_penaltiesFractions.Clear();
			_bonusesFractions.Clear();

			BuffsController.UpdateFractionBuffs(PlayerModel.CurrPlayer.Id);

			NotifyObservers();
		}

		public void StartChangeFraction(string targetName, long endTime)
		{
			FutureName = targetName;
			ChangeFractionEndTime = endTime;

			// Fraction buffs are refreshed both when a change starts and when it completes.
			BuffsController.UpdateFractionBuffs(PlayerModel.CurrPlayer.Id);

			NotifyObservers();
		}

		public void RemoveAftereffect(AttackAfterEffect effectToRemove)
		{
			// The effect is removed by reference from whichever list holds it; an effect found in
			// neither list still triggers a notification.
			_bonusesFractions.Remove(effectToRemove);
			_penaltiesFractions.Remove(effectToRemove);
			NotifyObservers();
		}

		public class AttackAfterEffect
		{
			public readonly string FractionName;
			public readonly long EndTime;
			public readonly FractionsConfig.BuffType Type;
			public readonly bool BlockedBychangingFractionOrAttack;

			public AttackAfterEffect(string fractionName, long endTime, bool blockedBychangingFractionOrAttack, FractionsConfig.BuffType type)
			{
				Type = type;
				FractionName = fractionName;
				EndTime = endTime;
				BlockedBychangingFractionOrAttack = blockedBychangingFractionOrAttack;
			}

			/// <summary>
			/// The fraction name and end time come from server data, and effects built this way are
			/// never marked as blocked.
			/// </summary>
			public AttackAfterEffect(CommandData data, FractionsConfig.BuffType type) : this(data.GetString("fraction"), data.GetLong("fractionEffectActiveTill"), false, type)
			{
				
			}

			public ReadonlyList<BuffConfig> Buffs{get{
					var fraction = FractionsConfig.Instance.Fractions[FractionName];
					// NONE falls through to the default branch, so it yields the penalty buffs
					// just as PENALTY does.
					switch (Type) {
						case FractionsConfig.BuffType.OWN:
							return fraction.Buffs;
						case FractionsConfig.BuffType.BONUS:
							return fraction.BonusBuffs;
						default:
							return fraction.PenaltyBuffs;
					}
				}
			}
		}


	}
}
