/*
 * Holds one buff's predicate path, multiplier, addition, apply order and source descriptor. It is
 * read from server CommandData or copied, and it formats the buff for display through localization
 * keys built from the predicate. The predicate is split on "/" into BuffStrings when the object is
 * constructed, and UpdateFullPredicate rebuilds it from them.
 */
using System;
using AstroLords.Buffs;
using AstroLords.Client.Buildings;
using AstroLords.Domain.Account;
using Astrolords.Datatypes;
using System.Linq;
using UnityEngine;

[Obsolete]
public class BuffsContainer
{
	public BuffType Type = BuffType.Undefined;

	public BuffApplyOrder ApplyOrder = BuffApplyOrder.First;

	public readonly bool IsEnemy;

	/// <summary>
	/// Non-empty "/"-separated segments of FullPredicate. Splitting "/a/b/" gives "a" and "b".
	/// </summary>
	public readonly string[] BuffStrings;

	public float Multiplier;

	public float Addition;

	public readonly BuffableDescriptor Descriptor;

	[Obsolete]
	public BuffsContainer(BuffsContainer inContainerToClone)
	{
		IsEnemy = inContainerToClone.IsEnemy;
		FullPredicate = inContainerToClone.FullPredicate;
		Multiplier = inContainerToClone.Multiplier;
		Addition = inContainerToClone.Addition;
		ApplyOrder = inContainerToClone.ApplyOrder;
		Type = inContainerToClone.Type;
		// The Descriptor is not copied. The clone gets a new descriptor of type None.
		BuffStrings = FullPredicate.Split(new string[1] { "/" }, StringSplitOptions.RemoveEmptyEntries);
		Descriptor = new BuffableDescriptor(EntityType.None);
	}

	public BuffsContainer(CommandData data, bool isBuffConfigOrBuff)
	{
		if (data.ContainsKey("type"))
		{
			Type = BuffConfig.GetBuffType(data.GetString("type"));
		}
		IsEnemy = false;
		if (data.ContainsKey("enemy"))
		{
			IsEnemy = data.GetBool("enemy");
		}
		// A "name" key wins over "predicate". When both are missing, a fixed error text becomes
		// the predicate.
		if (data.ContainsKey("name"))
		{
			FullPredicate = data.GetString("name");
		}
		else if (data.ContainsKey("predicate"))
		{
			FullPredicate = data.GetString("predicate");
		}
		else
		{
			FullPredicate = "PREDICATE PARSING ERROR";
		}
		BuffStrings = FullPredicate.Split(new string[1] { "/" }, StringSplitOptions.RemoveEmptyEntries);
		if (data.ContainsKey("multiplier"))
		{
			Multiplier = data.GetFloat("multiplier");
		}
		if (data.ContainsKey("addition"))
		{
			Addition = data.GetFloat("addition");
		}
		if (data.ContainsKey("source"))
		{
			Descriptor = BuffableDescriptor.buffableDescriptorByCommandData(data.GetCommandData("source"));
		}
		// A missing or unparsed source falls back to a descriptor of type None.
		if (Descriptor == null)
		{
			Descriptor = new BuffableDescriptor(EntityType.None);
		}
		if (!data.ContainsKey("applyingOrder"))
		{
			return;
		}
		try
		{
			// Integer orders are used directly. A string value fails the unboxing cast and is
			// parsed by name, with unknown names mapping to First.
			ApplyOrder = (BuffApplyOrder)(int)data.GetRawValue("applyingOrder", null);
		}
		catch (InvalidCastException)
		{
			ApplyOrder = StringToApplyOrder((string)data.GetRawValue("applyingOrder", null));
		}
	}

	[Obsolete]
	public BuffsContainer(string FullPredicate, float Addition, float Multiplier, BuffableDescriptor Descriptor)
	{
		this.FullPredicate = FullPredicate;
		this.Descriptor = Descriptor;
		this.Addition = Addition;
		this.Multiplier = Multiplier;
		BuffStrings = FullPredicate.Split(new string[1] { "/" }, StringSplitOptions.RemoveEmptyEntries);
		Descriptor = new BuffableDescriptor(EntityType.None);
	}

	public string FullPredicate { get; private set; }

	public void UpdateFullPredicate()
	{
		// Builds the predicate with a leading and trailing slash: the segments "a" and "b" give
		// "/a/b/", and no segments give "/".
		FullPredicate = "/";
		foreach (string buffString in BuffStrings)
		{
			FullPredicate = FullPredicate + buffString + "/";
		}
	}

