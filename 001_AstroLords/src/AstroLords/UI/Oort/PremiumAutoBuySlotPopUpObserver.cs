/*
 * On each data change, shows the premium button only when the player's buffed auto-purchase slot
 * limit, starting from 0, comes out as 0, then passes the data on to listeners.
 */
using AstroLords.Buffs;
using AstroLords.Player;
using UnityEngine;

namespace AstroLords.UI.Oort {
    public class PremiumAutoBuySlotPopUpObserver : BaseRecursiveDataTypeObserverBehaviour<PremiumAutobuySlotPopUpData> {
        [SerializeField] private GameObject _premiumButton;
        private string marketContainer;
        public override void Init()
        {
            base.Init();
            marketContainer = "MARKET";
        }

        protected override void DataHasChanged(string key, PremiumAutobuySlotPopUpData data)
        {
            base.DataHasChanged(key, data);
            if (!string.IsNullOrEmpty(marketContainer))
            {
                var slotBuffedInt = new BuffableInt(0, "MARKET/AUTO_PURCHASE_SLOTS_LIMIT", PlayerModel.CurrPlayer.Id, new PredicatesCollection());
                _premiumButton.SetActive(slotBuffedInt.Value == 0);
                // The buffed value is a temporary and is destroyed right after it is read.
                slotBuffedInt.Destroy();
            }
            SetValueToListener(data, gameObject);
        }        
    }
}
