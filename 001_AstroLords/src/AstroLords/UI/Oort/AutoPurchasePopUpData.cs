/*
 * Holds the editable state of an auto-purchase order for one entity type at one base: a per-pack
 * price kept inside the buffed range from TradeController, and a quantity kept to whole packs that
 * the current player's credits can pay for. The constructor seeds the price from the market lot
 * config's recommended price through the clamping setter. The price must be set before the
 * quantity, because the quantity limit divides by the current price.
 */
using AstroLords.Player;
using AstroLords.Domain.Base;
using AstroLords.Domain;
using AstroLords.Configs;
using AstroLords.Base.Buildings;
using AstroLords.Buffs;

namespace AstroLords.UI.Oort{
	public sealed class AutoPurchasePopUpData {
		private long _currentQuantity;
		private long _currentPrice;

		public readonly EntityType type;
		public readonly string resourceSpriteName;
		public readonly string resourceName;
		public readonly BaseInfo baseInfo;

		public AutoPurchasePopUpData(EntityType type, BaseInfo baseInfo) {
			this.type = type;
			this.baseInfo = baseInfo;

			resourceSpriteName = AtlasManager.GetEntityPicName(type);
			resourceName = AstroLordsLocalization.getValue(string.Format("weapons_{0}_TITLE", Entity.EntityTypeToName(type)));
			// baseInfo is already assigned here, which the buffed min and max lookups inside the
			// setter need.
			currentPrice = ConfigController.Instance.getConfig<MarketConfig>().lotConfigs[type].recommendedPrice;
		}

		public long currentQuantity {
			get {
				return _currentQuantity;
			}
			set {
				// Example: 1000 credits, pack size 10 and price 50 give 1000 * 10 / 50 = 200 units
				// affordable.
				var maxQuantity = PlayerModel.CurrPlayer.EntitiesCount(EntityType.Credits) * packSize / currentPrice;
				// Any value from 1 to one pack becomes exactly one pack, or 0 if one pack is not
				// affordable; with pack size 10, 3 becomes 10.
				if (value <= packSize && value > 0) {
					_currentQuantity = packSize <= maxQuantity ? packSize : 0;
					return;
				}
				// Larger values are rounded down to whole packs and capped at the affordable whole
				// packs: with the numbers above, 137 becomes 130 and 450 becomes 200, while zero
				// or negative input ends at 0.
				_currentQuantity = MathHlp.Clamp(value - (value % packSize), 0, maxQuantity - maxQuantity % packSize);
			}
		}

		public long currentPrice {
			get {
				return _currentPrice;
			}
			set {
				_currentPrice = MathHlp.Clamp(value, getBuffedMinPrice, getBuffedMaxPrice);
			}
		}

		public long totalPrice {
			get {
				// Price is per pack, so 130 units at 50 with pack size 10 cost 130 * 50 / 10 =
				// 650, using integer division.
				return currentQuantity * currentPrice / packSize;
			}
		}

		public long getBuffedMinPrice {
			get {
				return TradeController.GetMinPrice(BaseView2.ShownPlayer.Id, baseInfo.id, type);
			}
		}

		public long getBuffedMaxPrice {
			get {
				return TradeController.GetMaxPrice(BaseView2.ShownPlayer.Id, baseInfo.id, type);
			}
		}

		public long packSize {
			get {
				return ConfigController.Instance.getConfig<MarketConfig>().lotConfigs[type].packSize;
			}
		}

		private PredicatesCollection GetMacrosByEntityCategory(){
			return new PredicatesCollection().AddBaseId(baseInfo.id).AddCategory(Entity.EntityTypeToCategory(type));
		}
	}
}
