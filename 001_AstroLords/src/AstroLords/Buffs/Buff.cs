/*
 * A buff is a named rule that decides, slot by slot, which buffable objects it applies to. Each
 * buff keeps two parallel arrays, one of values and one of match kinds (Equals, NotEquals, Any),
 * indexed in the order of the config's predicate slots. The arrays are filled either by parsing a
 * slash-separated name from command data or by resolving a config against supplied values.
 * AppliesTo, IsSubsetOf and IntersectionExists then compare those slots against a buffable or
 * another buff. Init must run before the command-data constructor, because parsing looks up each
 * predicate's tag in the static MacrosPredicateToString map.
 */
using System;
using System.Collections.Generic;
using AstroLords.Domain.Account;
using Astrolords.Datatypes;
using AstroLords.Domain;
using Assets.Scripts.Clean.Configuration;
using Assets.Scripts.Common;
using UnityEngine;
using System.Linq;
using AstroLords.Shop;
using AstroLords.Domain.OortCloud;
using AstroLords.InternalMail;
using Assets.Scripts.Datatypes;
using AstroLords.Domain.Events;

namespace AstroLords.Buffs
{
	public class Buff
	{
		public readonly BuffConfig Config;
		/// <summary>
		/// Holds one value per config predicate slot, at the same index as Config.GetPredicate and
		/// GetPredicateInd; a parsed wildcard stores -1 here.
		/// </summary>
		long[] _macrosValues;
		/// <summary>
		/// Runs parallel to _macrosValues and says how each value is matched; slots left unfilled
		/// keep the default Equals.
		/// </summary>
		MacrosType[] _macrosTypes;
		public readonly BuffableDescriptor Descriptor;
		/// <summary>
		/// Maps each predicate to its tag, such as "/LEVEL"; it stays null until Init runs, and
		/// indexing it in the name parser before then throws NullReferenceException.
		/// </summary>
		public static Dictionary<BuffConfig.MacrosPredicate, string> MacrosPredicateToString;
		public enum MacrosType
		{
			Equals = 0,
			NotEquals,
			Any
		}

		/// <summary>
		/// Set to false when the config fails, when the name is missing, or when a required value
		/// is not resolved; TestBuffCreation reads it.
		/// </summary>
		bool _initSuccessfull = true; 

