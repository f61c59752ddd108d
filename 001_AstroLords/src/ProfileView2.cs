/*
 * Drives the player profile popup. Static Show rejects alien names, opens the popup and calls
 * Init, which starts an asynchronous profile request; OnProfileLoaded then attaches the model and
 * draws the view. While enabled, the view also redraws on changes to the profile model, ClansModel
 * and diplomacy. ShownPlayer is static and shared, holds the upper-cased name, and decides
 * IsOwnProfile, which switches between the own-player and other-player controls. Achievement and
 * gift lists are paged endless scrolls: each full redraw rebuilds them, and Update advances them
 * every frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AstroLords.Clans;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Profile;
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.InternalMail;
using AstroLords.UI;
using AstroLords.UI.Rating;
using UnityEngine;

public class ProfileView2 : MonoBehaviour, IObserver
{
	/// <summary>
	/// The lowest client roles that see a player's staff tools.
	/// </summary>
	public static class PlayerStatus
	{
		public const ClientRoleType GameMaster = ClientRoleType.GAME_MASTER;
	}

	/// <summary>
	/// Stored upper-cased by Show and Init. IsOwnProfile compares it with CurrPlayerName using
	/// exact equality, so both must use the same case.
	/// </summary>
	public static string ShownPlayer;

	[SerializeField]
	private AvatarView _avatarName;

	[SerializeField]
	private UILabel _overallRating;

	[SerializeField]
	private UILabel _basesConquered;

	[SerializeField]
	private UILabel _aliensDestroyed;

	[SerializeField]
	private UILabel _arenaWins;

	[SerializeField]
	private UILabel _baseDefenses;

	[SerializeField]
	private UILabel _captures;

	[SerializeField]
	private List<GameObject> _captainCounters;

	[SerializeField]
	private UIGrid _captainsParent;

	[SerializeField]
	private CaptainView _captainPrefab;

	[SerializeField]
	private GameObject _ownPlayerProfileParent;

	[SerializeField]
	private GameObject _otherPlayerProfileParent;

	[SerializeField]
	private UILabel _unionButtonLabel;

	/// <summary>
	/// Changed only through SetModel, so each AddObserver is matched by a RemoveObserver.
	/// </summary>
	private ProfileModel _observedModel;

	[SerializeField]
	private WaitingArrowWithBlackout _waiting;

	[SerializeField]
	private UILabel _clanName;

	[SerializeField]
	private UILabel _clanNameOnButton;

	[SerializeField]
	private UILabel _clanInvitesCount;

	[SerializeField]
	private GameObject _clanCreateParent;

	[SerializeField]
	private GameObject _clanInvitesParent;

	[SerializeField]
	private GameObject _clanInfoParent;

	[SerializeField]
	private GameObject _otherPlayerClanParent;

	private List<CaptainView> _shownCaps = new List<CaptainView>();

	[SerializeField]
	private UIDraggablePanel _achievementsDraggablePanel;

	[SerializeField]
	private UIGrid _achievementsGrid;

	[SerializeField]
	private AchievementView _achievementPrefab;

	[SerializeField]
	private int AchievementsPageSize = 5;

	[SerializeField]
	private UISprite _startAchievementScrollHlp;

	[SerializeField]
	private UISprite _endAchievementScrollHlp;

	private List<AchievementView> _shownAchievements = new List<AchievementView>();

	/// <summary>
	/// Passed by ref to the endless-scroll helpers. UpdateAchievements resets it to zero on each
	/// rebuild.
	/// </summary>
	private int _currAchievementOffset;

	[SerializeField]
	private UILabel _achivementsCount;

	[SerializeField]
	private UIDraggablePanel _giftsDraggablePanel;

	[SerializeField]
	private UIGrid _giftsGrid;

	[SerializeField]
	private GiftView _giftPrefab;

	[SerializeField]
	private int GiftsPageSize = 5;

	[SerializeField]
	private UISprite _startGiftScrollHlp;

	[SerializeField]
	private UISprite _endGiftScrollHlp;

	[SerializeField]
	private UILabel _giftsCount;

	private List<GiftView> _shownGifts = new List<GiftView>();

	private int _currGiftOffset;

	[SerializeField]
	private WaitingArrowWithBlackout _contactsUnionWaiting;

	/// <summary>
	/// Both the observed profile model and ClansModel call this, and both lead to a full redraw.
	/// </summary>
	void AstroLords.Observers.IObserver.UpdateData(IObservable data)
	{
		UpdateView();
	}

	public static void Show(string playerName, bool openReplays)
	{
		if (DiplomacyService.GetPlayerTypeFromName(playerName) == PlayerType.ALIEN)
		{
			PopUpController.Instance.showAlertWithMessageKey("ALIEN_PROFILE_TIP", new object[0]);
			return;
		}
		// Set before the popup opens; Init sets it again from its own argument.
		ProfileView2.ShownPlayer = playerName.ToUpper();
		ProfileView2 profileView = PopUpController.Instance.showPopUp("Profile/ProfilePopup").GetComponent<ProfileView2>();
		profileView.Init(playerName, openReplays);
	}

	public static void Show(string playerName)
	{
		ProfileView2.Show(playerName, false);
	}

	public bool IsOwnProfile
	{
		get
		{
			return PlayerModel.CurrPlayerName == ProfileView2.ShownPlayer;
		}
	}

	/// <summary>
	/// Detaching the previous model first stops updates to an earlier profile from redrawing this
	/// one while the new request is pending. An empty name falls back to the current player. The
	/// replays popup opens at once and does not wait for the profile to load.
	/// </summary>
	public void Init(string userName, bool shouldOpenReplays)
	{
		SetModel(null);
		userName = userName.ToUpper();
		if (string.IsNullOrEmpty(userName))
		{
			userName = PlayerModel.CurrPlayer.Name;
		}
		ProfileView2.ShownPlayer = userName;
		if (this.IsOwnProfile)
		{
			global::AstroLords.Player.RankController.OnOwnProfileOpened();
		}
		this._waiting.ShowWaiting();
		ProfileController2.GetRecentModel(ProfileView2.ShownPlayer, true, new Action<ProfileModel, string>(this.OnProfileLoaded));
		if (shouldOpenReplays)
		{
			BattleRepliesPopupView.Show(ProfileView2.ShownPlayer);
		}
	}

	private void OnProfileLoaded(ProfileModel model, string error)
	{
		this._waiting.Hide();
		if (model != null)
		{
			// Only other players' profiles are passed to the cheat report.
			if (!this.IsOwnProfile)
			{
				Slot13Controller.ReportIfCheater(model);
			}
			this.SetModel(model);
			this.UpdateView();
		}
		else
		{
			// On failure the popup closes and the error string is used as the alert's message key.
			PopUpController.Instance.closePopup();
			PopUpController.Instance.showAlertWithMessageKey(error, new object[0]);
		}
	}

	private void OnDestroy()
	{
		this.SetModel(null);
	}

	private void SetModel(ProfileModel model)
	{
		if (this._observedModel != null)
		{
			this._observedModel.RemoveObserver(this);
		}
		this._observedModel = model;
		if (this._observedModel != null)
		{
			this._observedModel.AddObserver(this);
		}
	}

	/// <summary>
	/// This runs before any profile has loaded, and UpdateView then returns early because
	/// _observedModel is null.
	/// </summary>
	private void OnEnable()
	{
		ClansModel.Instance.AddObserver(this);
		DiplomacyService.OnDiplomacyChange += new Action<DiplomacyService.DiplomacyChangedReason>(this.OnDiplomacyChange);
		this.UpdateView();
	}

	private void OnDisable()
	{
		ClansModel.Instance.RemoveObserver(this);
		DiplomacyService.OnDiplomacyChange -= new Action<DiplomacyService.DiplomacyChangedReason>(this.OnDiplomacyChange);
	}

	private void OnDiplomacyChange(DiplomacyService.DiplomacyChangedReason reason)
	{
		this.UpdateView();
	}

	private void UpdateView()
	{
		// The avatar is updated before the null check below, because it depends only on personal
		// data.
		if (this._avatarName != null && this.ShownPersonalData != null)
		{
			this._avatarName.SetUser(this.ShownPersonalData.Name);
		}
		if (this._observedModel == null)
		{
			return;
		}
		if (this._ownPlayerProfileParent != null)
		{
			this._ownPlayerProfileParent.SetActive(this.IsOwnProfile);
		}
		if (this._otherPlayerProfileParent != null)
		{
			this._otherPlayerProfileParent.SetActive(!this.IsOwnProfile);
		}
		this.UpdateUnionButtonLabel();
		this._overallRating.text = this.ShownProfileData.Statistics.playerPlace.ToString();
		this._basesConquered.text = this.ShownProfileData.Statistics.enemyBaseSuccessfulAttacksNum.ToString();
		this._aliensDestroyed.text = this.ShownProfileData.Statistics.destroyedAlienBasesNum.ToString();
		this._arenaWins.text = this.ShownProfileData.Statistics.arenaWinsNum.ToString();
		this._baseDefenses.text = this.ShownProfileData.Statistics.baseSuccessfulDefensesNum.ToString();
		this._captures.text = this.ShownProfileData.Statistics.capturedAsteroidsNum.ToString();
		if (this._captainsParent != null)
		{
			// Each captain view gets its own lord and the whole Lords list as neighbours. The loop
			// relies on the views count having been matched to Lords.Count.
			AppUtils.AdjustViewsCount<CaptainView>(this._shownCaps, this._captainsParent.gameObject, this._captainPrefab, this._observedModel.Lords.Count, true, 0);
			for (int i = 0; i < this._observedModel.Lords.Count; i++)
			{
				this._shownCaps[i].SetIsInProfile();
				this._shownCaps[i].SetObservedCaptain(this._observedModel.Lords[i]);
				this._shownCaps[i].SetNeirbours(this._observedModel.Lords);
			}
			MonoBehaviourInstance.RepositionAfterSmallDelay(this._captainsParent);
		}
		if (this._captainCounters != null)
		{
			for (int j = 0; j < this._captainCounters.Count; j++)
			{
				// For example, five counters and three lords activate the first three counters.
				this._captainCounters[j].SetActive(j < this._observedModel.Lords.Count);
			}
		}
		this.UpdateClan();
		this.UpdateAchievements();
		this.UpdateGifts();
	}

	public void OnClosePressed()
	{
		PopUpController.Instance.closePopup();
	}

	private void Update()
	{
		this.UpdateAchievementsScroll();
		this.UpdateGiftScroll();
	}

	private void UpdateUnionButtonLabel()
	{
		if (this._unionButtonLabel != null)
		{
			// Checked in order: a player who is not a contact and has no union gets the
			// add-contact text, a pending outgoing offer gets the offer title, and otherwise the
			// text is formatted from the union status.
			if (!this.ShownProfileData.IsInContacts && this.ShownProfileData.UnionStatus == UnionStatus.NONE)
			{
				this._unionButtonLabel.text = AstroLordsLocalization.getFormat("IMAIL_ADD_CONTACTS_WINDOW", new object[]
				{
					this.ShownProfileData.UnionStatus.ToString()
				});
			}
			else if (BaseService<DiplomacyService>.instance.HasUnionOfferTo(this.ShownProfileData.PlayerName))
			{
				this._unionButtonLabel.text = AstroLordsLocalization.getValue("DIPLOMACY_OUTCOMING_UNION_TITLE");
			}
			else
			{
				this._unionButtonLabel.text = AstroLordsLocalization.getFormat("PROFILE_UNION_STATUS_{0}", new object[]
				{
					this.ShownProfileData.UnionStatus.ToString()
				});
			}
		}
	}

	private void UpdateClan()
	{
		// Hides all four clan panels first, so each branch below only turns on the panel it needs.
		this._clanCreateParent.SetActive(false);
		this._clanInvitesParent.SetActive(false);
		this._clanInfoParent.SetActive(false);
		this._otherPlayerClanParent.SetActive(false);
		if (this.IsOwnProfile)
		{
			// For the player's own profile, the loaded clan name is overwritten with the player's
			// current one, which OnClanInfoPressed later reads.
			this.ShownProfileData.Statistics.clanName = PlayerModel.CurrPlayer.ClanName;
			if (!string.IsNullOrEmpty(this.ShownProfileData.Statistics.clanName))
			{
				this._clanInfoParent.SetActive(true);
				this._clanNameOnButton.text = this.ShownProfileData.Statistics.clanName;
				this._clanInvitesParent.SetActive(false);
			}
			else
			{
				if (ClansModel.Instance.InvitesIncoming.Count > 0)
				{
					this._clanInvitesCount.text = ClansModel.Instance.InvitesIncoming.Count.ToString();
					this._clanInvitesParent.SetActive(true);
				}
				else
				{
					this._clanCreateParent.SetActive(true);
				}
				this._clanNameOnButton.text = AstroLordsLocalization.getValue("PROFILE_NO_CLAN");
			}
		}
		else
		{
			this._otherPlayerClanParent.SetActive(true);
			if (!string.IsNullOrEmpty(this.ShownProfileData.Statistics.clanName))
			{
				this._clanName.text = this.ShownProfileData.Statistics.clanName;
			}
			else
			{
				this._clanName.text = AstroLordsLocalization.getValue("PROFILE_NO_CLAN");
			}
		}
	}

	public void OnClanInfoPressed()
	{
		// When ShowErrorIfUnderDevelopment is true, the action is cancelled; the same guard
		// appears in the other two clan handlers.
		if (ClanController.ShowErrorIfUnderDevelopment)
		{
			return;
		}
		ClanView.Show(ClansModel.Instance.GetClan(this.ShownProfileData.Statistics.clanName));
	}

	public ProfileData ShownProfileData
	{
		get
		{
			return (this._observedModel != null) ? this._observedModel.ProfileData : null;
		}
	}

	public PersonalData ShownPersonalData
	{
		get
		{
			return (this._observedModel != null) ? this._observedModel.PersonalData : null;
		}
	}

	public void OnClanCreatePressed()
	{
		if (ClanController.ShowErrorIfUnderDevelopment)
		{
			return;
		}
		CreateClanView.Show();
	}

	public void OnClanInvitesPressed()
	{
		if (ClanController.ShowErrorIfUnderDevelopment)
		{
			return;
		}
		ClanInvitationsView.Show();
	}

	private void UpdateAchievements()
	{
		if (this._achievementsGrid == null)
		{
			return;
		}
		this._achievementPrefab.gameObject.SetActive(false);
		// Resets the offset and panel position, so a redraw always starts from the first page of
		// awards.
		this._currAchievementOffset = 0;
		this._achievementsDraggablePanel.ResetPosition();
		AppUtils.UpdateEndlessScrollItems<ProfileAward, AchievementView>(this.ShownProfileData.Awards, this._shownAchievements, delegate(ProfileAward model, AchievementView view)
		{
			view.Show(model);
		}, this._achievementPrefab, this._achievementsDraggablePanel, this._achievementsGrid, ref this._currAchievementOffset, this.AchievementsPageSize, false, this._startAchievementScrollHlp, this._endAchievementScrollHlp);
		if (this._achivementsCount != null)
		{
			this._achivementsCount.text = this.ShownProfileData.Awards.Count.ToString();
		}
	}

	private void UpdateAchievementsScroll()
	{
		if (this.ShownProfileData == null)
		{
			return;
		}
		// Skips scrolling when there is no data yet or the panel is hidden, because this runs
		// every frame from Update.
		if (this._achievementsDraggablePanel == null || !this._achievementsDraggablePanel.gameObject.activeInHierarchy)
		{
			return;
		}
		AppUtils.UpdateEndlessScroll<ProfileAward, AchievementView>(this.ShownProfileData.Awards, this._shownAchievements, delegate(ProfileAward model, AchievementView view)
		{
			view.Show(model);
		}, this._achievementPrefab, this._achievementsDraggablePanel, this._achievementsGrid, ref this._currAchievementOffset, this.AchievementsPageSize, false, false);
	}

	private void UpdateGifts()
	{
		if (this._giftsGrid == null)
		{
			return;
		}
		this._giftPrefab.gameObject.SetActive(false);
		// Gifts follow the same reset-then-rebuild pattern as achievements, with their own offset
		// and page size.
		this._currGiftOffset = 0;
		this._giftsDraggablePanel.ResetPosition();
		AppUtils.UpdateEndlessScrollItems<ProfileGift, GiftView>(this.ShownProfileData.Gifts, this._shownGifts, delegate(ProfileGift model, GiftView view)
		{
			view.Show(model);
		}, this._giftPrefab, this._giftsDraggablePanel, this._giftsGrid, ref this._currGiftOffset, this.GiftsPageSize, false, this._startGiftScrollHlp, this._endGiftScrollHlp);
		if (this._giftsCount != null)
		{
			this._giftsCount.text = this.ShownProfileData.Gifts.Count.ToString();
		}
	}

	private void UpdateGiftScroll()
	{
		if (this.ShownProfileData == null)
		{
			return;
		}
		// Same per-frame guard as for achievements: no data or a hidden panel means no scrolling.
		if (this._giftsDraggablePanel == null || !this._giftsDraggablePanel.gameObject.activeInHierarchy)
		{
			return;
		}
		AppUtils.UpdateEndlessScroll<ProfileGift, GiftView>(this.ShownProfileData.Gifts, this._shownGifts, delegate(ProfileGift model, GiftView view)
		{
			view.Show(model);
		}, this._giftPrefab, this._giftsDraggablePanel, this._giftsGrid, ref this._currGiftOffset, this.GiftsPageSize, false, false);
	}

	public void OnInventoryClick()
	{
		InventoryPopup.Show();
	}

	public void OnChangeAvatarPanelClick()
	{
		AccountSettingsView2.Show(AccountSettingsView2.Tabs.Avatar);
	}

	public void OnSendMessageClick()
	{
		MailPopupView.ShowMessageTo(this.ShownProfileData.PlayerName);
	}

	public void OnStartChatClick()
	{
		// The profile popup closes before the private chat is created and opened.
		PopUpController.Instance.closePopup();
		ChatController.CreatePrivateChat(this.ShownProfileData.PlayerName);
		ChatView.VisibleChat.OpenChat();
	}

	/// <summary>
	/// The button cycles the relationship: an existing union is broken, a contact with no pending
	/// offer gets a union offer, and a non-contact is added to contacts. A contact who already has
	/// a pending offer gets no action. Each callback hides the spinner and refreshes the button
	/// label.
	/// </summary>
	public void OnOfferUnionClick()
	{
		if (this._observedModel == null)
		{
			return;
		}
		if (this._observedModel.ProfileData.UnionStatus == UnionStatus.UNION)
		{
			this._contactsUnionWaiting.ShowWaiting();
			BaseService<DiplomacyService>.instance.UnionBreak(ProfileView2.ShownPlayer, delegate(bool success)
			{
				this._contactsUnionWaiting.Hide();
				PopUpController.Instance.showLocalizedMessage("UNION_IS_BREAK");
				this.UpdateUnionButtonLabel();
			});
		}
		else if (this._observedModel.ProfileData.IsInContacts)
		{
			if (!BaseService<DiplomacyService>.instance.HasUnionOfferTo(this.ShownProfileData.PlayerName))
			{
				this._contactsUnionWaiting.ShowWaiting();
				BaseService<DiplomacyService>.instance.UnionCreateOffer(ProfileView2.ShownPlayer, delegate(bool success)
				{
					this._contactsUnionWaiting.Hide();
					PopUpController.Instance.showLocalizedMessage("PROFILE_UNION_SEND");
					this.UpdateUnionButtonLabel();
				});
			}
		}
		else
		{
			this._contactsUnionWaiting.ShowWaiting();
			MailController.AddToContacts(ProfileView2.ShownPlayer, delegate(bool success)
			{
				this._contactsUnionWaiting.Hide();
				this.UpdateUnionButtonLabel();
			});
		}
	}

	public void OnSendGiftClick()
	{
		ChooseGiftView.Show();
	}

	public void OnBattleRepliesClick()
	{
		BattleRepliesPopupView.Show(ProfileView2.ShownPlayer);
	}

	public void OnAccountSettingsClick()
	{
		AccountSettingsView2.Show();
	}

	public void OnRatingClick()
	{
		RatingView.Show(this.ShownProfileData.PlayerName);
	}

	public void OnInspectPressed()
	{
		if (this.ShownProfileData == null)
		{
			return;
		}
		DiplomacyRelationInfo relation = BaseService<DiplomacyService>.instance.getRelation(this.ShownProfileData.PlayerName, PlayerType.USER);
		// A known non-neutral relation opens its details; a missing or neutral relation shows the
		// spies alert instead.
		if (relation != null && relation.relationship != DiplomacyRelationship.NEUTRAL)
		{
			DiplomacyRelationView.ShowRelation(relation);
		}
		else
		{
			PopUpController.Instance.showAlertWithMessageKey("PROFILE_ALERTS_SEND_SPIES", new object[0]);
		}
	}
}
