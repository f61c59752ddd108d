/*
 * Shows read-only information about a shop lot. The static Show helpers build or take a
 * ShopCountableLot or ShopCardLot and open the popup prefab with it as data. DataHasChanged then
 * fills the title, the description, the buffs and a preview slot from that lot. It also decides
 * whether the buttons that open the shop or the market appear, from the lot type, whether the
 * current player's base is shown and whether a battle is active. The static Instance points at the
 * popup filled last.
 */
using System;
using AstroLords.Buildings.View;
using AstroLords.Cards;
using AstroLords.Domain;
using AstroLords.Player;
using UnityEngine;
using AstroLords.Buffs;
using Assets.Scripts.AstroLords.Net;

namespace AstroLords.Shop
{
    public class ShopItemInfoPopup : BaseDataTypeObserverBehaviour<ShopLot>
    {
        /// <summary>
        /// Set each time DataHasChanged fills a popup, so it points at the most recently filled
        /// one.
        /// </summary>
        public static ShopItemInfoPopup Instance { get; private set; }

        [SerializeField] private UILabel _title;
        [SerializeField] private UILabel _description;
        [SerializeField] private UIDraggablePanel _descriptionDragPanel;
        [SerializeField] private UILabel _buffs;
        [SerializeField] private GameObject _countableParent;
        [SerializeField] private GameObject _identifyableParent;
        [SerializeField] private StorageSlotView _countableItemPrefab;
        [SerializeField] private StorageSlotView _identifiableItemPrefab;
        [SerializeField] private GameObject _openShopButton;
        [SerializeField] private GameObject _openMarketButton;
        [SerializeField] private GameObject _noButtonsParent;

        private Transform _itemInfo;
        private ShopLot _lot;

        /// <summary>
        /// Fills the whole popup from the given lot; the key argument is not used.
        /// </summary>
        protected override void DataHasChanged(string key, ShopLot data)
        {
            Instance = this;
            _lot = data;
            transform.localScale = Vector3.one;
            AddItemSlot();
            _title.text = _lot.GetLocalizedName();
            _description.text = _lot.GetLocalizedDescription();
            if (_descriptionDragPanel != null)
            {
                _descriptionDragPanel.ResetPosition();
            }
            var card = _lot as ShopCardLot;
            if (card != null)
            {
                _buffs.text = card.GetLocalizedBuffs();
            }
            else
            {
                _buffs.text = string.Empty;
            }
            // Buttons are allowed only for non-card lots while the current player's base is shown,
            // and only for minibots, microchips, minerals, or items in the People or Shell
            // categories.
            bool showButtons = card == null && BaseView2.IsCurrPlayerShown && (_lot.Type == EntityType.Minibot ||
                _lot.Type == EntityType.Microchip ||
                _lot.Type == EntityType.Minerals ||
                Entity.EntityTypeToCategory(_lot.Type) == EntityCategory.People ||
                Entity.EntityTypeToCategory(_lot.Type) == EntityCategory.Shell);
            bool enableNoButtonsParent = false;
            // In battle both buttons stay hidden, so enableNoButtonsParent stays false and the
            // no-buttons layout is shown.
            if (BattleClient.BattleEntered)
            {
                _openShopButton.SetActive(false);
                _openMarketButton.SetActive(false);
            }
            else
            {
                _openShopButton.SetActive(showButtons);
                // The market button is withheld for People items: Minerals shows both buttons,
                // while a People item shows only the shop button.
                _openMarketButton.SetActive(showButtons && Entity.EntityTypeToCategory(_lot.Type) != EntityCategory.People);
                enableNoButtonsParent = showButtons;
            }
            if (_noButtonsParent != null)
            {
                // The no-buttons layout is active exactly when buttons are not allowed outside
                // battle.
                _noButtonsParent.SetActive(!enableNoButtonsParent);
            }
        }

        private void AddItemSlot()
        {
            if (_itemInfo != null)
            {
                Destroy(_itemInfo.gameObject);
            }
            var countableLot = _lot as ShopCountableLot;
            var itemViewInShopSlot = ClassUtils.Instantiate(countableLot != null ? _countableItemPrefab : _identifiableItemPrefab, false) as StorageSlotView;
            // Unlike the buy popup, countable and identifiable previews go under separate parents.
            itemViewInShopSlot.transform.parent = countableLot != null ? _countableParent.transform : _identifyableParent.transform;
            itemViewInShopSlot.transform.localScale = Vector3.one;
            itemViewInShopSlot.transform.localPosition = Vector3.zero;
            itemViewInShopSlot.Init(_lot, false, null);
            // The preview keeps its collider, and quest activation is enabled on it.
            itemViewInShopSlot.SetActivateQuestEnabled(true);
            _itemInfo = itemViewInShopSlot.transform;
        }

        public void Close()
        {
            PopUpController.Instance.closePopup();
        }

        public static void ShowInfoPopup(ShopLot lot)
        {
            // Countable lots go to ShowEnumerableInfo; any other lot is passed on cast to
            // ShopCardLot.
            if (lot is ShopCountableLot)
            {
                ShowEnumerableInfo(lot as ShopCountableLot);
            }
            else
            {
                ShowIdentifiableInfo(lot as ShopCardLot);
            }
        }

        public static void ShowEnumerableInfo(EntityType type, int count)
        {
            // Builds a countable lot from a type and a count, with false as its third argument,
            // then opens the popup with it.
            ShopLot lot = new ShopCountableLot(type, count, false);
            PopUpController.Instance.showPopUpWithData("Shop/ShopItemInfoPopup", lot);
        }
        
        public static void ShowEnumerableInfo(ShopCountableLot lot)
		{
			PopUpController.Instance.showPopUpWithData("Shop/ShopItemInfoPopup", lot);
		}

        public static void ShowIdentifiableInfo(ShopCardLot lot)
        {
            PopUpController.Instance.showPopUpWithData("Shop/ShopItemInfoPopup", lot);
        }

        public static void ShowQuestInfo(int id, string name)
        {
            // A quest is shown by wrapping a QuestCardModel, built from its id and name, in a card
            // lot.
            ShopLot lot = new ShopCardLot(new QuestCardModel(id, name), false);
            PopUpController.Instance.showPopUpWithData("Shop/ShopItemInfoPopup", lot);
        }

        public static void ShowContractInfoInfo(EntityType type, string name, long remainingDuration)
        {
            // Builds the card from its type and name through CardModel.CreateCard before wrapping
            // it in a lot.
            ShopLot lot = new ShopCardLot(CardModel.CreateCard(type, name), false);
            PopUpController.Instance.showPopUpWithData("Shop/ShopItemInfoPopup", lot);
        }

        private void OpenShop()
        {
            // Closes this popup, then opens the shop view.
            PopUpController.Instance.closePopup();
            ShopView2.Show();
        }

        private void OpenMarket()
        {
            // Closes four popups one by one and then all that remain, and opens the market through
            // BuildingPopup after half a second.
            PopUpController.Instance.closePopup();
            PopUpController.Instance.closePopup();
            PopUpController.Instance.closePopup();
            PopUpController.Instance.closePopup();
            PopUpController.Instance.closeAllPopups();
            MonoBehaviourInstance.ExecuteAfterDelay(0.5f, () => BuildingPopup.OpenMarket());
        }
    }
}
