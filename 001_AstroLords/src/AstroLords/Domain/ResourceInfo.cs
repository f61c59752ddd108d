/*
 * Entity record plus a quantity, given directly or read from "quantity". The quantity has a
 * private setter, so SetQuantity is the public way to change it after construction.
 */
using Astrolords.Datatypes;

namespace AstroLords.Domain
{
	public sealed class ResourceInfo : EntityInfo
	{

		public ResourceInfo (EntityType type, int quantity) : base(type)
		{
			this.quantity = quantity;
		}
		public ResourceInfo (CommandData commandData) : base(commandData)
		{
			quantity = commandData.GetInt ("quantity");
		}

        public int quantity { get; private set; }

        public void SetQuantity(int quantity)
        {
            this.quantity = quantity;
        }
    }
}
