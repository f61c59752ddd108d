/*
 * Wraps a single price container, replaced on each ApplyCommandData from the payload's price
 * entry.
 */
using AstroLords;

using Astrolords.Datatypes;

namespace AstroLords.Domain
{
	public class ShopPriceInfo : AstroLords.Commands.ICommandAdapter
	{	
		public EntityContainer price;
		
		public ShopPriceInfo(){}

		public void ApplyCommandData(CommandData data){
			price = new EntityContainer(data.GetCommandData("price"));
		}
	}
}
