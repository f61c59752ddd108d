/*
 * Shows one shop or storage lot inside a slot. Init either shows an empty placeholder, for a card
 * lot with no name, or fills the slot as a countable lot (icon, count, weapon markers) or as an
 * identifyable card with sections chosen by entity type. Dragging goes through the DragDropItem on
 * the same object: InitDragging subscribes, OnDragging adds up movement, and OnDropped either
 * destroys the slot and reports the drop target with the lot, or puts the slot back under its
 * parent. The static surprise methods chain a confirmation popup, a server command and a local
 * profile update.
 */
using AstroLords.Buffs;
using AstroLords.Cards;
using AstroLords.Configs;
using Astrolords.Datatypes;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Domain;
using System;
using System.Collections.Generic;
using UnityEngine;
using AstroLords.Tutorial;

namespace AstroLords.Shop
{
	public class StorageSlotView : MonoBehaviour
	{
		[SerializeField]
		private BoxCollider _sizeCollider;

		/// <summary>
		/// Assigned only in the filled branch of Init; read by OnClick, OnDropped and
		/// UpdateRemainingDuration.
		/// </summary>
		protected ShopLot _lot;

		/// <summary>
		/// Parent captured at Init; a drop below the drag threshold reparents the slot back here.
		/// </summary>
		private Transform _parent;

		[SerializeField]
		private GameObject _countableParent;

		[SerializeField]
		private GameObject _identifyableParent;

		private Action<ShopLot> _onClick;

		private Action<DragDropContainer, ShopLot> _onDragDrop;

		private bool _draggingEnabled;

		private bool _draggingInProcess;

		private DragDropItem _draggingItem;

		/// <summary>
		/// Sum of drag deltas; OnDropped compares its squared length with 1 to tell a real drag
		/// from a tap.
		/// </summary>
		private Vector2 _totalDrag;

		[SerializeField]
		private Collider _draggingCollier;

		[SerializeField]
		private List<GameObject> _disableOnDrag;

		/// <summary>
		/// Tracks whether OnDropped and OnDragging are attached to _draggingItem, so SetSubscribed
		/// never attaches or detaches them twice.
		/// </summary>
		private bool _subscribed;

		[SerializeField]
		private UILabel _count;

		[SerializeField]
		private UISprite _countBackground;

		[SerializeField]
		private UISprite _itemPic;

		[SerializeField]
		private UISprite _weaponCategoryPic;

		[SerializeField]
		private UISprite _shellBubblePic;

		[SerializeField]
		private UISprite _hexagonBackground;

		[SerializeField]
		private UILabel _entityName;

		[SerializeField]
		private bool _makeIcoPixelPerfect = true;

		[SerializeField]
		private UIGrid _buffIconsParent;

		[SerializeField]
		private UISprite _buffIconPrefab;

		[SerializeField]
		private GameObject _officerImproveArtifactRoot;

		[SerializeField]
		private UISprite _officerPic;

		[SerializeField]
		private UISprite _officerCardPic;

		[SerializeField]
		private TimeOutputLabel _officerDuration;

		[SerializeField]
		private UILabel _officerType;

		[SerializeField]
		private GameObject _cardGlow;

		[SerializeField]
		private GameObject _inUseIcon;

		[SerializeField]
		private GameObject _contractRoot;

		[SerializeField]
		private TimeOutputLabel _contractDuration;

		[SerializeField]
		protected GameObject _surprizeRoot;

		[SerializeField]
		private GameObject _surprizeActivate;

		[SerializeField]
		private IdentifyableBossCardView _bossView;

		[SerializeField]
		protected IdentifyableQuestCardView _questCardView;

		[SerializeField]
		private GameObject _packRoot;

		[SerializeField]
		private UISprite _packIco;

		private List<UISprite> _shownBuffIcons = new List<UISprite>();

		private TweenColor _specialGlow;

		[SerializeField]
		private GameObject _existingItemParent;

		[SerializeField]
		private IdentifyablePlaceHolderView _emptyItemParent;

