/*
 * Premium service button for automatic starbase equipping; unlike the lord buttons, its purchase
 * offer uses the base id.
 */
using AstroLords.Premium;

public class AutoequipStarbaseButtonView : EnablePremiumServiceButton
{
	protected override string GetObservedServiceName()
	{
		return PremiumServicesConfig.AutoEquipStarbaseServiceName;
	}
	protected override void ShowBuyProposition()
	{
		PremiumServicesView.ShowBuyLocalServiceProposition(string.Empty, PremiumServicesConfig.AutoEquipStarbaseServiceName, -1L, this.BaseId, null);
	}
}
