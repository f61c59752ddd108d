/// <summary>
/// Holds popup identifiers as constant strings, most of them slash-separated paths grouped under
/// folders such as Diplomacy, Missions, OortCloud, Starbase, Hangar and Arena.
/// </summary>
public static class PopUps {

    /// <summary>
    /// This is the only value here with no folder part.
    /// </summary>
    public const string AcceptPopUp = "accept_popUp";
    public const string DeutriumConfirm = "Premium/Deuterium_confirm";

    public const string Espionage = "Diplomacy/Espionage/espionage_pop_up";
    public const string SpyTeleportConfirmation = "Missions/Espionage/SpyTeleportConfirmationPopup";
    /// <summary>
    /// It is named Attack, but its path points to the mission-sending window with captains.
    /// </summary>
    public const string Attack = "Diplomacy/SendMissionWithCaptains";
    public const string SendSpies = "Missions/Espionage/send_spy_window";
    public const string CounterEspionage = "Diplomacy/Espionage/contr_espionage_pop_up";
    public const string SendExplorers = "Missions/Explorers/send_explorers_popup";
    public const string BreakUnion = "Diplomacy/Unions/alliance_disolve_popup";
    public const string Sabotage = "Diplomacy/SabotagePopup";
    public const string Transportation = "OortCloud/TransportationPopup";
    /// <summary>
    /// The automatic spy and explorer popups sit under OortCloud/AutoLocalService, apart from the
    /// Missions popups above.
    /// </summary>
    public const string AutoEspionage = "OortCloud/AutoLocalService/send_spy_popup";
    public const string AutoExploration = "OortCloud/AutoLocalService/send_explorers_popup";

    public const string StarbaseEquipmentInfoPopUp = "Starbase/StarbaseEquipmentInfoPopUp";
    public const string StarbaseUpgradePopUp = "Starbase/Upgrade_window";
    /// <summary>
    /// This repair popup path lies in the Hangar folder, not in Starbase.
    /// </summary>
    public const string StarbaseRepairPopUp = "Hangar/RadarCannonsRepairPopup";

    public const string Autoload = "Arena/auto_equip_popup";
}
