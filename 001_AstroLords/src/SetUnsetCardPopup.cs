/*
 * Shows a popup for putting a card on, or taking it off, a starbase or a captain, and on some
 * layouts for applying the player's contract cards to an officer. The public Show overloads set
 * one target and pass null for the other. The private Show picks a prefab by UI mode and card
 * kind, opens it through PopUpController and calls Init. Init stores the card and target, works
 * out whether the target already holds the card, and switches labels and buttons to match.
 * GetBase, the button handlers and the contract handler all branch on whether _starbase or
 * _captain is set. Update refreshes the remaining time and the card view each frame while the
 * popup is open.
 */
using AstroLords;
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Buildings.View;
using AstroLords.Cards;
using AstroLords.Domain;
using AstroLords.Domain.Missions;
using AstroLords.Generals;
using AstroLords.Player;
using AstroLords.Shop;
using AstroLordsCommon.DomainConstants;
using AstroLordsNetwork;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using System.Collections.Generic;
using UnityEngine;
using ObtainedAccessLevel = AstroLords.Domain.Missions.Result.ObtainedAccessLevel;

public class SetUnsetCardPopup : MonoBehaviour {

    [SerializeField] StorageSlotView _cardViewPrefab;
    [SerializeField] GameObject _cardViewParent;
    StorageSlotView _cardView;
    [SerializeField] BuffsView _buffs;
    [SerializeField] UILabel _title;
    [SerializeField] UILabel _description;
    [SerializeField] UILabel _timeRemaining;
    [SerializeField] GameObject _userCaptainParent;
    [SerializeField] UISprite _userCaptainIco;
    [SerializeField] UILabel _userCaptainName;
    [SerializeField] GameObject _userCaptainSetParent;
    [SerializeField] GameObject _userCaptainUnsetParent;
    [SerializeField] GameObject _userStarbaseParent;
    [SerializeField] UISprite _userStarbaseIco;
    [SerializeField] UILabel _userStarbaseName;
    [SerializeField] GameObject _userStarbaseSetParent;
    [SerializeField] GameObject _userStarbaseUnsetParent;
    [SerializeField] CardHolderView _contractsView;
    [SerializeField] GameObject _applyContractsButton;
    [SerializeField] GameObject _setButtonParent;
    [SerializeField] GameObject _unsetButtonParent;
    [SerializeField] GameObject _cantUnsetButtonParent;
    CardModel _card;
    IReadonlyStarbaseModel _starbase;
    LordInfo _captain;
    bool _cardInUse;
    [SerializeField] PopupListWithIcons _contractDurationsFilter;
    [SerializeField] GameObject _contractsParent;
    [SerializeField] GameObject _closeButton;
    bool _contractsOpened;
    [SerializeField] WaitingArrowWithBlackout _applyContractWaiting;

    public static void Show(CardModel card, IReadonlyStarbaseModel starbase) {
        Show(card, starbase, null);
    }

    public static void Show(CardModel card, LordInfo captain) {
        Show(card, null, captain);
    }

    /// <summary>
    /// Mobile UI uses one prefab for every card kind; otherwise officers get their own prefab and
    /// all other cards share the second one. The opened prefab needs a SetUnsetCardPopup component,
    /// since Init is called straight on the result of GetComponent.
    /// </summary>
    private static void Show(CardModel card, IReadonlyStarbaseModel starbase, LordInfo captain) {
 		OfficerModel officer = card as OfficerModel;
        string popupName;
        if(AppGlobalVariables.MobileUI) {
           popupName = "Hangar/SetUnsetCardPopup";
        }
        else {
            popupName = officer != null ? "Hangar/SetUnsetOfficerPopup" : "Hangar/SetUnsetArtifactImprovePopup";
        }
        SetUnsetCardPopup popup = PopUpController.Instance.showPopUp(popupName).GetComponent<SetUnsetCardPopup>();
        popup.Init(card, starbase, captain);
    }

