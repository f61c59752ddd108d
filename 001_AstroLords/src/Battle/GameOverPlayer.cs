/*
 * A player's end-of-battle record; each attributed field is filled from the command key named in
 * its attribute. tks has no attribute, so it is not filled from any key.
 */
using Astrolords.Datatypes;

namespace Battle
{
	public class GameOverPlayer
	{
		[CommandDeserializable("playerId")]
		public int id;

		[CommandDeserializable("frags")]
		public int frags;

		[CommandDeserializable("credits")]
		public int credits;

		[CommandDeserializable("microchips")]
		public int microchips;

		public int tks;

		[CommandDeserializable("isWinner")]
		public bool isWinner;

		public override string ToString()
		{
			return "[" + GetType() + "]{id=" + id + "; frags=" + frags + "; isWinner=" + isWinner + "; tks=" + tks + "; microchips=" + microchips + "; credits=" + credits + "}";
		}
	}
}
