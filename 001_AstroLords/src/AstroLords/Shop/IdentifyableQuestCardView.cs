/*
 * Displays a quest lot from the shop and lets the player activate it. Init stores the lot and sets
 * the icon; ActivateQuest closes the popup and sends the stored lot's id to the profile service.
 */
using AstroLords.Cards;
using AstroLords.Services;
using UnityEngine;

namespace AstroLords.Shop {

  public class IdentifyableQuestCardView : MonoBehaviour {
    [SerializeField]
    private GameObject _activateQuestBtn;
    [SerializeField]
    private UISprite _questIcon;


    private ShopCardLot _lot;


    public void Init(ShopCardLot lot) {
      gameObject.SetActive(true);
      _lot = lot;
      _questIcon.spriteName = AtlasManager.GetIdentifyableEntityPicName(_lot.Type, _lot.Name);
      // The icon is made pixel-perfect first, so the clamp scales from the sprite's own size.
      _questIcon.MakePixelPerfect();
      NGUIUtils.ClampSpriteScaleRelatively(_questIcon, 90f, 80f);
    }

    public void ActivateQuest() {
      PopUpController.Instance.closePopup();
      AppService.ProfileService.ActivateQuest(_lot.Id);
    }

    public void SetActivateEnabled(bool enabled) {
      // The button field may be unassigned in the prefab, so a missing button is skipped.
      if (_activateQuestBtn != null) {
        _activateQuestBtn.SetActive(enabled);
      }
    }



  }
}
