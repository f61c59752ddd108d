/// <summary>
/// Holds string keys and icon names for shop code, plus SellLotInfo, which pairs a ShopWeaponInfo
/// with an EntityCategory lot type.
/// </summary>
public static class ShopConstants {
	/// <summary>
	/// From currency to value, each key's string equals its constant name.
	/// </summary>
	public const string currency = "currency";
	public const string type = "type";
	public const string subType = "subType";
	public const string value = "value";
	/// <summary>
	/// The key for product category is the string tabName, not productCategory.
	/// </summary>
	public const string productCategory = "tabName";

	//common icons
	public const string credits_ico = "credits_ico";
	public const string contracct_ico = "contract_icon";
	public const string clock_ico = "clock_icon";
	public const string tritium_ico = "tritiy-icon";
	public const string deuterium_ico = "deyteriy_icon-smal";

	//valuta balance icon
	public const string buble_green = "buble_green";
	public const string buble_purple = "buble_purple";
	public const string buble_blue = "buble_blue";
	public const string buble_red = "buble_red";
	public const string buble_orange = "buble_orange";

	public const string minibot_icon = "minibot_icon_big";
	public const string microchip_icon = "microchip_ico";
	/// <summary>
	/// All three weapon slot constants hold the same icon name, weapon_ico_2.
	/// </summary>
	public const string weapon_slot_1 = "weapon_ico_2";
	public const string weapon_slot_2 = "weapon_ico_2";
	public const string weapon_slot_3 = "weapon_ico_2";

	/// <summary>
	/// These values differ from the constant names; for example, titel_weapon_icon maps to
	/// seporation_icon.
	/// </summary>
	public const string titel_weapon_icon = "seporation_icon";
	public const string titel_missile_icon = "weapon-class-icon";
	public const string titel_unique_icon = "title_purple";
}

public struct SellLotInfo {
	public ShopWeaponInfo ShopWeapontInfo;
	public EntityCategory LotType;
}