		/// <summary>
		/// Parses the predicate values out of the "name" string, taking each value from just after
		/// its tag up to the next slash.
		/// </summary>
		public Buff(CommandData data)
		{
			Config = new BuffConfig(data);
			if (!Config.InitSuccessfull)
				_initSuccessfull = false;
			if (data.ContainsKey("source"))
			{
				Descriptor = BuffableDescriptor.buffableDescriptorByCommandData(data.GetCommandData("source"));
			}
			else
			{
				// Without a "source" entry, the buff gets a descriptor of EntityType.None instead
				// of a null Descriptor.
				Descriptor = new BuffableDescriptor(EntityType.None);
			}
			this._macrosValues = new long[this.Config.PredicatesCount];
			this._macrosTypes = new Buff.MacrosType[this.Config.PredicatesCount];
			if (data.ContainsKey("name"))
			{
				string name = data.GetString("name");
				int lastValueEnd = 1;
				int slot = 0;
				foreach (BuffConfig.MacrosPredicate current in this.Config.MacrosPredicates)
				{
					int valueStart = name.IndexOf(Buff.MacrosPredicateToString[current]);
					// A predicate missing from the name is logged and does not advance slot. Its
					// slot, and the slots after it, keep the defaults 0 and Equals.
					if (valueStart == -1)
					{
						Debug.LogError("ERROR parsing buff " + name);
					}
					else
					{
						// Skip the macro tag and the one separator character after it, so valueStart
						// points at the first character of the value. For example, "/LEVEL" is 6
						// characters, so the value starts 7 past the tag's index.
						valueStart += Buff.MacrosPredicateToString[current].Length + 1;
						// The value ends at the next "/", so each predicate section in the name
						// must be closed by a slash. If none follows, valueEnd is -1 and the Substring
						// below throws.
						int valueEnd = name.IndexOf("/", valueStart);
						if (lastValueEnd < valueEnd + 1)
						{
							lastValueEnd = valueEnd + 1;
						}
						string value = name.Substring(valueStart, valueEnd - valueStart);
						// "*" marks a wildcard, so the slot is stored as Any with -1 as a
						// placeholder value.
						if (value == "*")
						{
							this._macrosValues[slot] = -1L;
							this._macrosTypes[slot] = Buff.MacrosType.Any;
						}
						else
						{
							// A value in the form "((?!X).)*" means "anything but X". For
							// "((?!5).)*", excludedStart skips the 4-character prefix and the end
							// drops the 4-character ").)*" suffix, leaving "5", which is stored as
							// NotEquals.
							if (value.Contains("((?!"))
							{
								int excludedStart = valueStart + "((?!".Length;
								string excludedValue = name.Substring(excludedStart, valueEnd - ").)*".Length - excludedStart);
								this._macrosValues[slot] = Buff.ConvertMacrosPredicateToInt(current, excludedValue);
								this._macrosTypes[slot] = Buff.MacrosType.NotEquals;
							}
							else
							{
								// For numeric predicates a failed TryParse yields 0, not -1, so
								// this check logs only a -1 result returned by the conversion.
								long parsedValue = Buff.ConvertMacrosPredicateToInt(current, value);
								if (parsedValue == -1L)
								{
									Debug.LogError("wrong buff's FullPredicate = " + name);
								}
								this._macrosValues[slot] = parsedValue;
								this._macrosTypes[slot] = Buff.MacrosType.Equals;
							}
						}
						// slot moves only on a parsed predicate, so later values shift down one
						// slot after any missing predicate.
						slot++;
					}
				}
				// A successful parse returns here, so _initSuccessfull keeps the value the config
				// check gave it; reaching the line below means the data had no "name".
				return;
			}
			_initSuccessfull = false;
		}

		/// <summary>
		/// Builds a buff from a config and the values its Resolved predicates need; desc may be
		/// null, which ToString handles.
		/// </summary>
		public Buff(BuffConfig buffConfig, Dictionary<BuffConfig.MacrosPredicate, long> valuesToResolve, BuffableDescriptor desc = null)
		{
			Config = buffConfig;
			_initSuccessfull = ResolveConfigToCurrBuff(valuesToResolve);
			Descriptor = desc;
		}

		/// <summary>
		/// The result of ResolveConfigToCurrBuff is discarded here, so _initSuccessfull stays true
		/// even when resolving fails.
		/// </summary>
		[Obsolete]
		public Buff(BuffsContainer buffsContainer, Dictionary<BuffConfig.MacrosPredicate, long> valuesToResolve)
		{
			Config = new BuffConfig(buffsContainer);
			ResolveConfigToCurrBuff(valuesToResolve);
			Descriptor = buffsContainer.Descriptor;
		}

