/*
 * Shows one of the player's selling or auto-purchase lots together with the last buyer. On each
 * data change it decides whether a real buyer exists, and only then shows the avatar and enables
 * the profile button. When there is no buyer it writes a localized placeholder into
 * lastBuyerUsername. It then passes the data on to listeners and redraws the labels.
 */
using AstroLords.Domain.OortCloud;
using UnityEngine;

namespace AstroLords.UI.Oort {
    public class SellingSlotObserver : BaseRecursiveDataTypeObserverBehaviour<SellingTradeLotInfo> {
        [SerializeField] private AvatarView _buyersAvatar;
        [SerializeField] private Collider _profileButton; 
        [SerializeField] private EntityTypeView _entityView;
        [SerializeField] private UILabel _entityCount;
        [SerializeField] private UILabel _pricePerEntity;
        [SerializeField] private UILabel _priceTotal;
        [SerializeField] private UILabel _lastBuyer;

        public override void Init() {
            base.Init();
            // The profile button stays off until data arrives that names a buyer.
            _profileButton.enabled = false;
        }

        protected override void DataHasChanged(string key, SellingTradeLotInfo data)
        {
            base.DataHasChanged(key, data);
            bool hasBuyer = true;
            if (!string.IsNullOrEmpty(data.lastBuyerUsername))
            {
                // The placeholder names written below count as no buyer, so a redraw of the same
                // data stays buyerless.
                hasBuyer = !data.lastBuyerUsername.Equals(AstroLordsLocalization.getValue("OORT_TRADE_NO_AUTOPURCHASES_LABEL"))
                           && !data.lastBuyerUsername.Equals(AstroLordsLocalization.getValue("OORT_TRADE_NO_SALES_LABEL"));
            }
            else
            {
                hasBuyer = false;
            }
            if (_buyersAvatar != null)
            {
                _buyersAvatar.gameObject.SetActive(hasBuyer);
                if (hasBuyer)
                    _buyersAvatar.SetUser(data.lastBuyerUsername);
            }
            if (data.Is<SellingTradeLotInfo>() && !hasBuyer)
                data.lastBuyerUsername = AstroLordsLocalization.getValue("OORT_TRADE_NO_SALES_LABEL");
            // This runs after the selling check, so when both type checks match, the auto-purchase
            // label is the one kept.
            if (data.Is<AutoTradeLotInfo>() && !hasBuyer)
                data.lastBuyerUsername = AstroLordsLocalization.getValue("OORT_TRADE_NO_AUTOPURCHASES_LABEL");
            // _profileButton is used without a null check and must be assigned.
            _profileButton.enabled = hasBuyer;
            SetValueToListener(data, gameObject);
            UpdateView(data);
        }

        private void UpdateView(SellingTradeLotInfo data) {
            if(_entityView != null)
                _entityView.Init(data.type);
            if(_entityCount != null)
                _entityCount.text = data.quantity.ToString();
            if(_pricePerEntity != null)
                _pricePerEntity.text = data.price.ToString();
            if(_priceTotal != null)
                _priceTotal.text = data.totalPrice.ToString();
            if(_lastBuyer != null)
                _lastBuyer.text = data.lastBuyerUsername;
        }
    }
}