		/// <summary>
		/// The collider's size is a Vector3; its z is dropped in the conversion to Vector2.
		/// </summary>
		public Vector2 Size
		{
			get
			{
				return _sizeCollider.size;
			}
		}

		public virtual void Init(ShopLot lot, bool draggingEnabled, Action<DragDropContainer, ShopLot> onDragDrop = null, Action<ShopLot> onClick = null)
		{
			// A card lot whose Name is null or empty counts as an empty slot: a placeholder for
			// its type is shown and dragging is turned off with no drop callback.
			if (lot is ShopCardLot && string.IsNullOrEmpty((lot as ShopCardLot).Name))
			{
				SetItemExistance(false);
				SetEmptyPlaceHolderView(lot.Type);
				InitDragging(false, null);
			}
			else
			{
				SetItemExistance(true);
				// Forces local z to 0 while keeping x and y.
				base.transform.localPosition = new Vector3(base.transform.localPosition.x, base.transform.localPosition.y, 0f);
				base.gameObject.SetActive(true);
				_lot = lot;
				_onClick = onClick;
				InitDragging(draggingEnabled, onDragDrop);
				_parent = base.transform.parent;
				// Countable lots and all other lots use separate child roots, and only the
				// matching root stays active.
				bool isCountable = lot is ShopCountableLot;
				if (_countableParent != null)
				{
					_countableParent.SetActive(isCountable);
				}
				if (_identifyableParent != null)
				{
					_identifyableParent.SetActive(!isCountable);
				}
				if (isCountable)
				{
					ShowCountable(lot as ShopCountableLot);
				}
				else
				{
					ShowIdentifyable(lot as ShopCardLot);
				}
			}
		}

		public void OnClick()
		{
			if (_onClick != null)
			{
				_onClick(_lot);
			}
		}

		/// <summary>
		/// Without a DragDropItem component only the settings are stored. Passing false disables
		/// the item and collider but does not unsubscribe; only OnDisable and a real drop do that.
		/// </summary>
		protected void InitDragging(bool draggingEnabled, Action<DragDropContainer, ShopLot> onDragDrop)
		{
			_onDragDrop = onDragDrop;
			_draggingEnabled = draggingEnabled;
			_draggingItem = GetComponent<DragDropItem>();
			if (!(_draggingItem == null))
			{
				_draggingItem.enabled = _draggingEnabled;
				if (_draggingCollier != null)
				{
					_draggingCollier.enabled = _draggingEnabled;
				}
				// Keeps the accumulated movement when Init runs again during a drag.
				if (!_draggingInProcess)
				{
					_totalDrag = Vector2.zero;
				}
				if (_draggingEnabled)
				{
					SetSubscribed(true);
				}
			}
		}

		private void SetSubscribed(bool subscribe)
		{
			if (_subscribed == subscribe)
			{
				return;
			}
			_subscribed = subscribe;
			if (subscribe)
			{
				_draggingItem.OnDrop += OnDropped;
				_draggingItem.OnDragging += OnDragging;
			}
			else
			{
				_draggingItem.OnDrop -= OnDropped;
				_draggingItem.OnDragging -= OnDragging;
			}
		}

		/// <summary>
		/// Called for each drag step. For example, deltas (0.5, 0) and (0.6, 0) sum to (1.1, 0),
		/// with a squared length of 1.21, so the drop counts as a drag. Every object in
		/// _disableOnDrag is hidden as soon as movement starts.
		/// </summary>
		private void OnDragging(Vector2 delta)
		{
			_totalDrag += delta;
			_draggingInProcess = true;
			if (_disableOnDrag != null)
			{
				_disableOnDrag.ForEach(delegate(GameObject g)
				{
					g.SetActive(false);
				});
			}
		}

