/*
 * Shop popup kinds, with None (0) as the default.
 */
namespace AstroLords.UI.Shop.Popup
{
	public enum PopupType
	{
		None,
		Sell,
		Buy,
		NotEnough,
		Confirm
	}
}