	public override string ToString()
	{
		// The multiplier is printed raw, so 0.1 shows as "+0.1%".
		return FullPredicate + " +" + Addition + " +" + Multiplier + "%";
	}

	public string localizedName => AstroLordsLocalization.getFormat("predicate_{0}_description", new object[] { FullPredicate });

	public string getBuffValue => GetValue(Multiplier, Addition);

	public static string GetValue(float multiplier, float addition)
	{
		string valueText = string.Empty;
		if ((double)multiplier != 0.0)
		{
			// The multiplier is shown as a whole percent after the sign from signByValue, so 0.15
			// becomes 15%. The part ends with a space so the addition can follow.
			valueText += $"{StringUtils.signByValue(multiplier)}{multiplier * 100f:f0}% ";
		}
		if ((double)addition != 0.0)
		{
			valueText += $"{StringUtils.signByValue(addition)}{addition:f0}";
		}
		return valueText;
	}

	[Obsolete]
	public float getFloatBuffValue
	{
		get
		{
			// When both values are non-zero, the addition overwrites the percent multiplier.
			float value = 0f;
			if ((double)Multiplier != 0.0)
			{
				value = Multiplier * 100f;
			}
			if ((double)Addition != 0.0)
			{
				value = Addition;
			}
			return value;
		}
	}

	[Obsolete]
	public virtual bool EqualsBuff(BuffsContainer anotherObj)
	{
		if (Descriptor == null || anotherObj.Descriptor == null)
		{
			// With a missing descriptor on either side, only the predicates are compared.
			return FullPredicate.Equals(anotherObj.FullPredicate);
		}
		// Only a BuildingDescriptor can match; any other descriptor type gives false.
		return FullPredicate.Equals(anotherObj.FullPredicate) && Descriptor.Equals(anotherObj.Descriptor) && (anotherObj.Descriptor as BuildingDescriptor)?.descriptorType == EntityType.MainBuilding;
	}

	public static string ApplyOrderToString(BuffApplyOrder inOrder)
	{
		// Any order other than Second or Third is written as FIRST.
		return inOrder switch
		{
			BuffApplyOrder.First => "FIRST", 
			BuffApplyOrder.Second => "SECOND", 
			BuffApplyOrder.Third => "THIRD", 
			_ => "FIRST", 
		};
	}

	public static BuffApplyOrder StringToApplyOrder(string inString)
	{
		return inString switch
		{
			"FIRST" => BuffApplyOrder.First, 
			"SECOND" => BuffApplyOrder.Second, 
			"THIRD" => BuffApplyOrder.Third, 
			_ => BuffApplyOrder.First, 
		};
	}

	public string GetLocalizedBuffTitle()
	{
		return GetLocalizedBuffTitle(FullPredicate);
	}

	public string GetLocalizedValue()
	{
		return GetLocalizedValue(Addition != 0f, Addition, Multiplier != 0f, Multiplier);
	}

	public string GetLocalizedBuffView()
	{
		return GetLocalizedBuffView(FullPredicate, Addition != 0f, Addition, Multiplier != 0f, Multiplier);
	}

	public static string GetLocalizedBuffTitle(string name)
	{
		return AstroLordsLocalization.getFormat("predicate_{0}_title", new object[] { name });
	}

	public static string GetLocalizedValue(bool additionExists, float addition, bool multiplierExists, float multiplier)
	{
		string valueText = string.Empty;
		if (additionExists)
		{
			// Additions strictly between -1 and 1 become whole percents, so 0.25 gives "+25%".
			// Others keep up to two decimals, so 3.5 gives "+3.5". Zero shows as "+0".
			valueText = ((!(addition < 1f) || !(addition > -1f)) ? (valueText + addition.ToString("+0.##;-0.##;+0.##")) : (valueText + (addition * 100f).ToString("+0;-0;+0") + "%"));
		}
		if (multiplierExists)
		{
			// The multiplier is always a percent and is appended with no separator, so an addition
			// of 2 and a multiplier of 0.1 give "+2+10%".
			valueText = valueText + (multiplier * 100f).ToString("+0;-0;+0") + "%";
		}
		return valueText;
	}

	public static string GetLocalizedBuffView(string name, bool additionExists, float addition, bool multiplierExists, float multiplier)
	{
		string localizedBuffTitle = GetLocalizedBuffTitle(name);
		string localizedValue = GetLocalizedValue(additionExists, addition, multiplierExists, multiplier);
		// Colour tags in [RRGGBB]...[-] form show the title in white and the value in 00B4FF,
		// ending with a newline.
		return $"[FFFFFF]{localizedBuffTitle}[-]  [00B4FF]{localizedValue}[-]\n";
	}
}
