/*
 * Premium service button for automatic minibot loading; its purchase offer uses this button's lord
 * id and an empty first argument.
 */
using AstroLords.Premium;

public class AutoEquipMinibotsButtonView : EnablePremiumServiceButton
{
	protected override string GetObservedServiceName()
	{
		return PremiumServicesConfig.AutoEquipMinibotsServiceName;
	}
	protected override void ShowBuyProposition()
	{
		PremiumServicesView.ShowBuyLocalServiceProposition(string.Empty, PremiumServicesConfig.AutoEquipMinibotsServiceName, -1L, this.LordId, null);
	}
}
