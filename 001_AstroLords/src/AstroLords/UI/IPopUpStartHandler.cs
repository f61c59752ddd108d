/*
 * Popup handler that also receives start arguments as an object array.
 */
namespace AstroLords.UI
{
	public interface IPopUpStartHandler : IPopUpHandler
	{
		void OnStart(object[] args);
	}
}
