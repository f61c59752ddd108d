/*
 * Shows one daily prize entry in one of two modes. A counted entity gets an icon from its entity
 * atlas, a hidden count caption and, for shells, a weapon bubble. A named identifiable item gets a
 * localized caption. The mode last shown decides which shop info popup a click opens, and
 * ShowCount reveals the count caption later.
 */
using UnityEngine;
using AstroLords.Shop;
using AstroLords.Player;
using AstroLords.Domain.Configurations;
using AstroLords.Cards;

public class DailyPrizeItemView : MonoBehaviour
{
    const int MaxIconWidth = 64;

	[SerializeField]
	UISprite _icon;
    [SerializeField]
    UISprite _weaponBubble;

	[SerializeField]
	UILabel  _caption;

	EntityType _type;
    int _count;
    string _name;

    bool _isEnumerable;

    public void ShowEnumerable(EntityType type, int count)
    {
        _isEnumerable = true;

		_type = type;
        _count = count;

		_caption.text	= count.ToString();
		// The count stays hidden until ShowCount is called.
		_caption.gameObject.SetActive(false);

		_icon.atlas			= AtlasManager.GetEntityAtlas(type);
		_icon.spriteName	= AtlasManager.GetEntityPicName(type);
        _icon.MakePixelPerfect();

        // When MakePixelPerfect leaves the x scale above 64, both axes are scaled so that x
        // becomes 64. For example, x of 128 gives a factor of 0.5.
        if (_icon.transform.localScale.x > MaxIconWidth)
        {
            _icon.transform.localScale *= MaxIconWidth / _icon.transform.localScale.x;
        }

        if (Entity.EntityTypeToCategory(type) == EntityCategory.Shell)
        {
            _weaponBubble.gameObject.SetActive(true);
            _weaponBubble.spriteName = AtlasManager.GetWeaponBubblePicName(type);
        }
        else
        {
            _weaponBubble.gameObject.SetActive(false);
        }
    }

    public void ShowIdentifyable(EntityType type, string name)
    {
        _isEnumerable = false;

        _type = type;
        _name = name;

        string localizedName = ShopCardLot.GetLocalizedName(type, name);

        _caption.text = localizedName;

        // Only spriteName is set here, so the atlas and weapon bubble keep whatever state an
        // earlier call left.
        _icon.spriteName = AtlasManager.GetIdentifyableEntityPicName(type, name);
    }

	public void OnClick()
	{
        if (_isEnumerable)
        {
            ShopItemInfoPopup.ShowEnumerableInfo(_type, _count);
        }
        else
        {
            // A fresh card is built from the stored type and name just for the popup.
            ShopItemInfoPopup.ShowIdentifiableInfo(new ShopCardLot(CardModel.CreateCard(_type, _name), false));
        }
	}

    public void ShowCount()
	{
		_caption.gameObject.SetActive(true);
	}
}