		private void OnDropped(DragDropContainer draggingTarget)
		{
			_draggingInProcess = false;
			base.transform.localPosition = new Vector3(base.transform.localPosition.x, base.transform.localPosition.y, 0f);
			// Drops are expected only when dragging is enabled.
			AppUtils.Assert(_draggingEnabled, "Drag drop shouldnt occur, dragging disabled");
			bool dragged = true;
			// Squared length under 1 means the pointer barely moved, so the slot is returned
			// instead of dropped.
			if (Vector3.SqrMagnitude(_totalDrag) < 1f)
			{
				dragged = false;
			}
			if (dragged)
			{
				// Unsubscribes before destroying, then calls _onDragDrop after DestroyImmediate.
				// The callback gets the target and the lot, but this view is already gone.
				SetSubscribed(false);
				if (this != null && base.gameObject != null)
				{
					UnityEngine.Object.DestroyImmediate(base.gameObject);
				}
				else
				{
					UnityEngine.Debug.Log("WTF");
				}
				if (_onDragDrop != null)
				{
					_onDragDrop(draggingTarget, _lot);
				}
			}
			else
			{
				// Reattaches to the Init-time parent; NGUI is told the parent changed so widgets
				// refresh.
				base.transform.parent = _parent;
				NGUITools.MarkParentAsChanged(base.gameObject);
			}
		}

		/// <summary>
		/// Stops drag events while disabled; only a later InitDragging with dragging enabled
		/// subscribes again.
		/// </summary>
		private void OnDisable()
		{
			SetSubscribed(false);
		}

		/// <summary>
		/// Lot type picks the icon and decides the surprise root and the shell markers. A Count of
		/// -1 hides the count label and its background.
		/// </summary>
		private void ShowCountable(ShopCountableLot countableLot)
		{
			if (_surprizeRoot != null)
			{
				_surprizeRoot.SetActive(countableLot.Type == EntityType.Surprise);
			}
			if (_itemPic != null)
			{
				_itemPic.spriteName = AtlasManager.GetEntityPicName(_lot.Type);
				if (_makeIcoPixelPerfect)
				{
					_itemPic.MakePixelPerfect();
				}
			}
			if (countableLot.Count != -1)
			{
				if (_count != null)
				{
					_count.gameObject.SetActive(true);
					_count.text = countableLot.Count.ToString();
				}
				if (_countBackground != null)
				{
					_countBackground.gameObject.SetActive(true);
				}
				// Appends the extra amount with NGUI colour tags. For example, Count 5 and
				// AdditionalCount 2 give the text "5 [FFB300]/[-] 2", and the background is then
				// scaled to fit the label.
				if (countableLot.AdditionalCount > 0)
				{
					_count.text += string.Format(" [FFB300]/[-] {0}", countableLot.AdditionalCount);
				}
				ShopSlotView.ScaleCountBackground(_count, _countBackground);
			}
			else
			{
				if (_count != null)
				{
					_count.gameObject.SetActive(false);
				}
				if (_countBackground != null)
				{
					_countBackground.gameObject.SetActive(false);
				}
			}
			// Only shell entities show the weapon category icon, bubble and hexagon background;
			// the category comes from the WeaponConfig entry for the lot type.
			if (Entity.EntityTypeToCategory(_lot.Type) == EntityCategory.Shell)
			{
				if (_weaponCategoryPic != null)
				{
					GameObjectUtils.setActive(_weaponCategoryPic.gameObject, true);
					_weaponCategoryPic.spriteName = AtlasManager.GetWeaponCategoryPicName(WeaponConfig.Instance.GetConfig(_lot.Type).category);
				}
				if (_shellBubblePic != null)
				{
					_shellBubblePic.gameObject.SetActive(true);
					_shellBubblePic.spriteName = AtlasManager.GetWeaponBubblePicName(_lot.Type);
				}
				if (_hexagonBackground != null)
				{
					_hexagonBackground.gameObject.SetActive(true);
				}
			}
			else
			{
				if (_weaponCategoryPic != null)
				{
					GameObjectUtils.setActive(_weaponCategoryPic.gameObject, false);
				}
				if (_shellBubblePic != null)
				{
					_shellBubblePic.gameObject.SetActive(false);
				}
				if (_hexagonBackground != null)
				{
					_hexagonBackground.gameObject.SetActive(false);
				}
			}
			if (_entityName != null)
			{
				_entityName.text = _lot.GetLocalizedName();
			}
			// Registers this transform under the entity type's name so tutorial steps can find it.
			TutorialControl.SetTutorialControlName(Entity.EntityTypeToName(_lot.Type), base.transform);
		}