		/// <summary>
		/// Turns predicate text into its stored number. Numeric predicates use TryParse and get 0
		/// on bad input. Entity types and categories go through Entity helpers. The other listed
		/// kinds use Enum.Parse, which is case-sensitive and throws ArgumentException on an unknown
		/// name. An unlisted predicate logs an error and returns 0.
		/// </summary>
		public static long ConvertMacrosPredicateToInt(BuffConfig.MacrosPredicate type, string val)
		{
			long result;
			switch (type)
			{
			case BuffConfig.MacrosPredicate.BASE_ID:
			case BuffConfig.MacrosPredicate.BUILDING_ID:
			case BuffConfig.MacrosPredicate.LEVEL:
			case BuffConfig.MacrosPredicate.LORD_ID:
			case BuffConfig.MacrosPredicate.WEAPON_SECTOR_INDEX:
				long.TryParse(val, out result);
				break;
			case BuffConfig.MacrosPredicate.BUILDING_TYPE:
			case BuffConfig.MacrosPredicate.TYPE:
			case BuffConfig.MacrosPredicate.PRODUCT_TYPE:
			case BuffConfig.MacrosPredicate.LORD_TYPE:
			case BuffConfig.MacrosPredicate.WEAPON_TYPE:
			case BuffConfig.MacrosPredicate.CARD_TYPE:
			case BuffConfig.MacrosPredicate.ENTITY_TYPE:
			case BuffConfig.MacrosPredicate.LOT_TYPE:
				result = (int)Entity.NameToEntityType(val);
				break;
			case BuffConfig.MacrosPredicate.BASE_TYPE:
				result = (int)Enum.Parse(typeof(BasesConfig.BaseType), val);
				break;
			case BuffConfig.MacrosPredicate.PROCESS_TYPE:
				result = (int)Enum.Parse(typeof(ProcessType), val);
				break;
			case BuffConfig.MacrosPredicate.SHIP_TYPE:
				result = (int)Enum.Parse(typeof(ShipType), val);
				break;
			case BuffConfig.MacrosPredicate.WEAPON_CATEGORY:
				result = (int)Enum.Parse(typeof(WeaponCategory), val);
				break;
			case BuffConfig.MacrosPredicate.CATEGORY:
			case BuffConfig.MacrosPredicate.LOT_CATEGORY:
				result = (int)Entity.NameToEntityCategory(val);
				break;
			case BuffConfig.MacrosPredicate.CONTACT_LIST_TYPE:
				result = (int)Enum.Parse(typeof(CONTACT_LIST_TYPE), val);
				break;
			case BuffConfig.MacrosPredicate.OBJECT_TYPE:
				result = (int)Enum.Parse(typeof(DiscoveringObjectType), val);
				break;
			case BuffConfig.MacrosPredicate.BATTLE_TYPE:
				result = (int)Entity.StringToBattleType(val);
				break;
			case BuffConfig.MacrosPredicate.SHOP_OPERATION:
				result = (int)Enum.Parse(typeof(ShopController2.ShopOperation), val);
				break;
			case BuffConfig.MacrosPredicate.EVENT_TYPE:
				result = (int)Enum.Parse(typeof(EventsType), val);
				break;
			default:
				result = 0;
				Debug.LogError("ConvertMacrosPredicateToInt error");
				break;
			}
			return result;
		}

		/// <summary>
		/// Reverses ConvertMacrosPredicateToInt for the same predicate groups. A number with no
		/// matching enum member comes back as its digits from ToString, and an unlisted predicate
		/// returns an empty string.
		/// </summary>
		public static string ConvertIntToMacrosPredicate(BuffConfig.MacrosPredicate type, long ind)
		{
			string result;
			switch (type)
			{
			case BuffConfig.MacrosPredicate.BASE_ID:
			case BuffConfig.MacrosPredicate.BUILDING_ID:
			case BuffConfig.MacrosPredicate.LEVEL:
			case BuffConfig.MacrosPredicate.LORD_ID:
			case BuffConfig.MacrosPredicate.WEAPON_SECTOR_INDEX:
				result = ind.ToString();
				break;
			case BuffConfig.MacrosPredicate.BUILDING_TYPE:
			case BuffConfig.MacrosPredicate.TYPE:
			case BuffConfig.MacrosPredicate.PRODUCT_TYPE:
			case BuffConfig.MacrosPredicate.LORD_TYPE:
			case BuffConfig.MacrosPredicate.WEAPON_TYPE:
			case BuffConfig.MacrosPredicate.CARD_TYPE:
			case BuffConfig.MacrosPredicate.ENTITY_TYPE:
			case BuffConfig.MacrosPredicate.LOT_TYPE:
				result = Entity.EntityTypeToName((EntityType)ind);
				break;
			case BuffConfig.MacrosPredicate.BASE_TYPE:
				result = ((BasesConfig.BaseType)ind).ToString();
				break;
			case BuffConfig.MacrosPredicate.PROCESS_TYPE:
				result = ((ProcessType)ind).ToString();
				break;
			case BuffConfig.MacrosPredicate.SHIP_TYPE:
				result = ((ShipType)ind).ToString();
				break;
			case BuffConfig.MacrosPredicate.WEAPON_CATEGORY:
				result = ((WeaponCategory)ind).ToString();
				break;
			case BuffConfig.MacrosPredicate.CATEGORY:
			case BuffConfig.MacrosPredicate.LOT_CATEGORY:
				result = Entity.EntityCategoryToName((EntityCategory)ind);
				break;
			case BuffConfig.MacrosPredicate.CONTACT_LIST_TYPE:
				result = ((CONTACT_LIST_TYPE)ind).ToString();
				break;
			case BuffConfig.MacrosPredicate.OBJECT_TYPE:
				result = ((DiscoveringObjectType)ind).ToString();
				break;
			case BuffConfig.MacrosPredicate.BATTLE_TYPE:
				result = Entity.BattleTypeToString((BattleType)ind);
				break;
			case BuffConfig.MacrosPredicate.SHOP_OPERATION:
				result = ((ShopController2.ShopOperation)ind).ToString();
				break;
			case BuffConfig.MacrosPredicate.EVENT_TYPE:
				result = ((EventsType)ind).ToString();
				break;
			default:
				result = string.Empty;
				Debug.LogError("ConvertIntToMacrosPredicate error");
				break;
			}
			return result;
		}

