/*
 * Shows an entity's icon, optional shell bubble, title and count, and opens its info popup on
 * click. A quantity of -1 means the count is read from the shown base and kept current by
 * observing its resources. Any other quantity is shown exactly as given. Both Init and OnDisable
 * call Dispose to drop the earlier observer registration.
 */
using System;
using AstroLords.Base;
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.Sound;
using AstroLords.Tutorial;
using BaseLogic;
using UnityEngine;

namespace AstroLords.Buildings.View
{
	public class ProductInfoView : MonoBehaviour, IObserver
	{
		[SerializeField] private UISprite _itemPic;
		[SerializeField]private UISprite _shellBubblePic;
		[SerializeField] private UILabel _countLabel;
        [SerializeField] private UISprite _countBackground;
		[SerializeField] private UILabel _titleLabel;
		[SerializeField] private bool _makePixelPerfect;

		private EntityType _entityType;
        private int _quantity;

        /// <summary>
        /// -1 is the value that Init(type) passes.
        /// </summary>
        private bool QuantityFromShownBase { get { return _quantity == -1; } }

        public void Init(EntityType type)
        {
            Init(type, -1);
        }

        public void Init(EntityType type, int quantity)
        {
            // Dispose must run before _quantity is overwritten, because it reads the old value to
            // decide whether to unregister.
            Dispose();
            _entityType = type;
            _quantity = quantity;
            if (QuantityFromShownBase)
            {
                BaseView2.ShownBase.AddResourceObserver(this);
            }
			UpdateCount();
			_itemPic.atlas = AtlasManager.GetEntityAtlas(_entityType);
			_itemPic.spriteName = AtlasManager.GetEntityPicName(_entityType);
			if(_makePixelPerfect)
				_itemPic.MakePixelPerfect();
			if (_shellBubblePic != null)
			{
				// Only shell entities show the weapon bubble.
				if (Entity.EntityTypeToCategory(_entityType) == EntityCategory.Shell)
				{
					_shellBubblePic.gameObject.SetActive(true);
					_shellBubblePic.spriteName = AtlasManager.GetWeaponBubblePicName(_entityType);
				}
				else
				{
					_shellBubblePic.gameObject.SetActive(false);
				}
			}
			if (_titleLabel != null)
			{
				_titleLabel.text = AstroLordsLocalization.GetCountableTitle(_entityType);
			}
			TutorialButtonControl tbc = GetComponent<TutorialButtonControl>();
			if (tbc != null)
			{
				tbc.Name = Entity.EntityTypeToName(type);
			}
		}

		private void OnDisable()
		{
			Dispose();
		}

		private void Dispose()
		{
			// Dispose resets _entityType to None, so any later call returns here and does not
			// unregister a second time.
			if (_entityType == EntityType.None)
			{
				return;
			}
            if (QuantityFromShownBase)
            {
                BaseView2.ShownBase.RemoveResourceObserver(this);
            }
			_entityType = EntityType.None;			
		}

        public void OnClick()
        {
            InfoPopups.Show(_entityType);
        }
		
		public void UpdateData(IObservable data)
		{
			var changedData = data as OneResourceObservable;
            // Only changes to this view's own entity type refresh the count.
            if (changedData == null || changedData.Type != _entityType)
				return;
			UpdateCount();
		}
		private void UpdateCount()
		{
			if(_countLabel != null)
			{
			    if (QuantityFromShownBase)
			    {
					_countLabel.text = BaseView2.ShownBase.EntitiesCountOnBase(_entityType).ToString();
			    }
			    else
			    {
					_countLabel.text = _quantity.ToString();
			    }
                if (_countBackground != null)
                {
                    Shop.ShopSlotView.ScaleCountBackground(_countLabel, _countBackground);
                }
			}
		}
	}
}
