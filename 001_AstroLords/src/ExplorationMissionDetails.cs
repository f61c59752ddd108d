/*
 * Fills an exploration-mission panel from a MissionInfo. It shows how many pilots were sent and,
 * once the mission has a status other than NONE and is not canceled, how many were lost and
 * returned and what was found. Show switches between the found, found-nothing and failed panels,
 * renders a model of the find through RenderedObjectTexture, and fills either a resource icon with
 * an amount or a card slot view. That card view is created on first need and kept in a field, so
 * later Show calls reuse it instead of adding more children. Hide, which also runs on OnDisable,
 * only hides the rendered model.
 */
using AstroLords.Domain.Missions;
using UnityEngine;
using AstroLords.Domain.OortCloud;
using Assets.Scripts.Base;
using Assets.Scripts.Clean.Configuration;
using AstroLords.Shop;
using AstroLords.UI.Oort;
using AstroLords.Shop.Unstable;
using AstroLords.Shop.Packages;


public class ExplorationMissionDetails : MonoBehaviour
{
    [SerializeField] GameObject _explorationParent;
    [SerializeField] UILabel _sentCount;
    [SerializeField] GameObject _resultsParent;
    [SerializeField] UILabel _returnedCount;
    [SerializeField] UILabel _lostCount;
    [SerializeField] UILabel _foundObjectType;
    [SerializeField] GameObject _foundParent;
    [SerializeField] GameObject _foundNothingParent;
    [SerializeField] GameObject _failedParent;

    [SerializeField] GameObject _foundCountableParent;
    [SerializeField] UISprite _foundCountableIco;
    [SerializeField] UILabel _foundCountableDesc;

    [SerializeField] GameObject _foundCardParent = null;
    [SerializeField] StorageSlotView _foundCardPrefab = null;
    /// <summary>
    /// Cached card slot, instantiated under _foundCardParent the first time a special-fragment or
    /// tritium-boss result needs a card, then reused by every later Show.
    /// </summary>
    StorageSlotView _foundCardView = null;

    [SerializeField] RenderedObjectTexture _resultModel;