		/// <summary>
		/// Builds the tag map from every MacrosPredicate member, so LEVEL maps to "/LEVEL". Calling
		/// it again replaces the map instead of adding to it.
		/// </summary>
		public static void Init()
		{
			MacrosPredicateToString = new Dictionary<BuffConfig.MacrosPredicate, string>();
			foreach (BuffConfig.MacrosPredicate i in Enum.GetValues(typeof(BuffConfig.MacrosPredicate)))
				MacrosPredicateToString.Add(i, "/" + i.ToString());
		}

		/// <summary>
		/// Yields the stored values in config slot order, with wildcard slots as -1 when parsed
		/// from a name.
		/// </summary>
		public IEnumerable<long> PredicatesValues
		{
			get
			{
				return _macrosValues;
			}
		}
		/// <summary>
		/// Rebuilds both arrays from the config. A config type of Any becomes Any, ConstantExcluded
		/// becomes NotEquals, and all others become Equals. Resolved predicates take their value
		/// from valuesToResolve, and every other predicate, Any included, takes
		/// Config.GetConstantValue. Returns false when any Resolved predicate has no supplied
		/// value.
		/// </summary>
		private bool ResolveConfigToCurrBuff(Dictionary<BuffConfig.MacrosPredicate, long> valuesToResolve)
		{
			bool p_success = true;

			_macrosValues = new long[Config.PredicatesCount];
			_macrosTypes = new MacrosType[Config.PredicatesCount];
			var p_count = 0;
			foreach (BuffConfig.MacrosPredicate predicate in Config.MacrosPredicates)
			{
				var confPredType = Config.GetPredicateType(predicate);
				var macrosTypeToAssign = confPredType == BuffConfig.MacrosConfigType.Any 
										? MacrosType.Any 
										: confPredType == BuffConfig.MacrosConfigType.ConstantExcluded
											? MacrosType.NotEquals
											: MacrosType.Equals;
				// A supplied value is used only for a Resolved predicate; entries for constant or
				// Any predicates are ignored.
				if (valuesToResolve.ContainsKey(predicate) && confPredType == BuffConfig.MacrosConfigType.Resolved)
				{
					_macrosValues[p_count] = valuesToResolve[predicate];
					_macrosTypes[p_count] = macrosTypeToAssign;
				}
				else
				{
					if (confPredType == BuffConfig.MacrosConfigType.Resolved)
					{
						// The unresolved slot keeps the default value 0 and type Equals, but the
						// loop continues so the remaining slots are still filled.
						p_success = false;
						Debug.LogError("Not all buffs resolved, cant create buff from config.");
					}
					else
					{
						_macrosValues[p_count] = Config.GetConstantValue(predicate);
						_macrosTypes[p_count] = macrosTypeToAssign;
					}
				}
				p_count++;
			}
			return p_success;
		}

