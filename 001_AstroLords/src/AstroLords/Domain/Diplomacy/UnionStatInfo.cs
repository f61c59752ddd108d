/*
 * Read-only alliance counters for assists, counterespionage and spies, read from the "statistics"
 * data that UnionInfo hands over.
 */
using AstroLords;
using Astrolords.Datatypes;

namespace AstroLords.Domain.Diplomacy
{
	public sealed class UnionStatInfo
	{
		public readonly int incomingAssists;
		public readonly int outcomingAssists;
		public readonly int incomingCounterespionage;
		public readonly int outcomingCounterespionage;
		public readonly int spies;
        /// <summary>
        /// jointAttacks is not read from data. It starts at 0 and is the only writable field.
        /// </summary>
        public int jointAttacks;
        
		public UnionStatInfo (CommandData data)
		{
			incomingAssists = data.GetInt ("incomingAssists");
			outcomingAssists = data.GetInt ("outcomingAssists");
			incomingCounterespionage = data.GetInt ("incomingCounterespionage");
			outcomingCounterespionage = data.GetInt ("outcomingCounterespionage");
			spies = data.GetInt ("spies");
		}
	}
}
