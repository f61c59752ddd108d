/*
 * Shows one lobby player's captain. For the local player it turns on a captain view bound to the
 * general chosen for battle. It then subscribes to the general, joined-battle and
 * shown-battle-type observables so each of them redraws it. For other players it fills icons,
 * minibots, level and name from the lobby model. UpdateView must receive a player before any
 * notification, since the callback redraws the last one given; OnDisable drops the subscriptions.
 */
using UnityEngine;
using AstroLords.Domain;
using AstroLords.Observers;
using Arena;
using Assets.Scripts.Common;

public class BattleLobbyCaptainView : MonoBehaviour, IObserver
{
	[SerializeField]
	CaptainView _currPlayerCaptainView;

    /// <summary>
    /// Records whether the subscriptions are in place, so UpdateView adds them once and removes
    /// them when the shown player stops being the local one.
    /// </summary>
    private bool _isCurrent;

    private BattleLobbyPlayerModel _shownPlayer;

    [SerializeField]
    private UISprite _ico;

    [SerializeField]
    private UISprite _shipIco;

    [SerializeField] 
    private UISprite _shipIcoBig;

    [SerializeField]
    private UILabel _minibotsCurrAndLimit;

    [SerializeField]
    private UISlider _minibotsFulfillment;

    [SerializeField]
    private UILabel _level;

    [SerializeField]
    private UILabel _name;

    [SerializeField]
    private UISlider _XPProgressbar;

    /// <summary>
    /// Any change in a subscribed observable redraws the last player passed to UpdateView.
    /// </summary>
    void IObserver.UpdateData(IObservable data)
    {
        UpdateView(_shownPlayer);
    }

	/// <summary>
	/// Rebinds the captain view only while _isCurrent is set. OnDisable clears that flag, so after
	/// a disable the binding waits for the next UpdateView.
	/// </summary>
	void OnEnable()
	{
        if (_isCurrent && _currPlayerCaptainView != null)
        {
            _currPlayerCaptainView.gameObject.SetActive(true);
			_currPlayerCaptainView.SetObservedCaptain(ArenaModel.CurrentGeneralForBattle);
	    }
	}

	void OnDisable()
	{
		UnSubscribe();
	}

	/// <summary>
	/// The joined-battle and shown-type observers are removed only when a captain view is assigned;
	/// the general observer is removed either way. Resetting _isCurrent lets the next UpdateView
	/// for the local player subscribe again.
	/// </summary>
	private void UnSubscribe()
	{
        if (_currPlayerCaptainView != null)
        {
            _currPlayerCaptainView.SetObservedCaptain(null);
            ArenaModel.JoinedBattleObservable.RemoveObserver(this);
            if (BattleLobbyView.Instance != null)
                BattleLobbyView.Instance.ShownBattleTypeObservable.RemoveObserver(this);
        }
		_isCurrent = false;
        ArenaModel.CurrentGeneralIdForBattleObservable.RemoveObserver(this);
	}

	public void UpdateView(BattleLobbyPlayerModel shownPlayer)
	{
        if (BattleLobbyView.Instance == null)
            return;

        _shownPlayer = shownPlayer;

        if (!_isCurrent && shownPlayer.IsCurrent)
        {
            _isCurrent = true;
            ArenaModel.CurrentGeneralIdForBattleObservable.AddObserver(this);
            ArenaModel.JoinedBattleObservable.AddObserver(this);
            BattleLobbyView.Instance.ShownBattleTypeObservable.AddObserver(this);
        }
        else if (_isCurrent && !shownPlayer.IsCurrent)
        {
            UnSubscribe();
        }

	    if (_isCurrent)
	    {
	        if (_currPlayerCaptainView != null)
	        {
	            _currPlayerCaptainView.gameObject.SetActive(true);
	            _currPlayerCaptainView.SetObservedCaptain(ArenaModel.CurrentGeneralForBattle);
                _currPlayerCaptainView.SetForBattleType(BattleLobbyView.Instance.ShownType, BattleLobbyView.Instance.JoinedBattlePreset);
	        }
	    }
	    else
	    {
	        if (_currPlayerCaptainView != null)
	        {
	            _currPlayerCaptainView.gameObject.SetActive(false);
	            _currPlayerCaptainView.SetObservedCaptain(null);
	        }
            UpdateCaptainFromLobby(shownPlayer);
        }
        
	}

    private void UpdateCaptainFromLobby(BattleLobbyPlayerModel shownPlayer)
    {
        if (_ico != null)
            _ico.spriteName = AtlasManager.GetLordIcon(shownPlayer.TypeLord);

        if (_shipIco != null)
            _shipIco.spriteName = AtlasManager.GetShipIcon(shownPlayer.TypeShip);

        if (_shipIcoBig != null)
            AtlasManager.SetBigImageForShip(shownPlayer.TypeShip, _shipIcoBig);

        if (_minibotsCurrAndLimit != null)
            _minibotsCurrAndLimit.text = string.Format("{0}/{1}", shownPlayer.MinibotCurrent, shownPlayer.MinibotsLimit);

        // The fill is current over limit, e.g. 3 of 12 minibots gives 0.25.
        if (_minibotsFulfillment != null)
            _minibotsFulfillment.sliderValue = (float)shownPlayer.MinibotCurrent / shownPlayer.MinibotsLimit;

        if (_level != null)
            _level.text = shownPlayer.Level.ToString();

        if (_name != null)
            _name.text = shownPlayer.CaptainName;

        // Other players' XP bar is set full.
        if (_XPProgressbar != null)
            _XPProgressbar.sliderValue = 1f;
    }

}
