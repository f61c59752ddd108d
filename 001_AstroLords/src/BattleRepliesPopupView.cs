/*
 * Shows a popup that lists battle replays for a profile in two tabs, recent and saved, and keeps a
 * persisted record of which replays count as spoiled. Show opens the popup, which clears the
 * model, shows a spinner and requests replays. The load callback attaches the model as an observer
 * and calls UpdateData, the same entry point that observed models use to refresh the counters and
 * the current tab. The slot list is an endless scroll: ShowReplayPage rebinds the slots when the
 * tab changes, and Update keeps them in step with scrolling every frame. Spoiled ids live in two
 * static lists that all instances share, and both lists are mirrored to PlayerPrefs.
 */
using Battle;
using UnityEngine;
using System;
using System.Collections.Generic;
using Assets.Scripts.Common.Performance;
using System.Text;
using System.Linq;

using Failures = Astrolords.Datatypes.CommandResponse.FailureReasons;

public class BattleRepliesPopupView : MonoBehaviour, AstroLords.Observers.IObserver
{
    [SerializeField]
    private UILabel _lastRepeatsCount;
    [SerializeField]
    private UILabel _savedRepeatsCount;
    [SerializeField]
    private WaitingArrowWithBlackout _waiting;
    [SerializeField]
    private UIDraggablePanel _draggablePanel;
    [SerializeField]
    private UIGrid _replaysGrid;
    [SerializeField]
    private int _pageSize = 3;
    [SerializeField]
    private BattleRepeatSlot _prefab;
    [SerializeField]
    private UISprite _startScrollHlp;
    [SerializeField]
    private UISprite _endScrollHlp;
	[SerializeField]
	private GameObject _lastActiveSprite;
	[SerializeField]
	private GameObject _savedActiveSprite;

    /// <summary>
    /// Scroll offset passed by ref into AppUtils both on rebuild and every frame, so the endless
    /// scroll keeps its position between calls.
    /// </summary>
    private int _currOffset;

    private bool _shownRecentTab = true;
    private int _shownPage = 0;
    private ProfileModel _model;
    private List<BattleRepeatSlot> _shownReplays = new List<BattleRepeatSlot>();
    /// <summary>
    /// The list currently bound to the scroll. It stays null until the first ShowReplayPage, which
    /// keeps Update idle until data has arrived.
    /// </summary>
    private List<RepeatInfo> _repeats;

    public static BattleRepliesPopupView Instance { get; private set; }

    public static void Init()
    {
        InitReplaysSaving();
    }

    public static void Show(string playerName)
    {
        var shownView = PopUpController.Instance.showPopUp("Profile/ProfileBattlesReplayPopUp").GetComponent<BattleRepliesPopupView>();
        shownView.OnShowPopup(playerName);
    }

    private void OnShowPopup(string playerName)
    {
        UpdateCounts();
        
        // Detaches any earlier model before the new request, so its notifications stop refreshing
        // this view while the spinner is up.
        SetModel(null);
        _waiting.ShowWaiting();
        ProfileController2.GetRecentReplays(playerName, false, OnReplaysLoaded);

        if (_prefab != null)
        {
            _prefab.gameObject.SetActive(false);
        }
    }

    private void OnEnable()
    {
        _shownRecentTab = true;

        Instance = this;
        // Subscribes to replay limit changes so the saved counter's bonus suffix refreshes through
        // UpdateData; OnDisable removes the subscription.
        ProfileController2.ReplayLimitBuffable.AddObserver(this);
    }

    private void OnReplaysLoaded(ProfileModel model)
    {
        SetModel(model);
        UpdateData(null);
    }

    private void SetModel(ProfileModel model)
    {
        if (_model != null)
        {
            _model.RemoveObserver(this);
        }

        _model = model;

        if (_model != null)
        {
            _model.AddObserver(this);
        }
    }

    private void OnDisable()
    {
        if (_model != null)
        {
            _model.RemoveObserver(this);
        }
        ProfileController2.ReplayLimitBuffable.RemoveObserver(this);
        Instance = null;
    }

    public void OnLastClick()
    {
		if (_lastActiveSprite != null) {_lastActiveSprite.SetActive (true);}
		if (_savedActiveSprite != null) {_savedActiveSprite.SetActive (false);}
        ShowTab(true);
    }

