namespace AstroLords.Premium.Controller
{
	/// <summary>
	/// Control side of a service with no end time: unlike a durable service it has nothing to
	/// prolong or suspend, so it offers no operations.
	/// </summary>
	public interface INonDurablePremiumServiceControllable
	{
	}
}
