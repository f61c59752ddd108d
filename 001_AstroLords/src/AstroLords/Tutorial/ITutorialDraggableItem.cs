namespace AstroLords.Tutorial
{
	/// <summary>
	/// Marks a component as an item the tutorial may ask the player to drag.
	/// </summary>
	public interface ITutorialDraggableItem
	{
	}
}
