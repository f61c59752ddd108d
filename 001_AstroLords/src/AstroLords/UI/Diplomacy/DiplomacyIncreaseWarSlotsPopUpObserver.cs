/*
 * Binds one-time premium pop-up data to its view. The observer sets itself as the data's receiver
 * before passing the data on, so the accept and cancel callbacks return here; both callbacks only
 * close the current pop-up.
 */
using AstroLords.Configs;
using UnityEngine;
using AstroLords.Services;
using AstroLords.UI.Premium;

namespace AstroLords.UI.Diplomacy
{
	public class DiplomacyIncreaseWarSlotsPopUpObserver : BaseRecursiveDataTypeObserverBehaviour<OneTimePremiumPopUpData>
    {
		protected override void DataHasChanged(string key, OneTimePremiumPopUpData data)
		{	
            // This is set before the base call and SetValueToListener, so every listener already
            // sees this object as the receiver.
            data.receiver = this.gameObject;
			base.DataHasChanged(key, data);
			SetValueToListener(data, gameObject);
		}
        
        public void onOneTimePremiumAcceptClick(OneTimePremiumPopUpData data)
        {
            PopUpController.Instance.closePopup();
        }

        public void onOneTimePremiumCancelClick(OneTimePremiumPopUpData data)
        {
            PopUpController.Instance.closePopup();
        }
    
	}
}
