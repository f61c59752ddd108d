/*
 * Fills and opens the weapon info popup for a shell type. The static Show loads the popup prefab
 * and passes the shell, quantity, base, lord, starbase flag, player and optional buffs to Init,
 * which feeds the name, slot, description and stats parts.
 */
using System.Collections.Generic;
using AstroLords;
using AstroLords.Buffs;
using UnityEngine;

public class WeaponInfoPopup : MonoBehaviour {
  [SerializeField]
  private AstroLords.Buildings.View.ProductInfoView _weaponInfo;
  [SerializeField]
  private UILabel _description;
  [SerializeField]
  private GameObject _countParent;
  [SerializeField]
  private AstroLords.Shop.StorageSlotView _weaponView;
  [SerializeField]
  private ShellPropertiesView _weaponStatsView;

  /// <summary>
  /// Every part except the description label is optional and skipped when unassigned; description
  /// and stats receive the same base, lord, starbase, player and buff arguments.
  /// </summary>
  public void Init(EntityType shell, int quantity, long baseId, long lordId, bool isStarbase, long playerId, List<Buff> customBuffs) {
    // Set count.
    if (_countParent != null) {
      // The count block appears only for a positive quantity.
      _countParent.SetActive(quantity > 0);
    }
    
    // Set weapon name.
    if (_weaponInfo != null) {
      _weaponInfo.Init(shell, quantity);
    }

    // Set weapon quantity.
    if (_weaponView != null) {
      // Reuses the shop slot view by wrapping the shell in a countable lot, with no drop or click
      // callbacks.
      _weaponView.Init(
        new AstroLords.Shop.ShopCountableLot(shell, quantity, false), false, null, null);
    }

    // Set weapon description.
    _description.text = WeaponVisualizationConfig.GetWeaponDescription(shell, baseId, lordId, isStarbase, playerId, customBuffs);
    
    // Set weapon stats.
    if (_weaponStatsView != null) {
      _weaponStatsView.Show(shell, baseId, lordId, isStarbase, playerId, customBuffs);
    }
  }

  public void Close() {
    PopUpController.Instance.closePopup();
  }

  public static void Show(EntityType shell, int quantity, long baseId, long lordId, bool isStarbase, long playerId, List<Buff> customBuffs) {
    WeaponInfoPopup infoPopup = 
      PopUpController.Instance.showPopUp(
          "Hangar/WeaponInfoPopup").GetComponent<WeaponInfoPopup>();
    infoPopup.Init(shell, quantity, baseId, lordId, isStarbase, playerId, customBuffs);
  }

  /// <summary>
  /// Non-shell types open the shop item info popup instead, so callers can pass any entity type;
  /// shells get no custom buffs here.
  /// </summary>
  public static void Show(EntityType shell, int quantity, long baseId, long lordId, bool isStarbase, long playerId) {
    if (Entity.EntityTypeToCategory(shell) == EntityCategory.Shell) {
      Show(shell, quantity, baseId, lordId, isStarbase, playerId, null);
    }
    else {      
      AstroLords.Shop.ShopItemInfoPopup.ShowEnumerableInfo(new AstroLords.Shop.ShopCountableLot(shell, quantity, false));
    }
  }
}
