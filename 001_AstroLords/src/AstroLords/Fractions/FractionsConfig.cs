/*
 * Parses the fractions section of the game config into fraction definitions, change-fraction
 * settings for mature and non-mature players, and the durations of attack aftereffects. The
 * constructor publishes itself as the static Instance, which views and the fraction model read,
 * and each new instance replaces the previous one. Fractions are keyed by their config key, and
 * the dictionary indexer used throughout throws for an unknown name.
 */
using System;
using System.Collections.Generic;
using AstroLords.Buffs;
using AstroLords.Domain;
using Astrolords.Datatypes;

namespace AstroLords.Fractions
{
	public class FractionsConfig : BaseDataConfigInfo
	{
		public List<ScienceRequirements> FractionMaturityReguirements;
		ChangingSettings _matureChangingSettings;
		ChangingSettings _notMatureChangingSettings;
		public readonly long OwnFractionAttackPenaltyDuration;
		public readonly long UnionFractionAttackPenaltyDuration;
		public readonly long WarFractionAttackBonusDuration;
		public readonly long SuccessWarTargetsDuration;
		public readonly Dictionary<string, Fraction> Fractions;

		public FractionsConfig (CommandData data) : base(data) 
		{
			Instance = this;
			FractionMaturityReguirements = new List<ScienceRequirements>();
			// The maturity requirements and both setting sets sit under fractionChanging;
			// GetChangingSettings(true) returns the satisfied set.
			var fractionMaturityData = data.GetCommandData("fractionChanging");
			var scienceReqs = fractionMaturityData.GetArray("scienceRequirements");
			foreach (CommandData item in scienceReqs)
			{
				FractionMaturityReguirements.Add(new ScienceRequirements(item));
			}

			_matureChangingSettings = new ChangingSettings(fractionMaturityData.GetCommandData("satisfied"));
			_notMatureChangingSettings = new ChangingSettings(fractionMaturityData.GetCommandData("notSatisfied"));

			OwnFractionAttackPenaltyDuration = data.GetLong("ownFractionAttackPenaltyDuration");
			UnionFractionAttackPenaltyDuration = data.GetLong("unionFractionAttackPenaltyDuration");
			WarFractionAttackBonusDuration = data.GetLong("warFractionAttackBonusDuration");
			SuccessWarTargetsDuration = data.GetLong("successWarTargetsDuration");

			var fractions = data.GetCommandData("fractions");

			Fractions = new Dictionary<string, Fraction>();
			foreach (string keyFraction in fractions.GetKeys())
			{
				var subData = fractions.GetCommandData(keyFraction);
				var fraction = new Fraction(keyFraction, subData);
				Fractions.Add(keyFraction, fraction);
			}
			
		}

		public ChangingSettings GetChangingSettings(bool playerMature)
		{
			return playerMature ? _matureChangingSettings : _notMatureChangingSettings;
		}

		public static string GetLocalizedBuffType(BuffType type)
		{
			// Example: BONUS gives the key FRACTIONS_BUTT_TYPE_BONUS_TITLE.
			return AstroLordsLocalization.getFormat("FRACTIONS_BUTT_TYPE_{0}_TITLE", type.ToString());
		}

		public bool FractionsAreAllied(string fraction, string fraction2)
		{
			// Only the first fraction's Union list is checked, so the answer depends on argument
			// order unless the config lists the alliance in both directions.
			return Fractions[fraction].Union.Contains(fraction2);
		}

		public bool FractionsAreEnemies(string fraction, string fraction2)
		{
			// Like FractionsAreAllied, this reads only the first fraction's War list.
			return Fractions[fraction].War.Contains(fraction2);
		}

		public static FractionsConfig Instance { get; private set; }

		public enum BuffType
		{
			OWN,
			BONUS,
			PENALTY,
			NONE
		}

