/*
 * Describes one shop lot parsed from a command payload. It reads the id, entity type and category,
 * an optional name and buffs, a duration and a quantity. It then looks up a buy price from the
 * shop price config once the other fields are set.
 */
using AstroLords;
using System.Collections.Generic;

namespace AstroLords.Domain
{
	public sealed class ShopLotInfo
	{

		public int Id;
		public EntityType LotType;
		public EntityCategory LotCategory;
		public string SubType;
		public List<BuffInfo> Buffs;
		public long Time;
		public string Name;
		public int Count;

		public EntityContainer Price;
		
		public ShopLotInfo()
		{
			Buffs = new List<BuffInfo>();
		}

		public ShopLotInfo(Astrolords.Datatypes.CommandData lotData)
		{
			Buffs = new List<BuffInfo>();
			Id = lotData.GetInt("id");
			LotType = Entity.NameToEntityType(lotData.GetString("type"));
			LotCategory = Entity.EntityTypeToCategory(LotType);

			if (lotData.ContainsKey("name"))
			{
				Name = lotData.GetString("name");
			}
			else
			{
				Name = string.Empty;
			}

			if (lotData.ContainsKey("buffs"))
			{
				foreach (Astrolords.Datatypes.CommandData buffElem in lotData.GetArray("buffs"))
				{
					Buffs.Add(new BuffInfo(buffElem));
				}
			}

			Time = lotData.ContainsKey("time") ? lotData.GetInt("time") : 0;
			// Contract lots take their duration in milliseconds from the name, overriding any time
			// key. For example, DAY gives 86,400,000 and WEEK gives 604,800,000.
			if (this.LotType == EntityType.Contract)
			{
				if(this.Name == "HOUR")
					this.Time = 3600000L;
				if(this.Name == "DAY")
					this.Time = 86400000L;
				if(this.Name == "WEEK")
					this.Time = 7 * 86400000L;
				// This gives 30 days (2,592,000,000 ms).
				if(this.Name == "MONTH")
					this.Time = 30 * 86400000L;
			}

			// A missing quantity defaults to 1.
			Count = lotData.ContainsKey("quantity") ? lotData.GetInt("quantity") : 1;

			// This runs last because the price lookup is handed the whole lot.
			this.Price = ShopPricesConfig.GetBuyFromShopPrice(this);
		}

		public string GetFormatedDelayTime{
			get{
				return Time.ToDayHourMinutesSecondsString(3);
			}
		}
	}
}