    /// <summary>
    /// A starbase supplies its own player id and base id, while a captain supplies its player id
    /// and the base id of its current position. This reads _starbase and _captain, so it must run
    /// only after Init has assigned them.
    /// </summary>
    IReadonlyBaseModel GetBase() {
        long playerId = _starbase != null ? _starbase.PlayerId : _captain.PlayerId;
        var player = PlayerModel.GetPlayer(playerId);
        var baseId = (_starbase != null ? _starbase.BaseId : _captain.position.BaseId);
        var baseModel = player.GetBaseModel(baseId);
        return baseModel;
    }

    void Init(CardModel card, IReadonlyStarbaseModel starbase, LordInfo captain) {
        _card = card;
        _starbase = starbase;
        _captain = captain;
        var baseModel = GetBase();
        // The card counts as in use when the target's own card holder already contains its id.
        // This flag chooses between the set and unset controls below, and its negation is what
        // OnSetPressed and OnUnsetPressed pass to ApplyCardOnCaptain.
        IReadonlyCardsHolder starbaseCards = starbase != null ? starbase.CardsHolder : captain.CardsHolder;
        _cardInUse = starbaseCards.Contains(card.id);
        // The card view is created once under its parent and reused on later Init calls. Its
        // position and scale are reset so it sits at the parent's origin at unit size.
        if (_cardView == null && _cardViewPrefab != null) {
            _cardView = NGUITools.AddChild(_cardViewParent, _cardViewPrefab.gameObject).GetComponent<StorageSlotView>();
            _cardView.transform.localPosition = Vector3.zero;
            _cardView.transform.localScale = Vector3.one;
        }
        if (_cardView != null) {
            var lot = new AstroLords.Shop.ShopCardLot(card, false);
            _cardView.Init(lot, false);
        }
        if (_title != null) {
            _title.text = card.title;
        }
        if (_description != null) {
            _description.text = AstroLordsLocalization.getValue(card.nameKey);
        }
        if (_buffs != null) {
            _buffs.Show(card.config.BuffsConfig);
        }
        // Only durable cards keep the remaining-time label, and for any other card it is hidden.
        // UpdateRemainingTime rewrites the same text every frame.
        if (_timeRemaining != null) {
            var durableCard = _card as DurableCardModel;
            _timeRemaining.gameObject.SetActive(durableCard != null);
            if (durableCard != null) {
                _timeRemaining.text =
                    (durableCard.Duration).ToDayHourMinutesSecondsString(3);
            }
        }

        bool pictureFromAtlas;
        if (starbase != null) {
            if (_userCaptainParent != null) {
                _userCaptainParent.SetActive(false);
            }
            if (_userStarbaseParent != null) {
                _userStarbaseParent.SetActive(true);
            }
            if (_userStarbaseIco != null) {
                _userStarbaseIco.spriteName = AtlasManager.GetBuildingPictureName(_starbase.BuildingType, _starbase.Level, out pictureFromAtlas);
            }
            if (_userStarbaseName != null) {
                _userStarbaseName.text = baseModel.Name;
            }
            if (_userStarbaseSetParent != null) {
                _userStarbaseSetParent.SetActive(!_cardInUse);
            }
            if (_userStarbaseUnsetParent != null) {
                _userStarbaseUnsetParent.SetActive(_cardInUse);
            }
        } else {
            if (_userCaptainParent != null) {
                _userCaptainParent.SetActive(true);
            }
            if (_userStarbaseParent != null) {
                _userStarbaseParent.SetActive(false);
            }
            if (_userCaptainIco != null) {
                _userCaptainIco.spriteName = AtlasManager.GetLordIcon(_captain.type);
            }
            if (_userCaptainName != null) {
                _userCaptainName.text = captain.name;
            }
            if (_userCaptainSetParent != null) {
                _userCaptainSetParent.SetActive(!_cardInUse);
            }
            if (_userCaptainUnsetParent != null) {
                _userCaptainUnsetParent.SetActive(_cardInUse);
            }
        }
        // All three buttons need FULL_CONTROLL access to the base. With that access, a card not in
        // use shows Set, and an in-use card shows Unset, or shows the cannot-unset button instead
        // when it is an ImproveModel. Without that access none of the three is shown.
        if (_setButtonParent != null) {
            _setButtonParent.SetActive(!_cardInUse && baseModel.AccessLevel == ObtainedAccessLevel.FULL_CONTROLL);
        }
        if (_unsetButtonParent != null) {
            _unsetButtonParent.SetActive(_cardInUse && !(_card is ImproveModel) && baseModel.AccessLevel == ObtainedAccessLevel.FULL_CONTROLL);
        }
        if (_cantUnsetButtonParent != null) {
            _cantUnsetButtonParent.SetActive(_cardInUse && _card is ImproveModel && baseModel.AccessLevel == ObtainedAccessLevel.FULL_CONTROLL);
        }
        // Layouts with a separate contracts panel start with the panel hidden and the close button
        // visible. Layouts without one fill the contract list at once.
        if(_contractsParent != null) {
            _contractsParent.SetActive(false);
            _closeButton.SetActive(true);
            _contractsOpened = false;
        } else {
            ShowContracts();
        }
        if (_applyContractsButton != null) {
            _applyContractsButton.SetActive(_card is OfficerModel);
        }
    }