    public void OnSavedClick()
    {
		if (_savedActiveSprite != null) {_savedActiveSprite.SetActive (true);}
		if (_lastActiveSprite != null) {_lastActiveSprite.SetActive (false);}

        ShowTab(false);
    }

    public void UpdateData(AstroLords.Observers.IObservable data)
    {
        // Limit notifications that arrive while no model is set are ignored.
        if (_model == null)
        {
            return;
        }
        _waiting.Hide();
        UpdateCounts();
        ShowTab(_shownRecentTab);
    }

	/// <summary>
	/// Spoiled ids are stored and compared by their first six characters only.
	/// </summary>
	const int BattleIdLength = 6;
	const int MaxBytesPerReplaysInMemory = 10000;
    /// <summary>
    /// Caps for the spoiled lists: own replays keep at most 150 ids and other players' replays keep
    /// 714 - 150 = 564.
    /// </summary>
    const int MaxReplaysCount = 714;
	const int MaxOwnReplays = 150;
	const int MaxOtherReplays = MaxReplaysCount - MaxOwnReplays;
	
	/// <summary>
	/// The newest ids sit at index 0 in both lists, and trimming cuts from the tail, so the oldest
	/// entries fall off first.
	/// </summary>
	private static List<string> _ownSpoiledReplays = new List<string>();
	private static List<string> _otherSpoiledReplays = new List<string>();

	private void UpdateCounts()
    {
        if (_model == null)
        {
            return;
        }

        int numRecentRepeats = 0;
        if (_model.RecentlyFinishedRepeats != null)
        {
            numRecentRepeats = _model.RecentlyFinishedRepeats.Count;
        }

        int numSavedRepeats = 0;
        if (_model.SavedRepeats != null)
        {
            numSavedRepeats = _model.SavedRepeats.Count;
        }

        if (ProfileView2.ShownPlayer == AstroLords.Player.PlayerModel.CurrPlayer.Name)
        {
            // The recent counter appears only on the current player's own profile; other profiles
            // get an empty label.
            _lastRepeatsCount.text = string.Format("{0}/{1}", numRecentRepeats, 10);
        }
        else
        {
            _lastRepeatsCount.text = string.Empty;
        }

        string savedReplaysInfoPostfix = string.Empty;
        // Example: InitialLimit 20, ReplayLimit 25 and 7 saved replays give "7/20[FF00FF]+5[-]",
        // with the bonus written in NGUI color markup.
        if (ProfileController2.ReplayLimit > ConfigBattleRepeat.Instance.InitialLimit)
        {
            savedReplaysInfoPostfix = "[FF00FF]+" + (ProfileController2.ReplayLimit - ConfigBattleRepeat.Instance.InitialLimit).ToString() + "[-]";
        }

        if (ProfileView2.ShownPlayer == AstroLords.Player.PlayerModel.CurrPlayer.Name)
        {
            _savedRepeatsCount.text = string.Format("{0}/{1}{2}", numSavedRepeats, ConfigBattleRepeat.Instance.InitialLimit, savedReplaysInfoPostfix);
        }
        else
        {
            _savedRepeatsCount.text = string.Empty;
        }
    }

    public bool GetReplaySpoiled(string battleId)
    {
		// Example: "ABCDEFGH" is looked up as "ABCDEF", which matches how SetReplaySpoiled stores
		// it.
		if (battleId.Length > BattleIdLength){ battleId = battleId.Remove(BattleIdLength); }
		return _ownSpoiledReplays.Contains(battleId) || _otherSpoiledReplays.Contains(battleId);
	}