		/// <summary>
		/// Diagnostic helper that parses data into a new Buff and logs its fields beside the
		/// matching fields of a BuffsContainer so the two can be compared.
		/// </summary>
		public static void TestBuffCreation(CommandData data, BuffsContainer oldBuff)
		{
			Buff testBuff = new Buff(data);

			string str = "old buff logging:\n";
			str += "Multiplier=" + oldBuff.Multiplier + "\n";
			str += "Addition=" + oldBuff.Addition + "\n";
			str += "ApplyOrder=" + oldBuff.ApplyOrder + "\n";
			str += "FullPredicate=" + oldBuff.FullPredicate + "\n";
			str += "new buff logging:\n";
			str += "Multiplier=" + testBuff.Config.Multiplier + "\n";
			str += "Addition=" + testBuff.Config.Addition + "\n";
			str += "ApplyOrder=" + testBuff.Config.Order + "\n";
			str += "_name=" + testBuff.Config.Name + "\n";

			foreach (BuffConfig.MacrosPredicate predicate in testBuff.Config.MacrosPredicates)
			{
			    // Looks the slot up through the config index, printing each value as text through
			    // ConvertIntToMacrosPredicate.
			    int ind = testBuff.Config.GetPredicateInd(predicate);
			    str += "predicate=" + predicate + "; value=" + 
			    ConvertIntToMacrosPredicate(predicate, testBuff._macrosValues[ind]) + 
			    " macros type="+testBuff._macrosTypes[ind]+"\n";
			}
			str += testBuff._initSuccessfull.ToString();
			if (testBuff._initSuccessfull == false)
				Debug.Log("Buff creation test failed");

			Debug.Log(str);
		}

