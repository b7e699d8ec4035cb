/// <summary>
/// Static tables of achievement tiers: each int array holds five ascending thresholds, and the
/// string array after it holds five GPGSIds achievement constants in the same order, so index i of
/// one pairs with index i of the other. Forges, titanium, uranium, turrets, titan power, pilots,
/// titans, player level and bosses each have such a pair. titans points at the very array that
/// pilots does, so its thresholds are also 4, 8, 12, 16 and 20, and writing an element through
/// either field changes both. readonly fixes only the references; the array elements can still be
/// changed.
/// </summary>
public static class AchievementsIds
{
	public static readonly int[] forges = { 15, 100, 300, 750, 2500 };
	public static readonly string[] forges_ids = { GPGSIds.achievement_open_15_forges, GPGSIds.achievement_open_100_forges, GPGSIds.achievement_open_300_forges, GPGSIds.achievement_open_750_forges, GPGSIds.achievement_open_2500_forges };
	public static readonly int[] titanium_gathered = { 25000, 500000, 2000000, 6000000, 20000000 };
	public static readonly string[] titanium_gathered_ids = { GPGSIds.achievement_gather_25000_titanium, GPGSIds.achievement_gather_500000_titanium, GPGSIds.achievement_gather_2000000_titanium, GPGSIds.achievement_gather_6000000_titanium, GPGSIds.achievement_gather_20000000_titanium };
	public static readonly int[] uranium_gathered = { 7500, 250000, 1000000, 3000000, 10000000 };
	public static readonly string[] uranium_gathered_ids = { GPGSIds.achievement_gather_7500_uranium, GPGSIds.achievement_gather_250000_uranium, GPGSIds.achievement_gather_1000000_uranium, GPGSIds.achievement_gather_3000000_uranium, GPGSIds.achievement_gather_10000000_uranium };
	public static readonly int[] turrets = { 50, 200, 550, 1500, 5000 };
	public static readonly string[] turrets_ids = { GPGSIds.achievement_destroy_50_turrets, GPGSIds.achievement_destroy_200_turrets, GPGSIds.achievement_destroy_550_turrets, GPGSIds.achievement_destroy_1500_turrets, GPGSIds.achievement_destroy_5000_turrets };
	public static readonly int[] power = { 500, 3000, 6500, 12000, 20000 };
	public static readonly string[] power_ids = { GPGSIds.achievement_reach_titan_power_level_500, GPGSIds.achievement_reach_titan_power_level_3000, GPGSIds.achievement_reach_titan_power_level_6500, GPGSIds.achievement_reach_titan_power_level_12000, GPGSIds.achievement_reach_titan_power_level_20000 };
	public static readonly int[] pilots = { 4, 8, 12, 16, 20 };
	public static readonly string[] pilots_ids = { GPGSIds.achievement_unlock_4_pilots, GPGSIds.achievement_unlock_8_pilots, GPGSIds.achievement_unlock_12_pilots, GPGSIds.achievement_unlock_16_pilots, GPGSIds.achievement_unlock_20_pilots };
	public static readonly int[] titans = pilots;
	public static readonly string[] titans_ids = { GPGSIds.achievement_unlock_4_titans, GPGSIds.achievement_unlock_8_titans, GPGSIds.achievement_unlock_12_titans, GPGSIds.achievement_unlock_16_titans, GPGSIds.achievement_unlock_20_titans };
	public static readonly int[] player_level = { 10, 20, 30, 40, 50 };
	public static readonly string[] player_level_ids = { GPGSIds.achievement_reach_player_level_10, GPGSIds.achievement_reach_player_level_20, GPGSIds.achievement_reach_player_level_30, GPGSIds.achievement_reach_player_level_40, GPGSIds.achievement_reach_player_level_50 };
	public static readonly int[] bosses = { 2, 5, 8, 12, 15 };
	public static readonly string[] bosses_ids = { GPGSIds.achievement_defeat_2_bosses, GPGSIds.achievement_defeat_5_bosses, GPGSIds.achievement_defeat_8_bosses, GPGSIds.achievement_defeat_12_bosses, GPGSIds.achievement_defeat_15_bosses };
}