		/// <summary>
		/// Replaces the whole label text, so any additional-count suffix is lost; visibility is
		/// left unchanged.
		/// </summary>
		public void SetCount(int count)
		{
			if (_count != null)
			{
				_count.text = count.ToString();
			}
		}

		private static Action<GameObject> act;

		/// <summary>
		/// First clears visual state from any earlier Init on this view (buff prefab, officer
		/// tween, card tint, glow), then turns each section root on or off by lot type, then fills
		/// the matching section.
		/// </summary>
		private void ShowIdentifyable(ShopCardLot cardlot)
		{
			if (_buffIconPrefab != null)
			{
				_buffIconPrefab.gameObject.SetActive(false);
			}
			if (_entityName != null)
			{
				_entityName.text = _lot.GetLocalizedName();
			}
			_officerImproveArtifactRoot.SetActive(cardlot.Type == EntityType.Officer || cardlot.Type == EntityType.Improve || cardlot.Type == EntityType.Artifact);
			if (_contractRoot != null)
			{
				_contractRoot.SetActive(cardlot.Type == EntityType.Contract);
			}
			if (_packRoot != null)
			{
				_packRoot.SetActive(cardlot.Type == EntityType.Pack);
			}
			if (_surprizeRoot != null)
			{
				_surprizeRoot.SetActive(cardlot.Type == EntityType.Surprise);
			}
			if (_bossView != null)
			{
				_bossView.gameObject.SetActive(cardlot.Type == EntityType.Boss);
			}
			if (_questCardView != null)
			{
				_questCardView.gameObject.SetActive(cardlot.Type == EntityType.QuestCard);
				// Activation is enabled only for lots whose Id is not -1.
				_questCardView.SetActivateEnabled(cardlot.Id != -1L);
			}
			if (_officerPic != null && _officerPic.GetComponent<TweenColor>() != null)
			{
				_officerPic.GetComponent<TweenColor>().enabled = false;
			}
			if (_officerCardPic != null)
			{
				_officerCardPic.color = Color.white;
			}
			if (_cardGlow != null)
			{
				_cardGlow.SetActive(false);
			}
			GameObjectUtils.setActive(_inUseIcon, cardlot.InUse);
			switch (cardlot.Type)
			{
			// Contract and Improve take RemainingDuration from the lot, Officer takes the card's
			// own Duration and shows its description, and Artifact hides both duration and type
			// label.
			case EntityType.Contract:
				_contractDuration.Duration = cardlot.RemainingDuration;
				break;
			case EntityType.Improve:
				_officerImproveArtifactRoot.SetActive(true);
				_officerDuration.gameObject.SetActive(true);
				if (_officerType != null)
				{
					_officerType.gameObject.SetActive(false);
				}
				_officerDuration.Duration = cardlot.RemainingDuration;
				_officerCardPic.spriteName = AtlasManager.GetCardPicName(cardlot.Name);
				_officerPic.spriteName = AtlasManager.GetIdentifyableEntityPicName(cardlot.Type, cardlot.Name);
				// A card sprite name containing "gold" turns on the glow; the same check repeats
				// for Officer and Artifact.
				if (_officerCardPic.spriteName.Contains("gold") && _cardGlow != null)
				{
					_cardGlow.SetActive(true);
				}
				ShowBuffIcons(cardlot.Name);
				break;
			case EntityType.Officer:
				_officerImproveArtifactRoot.SetActive(true);
				_officerDuration.gameObject.SetActive(true);
				_officerDuration.Duration = cardlot.Card.Duration;
				_officerCardPic.spriteName = AtlasManager.GetCardPicName(cardlot.Name);
				if (_officerCardPic.spriteName.Contains("gold") && _cardGlow != null)
				{
					_cardGlow.SetActive(true);
				}
				_officerPic.spriteName = AtlasManager.GetIdentifyableEntityPicName(cardlot.Type, cardlot.Name);
				if (_officerType != null)
				{
					_officerType.gameObject.SetActive(true);
					_officerType.text = cardlot.GetLocalizedDescription();
				}
				ShowBuffIcons(cardlot.Name);
				break;
			case EntityType.Artifact:
				_officerImproveArtifactRoot.SetActive(true);
				_officerDuration.gameObject.SetActive(false);
				if (_officerType != null)
				{
					_officerType.gameObject.SetActive(false);
				}
				_officerCardPic.spriteName = AtlasManager.GetCardPicName(cardlot.Name);
				if (_officerCardPic.spriteName.Contains("gold") && _cardGlow != null)
				{
					_cardGlow.SetActive(true);
				}
				_officerPic.spriteName = AtlasManager.GetIdentifyableEntityPicName(cardlot.Type, cardlot.Name);
				ShowBuffIcons(cardlot.Name);
				break;
			case EntityType.Surprise:
				break;
			case EntityType.Boss:
				if (_bossView != null)
				{
					_bossView.Init(cardlot);
				}
				break;
			case EntityType.QuestCard:
				if (_questCardView != null)
				{
					_questCardView.Init(cardlot);
				}
				break;
			case EntityType.Pack:
				_packIco.spriteName = AtlasManager.GetIdentifyableEntityPicName(cardlot.Type, cardlot.Name);
				break;
			// Any type not listed is only logged, so the slot shows just the roots toggled above.
			default:
				UnityEngine.Debug.LogError("IdentifiableItemView cant show item of type " + cardlot.Type);
				break;
			}
			// Runs after the switch, so it acts on whichever officer sprite name was just set, or
			// on one left from before for other types.
			if (_officerPic != null)
			{
				if (_officerPic.GetComponent<TweenColor>() != null)
				{
					_officerPic.GetComponent<TweenColor>().enabled = false;
					_officerPic.color = Color.white;
				}
				// Cuts the sprite name at the first "_special"; for example, "pilot_special"
				// becomes "pilot". The officer picture then ping-pongs toward magenta. The
				// TweenColor is added only once and is re-enabled on later calls.
				if (_officerPic.spriteName.Contains("_special"))
				{
					_officerPic.spriteName = _officerPic.spriteName.Remove(_officerPic.spriteName.IndexOf("_special"));
					if (_officerPic.GetComponent<TweenColor>() == null)
					{
						TweenColor tweenColor = _officerPic.gameObject.AddComponent<TweenColor>();
						tweenColor.style = UITweener.Style.PingPong;
						tweenColor.to = Color.magenta;
						tweenColor.Play(true);
					}
					_officerPic.GetComponent<TweenColor>().enabled = true;
				}
			}
			TutorialControl.SetTutorialControlName(cardlot.Name, base.transform);
		}

