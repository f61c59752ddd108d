namespace AstroLords.UI
{
	/// <summary>
	/// The data that one cell of a built list (a UIBuilder row) shows; the auction rows name it.
	/// </summary>
	public class BaseCellData
	{
	}
}
