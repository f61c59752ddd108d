/*
 * Keeps groups of buffs that apply within time windows, read from the optional "timedBuffs" array.
 * GetBuffsForTime returns new Buff objects from every group whose window holds the given time. The
 * constructor stores itself in a static field that the static query reads, so a config must be
 * constructed before any query.
 */
using System.Collections.Generic;
using AstroLords.Buffs;
using Astrolords.Datatypes;
using System;
using AstroLords.Domain;
using AstroLords.Domain.Account;

public class ConfigTimedBuffs : BaseDataConfigInfo
{
	class TimedBuffsItem
	{
		public List<BuffConfig> Buffs;
		public readonly long StartTime;
		public readonly long EndTime;

		/// <summary>
		/// A missing start time means 0 and a missing end time means Int64.MaxValue, so a group
		/// with neither key is always active.
		/// </summary>
		public TimedBuffsItem(CommandData data)
		{
			if (data.ContainsKey("startTime"))
			{
				StartTime = data.GetLong("startTime");
			}
			else
			{
				StartTime = 0;
			}

			if (data.ContainsKey("endTime"))
			{
				EndTime = data.GetLong("endTime");
			}
			else
			{
				EndTime = Int64.MaxValue;
			}
			
			// The "buffs" array is required in each group entry.
			var buffsData = data.GetArray("buffs");
			Buffs = new List<BuffConfig>();
			foreach (CommandData buffData in buffsData)
			{
				var buffConfig = new BuffConfig(buffData);
				Buffs.Add(buffConfig);
			}
		}
	}

	private static ConfigTimedBuffs _instance;

	private List<TimedBuffsItem> _items;

	public ConfigTimedBuffs(CommandData data) : base(data)
	{
		_instance = this;
		_items = new List<TimedBuffsItem>();

		if (data.ContainsKey("timedBuffs"))
		{
			var buffsData = data.GetArray("timedBuffs");
			foreach (CommandData itemData in buffsData)
			{
				_instance._items.Add(new TimedBuffsItem(itemData));
			}
		}
	}	

	public static IEnumerable<Buff> GetBuffsForTime(long time)
	{
		var buffs = new List<Buff>();
		if (_instance._items == null)
		{
			return buffs;
		}
		foreach (TimedBuffsItem item in _instance._items)
		{
			// Both bounds are inclusive. For a window from 100 to 200, times 100 and 200 match and
			// 201 does not.
			var aboveStartTime = item.StartTime <= time;
            var belowEndTime = time <= item.EndTime;
			if (aboveStartTime && belowEndTime)
			{
				foreach (BuffConfig itemBuff in item.Buffs)
				{
					// Each call builds fresh Buff objects with no macro predicates and no
					// descriptor.
					buffs.Add(new Buff(itemBuff, new Dictionary<BuffConfig.MacrosPredicate, long>(), (BuffableDescriptor)null));
				}
			}
		}
		return buffs;
	}
}