		/// <summary>
		/// Looks up the enhancement config by card name. If it has no buffs, the method returns and
		/// any icons already shown stay as they were.
		/// </summary>
		private void ShowBuffIcons(string name)
		{
			if (_buffIconsParent == null)
			{
				return;
			}
			List<BuffConfig> buffsConfig = AppFacade.ConfigController.enhancementConfigByKey(name).BuffsConfig;
			if (buffsConfig == null)
			{
				return;
			}
			List<StatisticsConfigInfo> list = StatisticsConfigInfo.generateStatConfigsByBuffs(buffsConfig);
			// Resizes _shownBuffIcons to the stat count by cloning or removing instances of the
			// prefab under the grid, so each index below list.Count has an icon to fill.
			AppUtils.AdjustViewsCount(_shownBuffIcons, _buffIconsParent.gameObject, _buffIconPrefab, list.Count);
			for (int i = 0; i < list.Count; i++)
			{
				_shownBuffIcons[i].spriteName = list[i].icon;
			}
			// The grid is laid out after a short delay rather than immediately.
			_buffIconsParent.RepositionAfterSmallDelay();
		}

		public void OnActivateSurprizeClick()
		{
			ActivateSurprise();
		}

		/// <summary>
		/// Static, so it can run without a slot. It asks the player to confirm spending the
		/// MissionConfig surprise price in deuterium.
		/// </summary>
		public static void ActivateSurprise()
		{
			SpendingConfirmationPopup.Show(OnActivateSurprizeConfimed, AstroLordsLocalization.getValue("ACTIVATE_SURPRISE_QUESTION"), ConfigController.Instance.getConfig<MissionConfig>().surpriceActivatePrice, CurrencyType.DEUTERIUM);
		}

