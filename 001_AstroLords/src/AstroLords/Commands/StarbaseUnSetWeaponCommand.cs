using Astrolords.Datatypes;

namespace AstroLords.Commands
{
	/// <summary>
	///     Unsets weapons from planet
	/// </summary>
	public class StarbaseUnSetWeaponCommand : TimeoutCommand
	{
		public long baseId;
		public int index;
		public int quantity;

		/// <summary>
		///     Create command
		/// </summary>
		/// <param name="baseId"></param>
		/// <param name="index"></param>
		/// <param name="quantity">value must be negative or zero</param>
		public StarbaseUnSetWeaponCommand(long baseId, int index, int quantity) : base((int) ServerCommand.StarbaseUnSetWeapon)
		{
			this.baseId = baseId;
			this.index = index;
			this.quantity = System.Math.Abs(quantity);
		}

		protected override void DoPrepareRequest(CommandData data)
		{
			data.SetLong("baseId", baseId);
			data.SetInt("index", index);
			data.SetInt("quantity", quantity);
			base.DoPrepareRequest(data);
		}
	}
}