    /// <summary>
    /// Fills the list with the current player's Contract cards and wires OnContractClicked as the
    /// click handler. It then initialises the duration dropdown from the same card set. It runs
    /// from Init when there is no contracts panel, otherwise from OnOpenContractsClicked.
    /// </summary>
    void ShowContracts() {
        if (_contractsView != null) {
            CardFilter filter = new CardFilter(new List<EntityType> { EntityType.Contract }, null);
            _contractsView.SetCardsHolder(PlayerModel.GetPlayer(PlayerModel.CurrPlayer.Id).Cards, filter, false, null, true, OnContractClicked);
        }
        if (_contractDurationsFilter != null) {
            CardHolderView.InitSelection(PlayerModel.GetPlayer(PlayerModel.CurrPlayer.Id).Cards, null, null, null, _contractDurationsFilter, true);
        }
    }

    /// <summary>
    /// Rebuilds the contract filter with the current player id and the durations picked in the
    /// dropdown, then narrows the shown list by it.
    /// </summary>
    public void OnContractsDurationFilterChanged() {
        var listResult = CardHolderView.GetSelectedContractDuration(_contractDurationsFilter);
        _contractsView.SetFilter(new CardFilter(new List<EntityType> { EntityType.Contract }, null, PlayerModel.CurrPlayer.Id, listResult));
    }

    public void OnOpenContractsClicked() {
        if (_contractsParent == null) {
            return;
        }
        _contractsParent.SetActive(true);
        _closeButton.SetActive(false);
        _contractsOpened = true;
        ShowContracts();
    }

    /// <summary>
    /// When a contracts panel exists and is open, the first press only hides it and brings back the
    /// close button, and the next press closes the popup. In every other case the first press
    /// closes the popup.
    /// </summary>
    public void OnClosePressed() {
        if (_contractsParent == null || !_contractsOpened) {
            Hide();
        } else {
            _contractsParent.SetActive(false);
            _closeButton.SetActive(true);
            _contractsOpened = false;
        }
    }

    void Hide() {
        PopUpController.Instance.closePopup();
    }

    public void OnShopPressed() {
        ShopView2.Show(ProductCategory.IMPROVE);
    }

