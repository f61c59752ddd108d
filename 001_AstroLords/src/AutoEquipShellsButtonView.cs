/*
 * Premium service button for automatic shell loading; its purchase offer uses this button's lord
 * id.
 */
using AstroLords.Premium;

public class AutoEquipShellsButtonView : EnablePremiumServiceButton
{
	protected override string GetObservedServiceName()
	{
		return PremiumServicesConfig.AutoEquipShellsServiceName;
	}
	protected override void ShowBuyProposition()
	{
		PremiumServicesView.ShowBuyLocalServiceProposition(string.Empty, PremiumServicesConfig.AutoEquipShellsServiceName, -1L, this.LordId, null);
	}
}
