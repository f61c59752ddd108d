/*
 * Fills one reward slot with an icon and caption for one of several reward kinds: counted
 * entities, identifiable cards, achievements, premium services, asteroid bases and free text. Each
 * Show method sets the flags and stored values (_type, _count, _name, _card) that OnClick later
 * reads to choose an info popup. Each method also toggles the optional overlays its kind uses,
 * such as the weapon bubble, card cover, quest card, surprise back and URL picture. Those overlays
 * are null-checked before use, while Picture is used without a check in every Show method.
 */
using UnityEngine;
using AstroLords.Shop;
using System;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Configs;
using AstroLords.Premium;
using AstroLords.Cards;
using AstroLords.Domain;

using BasesConfig = Assets.Scripts.Clean.Configuration.BasesConfig;

namespace AstroLords.Quests
{
public class RewardItemView : MonoBehaviour
{
    public UILabel CountLabel;
    public UISprite Picture;
    public UISprite WeaponCategory;
    public UISprite CardCover;
    public UITexture _picFromURL;
    public GameObject _questCard;
    [SerializeField] private GameObject _surpriseBack;

    /// <summary>
    /// Reward-kind flags, checked by OnClick in this order: identifiable, achievement, premium
    /// service, asteroid. When none is set, the enumerable popup opens.
    /// </summary>
    private bool _identifyable;
    private bool _achievement;
    private bool _premiumService;
    private bool _asteroidReward;
    private EntityType _type;
    /// <summary>
    /// Amount passed to the enumerable info popup.
    /// </summary>
    private int _count;
    private string _name;
    /// <summary>
    /// Card duration: Duration for durable cards, delay for contracts, -1 otherwise.
    /// </summary>
    private long _duration;
    private CardModel _card;

    /// <summary>
    /// Shows a counted entity, with the amount as the caption and the entity's atlas sprite as the
    /// picture.
    /// </summary>
    public void ShowEnumerableReward(EntityType entity, int amount)
    {
        _identifyable = false;
        _achievement = false;
        _asteroidReward = false;
        _type = entity;
        _count = amount;
        CountLabel.text = amount.ToString();
        Picture.gameObject.SetActive(true);
        Picture.atlas = AtlasManager.GetEntityAtlas(entity);
        Picture.spriteName = AtlasManager.GetEntityPicName(entity);

        if (_picFromURL != null)
            _picFromURL.gameObject.SetActive(false);

        // Entities in the Shell category also get a weapon bubble sprite.
        var isWeapon = Entity.EntityTypeToCategory(entity) == EntityCategory.Shell;
        if (WeaponCategory != null)
        {
            WeaponCategory.gameObject.SetActive(isWeapon);
            if (isWeapon)
            {
                WeaponCategory.spriteName = AtlasManager.GetWeaponBubblePicName(entity);
            }
        }
        
        if (_questCard != null)
            _questCard.SetActive(false);

        // The surprise backing shows only for the Surprise entity type.
        if (_surpriseBack != null)
            _surpriseBack.SetActive(entity == EntityType.Surprise);
    }

    public void ShowIdentifiableReward(CardModel card)
    {
        _identifyable = true;
        _achievement = false;
        _asteroidReward = false;
        _card = card;
        _type = card.EnhancementCardType;
        _name = card.name;
        // At most one cast succeeds; a card of neither type records -1 as its duration.
        var durable = card as DurableCardModel;
        var contract = card as ContractModel;
        if (durable != null)
        {
            _duration = durable.Duration;
        }
        else if (contract != null)
        {
            _duration = contract.delay;
        }
        else
        {
            _duration = -1;
        }

        // For cards, the caption is the localized card name, not a count.
        CountLabel.text = ShopCardLot.GetLocalizedName(_type, _name);
        Picture.gameObject.SetActive(true);
        Picture.atlas = AtlasManager.GetEntityAtlas(card.EnhancementCardType);
        var pic = AtlasManager.GetIdentifyableEntityPicName(_type, _name);
        Picture.spriteName = pic;
        // A sprite name containing _special is cut at that marker, so x_special_y becomes x, and
        // the picture ping-pongs its color toward magenta.
        if (pic.Contains("_special"))
        {
            Picture.spriteName = pic.Remove(pic.IndexOf("_special"));
            // The tween is added only once per picture and is re-enabled on later calls.
            if (Picture.GetComponent<TweenColor>() == null)
            {
                var tw = Picture.gameObject.AddComponent<TweenColor>();
                tw.style = UITweener.Style.PingPong;
                tw.to = Color.magenta;
                tw.Play(true);
            }
            Picture.GetComponent<TweenColor>().enabled = true;
        }

        if (_picFromURL != null)
            _picFromURL.gameObject.SetActive(false);
        if (CardCover != null)
        {
            // Visibility depends on the card's own cover type, but the sprite name is built from
            // the cover type in the enhancement config looked up by the card's name.
            if (_card != null && _card.cardCoverType != CardCoverType.EMPTY)
            {
                CardCover.spriteName = AstroLordsLocalization.getFormat("cardCoverType_{0}_picture", ConfigController.Instance.enhancementConfigByKey(_name).cardCoverType);
                CardCover.gameObject.SetActive(true);
            }
            else
                CardCover.gameObject.SetActive(false);
        }

        if (WeaponCategory != null)
            WeaponCategory.gameObject.SetActive(false);

        // The quest-card frame and the surprise backing follow the card's EnhancementCardType.
        if (_questCard != null)
            _questCard.SetActive(_card != null && _card.EnhancementCardType == EntityType.QuestCard);

        if (_surpriseBack != null)
            _surpriseBack.SetActive(_card != null && _card.EnhancementCardType == EntityType.Surprise);
    }

