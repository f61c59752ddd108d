/*
 * Holds the state of buying part of an existing trade lot: the chosen quantity in whole packs up
 * to the lot's quantity, what then remains in the lot, and the cost at the lot's per-unit price.
 * Buyer and base names are read once at construction from the current player and the shown base.
 */
using AstroLords.Domain.OortCloud;
using AstroLords.Player;
using AstroLords.Configs;
using AstroLords.Domain;

namespace AstroLords.UI.Oort {
	public sealed class PurchasePopUpData {

		public readonly PurchaseTradeLotInfo info;
		public readonly string resourceSpriteName;
		public readonly string resourceName;
		public readonly string buyerName;
		public readonly string buyerBaseName;
		private long _currentQuantity;

		public PurchasePopUpData(PurchaseTradeLotInfo info) {
			this.info = info;

			resourceSpriteName = AtlasManager.GetEntityPicName(info.type);
			resourceName = AstroLordsLocalization.getValue(string.Format("weapons_{0}_TITLE", Entity.EntityTypeToName(info.type)));
			buyerName = PlayerModel.CurrPlayer.Name;
			buyerBaseName = BaseView2.ShownBase.Name;
		}

		public long currentQuantity {
			get {
				return _currentQuantity;
			}
			set {
				// Example with lot quantity 95 and pack size 10: 4 becomes 10, 57 becomes 50, and
				// 200 is capped at 90.
				if (value <= packSize && value > 0) {
					_currentQuantity = packSize <= info.quantity ? packSize : 0;
					return;
				}
				_currentQuantity = MathHlp.Clamp(value - (value % packSize), 0, info.quantity - (info.quantity % packSize));
			}
		}

		public long currentSourceQuantity {
			get{
				return MathHlp.Clamp(info.quantity - _currentQuantity, 0, info.quantity);
			}
		}

		public double totalPrice{
			get {
				return currentQuantity * info.price;
			}
		}

		public int packSize {
			get {
				return ConfigController.Instance.getConfig<MarketConfig>().lotConfigs[info.type].packSize;
			}
		}

		public int scrollbarSteps {
			get {
				// One step per whole pack plus one for zero, so 95 units in packs of 10 give 10
				// steps.
				return UnityEngine.Mathf.FloorToInt(info.quantity / packSize) + 1;
			}
		}
	}
}
