/*
 * Immutable holder of a message and an integer price, both fixed at construction.
 */
namespace AstroLords.UI.Oort{
	public sealed class PremiumAutobuySlotPopUpData {
		public readonly string message;
		public readonly int price;

		public PremiumAutobuySlotPopUpData(string message, int price) {
			this.message = message;
			this.price = price;
		}
	}
}
