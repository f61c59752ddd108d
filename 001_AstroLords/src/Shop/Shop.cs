/*
 * Parses a shop snapshot from server command data. A Shop holds reload timing, the reload price
 * and a list of lots, and each lot holds its id, product type, amount and a Price in minerals and
 * credits. Every value is set once in a constructor and is read-only afterwards.
 */
using Astrolords.Datatypes;
using System;
using System.Collections.Generic;
using System.Collections;

namespace Shop
{
	public class Lot
	{
		public Lot(CommandData data)
		{
			id = data.GetInt("id");

			amount = data.GetInt("amount");

			productType = (EntityType)data.GetInt("productType");

			price = new Price(data.GetCommandData("price"));
		}

		public int id
		{
			get;
			private set;
		}

		public int amount
		{
			get;
			private set;
		}

		public EntityType productType
		{
			get;
			private set;
		}

		public Price price
		{
			get;
			private set;
		}

		public override string ToString()
		{
			// Doubled braces are literal braces in string.Format.
			return string.Format("[Lot]{{id={0}; amount={1}; produceType={2}; price={3}}}", this.id, this.amount, this.productType, this.price);
		}
	}

	public class Price
	{
		public Price(CommandData data)
		{
			minerals = data.GetInt("minerals");
			credits = data.GetInt("credits");
		}

		public int minerals
		{
			get;
			private set;
		}

		public int credits
		{
			get;
			private set;
		}

		public override string ToString()
		{
			return string.Format("[Price]{{minerals={0}; credits={1}}}", this.minerals, this.credits);
		}
	}

	public class Shop
	{
		public Shop(CommandData data)
		{
			lastReloadTime = data.GetLong("lastReloadTime");

			reloadInteval = data.GetLong("reloadInterval");

			reloadPrice = new Price(data.GetCommandData("reloadPrice"));

			// Each element of the lots array is cast to CommandData by the foreach, and the list
			// is pre-sized to the array count.
			ArrayList lotList = data.GetArray("lots");

			lots = new List<Lot>(lotList.Count);
			foreach(CommandData lotData in lotList)
			{
				lots.Add(new Lot(lotData));
			}
		}

		public long lastReloadTime
		{
			get;
			private set;
		}

		public long reloadInteval
		{
			get;
			private set;
		}

		public Price reloadPrice
		{
			get;
			private set;
		}

		public List<Lot> lots
		{
			get;
			private set;
		}

		public override string ToString()
		{
			// Reports only the number of lots, not their contents.
			return string.Format("[Shop]{{lastReloadTime={0}; reloadInterval={1}; reloadPrice={2}; N lots={3}}}", this.lastReloadTime, this.reloadInteval, this.reloadPrice, this.lots.Count);
		}
	}
}
