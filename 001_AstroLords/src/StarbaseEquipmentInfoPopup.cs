/*
 * Fills the info pop-up for one piece of starbase equipment on a given base. Show opens the pop-up
 * and calls Init, which sets the title, description and icon. For cannons, Init also collects the
 * player's buffs that affect damage factor, maximum damage and minimum damage, and shows each
 * group in its own BuffsView. The three views are created lazily from a template prefab and kept
 * on the instance, and GetPredicate builds the buff paths for the shown base's starbase and the
 * cannon's sector.
 */
using System.Collections.Generic;
using AstroLords.Base;
using AstroLords.Base.Buildings.Starbase;
using AstroLords.Buffs;
using AstroLords.Buildings.View;
using AstroLords.Domain;
using AstroLords.Domain.Account;
using AstroLords.Domain.Config;
using Assets.Scripts.Clean.Configuration;
using UnityEngine;

public class StarbaseEquipmentInfoPopup : MonoBehaviour
{
    [SerializeField]
    private UILabel _descriptionLabel;
    [SerializeField]
    private UILabel _titleLabel;
    [SerializeField]
    private UILabel _buffValueLabel;
    [SerializeField]
    private UISprite _icon;

    [SerializeField]
    private UITable _buffsTable;

    [SerializeField]
    private BuffsView _buffableDetailsPrefab;
    /// <summary>
    /// The three lazily created views under _buffsTable; they persist between Init calls on the
    /// same pop-up instance and are reused.
    /// </summary>
    private BuffsView _damageFactorBuffable;
    private BuffsView _damageMaxBuffable;
    private BuffsView _damageMinBuffable;

    private IReadonlyStarbaseEquipmentModel _data;
    /// <summary>
    /// Set only when the equipment is a cannon; GetPredicate reads its sector, so predicates can
    /// only be built for cannons.
    /// </summary>
    private IReadonlyStarbaseCannonModel _cannondData;
    private IReadonlyStarbaseRadarModel _radarData;

    private long _baseId;

    private IReadonlyBaseModel ShownBase
    {
        get
        {
            // This is re-read on every access, through the player shown in BaseView2, not through
            // the current player.
            return AstroLords.Player.BaseView2.ShownPlayer.GetBaseModel(_baseId);
        }
    }

    private void OnEnable()
    {
        // The prefab is a template kept inside the pop-up; it is hidden, and only its clones are
        // shown.
        _buffableDetailsPrefab.gameObject.SetActive(false);
    }

    public static void Show(IReadonlyStarbaseEquipmentModel data, long baseId)
    {
        var popupObject = PopUpController.Instance.showPopUp("Starbase/StarbaseEquipmentInfoPopUp");
        var popupScript = popupObject.GetComponent<StarbaseEquipmentInfoPopup>();
        popupScript.Init(data, baseId);
    }

