/*
 * BuffConfig turns a buff's predicate text into a name plus a set of macro entries, each with its
 * predicate, constant value and match kind, and carries the buff's multiplier, addition, apply
 * order and optional limits. The CommandData constructor reads the numbers and the apply order,
 * then passes the predicate text to ParseFullPredicate. ParseFullPredicate fills three parallel
 * arrays, which the lookup, equality and IsSubsetOf methods all index together. Limit configs are
 * folded with ResetLimits followed by EncapsulateLimits. Static helpers turn values or limits into
 * display strings through localization lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Astrolords.Datatypes;
using UnityEngine;
using AstroLords.Domain;

namespace AstroLords.Buffs
{
	/// <summary>
	/// _predicateNames, _predicateConstValues and _predicateTypes are parallel: index i of each
	/// describes one macro, so they are always rebuilt together.
	/// </summary>
	public class BuffConfig
	{		
		/// <summary>
		/// Возможные типы настроек в макросе предиката.
		/// </summary>
		public enum MacrosConfigType
		{
			/// <summary>
			/// Задаётся константой определённого типа.
			/// </summary>
			Constant,
			
			/// <summary>
			/// Задаётся константой, все значения данного параметра, кроме указанного будут приниматься в расчёт.
			/// </summary>
			ConstantExcluded,
			
			/// <summary>
			/// Значение заменяется при применении бафа на актуальное.
			/// </summary>
			Resolved,
			
			/// <summary>
			/// Значение этого параметра не учитывается.
			/// </summary>
			Any
		}
		
		/// <summary>
		/// ParseFullPredicate visits these members in declaration order and finds each in the text
		/// through Buff.MacrosPredicateToString.
		/// </summary>
		[Beebyte.Obfuscator.SkipAttribute]
		public enum MacrosPredicate
		{
			BASE_ID,
			BASE_TYPE,
			PROCESS_TYPE,
			BUILDING_TYPE,
			//Тип конкретной постройки, глобальный идентификатор из БД
			BUILDING_ID,
			CATEGORY,
			TYPE,
			LEVEL,
			PRODUCT_TYPE,
			/// <summary>
			/// Идентификатор лорда.
			/// </summary>
			LORD_ID,
			//Тип лорда(основной, на пятьсот рублей, похищенный и т.п.)
			LORD_TYPE,
			SHIP_TYPE,
			WEAPON_SECTOR_INDEX,
			WEAPON_TYPE,
			WEAPON_CATEGORY,
			//Тип списка контактов по которому проверяется условие скидки(СОЮЗники, враги, соседи) 
			CONTACT_LIST_TYPE,
			CARD_TYPE,
			ENTITY_TYPE,
			OBJECT_TYPE,
			BATTLE_TYPE,
			LOT_CATEGORY,
		    LOT_TYPE,
			SHOP_OPERATION,
			EVENT_TYPE
		}



		
		/// <summary>
		/// Holds the text after the furthest parsed macro segment, minus one trailing slash; Type,
		/// statisticsCategory and the equality checks read it.
		/// </summary>
		private string _name;
		
		private MacrosPredicate[] _predicateNames;
		private long[] _predicateConstValues;
		private MacrosConfigType[] _predicateTypes;
		
		
		/// <summary>
		/// Readonly, so only constructors set it; the string-only constructor leaves it at its
		/// default value.
		/// </summary>
		public readonly BuffApplyOrder Order;
		
		/// <summary>
		/// Only the CommandData constructor sets this; every other constructor leaves it false.
		/// </summary>
		private bool _initSuccessfull;
		/// <summary>
		/// Filled on first read of statisticsCategory.
		/// </summary>
		private StatisticsConfigInfo _statisticsCategory;
		
		/// <summary>
		/// Any exception during parsing is logged and swallowed, leaving the fields set so far;
		/// InitSuccessfull becomes false in that case.
		/// </summary>
		public BuffConfig(CommandData data)
		{
			try
			{
				// Starts true; each failing check below sets it false without stopping the rest of
				// the parsing.
				_initSuccessfull = true;

				// Missing keys leave Multiplier and Addition at 0.
				if (data.ContainsKey("multiplier"))
				{
					Multiplier = data.GetFloat("multiplier");
				}

				if (data.ContainsKey("addition"))
				{
					Addition = data.GetFloat("addition");
				}


				if (data.ContainsKey("applyingOrder"))
				{
					// The raw value may be an int index or a name, so its runtime type picks the
					// conversion.
					object apply = data.GetRawValue("applyingOrder", null);

					if (apply is int)
					{
						// An int index counts from 0 (First), one below BuffApplyOrder's numbering; an
						// out-of-range int yields an undefined enum value.
						Order = (BuffApplyOrder)((int)apply + 1);
					}
					else if (apply is string)
					{
						// Unknown names fall back to First without marking the init as failed.
						Order = StringToApplyOrder((string)apply);
					}
					else
					{
						// Any other value type is treated as invalid input.
						Order = BuffApplyOrder.First;
						_initSuccessfull = false;
					}
				}
				else
				{
					Order = BuffApplyOrder.First;
				}


				FullPredicate = string.Empty;


				// A "name" key takes priority over "predicate"; either one carries the full
				// predicate text.
				if (data.ContainsKey("name"))
				{
					FullPredicate = data.GetString("name");
				}
				else
				{
					FullPredicate = data.GetString("predicate");
				}


				_name = string.Empty;

				// An empty or null predicate skips parsing and marks the init as failed.
				if (!string.IsNullOrEmpty(FullPredicate))
				{
					ParseFullPredicate(FullPredicate);
				}
				else
				{
					_initSuccessfull = false;
				}

			}
			catch
			{
				_initSuccessfull = false;
				// The whole source data is logged as JSON so the bad entry can be found.
				Debug.LogError("Wrong buff config = " + data.ToJson());
			}
		}

		
		[Obsolete("This constructor only arranging predicates and does not changing values!")]
		public BuffConfig(BuffsContainer buffsContainer)
		{
			// Copies the numbers and order from the container and rebuilds the predicate arrays
			// from its text; the limits stay 0.
			Multiplier = buffsContainer.Multiplier;
			Addition = buffsContainer.Addition;
			Order = buffsContainer.ApplyOrder;

			FullPredicate = buffsContainer.FullPredicate;

			ParseFullPredicate(FullPredicate);
		}

		[Obsolete("This constructor only arranging predicates and does not changing values!")]
		public BuffConfig(string fullPredicate)
		{
			// Sets only the predicate data; Multiplier, Addition and the limits stay 0.
			FullPredicate = fullPredicate;

			ParseFullPredicate(fullPredicate);
		}

		/// <summary>
		/// Builds a limit config, which makes GetBuffValue show bounds instead of multiplier and
		/// addition; pass -1 for a bound to leave it absent.
		/// </summary>
		public BuffConfig(string fullPredicate, float absoluteMinimum, float absoluteMaximum, float relativeMinimum, float relativeMaximum)
		{
			FullPredicate = fullPredicate;
			ParseFullPredicate(fullPredicate);

			Order = BuffApplyOrder.Limit;
			AbsoluteMinimum = absoluteMinimum;
			AbsoluteMaximum = absoluteMaximum;
			RelativeMinimum = relativeMinimum;
			RelativeMaximum = relativeMaximum;
		}

		
		/// <summary>
		/// Used by Copy; it allocates new arrays and copies them element by element, so the copy
		/// shares no array with its source. All three input arrays must be at least as long as
		/// predicateNames.
		/// </summary>
		private BuffConfig(string name, 
			MacrosPredicate[] predicateNames, long[] predicateConstValues, MacrosConfigType[] predicateTypes,
			BuffApplyOrder Order, float Multiplier, float Addition, string fullPredicate)
		{
			_name = name;
			_predicateNames = new MacrosPredicate[predicateNames.Length];
			_predicateConstValues = new long[predicateNames.Length];
			_predicateTypes = new MacrosConfigType[predicateNames.Length];

			for (int i = 0; i < predicateNames.Length; i++)
			{
				_predicateNames[i] = predicateNames[i];
				_predicateConstValues[i] = predicateConstValues[i];
				_predicateTypes[i] = predicateTypes[i];
			}

			this.Order = Order;
			this.Multiplier = Multiplier;
			this.Addition = Addition;

			FullPredicate = fullPredicate;
		}
		
		/// <summary>
		/// Only the three upper-case names map; any other string gives First.
		/// </summary>
		static private BuffApplyOrder StringToApplyOrder(string val)
		{
			switch(val)
			{
				case "FIRST":
					return BuffApplyOrder.First;
				case "SECOND":
					return BuffApplyOrder.Second;
				case "THIRD":
					return BuffApplyOrder.Third;
				default:
					return BuffApplyOrder.First;
			}
		}

		public BuffType Type
		{
			get
			{
				return GetBuffType(Name);
			}
		}

		/// <summary>
		/// Exact, case-sensitive match: "CAPACITY" gives Capacity, while "capacity" gives
		/// Undefined.
		/// </summary>
		public static BuffType GetBuffType(string buffName)
		{
			switch (buffName)
			{
				case "PERFORMANCE":
					return BuffType.Performance;
				case "CAPACITY":
					return BuffType.Capacity;
				case "CONSTRUCTION_SLOT/MAX_ORDER_COUNT":
					return BuffType.MaxOrderCount;
				default:
					return BuffType.Undefined;
			}
		}


		/// <summary>
		/// A fraction: 0.15 is shown as 15% by GetShownValue.
		/// </summary>
		public float Multiplier
		{
			get;
			private set;
		}

		public float Addition
		{
			get;
			private set;
		}

		/// <summary>
		/// Bounds matter only for Limit configs; relative bounds are fractions shown as
		/// percentages, so 0.2 appears as 20%.
		/// </summary>
		public float AbsoluteMinimum
		{
			get;
			private set;
		}

		public float AbsoluteMaximum
		{
			get;
			private set;
		}

		public float RelativeMinimum
		{
			get;
			private set;
		}

		public float RelativeMaximum
		{
			get;
			private set;
		}


		/// <summary>
		/// A bound counts as present when it is above -float.Epsilon. A 0, which is also the value
		/// of an unset property, therefore counts as a real bound, and only negatives such as the
		/// -1 from ResetLimits mean absent.
		/// </summary>
		public bool HasAbsoluteMinimum
		{
			get
			{
				return AbsoluteMinimum > -float.Epsilon;
			}
		}

		public bool HasAbsoluteMaximum
		{
			get
			{
				return AbsoluteMaximum > -float.Epsilon;
			}
		}

		public bool HasRelativeMinimum
		{
			get
			{
				return RelativeMinimum > -float.Epsilon;
			}
		}

		public bool HasRelativeMaximum
		{
			get
			{
				return RelativeMaximum > -float.Epsilon;
			}
		}


		/// <summary>
		/// Buffs flagged as time-based store milliseconds and are shown in seconds; all others
		/// print the raw float.
		/// </summary>
		public string AbsoluteMinimumFormatted
		{
			get
			{
				if (ConfigGeneralVisualization.BuffShownInSeconds(Name))
				{
					return MsToSeconds(AbsoluteMinimum);
				}
				return AbsoluteMinimum.ToString();
			}
		}

		public string AbsoluteMaximumFormatted
		{
			get
			{
				if (ConfigGeneralVisualization.BuffShownInSeconds(Name))
				{
					return MsToSeconds(AbsoluteMaximum);
				}
				return AbsoluteMaximum.ToString();
			}
		}

		/// <summary>
		/// 1500 becomes 1.5 plus the localized short-second suffix; the 0.## format drops trailing
		/// zeros, so 2000 gives 2.
		/// </summary>
		private string MsToSeconds(float timeInTicks)
		{
			var second = timeInTicks / 1000f;

			return string.Format("{0:0.##}{1}", second, AstroLordsLocalization.getValue("SHORT_SECOND_TITLE"));
		}


		/// <summary>
		/// Marks all four bounds absent; call this before folding with EncapsulateLimits so that
		/// the first config's bounds are taken as they stand.
		/// </summary>
		public void ResetLimits()
		{
			AbsoluteMinimum = -1f;
			AbsoluteMaximum = -1f;

			RelativeMinimum = -1f;
			RelativeMaximum = -1f;
		}

		/// <summary>
		/// Narrows this config to the overlap of both ranges. Minimums need no presence check,
		/// because an absent -1 always loses Max to a set value. A maximum is compared only when
		/// both sides have one; otherwise the present one is taken. Example: minimums 5 and 10 give
		/// 10, and maximums 100 and absent give 100.
		/// </summary>
		public void EncapsulateLimits(BuffConfig config)
		{
			AbsoluteMinimum = Mathf.Max(config.AbsoluteMinimum, AbsoluteMinimum);
			RelativeMinimum = Mathf.Max(config.RelativeMinimum, RelativeMinimum);

			if (config.HasAbsoluteMaximum)
			{
				if (HasAbsoluteMaximum)
				{
					AbsoluteMaximum = Mathf.Min(config.AbsoluteMaximum, AbsoluteMaximum);
				}
				else
				{
					AbsoluteMaximum = config.AbsoluteMaximum;
				}
			}

			if (config.HasRelativeMaximum)
			{
				if (HasRelativeMaximum)
				{
					RelativeMaximum = Mathf.Min(config.RelativeMaximum, RelativeMaximum);
				}
				else
				{
					RelativeMaximum = config.RelativeMaximum;
				}
			}
		}


		/// <summary>
		/// Returns empty when no bound is set. Otherwise it writes a min part and a max part,
		/// separated by three spaces, and each part joins its absolute and relative bound with the
		/// localized OR word when both exist. Relative bounds print as percentages, with a minus
		/// for the minimum and a plus for the maximum; a lone relative minimum of 0.2 gives the
		/// BUFF_LIMIT_MIN_VALUE text followed by -20%.
		/// </summary>
		public static string GetLocalizedBuffLimits(BuffConfig totalLimitConfig)
		{
			if (!totalLimitConfig.HasAbsoluteMaximum &&
			    !totalLimitConfig.HasAbsoluteMinimum &&
			    !totalLimitConfig.HasRelativeMaximum &&
			    !totalLimitConfig.HasRelativeMinimum)
			{
				return string.Empty;
			}

			var sb = new StringBuilder();

			sb.Append("[555555]");

			if (totalLimitConfig.HasAbsoluteMinimum || totalLimitConfig.HasRelativeMinimum)
			{
				var minAndLabel = string.Empty;
				if (totalLimitConfig.HasAbsoluteMinimum &&
					totalLimitConfig.HasRelativeMinimum)
				{
					minAndLabel = string.Format(" {0} ", AstroLordsLocalization.getValue("OR"));
				}

				var absMinFormatted = totalLimitConfig.AbsoluteMinimumFormatted;
				// Slots are used out of order: {3} is a fixed tag placed before the values, and
				// {4} is the OR separator between absolute {1} and relative {2}.
				sb.AppendFormat("{0} {3}{1}{4}{2}[-]",
					AstroLordsLocalization.getValue("BUFF_LIMIT_MIN_VALUE"),
					totalLimitConfig.HasAbsoluteMinimum ? absMinFormatted : string.Empty,
					totalLimitConfig.HasRelativeMinimum ? string.Format("-{0}%", totalLimitConfig.RelativeMinimum * 100) : string.Empty,
					"[999999]",
					minAndLabel);
			}

			if (totalLimitConfig.HasAbsoluteMaximum || totalLimitConfig.HasRelativeMaximum)
			{
				if (totalLimitConfig.HasAbsoluteMinimum || totalLimitConfig.HasRelativeMinimum)
				{
					// The spacer is needed only when a min part was written before this one.
					sb.Append("   ");
				}

				var maxAndLabel = string.Empty;
				if (totalLimitConfig.HasAbsoluteMaximum &&
					totalLimitConfig.HasRelativeMaximum)
				{
					maxAndLabel = string.Format(" {0} ", AstroLordsLocalization.getValue("OR"));
				}

				var absMaxFormatted = totalLimitConfig.AbsoluteMaximumFormatted;
				sb.AppendFormat("{0} {3}{1}{4}{2}[-]",
					AstroLordsLocalization.getValue("BUFF_LIMIT_MAX_VALUE"),
					totalLimitConfig.HasAbsoluteMaximum ? absMaxFormatted : string.Empty,
					totalLimitConfig.HasRelativeMaximum ? string.Format("+{0}%", totalLimitConfig.RelativeMaximum * 100) : string.Empty,
					"[999999]",
					maxAndLabel);
			}

			sb.Append("[-]");
			return sb.ToString();
		}

		/// <summary>
		/// BuffsController decides which limits apply to the given buff; this method only formats
		/// them.
		/// </summary>
		public static string GetLocalizedBuffLimitsForBuff(BuffConfig config)
		{
			var totalLimitConfig = BuffsController.GetShownLimitsForBuff(config);
			return GetLocalizedBuffLimits(totalLimitConfig);
		}

		/// <summary>
		/// Keeps the raw predicate text; the title and description localization keys are built from
		/// it, not from Name.
		/// </summary>
		[Obsolete("Use predicates instead debug string!")]
		public string FullPredicate
		{
			get;
			private set;
		}


		public string Name
		{
			get
			{
				return _name;
			}

		}


		public bool InitSuccessfull
		{
			get
			{
				return _initSuccessfull;
			}
		}



		/// <summary>
		/// Enumerates in the same index order used by GetPredicate and GetPredicateInd.
		/// </summary>
		public IEnumerable<MacrosPredicate> MacrosPredicates
		{
			get
			{
				return _predicateNames;
			}
		}

		public bool PredicateExists(MacrosPredicate predicate)
		{
			return GetPredicateInd(predicate) != -1;
		}


		/// <summary>
		/// Returns -1 both for an absent macro and for Any or Resolved macros, which store -1; use
		/// GetPredicateType to tell these apart.
		/// </summary>
		public long GetConstantValue(MacrosPredicate predicate)
		{
			int ind = GetPredicateInd(predicate);

			if (ind != -1)
			{
				return _predicateConstValues[ind];
			}
			else
			{
				return -1;
			}
		}


		/// <summary>
		/// An absent macro reports Any, the same as a parameter that is not taken into account.
		/// </summary>
		public MacrosConfigType GetPredicateType(MacrosPredicate predicate)
		{
			int ind = GetPredicateInd(predicate);

			if (ind == -1)
			{
				return MacrosConfigType.Any;
			}
			else
			{
				return _predicateTypes[ind];
			}
		}

		/// <summary>
		/// No range check is made; ind must be below PredicatesCount.
		/// </summary>
		public MacrosPredicate GetPredicate(int ind)
		{
			return _predicateNames[ind];
		}

		/// <summary>
		/// For each enum member in turn, this finds the member's string, skips it plus one
		/// separator character, and reads up to the next '/' as the assignment. A '*' means Any.
		/// Text with "((?!" means ConstantExcluded. Text with "${" means Resolved. Anything else
		/// becomes a Constant through Buff.ConvertMacrosPredicateToInt. For text shaped like
		/// M=5/NAME/, where M is the member's string, the assignment is 5 and the name is NAME.
		/// </summary>
		private void ParseFullPredicate(string fullPredicate)
		{
			var predicateConstValues = new Dictionary<MacrosPredicate, long>();
			var predicateIsUnassigned = new Dictionary<MacrosPredicate, MacrosConfigType>();

			_name = string.Empty;

			if (!string.IsNullOrEmpty(fullPredicate))
			{
				// curInd starts at 1, so with no macros found the name is the whole text minus its
				// first character.
				int curInd = 1;
				foreach (MacrosPredicate macType in Enum.GetValues(typeof(MacrosPredicate)))
				{
					int startInd = -1;
					if (!string.IsNullOrEmpty(fullPredicate) && Buff.MacrosPredicateToString != null)
					{
						startInd = fullPredicate.IndexOf(Buff.MacrosPredicateToString[macType]);
					}

					if (startInd == -1)
					{
						// Не нашли такого макроса
						continue;
					}


					startInd += Buff.MacrosPredicateToString[macType].Length + 1;
					int endInd = fullPredicate.IndexOf("/", startInd);

					// Keeps the furthest segment end, so the name starts after every macro
					// whatever their order in the text.
					if (curInd < endInd + 1)
					{
						curInd = endInd + 1;
					}

					string macrosAssigment = fullPredicate.Substring(startInd, endInd - startInd);

					if (macrosAssigment == "*")
					{
						// Dictionary.Add would throw on a repeated key, but each enum member is
						// visited only once.
						predicateConstValues.Add(macType, -1);
						predicateIsUnassigned.Add(macType, MacrosConfigType.Any);
					}
					else
					{
						if (macrosAssigment.Contains("((?!"))
						{
							// Макрос со значением, которое нужно проигнорировать
							int valInd = startInd + "((?!".Length;
							// For ((?!7).)* this reads 7; the length arithmetic expects the
							// assignment to end with ").)*" right before the '/'.
							string macVal = fullPredicate.Substring(valInd, endInd - ").)*".Length - valInd);
							long constVal = Buff.ConvertMacrosPredicateToInt(macType, macVal);

							predicateConstValues.Add(macType, constVal);
							predicateIsUnassigned.Add(macType, MacrosConfigType.ConstantExcluded);
						}
						else if (macrosAssigment.Contains("${"))
						{
							// Макрос, значение у которого заменяется на текущее.
							int valInd = startInd + "${".Length;
							string macVal = fullPredicate.Substring(valInd, endInd - "}".Length - valInd);

							// Stores -1 as its constant, the same as Any.
							predicateConstValues.Add(macType, -1);
							predicateIsUnassigned.Add(macType, MacrosConfigType.Resolved);
						}
						else
						{
							// Обычный макроc, со значением
							long constVal = Buff.ConvertMacrosPredicateToInt(macType, macrosAssigment);

							predicateConstValues.Add(macType, constVal);
							predicateIsUnassigned.Add(macType, MacrosConfigType.Constant);
						}
					}
				}


				_name = fullPredicate.Substring(curInd);

				// Only one trailing slash is removed.
				if (_name[_name.Length - 1] == '/')
				{
					_name = _name.Remove(_name.Length - 1);
				}
			}


			// MacrosAndNameEquals and IsSubsetOf compare index by index, so two configs only match
			// when their macros land in the same order here.
			_predicateNames = new MacrosPredicate[predicateIsUnassigned.Count];
			_predicateTypes = new MacrosConfigType[predicateIsUnassigned.Count];
			_predicateConstValues = new long[predicateIsUnassigned.Count];

			int ii = 0;
			foreach (MacrosPredicate pred in predicateIsUnassigned.Keys)
			{
				_predicateNames[ii] = pred;
				_predicateTypes[ii] = predicateIsUnassigned[pred];
				_predicateConstValues[ii] = predicateConstValues[pred];

				ii++;
			}
		}

		/// <summary>
		/// Debug helper that parses data into a new config and logs it next to the fields of an
		/// existing BuffsContainer for side-by-side comparison. It logs an extra line when parsing
		/// failed.
		/// </summary>
		public static void TestBuffConfigCreation(CommandData data, BuffsContainer oldBuff)
		{
			var config = new BuffConfig(data);
			var str = "old buff config logging:\n";
			str += "Multiplier=" + oldBuff.Multiplier.ToString() + "\n";
			str += "Addition=" + oldBuff.Addition.ToString() + "\n";
			str += "ApplyOrder=" + oldBuff.ApplyOrder.ToString() + "\n";
			str += "FullPredicate=" + oldBuff.FullPredicate.ToString() + "\n";


			str += "new buff config logging:\n";
			str += "Multiplier=" + config.Multiplier.ToString() + "\n";
			str += "Addition=" + config.Addition.ToString() + "\n";
			str += "ApplyOrder=" + config.Order.ToString() + "\n";
			str += "_name=" + config.Name.ToString() + "\n";

			foreach (var pred in config.MacrosPredicates)
			{
				int ind = config.GetPredicateInd(pred);
				str += "predicate=" + pred.ToString() + "; value=" + Buff.ConvertIntToMacrosPredicate(pred, config._predicateConstValues[ind]) + " macros type=" + config._predicateTypes[ind].ToString() + "\n";
			}

			str += config._initSuccessfull.ToString();

			if (!config._initSuccessfull)
			{
				Debug.Log("Buff config creation test failed");
			}

			Debug.Log(str);
		}

		/// <summary>
		/// A linear search; a parsed config holds at most one entry per predicate, so the first hit
		/// is the only one.
		/// </summary>
		public int GetPredicateInd(MacrosPredicate predicate)
		{
			for (int i = 0; i < _predicateNames.Length; i++)
			{
				if (_predicateNames[i] == predicate)
				{
					return i;
				}
			}
			return -1;
		}

		public int PredicatesCount
		{
			get
			{
				return _predicateNames.Length;
			}
		}



		/// <summary>
		/// The private constructor gives the copy its own predicate arrays.
		/// </summary>
		public BuffConfig Copy()
		{
			return new BuffConfig(_name,
				_predicateNames, _predicateConstValues, _predicateTypes,
				Order, Multiplier, Addition, FullPredicate);
		}

		[Obsolete("Use predicates instead of it!")]
		public void Negate()
		{
			// Flipping both signs turns a bonus into the matching penalty: 0.1 and 5 become -0.1
			// and -5.
			Addition *= -1;
			Multiplier *= -1;
		}

		/// <summary>
		/// Limit configs show their bounds; all other configs show multiplier and addition.
		/// </summary>
		public string GetBuffValue 
		{
			get
			{
				if (Order == BuffApplyOrder.Limit)
				{
					return GetLocalizedBuffLimits(this);
				}

				return GetShownValue(Multiplier, Addition);
			}
		}

		/// <summary>
		/// Returns empty when both values are 0. The multiplier is shown as a whole percent; the
		/// addition is shown without decimals when within 0.01 of an integer and with two decimals
		/// otherwise. Each part is prefixed by StringUtils.signByValue, and a space separates them
		/// when both appear.
		/// </summary>
		public static string GetShownValue(float multiplier, float addition)
		{
			var sb = new StringBuilder();

			if (multiplier != 0)
				sb.AppendFormat("{0}{1:f0}%", StringUtils.signByValue(multiplier), multiplier * 100);
			
			if (addition != 0)
			{
				if (multiplier != 0)
					sb.Append(" ");
				// 2.004 has a fraction of 0.004 and prints as 2; 2.5 prints as 2.50.
				var fraction = Mathf.Abs(addition - Mathf.RoundToInt(addition));
				var format = fraction < 0.01f ? "{0}{1:f0}" : "{0}{1:f2}";
				sb.AppendFormat(format, StringUtils.signByValue(addition), addition);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Sums before formatting, so 0.1 and 0.15 show as a single 25%; an empty sequence gives an
		/// empty string.
		/// </summary>
		public static string GetShownTotalValue(IEnumerable<BuffConfig> items)
		{
			var totalAdd = 0f;
			var totalMul = 0f;
			foreach (var item in items)
			{
				totalMul += item.Multiplier;
				totalAdd += item.Addition;
			}
			return GetShownValue(totalMul, totalAdd);
		}

		/// <summary>
		/// Same summation, over the Config of each pair.
		/// </summary>
		public static string GetShownTotalValue(IEnumerable<BuffConfigAndDescriptorPair> items)
		{
			var totalAdd = 0f;
			var totalMul = 0f;
			foreach (var pair in items)
			{
				totalMul += pair.Config.Multiplier;
				totalAdd += pair.Config.Addition;
			}
			return GetShownValue(totalMul, totalAdd);
		}

		[Obsolete("use GetBuffValue instead!")]
		public float GetFloatBuffValue
		{
			// Addition wins when both values are non-zero; otherwise the multiplier comes back as
			// a percent number, so 0.2 gives 20.
			get
			{
				float buffValue = 0;
				if (Multiplier != 0)
				{
					buffValue = Multiplier * 100;
				}

				if (Addition != 0)
				{
					buffValue = Addition;
				}
				return buffValue;
			}
		}



		/// <summary>
		/// Key built from FullPredicate: text X looks up predicate_X_title.
		/// </summary>
		public string LocalizedTitle
		{
			get
			{
				return GetLocalizedTitle(FullPredicate);
			}
		}

		public string LocalizedDescription
		{
			get
			{
				return GetLocalizedDescription(FullPredicate);
			}
		}


		public static string GetLocalizedDescription(string name)
		{
			return AstroLordsLocalization.getFormat("predicate_{0}_description", name);
		}

		public static string GetLocalizedTitle(string name)
		{
			return AstroLordsLocalization.getFormat("predicate_{0}_title", name);
		}


		/// <summary>
		/// Сравнение только по совпадающим макросам.
		/// </summary>
		public bool MacrosAndNameEquals(BuffConfig other)
		{
			// Name, macro count, and the name, type and constant at every index must all agree;
			// the same macros in another order do not match.
			if (other._predicateNames.Length != _predicateNames.Length ||
			    other.Name != Name)
			{
				return false;
			}

			for (int i = 0; i < _predicateNames.Length; i++)
			{
				if (_predicateNames[i] != other._predicateNames[i])
				{
					return false;
				}

				if (_predicateTypes[i] != other._predicateTypes[i])
				{
					return false;
				}

				if (_predicateConstValues[i] != other._predicateConstValues[i])
				{
					return false;
				}
			}

			return true;
		}


		/// <summary>
		/// Looked up from Name and cached; a null result is looked up again on each read.
		/// </summary>
		public StatisticsConfigInfo statisticsCategory
		{
			get
			{
				if (_statisticsCategory == null)
				{
					_statisticsCategory = StatisticsConfigInfo.statisticsCategoryByBuffName(Name);
				}
				return _statisticsCategory;
			}
		}


		/// <summary>
		/// Этот класс - является подмножеством другого класса, если хотя бы в одном предикате одна из конфигураций указывает, что он
		/// игнорируется.
		/// </summary>
		public bool IsSubsetOf(BuffConfig config)
		{
			// Names and macro lists must line up index by index. An Any in config accepts
			// everything, and a Constant needs an equal Constant. A Resolved needs Resolved, and a
			// ConstantExcluded accepts the same excluded value or a Constant with a different
			// value. Example: if config excludes 3, this Constant 5 fits, while Constant 3 or Any
			// does not.
			if (config.Name != Name)
			{
				return false;
			}

			if (_predicateTypes.Length != config._predicateTypes.Length)
			{
				return false;
			}

			for (int i = 0; i < _predicateTypes.Length; i++)
			{
				if (_predicateNames[i] != config._predicateNames[i])
				{
					return false;
				}

				if (config._predicateTypes[i] == MacrosConfigType.Any)
				{
					// У параметра указано, что он игнорируется - данный конфиг подходит
					continue;
				}
				else if (config._predicateTypes[i] == MacrosConfigType.Constant)
				{
					if (_predicateTypes[i] == MacrosConfigType.Constant &&
					    _predicateConstValues[i] == config._predicateConstValues[i])
					{
						continue;
					}
					return false;
				}
				else if (config._predicateTypes[i] == MacrosConfigType.ConstantExcluded)
				{
					// Достаточно того чтоыб хотя бы одно значение не совпало, чтоыб сказать, что данный конфиг подходит 
					if (_predicateTypes[i] == MacrosConfigType.ConstantExcluded && _predicateConstValues[i] == config._predicateConstValues[i])
					{
						continue;
					}

					// An unrestricted value can include the excluded one, so it does not fit.
					if (_predicateTypes[i] == MacrosConfigType.Any)
					{
						return false;
					}

					// Какое-то значение может дать true, - проверяем чтоыб это было то, которое нам нужно.
					if (_predicateTypes[i] == MacrosConfigType.Constant && _predicateConstValues[i] != config._predicateConstValues[i])
					{
						// This macro matches; the remaining macros are still checked.
						continue;
					}

					return false;
				}
				else if (config._predicateTypes[i] == MacrosConfigType.Resolved)
				{
					if (_predicateTypes[i] == MacrosConfigType.Resolved)
					{
						continue;
					}

					return false;
				}
			}

			return true;
		}
	}
}