		/// <summary>
		/// Only on confirmation: closes the current popup, then sends the activation command.
		/// </summary>
		private static void OnActivateSurprizeConfimed(bool isConfirmed)
		{
			if (isConfirmed)
			{
				PopUpController.Instance.closePopup();
				CommandData commandData = new CommandData(ServerCommand.ProfileActivateSerprise);
				NetworkCommandsProcessor.SendToServer(commandData, OnSurprizeActivated);
			}
		}

		/// <summary>
		/// Of all server errors, only NotEnoughDeuterium shows an alert; any other error ends
		/// silently.
		/// </summary>
		private static void OnSurprizeActivated(CommandData responseData, CommandData requestData)
		{
			string error = NetworkCommandsProcessor.GetError(responseData);
			if (!string.IsNullOrEmpty(error))
			{
				if (error == AppGlobalConstants.ErrorCodes.NotEnoughDeuterium)
				{
					PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.NotEnoughDeuterium);
				}
			}
			else
			{
				// On success the local profile is adjusted directly: deuterium drops by the
				// configured price and the surprise count by one. The received entities from
				// "data" are shown in a card popup and then added to the player for the shown
				// base.
				PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Deuterium, ConfigController.Instance.getConfig<MissionConfig>().surpriceActivatePrice);
				PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Surprise, 1);
				CommandData commandData = responseData.GetCommandData("data");
				EntityContainer entityContainer = new EntityContainer(commandData);
				CardHolderView.Show(entityContainer.Identifiables, AstroLordsLocalization.getValue("SURPRIZE_OPEN_POPUP_TITLE"));
				entityContainer.AddToPlayer(BaseView2.ShownBaseId, PlayerModel.CurrPlayer.Id);
			}
		}

		private void Update()
		{
			UpdateRemainingDuration();
		}

		/// <summary>
		/// Each frame, copies the duration of a durable card that is in use into the officer label,
		/// so the countdown follows the model; other lots keep the value set at Init.
		/// </summary>
		private void UpdateRemainingDuration()
		{
			if (!(_officerDuration == null))
			{
				ShopCardLot shopCardLot = _lot as ShopCardLot;
				if (shopCardLot != null && shopCardLot.Card != null)
				{
					DurableCardModel durableCardModel = shopCardLot.Card as DurableCardModel;
					if (durableCardModel != null && durableCardModel.IsInUse)
					{
						_officerDuration.Duration = durableCardModel.Duration;
					}
				}
			}
		}

		/// <summary>
		/// Switches between the filled content root and the empty placeholder root.
		/// </summary>
		private void SetItemExistance(bool itemExists)
		{
			if (_existingItemParent != null)
			{
				_existingItemParent.SetActive(itemExists);
			}
			if (_emptyItemParent != null)
			{
				_emptyItemParent.gameObject.SetActive(!itemExists);
			}
		}

		/// <summary>
		/// Also hides the filled root, then sets up the placeholder for the given type.
		/// </summary>
		public void SetEmptyPlaceHolderView(EntityType cardType)
		{
			SetItemExistance(false);
			if (_emptyItemParent != null)
			{
				_emptyItemParent.Init(cardType);
			}
		}

		public void SetActivateQuestEnabled(bool enabled)
		{
			if (_questCardView != null)
			{
				_questCardView.SetActivateEnabled(enabled);
			}
		}

		public void SetActivateSurprizeEnabled(bool enabled)
		{
			if (_surprizeActivate != null)
			{
				_surprizeActivate.gameObject.SetActive(enabled);
			}
		}
	}
}