		public class Fraction
		{
			public readonly string Name;
			public readonly ReadonlyList<string> War;
			public readonly ReadonlyList<string> Union;
			public readonly ReadonlyList<BuffConfig> Buffs;
			public readonly ReadonlyList <BuffConfig> BonusBuffs;
			public readonly ReadonlyList <BuffConfig> PenaltyBuffs;
			public readonly int MaxBonuses;
			public readonly int MaxPenalties;
			public Fraction(string name, CommandData data)
			{
				Name = name;
				MaxBonuses = data.GetInt("maxDifferentFractionBonuses");
				MaxPenalties = data.GetInt("maxDifferentFractionPenalties");

				var wars = new List<string>();
				// The wrapper is created over the list before the list is filled, and the unions
				// and buffs below follow the same pattern.
				War = new ReadonlyList<string>(wars);
				var warsData = data.GetArray("war");
				foreach (string war in warsData)
				{
					wars.Add(war);
				}

				var unions = new List<string>();
				Union = new ReadonlyList<string>(unions);
				var unionsData = data.GetArray("union");
				foreach (string union in unionsData)
				{
					unions.Add(union);
				}

				var buffs = new List<BuffConfig>();
				Buffs = new ReadonlyList<BuffConfig>(buffs);
				var buffsData = data.GetArray("buffs");
				foreach (CommandData item in buffsData)
				{
					buffs.Add(new BuffConfig(item));
				}

				// The penalty and bonus lists are assigned only when their sub-object has a buffs
				// key; otherwise those fields keep their default.
				var penaltyData = data.GetCommandData("penalty");
				if (penaltyData.ContainsKey("buffs"))
				{
					// A new list keeps the own Buffs wrapper separate from the penalty entries.
					buffs = new List<BuffConfig>();;
					PenaltyBuffs = new ReadonlyList<BuffConfig>(buffs);
					buffsData = penaltyData.GetArray("buffs");
					foreach (CommandData item in buffsData)
					{
						buffs.Add(new BuffConfig(item));
					}
				}

				var bonusData = data.GetCommandData("bonus");
				if (bonusData.ContainsKey("buffs"))
				{
					// This fresh list likewise stays apart from the own and penalty lists.
					buffs = new List<BuffConfig>();;
					BonusBuffs = new ReadonlyList<BuffConfig>(buffs);
					buffsData = bonusData.GetArray("buffs");
					foreach (CommandData item in buffsData)
					{
						buffs.Add(new BuffConfig(item));
					}
				}
			}

			public string Icon
			{
				get
				{
					// Icon names come from the visual config, and fractions missing there fall
					// back to the fixed sprite name below.
					if (ConfigGeneralVisualization.Instance.FractionIcons.ContainsKey(Name))
					{
						return ConfigGeneralVisualization.Instance.FractionIcons[Name];
					}
					return "UC";
				}
			}

			/// <summary>
			/// The config key is embedded in the localization key: a fraction keyed X uses
			/// FRACTION_X_TITLE.
			/// </summary>
			public string LocalizedName { get { return AstroLordsLocalization.getFormat("FRACTION_{0}_TITLE", Name); } }

			public string LocalizedDescription { get { return AstroLordsLocalization.getFormat("FRACTION_{0}_DESCRIPTION", Name); } }

		}

		public class ChangingSettings
		{
			public readonly EntityContainer Price;
			public readonly long Duration;
			public ReadonlyList<string> AllowedFractions;
			public ChangingSettings (CommandData data)
			{
				// Price is read as a generic entity container, and ChangeFractionView shows only
				// its Deuterium amount.
				Price = new EntityContainer(data.GetCommandData("price"));
				Duration = data.GetLong("duration");
				var tmpFractions = new List<string>();

				// Allowed fractions keep config order, which ChangeFractionView relies on to map a
				// popup row back to a name.
				var allowedFractionsData = data.GetArray("allowedFractionTypes");
				foreach (string item in allowedFractionsData)
				{
					tmpFractions.Add(item);
				}
				AllowedFractions = new ReadonlyList<string>(tmpFractions);
			}
		}
	}
}
