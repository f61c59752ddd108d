/*
 * Premium service button for hiding an asteroid in the radar; its purchase offer uses this
 * button's base id.
 */
using AstroLords.Premium;

public class HideAsteroidButtonView : EnablePremiumServiceButton
{
	protected override string GetObservedServiceName()
	{
		return PremiumServicesConfig.HideAsteroidInRadar;
	}
	protected override void ShowBuyProposition()
	{
		PremiumServicesView.ShowBuyLocalServiceProposition(string.Empty, PremiumServicesConfig.HideAsteroidInRadar, -1L, this.BaseId, null);
	}
}