    /// <summary>
    /// The popup closes before anything is sent. For a captain whose ship has slot 13 and whose
    /// card ConfigSlot13 lists as activating, the card is applied only after the player confirms
    /// the SLOT13_IMPROVE_NOT_NEEDED prompt. The third argument is true when the card was not in
    /// use at Init.
    /// </summary>
    public void OnSetPressed() {
        Hide();
        if (_starbase != null) {
            StarbaseController.SendSetCard(_card.id, _starbase.BaseId, _starbase.PlayerId);
        } else if (_captain.ship.HasSlot13 && ConfigSlot13.CardActivates(_card.name)) {
            ConfirmationPopup.Show(delegate(bool confirmed) {
                if (!confirmed) {
                    return;
                }
                GeneralController.ApplyCardOnCaptain(_captain, _card, !_cardInUse);
            }, AstroLordsLocalization.getValue("SLOT13_IMPROVE_NOT_NEEDED"));
        } else {
            GeneralController.ApplyCardOnCaptain(_captain, _card, !_cardInUse);
        }
    }

    /// <summary>
    /// The captain branch reuses ApplyCardOnCaptain. Because it passes !_cardInUse, which is false
    /// for a card in use at Init, the same call attaches or detaches depending on that flag.
    /// </summary>
    public void OnUnsetPressed() {
        if (_starbase != null) {
            StarbaseController.SendUnsetCard(_card.id, _starbase.BaseId, _starbase.PlayerId);
        } else {
            GeneralController.ApplyCardOnCaptain(_captain, _card, !_cardInUse);
        }
        Hide();
    }

    /// <summary>
    /// On desktop this opens ContractApplyPopupView with the officer and the target's base and
    /// captain ids. On mobile it asks for confirmation and then sends the apply request itself. In
    /// both branches the captain id is -1 when the target is a starbase.
    /// </summary>
    void OnContractClicked(ShopCardLot contractLot) {
        long contractId = contractLot.Id;
        if (!AppGlobalVariables.MobileUI) {
            var officer = _card as OfficerModel;
            ContractModel contract = PlayerModel.CurrPlayer.Cards.GetCard(contractId) as ContractModel;
            long starbaseId = _captain != null ? _captain.position.BaseId : _starbase.BaseId;
            long captainId = _captain != null ? _captain.Id : -1;
            ContractApplyPopupView.Show(contract, officer, starbaseId, captainId);
        } else {
            ConfirmationPopup.Show(delegate(bool success) {
                if (!success) {
                    return;
                }
                _applyContractWaiting.ShowWaiting();
                // Without a captain, the base id comes from BaseView2.ShownBaseId, not from
                // _starbase. The waiting overlay stays until the server callback, and that
                // callback also collapses any open contracts panel.
                long starbaseId = _captain == null ? BaseView2.ShownBaseId : _captain.position.BaseId;
                long captainId = _captain != null ? _captain.Id : -1;
                StarbaseController.SendApplyContract(_card.id, contractId, starbaseId, PlayerModel.CurrPlayer.Id, captainId,
                    delegate (CommandData responseData, CommandData requestData) {
                        if (_contractsParent != null) {
                            _contractsParent.SetActive(false);
                            _closeButton.SetActive(true);
                            _contractsOpened = false;
                        }
                        _applyContractWaiting.Hide();
                    });
            }, AstroLordsLocalization.getValue("CONTRACT_APPLY_CONFIRMATION"));
        }
    }

    void Update() {
        UpdateRemainingTime();
    }

    /// <summary>
    /// Called every frame from Update, and returns early unless the label exists and the card is
    /// durable. It builds a new ShopCardLot each time, so the slot view also follows the current
    /// duration.
    /// </summary>
    void UpdateRemainingTime() {
        if (_timeRemaining == null) {
            return;
        }
        DurableCardModel durableCard = _card as DurableCardModel;
        if (durableCard == null) {
            return;
        }
        _timeRemaining.text = (durableCard.Duration).ToDayHourMinutesSecondsString(3);
        if (_cardView != null) {
            ShopCardLot lot = new ShopCardLot(_card, false);
            _cardView.Init(lot, false);
        }
    }
}
