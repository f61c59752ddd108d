/*
 * Turns the current player's mission events into popups. SubscribeEvents attaches three handlers
 * of the instance stored by Init, so Init must run first. UnsubscribeEvents detaches them and does
 * nothing when there is no current player. Each handler first checks the owning controller's
 * isAccessOnReceiveNotifications. Arrived espionage waits for the next diplomacy response before
 * showing results, while raid arrivals show at once. Result popups are further deferred until no
 * battle is running and popups are initialized.
 */
using AstroLords.Domain.Missions;
using AstroLords.UI;
using Assets.Scripts.AstroLords.Config;
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.ServersAssignment;

public class PirateRaidController : BaseUIInternalController {
	public static PirateRaidController Instance { get; private set; }

	/// <summary>
	/// Holds the arrived espionage until ShowArrivedEspionagePopup reads it; a newer arrival
	/// overwrites it.
	/// </summary>
	EspionageMissionInfo _espionageArrivedInfoToShow;

	public override void Init()
	{
		base.Init();
		Instance = this;
	}

	public static void SubscribeEvents()
	{
		PlayerModel.CurrPlayer.Missions.OnCreatePirateRaid += Instance.onCreatePirateRaid;
		PlayerModel.CurrPlayer.Missions.OnEspionageArrived += Instance.onEspionageMissionArrived;
		PlayerModel.CurrPlayer.Missions.OnPirateRaidArrived += Instance.onPirateRaidArrived;
	}

	public static void UnsubscribeEvents()
	{
		if (PlayerModel.CurrPlayer == null)
			return;
		PlayerModel.CurrPlayer.Missions.OnCreatePirateRaid -= Instance.onCreatePirateRaid;
		PlayerModel.CurrPlayer.Missions.OnEspionageArrived -= Instance.onEspionageMissionArrived;
		PlayerModel.CurrPlayer.Missions.OnPirateRaidArrived -= Instance.onPirateRaidArrived;
	}

	protected override void registerNotifications()
	{
		base.registerNotifications();
	}

	protected override void unregisterNotifications()
	{
		base.unregisterNotifications();
	}

    void onEspionageMissionArrived(EspionageMissionInfo espionageArrivedInfo)
    {
        if (!this.controller.isAccessOnReceiveNotifications)
            return;

        _espionageArrivedInfoToShow = espionageArrivedInfo;
        DiplomacyService.OnGetDiplomacyResponse += ShowArrivedEspionagePopup;
    }

    void ShowArrivedEspionagePopup()
    {
        // The handler removes itself first, so it reacts to only one diplomacy response per
        // arrival.
        DiplomacyService.OnGetDiplomacyResponse -= ShowArrivedEspionagePopup;
        ShowSpiesArrivedPopup(_espionageArrivedInfoToShow);
    }

    void onCreatePirateRaid(PirateMissionInfo mission)
    {
        if (!this.controller.isAccessOnReceiveNotifications)
            return;

        // On mobile UI, raid creation shows no in-progress popup.
        if (AppGlobalVariables.MobileUI)
            return;

        PopUpController.Instance.showPopUpWithData("Missions/PirateRaid/send_spy_popupInProgess", new object[] { mission });
    }

    void onPirateRaidArrived(PirateMissionInfo mission)
    {
        if (!this.controller.isAccessOnReceiveNotifications)
            return;

        // A PirateMissionInfo is accepted where EspionageMissionInfo is expected, so raids reuse
        // the espionage results display.
        ShowSpiesArrivedPopup(mission);
    }

    static void ShowSpiesArrivedPopup(EspionageMissionInfo mission)
    {
        GameController.Instance.WaitForNotBattleAndCall(() =>
        {
            GameController.Instance.WaitForPopupsInitedAndCall(() =>
            {
                // Desktop UI opens the results popup by path, while mobile UI uses MissionsPopup
                // instead.
                if (!AppGlobalVariables.MobileUI)
                    PopUpController.Instance.showPopUpWithData("Missions/Espionage/EspionageResultsPopup", new object[] { mission });
                else
                    MissionsPopup.Show(mission);

            });
        });
    }
}
