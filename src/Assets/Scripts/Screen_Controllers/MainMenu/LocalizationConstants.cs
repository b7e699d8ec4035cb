/// <summary>
/// Localization keys for the update prompt, the PvP disconnection message, building info and
/// requirements, and the battle type label.
/// </summary>
public static class LocalizationConstants
{
	public const string TID_UPDATEAVAILABLE_TITLE = "tid_updateavailable_title";
	public const string TID_UPDATEAVAILABLE_DESC = "tid_updateavailable_desc";
	public const string TID_UPDATEAVAILABLE_YES = "tid_updateavailable_yes";
	public const string TID_UPDATEAVAILABLE_NO = "tid_updateavailable_no";
	public const string TID_PVP_DISCONNECTED_TITLE = "tid_pvp_disconnected_title";
	public const string TID_PVP_DISCONNECTED_DESC = "tid_pvp_disconnected_desc";
	public const string TID_INFO_BUILDING_CLOSED = "tid_info_building_closed";
	public const string TID_INFO_REQUIREMENT_FORGE = "tid_info_requirement_forge";
	public const string TID_INFO_REQUIREMENT_MARKET = "tid_info_requirement_market";
	public const string TID_BATTLE_TYPE = "tid_battle_type";
}