    public void ShowAchievment(string name)
    {
        _identifyable = false;
        _asteroidReward = false;
        _name = name;
        _achievement = true;
        // Desktop uses the awards atlas; mobile downloads the picture from the award's URL into
        // _picFromURL instead.
        if (!AppGlobalVariables.MobileUI)
        {
            Picture.gameObject.SetActive(true);
            Picture.atlas = AtlasManager.GetAtlasByName("AwardsAtlas");
            Picture.spriteName = AstroLordsLocalization.getFormat("PROFILE_AWARD_{0}_icon", name);
            // The scale is saved before MakePixelPerfect changes it, so the clamp call receives
            // the slot's original scale.
            var width = Picture.transform.localScale.x;
            var height = Picture.transform.localScale.y;
            Picture.MakePixelPerfect();
            NGUIUtils.ClampSpriteScaleRelatively(Picture, width, height, false);
        }
        else
        {
            Picture.gameObject.SetActive(false);
            if (_picFromURL != null)
            {
                _picFromURL.gameObject.SetActive(true);
                PicturesDownloadManager.GetPicture(ProfileAward.GetPicURL(_name), _picFromURL, null);
            }
        }
        if (CountLabel != null)
            CountLabel.text = AstroLordsLocalization.getFormat("PROFILE_AWARD_{0}_name", name);
        if (WeaponCategory != null)
            WeaponCategory.gameObject.SetActive(false);
        if (_questCard != null)
            _questCard.SetActive(false);

        if (_surpriseBack != null)
            _surpriseBack.SetActive(false);
    }

    /// <summary>
    /// Shows a premium service by its config key. The duration arrives in milliseconds and is
    /// converted to ticks for a TimeSpan.
    /// </summary>
    public void ShowPremiumService(string name, long durationInMiliSec, bool showDuration)
    {
        _asteroidReward = false;
        _identifyable = false;
        _achievement = false;
        _name = name;
        _premiumService = true;
        var timeSpan = new TimeSpan( durationInMiliSec*TimeSpan.TicksPerMillisecond );
        var serviceConfig = PremiumServicesConfig.Instance.Configs[name];
        Picture.atlas = AtlasManager.GetEntityAtlas(EntityType.PremiumService);
        Picture.spriteName = serviceConfig.GetLocalizedIcon();

        if (_picFromURL != null)
            _picFromURL.gameObject.SetActive(false);

        if (CountLabel != null)
        {
            if (showDuration)
            {
                // The duration reads days:hours:minutes:seconds, with two digits for every field
                // after days; for example, 90061000 ms gives 1:01:01:01.
                CountLabel.text = serviceConfig.GetLocalizedTitle() + "\n" + string.Format("{0}:{1}:{2}:{3}", timeSpan.Days.ToString(), timeSpan.Hours.ToString("00"),
                                                                                                       timeSpan.Minutes.ToString("00"), timeSpan.Seconds.ToString("00"));
            }
            else
            {
                CountLabel.text = serviceConfig.GetLocalizedTitle();
            }
        }
        if (WeaponCategory != null)
            WeaponCategory.gameObject.SetActive(false);

        if (_surpriseBack != null)
            _surpriseBack.SetActive(false);
    }

    /// <summary>
    /// Keeps the enum's name in _name so OnClick can parse it back for the preview popup.
    /// </summary>
    public void ShowAsteroidReward(BasesConfig.BaseType baseType)
    {
        _identifyable = false;
        _achievement = false;
        _asteroidReward = true;
        _name = baseType.ToString();
        Picture.atlas = AtlasManager.GetEntityAtlas(EntityType.Asteroid);
        Picture.spriteName = AtlasManager.GetBaseIconPicName(baseType);

        if (_picFromURL != null)
            _picFromURL.gameObject.SetActive(false);

        if (CountLabel != null)
        {
            // The caption key is built from the base type name.
            CountLabel.text = AstroLordsLocalization.getFormat("Asteroids_{0}_title", _name);
        }
        if (WeaponCategory != null)
            WeaponCategory.gameObject.SetActive(false);

        if (_surpriseBack != null)
            _surpriseBack.SetActive(false);
    }

    /// <summary>
    /// Free-text reward; setting _type to None makes OnClick ignore clicks.
    /// </summary>
    public void ShowOtherReward(string text, string spriteName)
    {
        _asteroidReward = false;
        _identifyable = false;
        _achievement = false;
        _type = EntityType.None;
        CountLabel.text = text;
        Picture.atlas = AtlasManager.GetDefaultAtlas();
        Picture.spriteName = spriteName;

        if (_picFromURL != null)
            _picFromURL.gameObject.SetActive(false);

        if (WeaponCategory != null)
            WeaponCategory.gameObject.SetActive(false);

        if (_surpriseBack != null)
            _surpriseBack.SetActive(false);
    }

    public void OnClick()
    {
        // Rewards shown by ShowOtherReward carry EntityType.None and open nothing.
        if (_type == EntityType.None)
            return;
        if (_identifyable)
        {
            ShopItemInfoPopup.ShowIdentifiableInfo(new ShopCardLot(_card, false));
        }
        else if (_achievement)
        {
            AchievementView.ShowPopup(new ProfileAward(_name));
        }
        else if (_premiumService)
        {
        }
        else if(_asteroidReward)
        {
            // Case-insensitive parse of the name stored by ShowAsteroidReward.
            BuyPremiumAsteroidView.ShowPreviewAsteroidPopup((BasesConfig.BaseType) Enum.Parse(typeof(BasesConfig.BaseType), _name, true));
        }
        else
        {
            // Fallback for counted entities, using the type and amount stored by
            // ShowEnumerableReward.
            ShopItemInfoPopup.ShowEnumerableInfo(_type, _count);
        }
    }
}
}