    public void SetReplaySpoiled(string battleId)
    {
        if (battleId.Length > BattleIdLength) {battleId = battleId.Remove(BattleIdLength);}

		// Which list receives the id depends on whether the loaded profile belongs to the current
		// player, so _model must already be set.
		if (_model.Name == AstroLords.Player.PlayerModel.CurrPlayerName)
		{
			// There is no duplicate check, so marking the same id again adds a second entry that
			// uses up a slot.
			_ownSpoiledReplays.Insert (0, battleId);
		}
		else
		{
			_otherSpoiledReplays.Insert (0, battleId);
		}
				
		// Example: an own list that has grown to 151 entries loses index 150, its oldest id.
		if (_ownSpoiledReplays.Count > MaxOwnReplays){ _ownSpoiledReplays.RemoveRange (MaxOwnReplays, _ownSpoiledReplays.Count - MaxOwnReplays); }
		if (_otherSpoiledReplays.Count > MaxOtherReplays){ _otherSpoiledReplays.RemoveRange (MaxOtherReplays, _otherSpoiledReplays.Count - MaxOtherReplays); }

		// Both lists are rewritten as comma-joined strings on every call, so the stored copy
		// matches memory after each change.
		StringBuilder sb = new StringBuilder ();
		bool first = true;
		foreach (string oneId in _ownSpoiledReplays)
		{
			if (first){first = false;} else { sb.Append (',');}
			sb.Append (oneId);
		}
		PlayerPrefs.SetString ("OwnSpoiledReplays", sb.ToString ());
		sb = new StringBuilder ();
		first = true;
		foreach (string oneId in _otherSpoiledReplays)
		{
			if (first){first = false;} else { sb.Append (',');}
			sb.Append (oneId);
		}
		PlayerPrefs.SetString ("OtherSpoiledReplays", sb.ToString ());
	}
	
	private static void InitReplaysSaving()
	{
		_ownSpoiledReplays.Clear ();
		if (PlayerPrefs.HasKey ("OwnSpoiledReplays"))
		{
			string ids = PlayerPrefs.GetString ("OwnSpoiledReplays");
			// An empty stored string splits into a single empty entry, which is then loaded as an
			// id.
			string[] idsConcreted = ids.Split(new Char [] {',' });
			foreach (string oneId in idsConcreted)
			{
				_ownSpoiledReplays.Add (oneId);
			}
		}
		
		_otherSpoiledReplays.Clear ();
		if (PlayerPrefs.HasKey ("OtherSpoiledReplays"))
		{
			string ids = PlayerPrefs.GetString ("OtherSpoiledReplays");
			string[] idsConcreted = ids.Split(new Char [] {',' });
			foreach (string oneId in idsConcreted)
			{
				_otherSpoiledReplays.Add (oneId);
			}
		}
	}

    #region Refresh slots
    private List<RepeatInfo> GetRepeats()
    {
        return _shownRecentTab ? _model.RecentlyFinishedRepeats : _model.SavedRepeats;
    }
    private void ShowTab(bool shownRecentTab)
    {
        if (_replaysGrid == null)
        {
            return;
        }

        _shownRecentTab = shownRecentTab;
        // Switching tabs starts again from the first page.
        _shownPage = 0;
        ShowReplayPage();
    }

    private void OnPageChanged(int page)
    {
        _shownPage = page;
        ShowReplayPage();
    }

    private void ShowReplayPage()
    {
        _repeats = GetRepeats();
        // AppUtils receives the list, the pooled slot views and the scroll helpers; the lambda
        // binds each visible RepeatInfo to a slot and tags it Recent or Saved by the current tab.
        AppUtils.UpdateEndlessScrollItems(_repeats, _shownReplays, (RepeatInfo model, BattleRepeatSlot view) =>
        {
            view.Build(model, (_shownRecentTab) ? RepeatsType.Recent : RepeatsType.Saved);
        }, _prefab, _draggablePanel, _replaysGrid, ref _currOffset, _pageSize, true, _startScrollHlp, _endScrollHlp);
    }

    void Update()
    {
        if (_repeats == null)
        {
            return;
        }

        // Runs every frame once a list is bound, letting AppUtils reuse slots as the panel
        // scrolls. It uses the same builder as ShowReplayPage so reused slots match the tab.
        AppUtils.UpdateEndlessScroll(_repeats, _shownReplays, (RepeatInfo model, BattleRepeatSlot view) =>
        {
            view.Build(model, (_shownRecentTab) ? RepeatsType.Recent : RepeatsType.Saved);
        }, _prefab, _draggablePanel, _replaysGrid, ref _currOffset, _pageSize, true);
    }
    #endregion
    public void OnClosePressed()
    {
        PopUpController.Instance.closePopup();
    }
}
