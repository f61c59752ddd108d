/*
 * Places a quantity of one weapon type in an indexed slot of a base; the weapon type is sent as
 * its integer EntityType value.
 */
using Astrolords.Datatypes;

namespace AstroLords.Commands
{
	/// <summary>
	///     Sets weapons to planet
	/// </summary>
	public class StarbaseSetWeaponCommand : TimeoutCommand
	{
		/// <summary>
		/// All fields are public and read only when the request is prepared, so changes made before
		/// sending reach the server.
		/// </summary>
		public long baseId;
		public int index;
		public EntityType weaponType;
		public int quantity;

		/// <summary>
		///     Create command
		/// </summary>
		/// <param name="baseId"></param>
		/// <param name="index"></param>
		/// <param name="weaponType"></param>
		/// <param name="quantity"></param>
		public StarbaseSetWeaponCommand(long baseId, int index, EntityType weaponType, int quantity) : base((int) ServerCommand.StarbaseSetWeapon)
		{
			this.baseId = baseId;
			this.index = index;
			this.weaponType = weaponType;
			this.quantity = quantity;
		}

		protected override void DoPrepareRequest(CommandData data)
		{
			data.SetLong("baseId", baseId);
			data.SetInt("index", index);
			data.SetInt("weaponType", (int) weaponType);
			data.SetInt("quantity", quantity);
			base.DoPrepareRequest(data);
		}
	}
}