    public void Show(MissionInfo missionInfo)
    {
        ExplorationMissionInfo explorationMission = missionInfo as ExplorationMissionInfo;

        // With no exploration parent assigned, Show returns before touching anything, even for
        // missions of other types.
        if (_explorationParent == null)
        {
            return;
        }

        // Any MissionInfo that is not an ExplorationMissionInfo hides the whole exploration panel.
        if (explorationMission == null)
        {
            _explorationParent.SetActive(false);
            return;
        }

        _explorationParent.SetActive(true);
        _sentCount.text = explorationMission.pilots.ToString();

        // A mission not yet started or canceled shows only the sent count, with the result area
        // hidden.
        if (explorationMission.status == ExplorationMissionStatus.NONE ||
            explorationMission.canceled)
        {
            _resultsParent.SetActive(false);
            return;
        }

        _resultsParent.SetActive(true);

        // With no result yet, the lost and returned counts are reset to 0 and the found type,
        // the model and the result panels are cleared.
        if (explorationMission.result == null)
        {
            _lostCount.text = "0";
            // The returned label is optional, so it is null-checked everywhere it is written,
            // unlike the lost label.
            if (_returnedCount != null)
            {
                _returnedCount.text = "0";
            }
            _foundObjectType.text = string.Empty;
            _resultModel.gameObject.SetActive(false);
            _foundParent.SetActive(false);
            _foundNothingParent.SetActive(false);
            _failedParent.SetActive(false);
            return;
        }
        else
        {
            // Lost pilots are sent minus remaining: with 5 sent and 3 remaining, lost reads 2 and
            // returned reads 3.
            _lostCount.text = (explorationMission.pilots - explorationMission.result.remainingPilots).ToString();

            if (_returnedCount != null)
            {
                _returnedCount.text = (explorationMission.result.remainingPilots).ToString();
            }
        }

        _foundObjectType.text = explorationMission.result.GetFormatedResultType;

        // A card view left over from an earlier Show is hidden when this result carries no
        // identifiables. It is reactivated below whenever a card result needs it.
        if(_foundCardView != null)
        {
            if (explorationMission.result.Identifiables == null || explorationMission.result.Identifiables.Count == 0)
            {
                _foundCardView.gameObject.SetActive(false);
            }
        }

        // The model stays visible for every result type except NOTHING. Each case below chooses
        // what it shows.
        if (explorationMission.result.type == OortEntityType.NOTHING)
        {
            _resultModel.gameObject.SetActive(false);
        }
        else
        {
            _resultModel.gameObject.SetActive(true);
        }

        _foundParent.gameObject.SetActive(!(explorationMission.result.type == OortEntityType.NOTHING));
        // The left side reduces to type == NOTHING, so the found-nothing panel shows only for an
        // empty result on a mission that did not fail. The failed panel follows IsFailed alone, so
        // a failed NOTHING result shows the failed panel instead.
        _foundNothingParent.gameObject.SetActive(!(explorationMission.result.type == OortEntityType.NOTHING) == false && !explorationMission.IsFailed);
        _failedParent.SetActive(explorationMission.IsFailed);

        // Each case picks which of the card or countable sub-panels is visible and passes a prefab
        // and a per-type number to _resultModel.Show.
        switch (explorationMission.result.type)
        {
            case OortEntityType.EMPTY_ASTEROID:
                {
                    _foundCardParent.SetActive(false);
                    _foundCountableParent.SetActive(false);

                    _resultModel.Show(CommonResourceContainer.GetAsteroidPrefab(BasesConfig.BaseType.EMPTY, true).transform, 0.2960647f);
                }
                break;

            case OortEntityType.ALIEN_ASTEROID:
                {
                    _foundCardParent.SetActive(false);
                    _foundCountableParent.SetActive(false);

                    _resultModel.Show(CommonResourceContainer.GetAsteroidPrefab(BasesConfig.BaseType.ALIEN, true).transform, 0.246f);


                }
                break;
            case OortEntityType.ASTEROID_FRAGMENTS:
                {
                    _foundCardParent.SetActive(false);
                    _resultModel.Show(CommonResourceContainer.GetOortZoomedResourcePrefab(StarMapEntity.ASTEROID_FRAGMENTS, true), 0.6f);

                    _foundCountableParent.SetActive(true);
                    // Asteroid fragments show the mineral icon with the result's mineral count.
                    // Ship fragments below do the same with microchips.
                    _foundCountableIco.spriteName = AtlasManager.GetEntityPicName(EntityType.Minerals);
                    _foundCountableDesc.text = explorationMission.result.GetMineralCount.ToString();
                }
                break;

            case OortEntityType.SHIP_FRAGMENTS:
                {
                    _foundCardParent.SetActive(false);
                    _resultModel.Show(CommonResourceContainer.GetOortZoomedResourcePrefab(StarMapEntity.SHIP_FRAGMENTS, true), 1f);

                    _foundCountableParent.SetActive(true);
                    _foundCountableIco.spriteName = AtlasManager.GetEntityPicName(EntityType.Microchip);
                    _foundCountableDesc.text = explorationMission.result.GetMicrochipCount.ToString();

                }
                break;

            case OortEntityType.SPECIAL_FRAGMENTS:
                {
                    _foundCardParent.SetActive(false);
                    _resultModel.Show(CommonResourceContainer.GetOortZoomedResourcePrefab(StarMapEntity.OBELISK, true), 0.8f);

                    // A card slot is shown when the result has either identifiables or surprises.
                    // Otherwise the countable panel shows the type and amount returned by the
                    // resources' single-key helpers.
                    if (explorationMission.result.Identifiables.Count > 0 || explorationMission.result.GetSurprisesCount > 0)
                    {
                        _foundCardParent.SetActive(true);
                        _foundCountableParent.SetActive(false);


                        if (_foundCardView == null)
                        {
                            // NGUITools.AddChild instantiates the prefab as a child of the card
                            // parent. The view is built once and kept.
                            _foundCardView = NGUITools.AddChild(_foundCardParent, _foundCardPrefab.gameObject).GetComponent<StorageSlotView>();
                        }
                        _foundCardView.gameObject.SetActive(true);
                        // The reused view is placed at the parent's origin each time.
                        _foundCardView.transform.localPosition = Vector3.zero;

                        ShopLot lot;
                        // Surprises take precedence: with 2 surprises and one identifiable, the
                        // slot shows a countable lot of 2 surprises and the card is not displayed.
                        if (explorationMission.result.GetSurprisesCount > 0)
                        {
                            lot = new ShopCountableLot(EntityType.Surprise, explorationMission.result.GetSurprisesCount, false);
                        }
                        else
                        {
                            lot = new ShopCardLot(explorationMission.result.Identifiables[0], false);
                        }

                        // The press handler ignores its argument and opens the info popup for the
                        // lot built here.
                        _foundCardView.Init(lot, false, null, (pressedlot) => ShopItemInfoPopup.ShowInfoPopup(lot));
                        // Surprise and quest activation are switched off on this slot.
                        _foundCardView.SetActivateSurprizeEnabled(false);
                        _foundCardView.SetActivateQuestEnabled(false);
                    }
                    else
                    {
                        _foundCardParent.SetActive(false);
                        _foundCountableParent.SetActive(true);
                        _foundCountableIco.spriteName = AtlasManager.GetEntityPicName(explorationMission.result.resources.ReturnQuantityTypeIfOneKey());
                        _foundCountableDesc.text = explorationMission.result.resources.ReturnQuantityIfOneKey().ToString();
                    }
                }
                break;

            case OortEntityType.NOTHING:
                {
                    _foundCardParent.SetActive(false);
                    _foundCountableParent.SetActive(false);
                }
                break;

            // Tritium boss results always use a card built from the first identifiable, so
            // Identifiables must hold at least one entry. The countable panel is hidden.
            case OortEntityType.TRITIUM_BOSS:
                {
                    _resultModel.Show(CommonResourceContainer.GetOortZoomedResourcePrefab(StarMapEntity.TRITIUM_BOSS, true), 0.24f);

                    ShopCardLot lot;

                    _foundCardParent.SetActive(true);
                    _foundCountableParent.SetActive(false);


                    if (_foundCardView == null)
                    {
                        _foundCardView = NGUITools.AddChild(_foundCardParent, _foundCardPrefab.gameObject).GetComponent<StorageSlotView>();
                    }

                    _foundCardView.gameObject.SetActive(true);

                    lot = new ShopCardLot(explorationMission.result.Identifiables[0], false);

                    // Here the pressed lot itself is cast to ShopCardLot and handed to InfoPopups.
                    _foundCardView.Init(lot, false, null, (ShopLot pressedLot) => InfoPopups.Show(pressedLot as ShopCardLot));
                }
                break;

            // An unhandled type only logs. The panels set before the switch keep their state.
            default:
                Debug.LogError("Error");
                break;
        }
    }

    /// <summary>
    /// Disabling the component, for example by deactivating its object, hides the rendered model
    /// through Hide.
    /// </summary>
    private void OnDisable()
    {
        Hide();
    }

    /// <summary>
    /// Only the model is hidden. Labels and panels keep their state until the next Show.
    /// </summary>
    public void Hide()
    {
        _resultModel.Hide();
    }

}
