using UnityEngine;
using AstroLords.Cards;
using AstroLords.UI;

/// <summary>
/// Used to show resource/item with icon and quantity.
/// </summary>
public class EntityContainerItemView : MonoBehaviour {
  [SerializeField]
  private UISprite _ico;
  [SerializeField]
  private UISprite _shellBubble;
  [SerializeField]
  private UILabel _name;

  EntityType _type = EntityType.None;
  int _count;
  CardModel _card = null;

  /// <summary>
  /// The view holds either a type and count or a card, never both; the other is cleared.
  /// </summary>
  public void Show(EntityType type, int count) {
    _type = type;
    _count = count;
    _card = null; // we pass either type+count or card

    _ico.spriteName = AtlasManager.GetEntityPicName(type);
    _name.text = count.ToString();

    // apply shell bg
    if (_shellBubble != null) {
      // An empty bubble name means this type has no shell background, and the bubble is hidden.
      string bgPicName = AtlasManager.GetWeaponBubblePicName(type);
      if (string.IsNullOrEmpty(bgPicName)) {
        _shellBubble.gameObject.SetActive(false);
      } else {
        _shellBubble.gameObject.SetActive(true);
        _shellBubble.spriteName = bgPicName;
      }
    }
  }

  public void Show(CardModel card) {
    _type = EntityType.None;
    // A count of -1 and type None mark the card mode, which OnClick uses to pick the card popup.
    _count = -1;
    _card = card; // we pass either type+count or card

    _ico.spriteName = AtlasManager.GetIdentifyableEntityPicName(
      card.EnhancementCardType, card.name);

    // cards at Improves tab don't have shells bg
    if (_shellBubble != null) {
      _shellBubble.gameObject.SetActive(false);  
    }

    if (_name != null) {
      _name.text = card.title;  
    }
  }
  
  public void OnClick() {
    if (_type == EntityType.None) {
      InfoPopups.Show(_card);
    } else {
      InfoPopups.Show(_type);
    }
  }
}
