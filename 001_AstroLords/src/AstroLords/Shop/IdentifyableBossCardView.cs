/*
 * Shows a boss card lot's level and tritium amount. Init activates the view, asserts that the
 * lot's card is a boss card, and puts the localized level word inside an NGUI colour tag ahead of
 * the level number.
 */
using AstroLords.Cards;
using UnityEngine;

namespace AstroLords.Shop {
  public class IdentifyableBossCardView :MonoBehaviour {
    [SerializeField] private UILabel _level;
    [SerializeField] private UILabel _tritiumCount;

    private BossCardModel _bossCard;
    
    public void Init(ShopCardLot bossCardLot) {
      gameObject.SetActive(true);
      _bossCard = bossCardLot.Card as BossCardModel;
      AppUtils.Assert(_bossCard != null, "Card lot should hold boss card");
      _level.text = string.Format(
        "[FFB300]{0}[-] {1}",
        AstroLordsLocalization.getValue("LEVEL"),
        _bossCard.level);
      
      _tritiumCount.text = " " + _bossCard.tritium;
    } 
  }
}