    private void Init(IReadonlyStarbaseEquipmentModel data, long baseId)
    {
        _data = data;
        _baseId = baseId;

        _cannondData = data as IReadonlyStarbaseCannonModel;
        _radarData = data as IReadonlyStarbaseRadarModel;

        _descriptionLabel.text = _data.GetLocalizeDescription;
        // The sprite name itself comes from localization, under the equipment's sprite key plus
        // "_PICTURE".
        _icon.spriteName = AstroLordsLocalization.getValue(_data.GetLocalizeSpriteName + "_PICTURE");
        _icon.MakePixelPerfect();
        _titleLabel.text = _data.GetLocalizeName;

        if (data is IReadonlyStarbaseCannonModel)
        {
            // Each view is created only once; later Init calls reuse the existing child instead of
            // adding another.
            if (_damageFactorBuffable == null)
                _damageFactorBuffable = NGUITools.AddChild(_buffsTable.gameObject, _buffableDetailsPrefab.gameObject).GetComponent<BuffsView>();

            if (_damageMaxBuffable == null)
                _damageMaxBuffable = NGUITools.AddChild(_buffsTable.gameObject, _buffableDetailsPrefab.gameObject).GetComponent<BuffsView>();

            if (_damageMinBuffable == null)
                _damageMinBuffable = NGUITools.AddChild(_buffsTable.gameObject, _buffableDetailsPrefab.gameObject).GetComponent<BuffsView>();

            string damageFactorPredicate = GetPredicate("DAMAGE_FACTOR");
            string damageMaxPredicate = GetPredicate("DAMAGE_MAX");
            string damageMinPredicate = GetPredicate("DAMAGE_MIN");

            List<BuffConfigAndDescriptorPair> damageFactorBuffs = new List<BuffConfigAndDescriptorPair>();
            List<BuffConfigAndDescriptorPair> damageMaxBuffs = new List<BuffConfigAndDescriptorPair>();
            List<BuffConfigAndDescriptorPair> damageMinBuffs = new List<BuffConfigAndDescriptorPair>();

            // The macros dictionary is empty, so the three probe buffs are built from their
            // literal predicate paths only.
            Dictionary<BuffConfig.MacrosPredicate, long> macrosValues = new Dictionary<BuffConfig.MacrosPredicate, long>();
            var damageFactorPredicateBuff = new Buff(new BuffConfig(damageFactorPredicate), macrosValues, null);
            var damageMaxPredicateBuff = new Buff(new BuffConfig(damageMaxPredicate), macrosValues, null);
            var damageMinPredicateBuff = new Buff(new BuffConfig(damageMinPredicate), macrosValues, null);

            // Each buff of the shown player is tested against all three probes and can land in
            // more than one list.
            foreach (var buff in AstroLords.Player.BaseView2.ShownPlayer.Buffs.GetBuffs())
            {
                if (buff.IntersectionExists(damageFactorPredicateBuff))
                    damageFactorBuffs.Add(new BuffConfigAndDescriptorPair(buff.Config, buff.Descriptor));
                if (buff.IntersectionExists(damageMaxPredicateBuff))
                    damageMaxBuffs.Add(new BuffConfigAndDescriptorPair(buff.Config, buff.Descriptor));
                if (buff.IntersectionExists(damageMinPredicateBuff))
                    damageMinBuffs.Add(new BuffConfigAndDescriptorPair(buff.Config, buff.Descriptor));
            }

            int sectorIndex = StarbaseConfig.Instance.GetSectorByIndex(data.index);

            // Each view is shown only if its list has at least one buff; an empty group stays
            // hidden.
            _damageFactorBuffable.gameObject.SetActive(damageFactorBuffs.Count > 0);
            _damageFactorBuffable.Show(damageFactorBuffs, "/BASE_ID/${BASE_ID}/LORD_ID/*/LORD_TYPE/STARBASE/SHIP_TYPE/*/WEAPON_SECTOR_INDEX/" + sectorIndex + "/WEAPON_CATEGORY/*/WEAPON_TYPE/*/DAMAGE_FACTOR/");

            _damageMaxBuffable.gameObject.SetActive(damageMaxBuffs.Count > 0);
            _damageMaxBuffable.Show(damageMaxBuffs, "/BASE_ID/*/LORD_ID/${LORD_ID}/LORD_TYPE/STARBASE/SHIP_TYPE/*/WEAPON_SECTOR_INDEX/*/WEAPON_CATEGORY/*/WEAPON_TYPE/*/DAMAGE_MAX/");

            _damageMinBuffable.gameObject.SetActive(damageMinBuffs.Count > 0);
            _damageMinBuffable.Show(damageMinBuffs, "/BASE_ID/*/LORD_ID/${LORD_ID}/LORD_TYPE/STARBASE/SHIP_TYPE/*/WEAPON_SECTOR_INDEX/*/WEAPON_CATEGORY/*/WEAPON_TYPE/*/DAMAGE_MIN/");

            // The table is re-laid out after showing and hiding rows, and the scroll panel that
            // holds it is moved back to its start.
            _buffsTable.repositionNow = true;
            _buffsTable.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();

        }
        else
        {
            // For equipment other than cannons, existing damage views left over from an earlier
            // Init are hidden.
            if (_damageFactorBuffable != null)
                _damageFactorBuffable.gameObject.SetActive(false);
            if (_damageMaxBuffable != null)
                _damageMaxBuffable.gameObject.SetActive(false);
            if (_damageMinBuffable != null)
                _damageMinBuffable.gameObject.SetActive(false);
        }
    }

    private string GetPredicate(string buffableName)
    {
        return string.Format("/BASE_ID/{0}/LORD_ID/{1}/LORD_TYPE/{2}/SHIP_TYPE/{3}/WEAPON_SECTOR_INDEX/{4}/WEAPON_CATEGORY/{5}/WEAPON_TYPE/{6}/{7}/",
                          ShownBase.Id,
                          ShownBase.Starbase.Id,
                          Entity.EntityTypeToName(ShownBase.Starbase.BuildingType),
                          ShownBase.Starbase.ShipType,
                          _cannondData.sector,
                          WeaponCategory.NONE,
                          "*",
                          buffableName);
    }

    private void ShowDamageBuffDetails()
    {
        string predicate = GetPredicate("DAMAGE_FACTOR");
        BuffableInfoPopupView.Show(predicate);
    }
}
