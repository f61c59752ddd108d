/// <summary>
/// Diplomacy and espionage constants. Most are message keys whose value equals the constant's name.
/// The last four hold short hyphenated names for the espionage result icon and title, one of each
/// for a win and for a defeat. ACCESS_LEVEL_RESTRICTING_COUNTER_ESPIONAGE is the single number, 4,
/// an access level that its name ties to counter-espionage.
/// </summary>
public static class DiplomacyConstants
{
	public const string UNABLE_TO_BREAK_LINK_WITH_ACTIVE_SPIES = "UNABLE_TO_BREAK_LINK_WITH_ACTIVE_SPIES";

	public const string INSPECTION_ON_0_ACCESS_LEVEL_WARNING = "INSPECTION_ON_0_ACCESS_LEVEL_WARNING";

	public const string ALERT_NO_AGRESSIONS = "ALERT_NO_AGRESSIONS";

	public const string CANT_FORM_UNION = "CANT_FORM_UNION";

	public const string UNABLE_TO_BANISH_USER = "UNABLE_TO_BANISH_USER";

	public const string FOR_LOST_LINK_REMAINS = "FOR_LOST_LINK_REMAINS";

	public const string BEFORE_THE_ATTACK_LBL = "BEFORE_THE_ATTACK_LBL";

	public const string BREAKING_DATE = "BREAKING_DATE";

	public const string SEND_SPIES_ACCESS = "SEND_SPIES_ACCESS";

	public const string EXTRA_WAR_SLOTS_OVERLIMIT = "EXTRA_WAR_SLOTS_OVERLIMIT";

	public const string WAR_SLOTS_OVERLIMIT = "WAR_SLOTS_OVERLIMIT";

	public const int ACCESS_LEVEL_RESTRICTING_COUNTER_ESPIONAGE = 4;

	public const string ESPIONAGE_WIN_RESULT_ICON = "win-mission";

	public const string ESPIONAGE_DEFEAT_RESULT_ICON = "defeat-mission";

	public const string ESPIONAGE_WIN_RESULT_TITUL = "victory-titul";

	public const string ESPIONAGE_DEFEAT_RESULT_TITUL = "defeat-titul";
}