		/// <summary>
		/// Matches only when the names agree, every buff slot exists on the buffable and passes the
		/// static AppliesTo, and every predicate the buffable reports is also in this buff's
		/// config. For example, a buff with only LEVEL=3 rejects a buffable that also reports
		/// BASE_ID.
		/// </summary>
		public bool AppliesTo(Buffable buffable)
		{
			if (buffable.Name != Config.Name)
				return false;
			for (int ind = 0; ind < _macrosTypes.Length; ind++)
			{
				var predicate = Config.GetPredicate(ind);
				if (!buffable.GetPredicateValueExists(predicate))
					return false;
				var val = _macrosValues[ind];
				var macrosType = _macrosTypes[ind];
				var value = buffable.GetPredicateValue(predicate);
				if (!AppliesTo(macrosType, val, value))
					return false;
			}
			var buffablePredicates = buffable.GetPredicateMacroses();
			foreach (var bufPredicate in buffablePredicates)
			{
				var buffInd = Config.GetPredicateInd(bufPredicate);
				if (buffInd == -1)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Any always passes. Equals 5 passes only a resolved value of 5, and NotEquals 5 passes 4
		/// but not 5.
		/// </summary>
		public static bool AppliesTo(MacrosType macrosType, long macrosValue, long macrosResolvedValue)
		{
			if (macrosType == MacrosType.Equals && macrosResolvedValue != macrosValue)
				return false;
			if (macrosType == MacrosType.NotEquals && macrosResolvedValue == macrosValue)
				return false;
			return true;
		}

		/// <summary>
		/// True when the other buff matches everything this buff matches: same name, the same
		/// predicate set checked in both directions, and each slot either Any in the other buff or
		/// equal in both type and value. For example, LEVEL=3 is a subset of LEVEL=*, but LEVEL=*
		/// is not a subset of LEVEL=3.
		/// </summary>
		public bool IsSubsetOf(Buff otherBuff)
		{
			if (otherBuff.Config.Name != Config.Name)
				return false;
			for (int curInd = 0; curInd < _macrosTypes.Length; curInd++)
			{
				var curPredicate = Config.GetPredicate(curInd);
				var curVal = _macrosValues[curInd];
				var curMacrosType = _macrosTypes[curInd];
				var otherBuffInd = otherBuff.Config.GetPredicateInd(curPredicate);
				if (otherBuffInd == -1)
					return false;
				var otherVal = otherBuff._macrosValues[otherBuffInd];
				var otherMacrosType = otherBuff._macrosTypes[otherBuffInd];
				if (otherMacrosType != MacrosType.Any)
				{
					if (otherMacrosType != curMacrosType)
						return false;
					if (curVal != otherVal)
						return false;
				}
			}
			// This pass rejects the case where the other buff has a predicate this buff lacks.
			for (int ind = 0; ind < otherBuff._macrosTypes.Length; ind++)
			{
				var otherPredicate = otherBuff.Config.GetPredicate(ind);
				var curBuffInd = Config.GetPredicateInd(otherPredicate);
				if (curBuffInd == -1)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Checks whether both buffs could match a common object. The names and predicate sets must
		/// agree, and a slot with Any on either side always passes. Two Equals slots need the same
		/// value; an Equals slot paired with a NotEquals slot needs different values, so LEVEL=3
		/// and LEVEL!=3 do not intersect.
		/// </summary>
		public bool IntersectionExists(Buff otherBuff)
		{
			if (otherBuff.Config.Name != Config.Name)
				return false; 
			for (int curInd = 0; curInd < _macrosTypes.Length; curInd++)
			{
				var curPredicate = Config.GetPredicate(curInd);
				var curVal = _macrosValues[curInd];
				var curMacrosType = _macrosTypes[curInd];
				var otherBuffInd = otherBuff.Config.GetPredicateInd(curPredicate);
				if (otherBuffInd == -1)
					return false;
				var otherVal = otherBuff._macrosValues[otherBuffInd];
				var otherMacrosType = otherBuff._macrosTypes[otherBuffInd];
				if (otherMacrosType != MacrosType.Any && curMacrosType != MacrosType.Any)
				{
					if (otherMacrosType == MacrosType.Equals)
					{
						if (curMacrosType == MacrosType.Equals)
						{
							if (curVal != otherVal)
								return false;
						}
						else
						{
							if (curVal == otherVal)
								return false;
						}
					}
					else
					{
						if (curMacrosType == MacrosType.Equals)
						{
							if (curVal == otherVal)
								return false;
						}
						else
						{
							if (curVal != otherVal)
								return false;
						}
					}
				}
			}
			// As in IsSubsetOf, a predicate present only in the other buff means no intersection.
			var otherBuffPredicates = otherBuff.Config.MacrosPredicates;
			foreach (var otherPredicate in otherBuffPredicates)
			{
				var curBuffInd = Config.GetPredicateInd(otherPredicate);
				if (curBuffInd == -1)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Produces text such as "no desc name=N, predicates=LEVEL=3; BASE_ID!=7; TYPE=*; ; value;
		/// apply order=1", with raw numbers rather than names for the values.
		/// </summary>
		public override string ToString()
		{
			string descStr = "no desc";
			if (Descriptor != null)
				descStr = Descriptor.localizedName;	

			var result = string.Format("{0} name={1}, predicates=", descStr, Config.Name);
			for (int z = 0; z < (Config.PredicatesCount); ++z)
			{
				var pred = Config.GetPredicate(z);
				string str;
				switch(_macrosTypes[z])
				{
					case MacrosType.Equals:
					default:
						str = "=" + _macrosValues[z];
						break;
					case MacrosType.NotEquals:
						str = "!=" + _macrosValues[z];
						break;
					case MacrosType.Any:
						str = "=*";
						break;
				}
				result += string.Format("{0}{1}; ", pred.ToString(), str);
				
			}
			result += "; " + Config.GetBuffValue + "; apply order=" + Config.Order;
			return result;
		}

		/// <summary>
		/// Returns -1 when the config lacks the predicate, the same number a parsed wildcard slot
		/// holds, so -1 alone does not show which case applied.
		/// </summary>
		public long GetValueByMacrosPredicate(BuffConfig.MacrosPredicate macrosPredicate)
		{
			var ind = Config.GetPredicateInd(macrosPredicate);
			if (ind == -1)
				return -1;
			else
				return this._macrosValues[ind];
		}

		/// <summary>
		/// A predicate this buff does not have is reported as Any.
		/// </summary>
		public MacrosType GetMacrosType(BuffConfig.MacrosPredicate macrosPredicate)
		{
			var ind = Config.GetPredicateInd(macrosPredicate);
			if (ind == -1)
				return MacrosType.Any;
			return _macrosTypes[ind];
		}
	}
}
