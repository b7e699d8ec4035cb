/*
 * Tracks goal progress: the goal ids already claimed in each category, lifetime totals in
 * GoalsData, daily counters in GoalsDailyData, and the daily start timestamp, all loaded from and
 * saved to a single JSON object. Event methods such as PieceFused, ForgeUsed and TurretsDestroyed
 * update the daily and lifetime counters, then pass a total to
 * AccountsManager.AchievementProgress. The Check methods for power, titans, player level and
 * bosses recompute their values from PlayerManager's player state instead of from stored counters.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;

public class PlayerGoals
{
	public GoalsData goalsData;
	public GoalsDailyData dailyData;

	/// <summary>
	/// The constructor creates a list for each of the four categories, so CreateJSONData can index
	/// BATTLE, DAILY, UPGRADE and TITANS without checking that they exist.
	/// </summary>
	public ObmelorDictionary<GoalCategory, List<int>> claimed;
	/// <summary>
	/// Read from and written to the "daily_start" key.
	/// </summary>
	public int goalsLastDeletedTs;

	public PlayerGoals(JSONClass obj)
	{
		claimed = new ObmelorDictionary<GoalCategory, List<int>>();
		claimed[GoalCategory.BATTLE] = new List<int>();
		foreach(JSONNode data in obj["battles"].AsArray)
		{
			claimed[GoalCategory.BATTLE].Add(data.AsInt);
		}
		claimed[GoalCategory.DAILY] = new List<int>();
		foreach(JSONNode data in obj["daily"].AsArray)
		{
			claimed[GoalCategory.DAILY].Add(data.AsInt);
		}
		claimed[GoalCategory.UPGRADE] = new List<int>();
		foreach(JSONNode data in obj["upgrades"].AsArray)
		{
			claimed[GoalCategory.UPGRADE].Add(data.AsInt);
		}
		claimed[GoalCategory.TITANS] = new List<int>();
		foreach(JSONNode data in obj["titans"].AsArray)
		{
			claimed[GoalCategory.TITANS].Add(data.AsInt);
		}

		// "total_params" feeds the lifetime totals and "daily_params" feeds the daily counters.
		// CreateJSONData writes both back under the same keys.
		goalsData = new GoalsData(obj["total_params"].AsObject);
		dailyData = new GoalsDailyData(obj["daily_params"].AsObject);

		goalsLastDeletedTs = obj["daily_start"].AsInt;
	}

	public JSONClass CreateJSONData()
	{
		JSONClass obj = new JSONClass();

		JSONArray daily = new JSONArray();
		foreach(int i in claimed[GoalCategory.DAILY])
		{
			daily.Add(new JSONData(i));
		}
		obj["daily"] = daily;

		JSONArray upgrades = new JSONArray();
		foreach(int i in claimed[GoalCategory.UPGRADE])
		{
			upgrades.Add(new JSONData(i));
		}
		obj["upgrades"] = upgrades;

		JSONArray titans = new JSONArray();
		foreach(int i in claimed[GoalCategory.TITANS])
		{
			titans.Add(new JSONData(i));
		}
		obj["titans"] = titans;

		JSONArray battles = new JSONArray();
		foreach(int i in claimed[GoalCategory.BATTLE])
		{
			battles.Add(new JSONData(i));
		}
		obj["battles"] = battles;

		obj["daily_start"] = new JSONData(goalsLastDeletedTs);

		obj["daily_params"] = dailyData.CreateJSONData();
		obj["total_params"] = goalsData.CreateJSONData();

		return obj;
	}

	/// <summary>
	/// Counts one fuser use in both the lifetime and daily data. It raises this class's recorded
	/// max power if the titan is stronger, then reports the power achievement. PieceRanked below
	/// does the same bookkeeping.
	/// </summary>
	public void PieceFused(Titan titan)
	{
		goalsData.fuserUsed++;
		dailyData.fused++;
		// Seeding the entry with 0 lets the comparison and the indexer read succeed the first time
		// this class is seen.
		if(!goalsData.maxPower.ContainsKey(titan.titanClass))
		{
			goalsData.maxPower[titan.titanClass] = 0;
		}
		if(goalsData.maxPower[titan.titanClass] < titan.power)
		{
			goalsData.maxPower[titan.titanClass] = (int)titan.power;
		}
		CheckPowerAchievement();
	}

	public void PieceRanked(Titan titan)
	{
		goalsData.fuserUsed++;
		dailyData.fused++;
		if(!goalsData.maxPower.ContainsKey(titan.titanClass))
		{
			goalsData.maxPower[titan.titanClass] = 0;
		}
		if(goalsData.maxPower[titan.titanClass] < titan.power)
		{
			goalsData.maxPower[titan.titanClass] = (int)titan.power;
		}
		CheckPowerAchievement();
	}

	public void ForgeUsed()
	{
		goalsData.numForged++;
		dailyData.numForged++;
		// Reports the lifetime forge count, not the daily one.
		AccountsManager.Instance.AchievementProgress(AchievementsIds.forges, AchievementsIds.forges_ids, goalsData.numForged);
	}
	
	public void TitaniumCollected(int amount)
	{
		goalsData.titanium += amount;
		AccountsManager.Instance.AchievementProgress(AchievementsIds.titanium_gathered, AchievementsIds.titanium_gathered_ids, goalsData.titanium);
	}
	
	public void UraniumCollected(int amount)
	{
		goalsData.uranium += amount;
		AccountsManager.Instance.AchievementProgress(AchievementsIds.uranium_gathered, AchievementsIds.uranium_gathered_ids, goalsData.uranium);
	}
	
	/// <summary>
	/// Creates the class entry at 0 if it is missing, then adds one unlocked pilot to it.
	/// </summary>
	public void PilotUnlocked(TitanClass tc)
	{
		if(!goalsData.pilotClasses.ContainsKey(tc))
		{
			goalsData.pilotClasses[tc] = 0;
		}
		goalsData.pilotClasses[tc]++;
		CheckPilotsAchievement();
	}

	public void CheckPilotsAchievement()
	{
	}

	/// <summary>
	/// Only the daily counter changes, and no achievement is reported.
	/// </summary>
	public void PilotLevelUp(string pilot)
	{
		dailyData.pilot++;
	}
	
	/// <summary>
	/// Updates only the lifetime per-class count, with no achievement report.
	/// </summary>
	public void SkillUnlocked(TitanClass tc)
	{
		if(!goalsData.skillClasses.ContainsKey(tc))
		{
			goalsData.skillClasses[tc] = 0;
		}
		goalsData.skillClasses[tc]++;
	}
	
	/// <summary>
	/// The daily counter gets the sum over all turret types, while the lifetime data keeps per-type
	/// counts. For example, {"a":2, "b":3} adds 5 to the daily counter, 2 to type a and 3 to type
	/// b.
	/// </summary>
	public void TurretsDestroyed(ObmelorDictionary<string, int> destroyed)
	{
		foreach(KeyValuePair<string, int> pair in destroyed)
		{
			dailyData.turrets += pair.Value;
			if(!goalsData.battle.ContainsKey(pair.Key))
			{
				goalsData.battle[pair.Key] = pair.Value;
			}
			else
			{
				goalsData.battle[pair.Key] += pair.Value;
			}
		}

		CheckTurretsAchievement();
	}

	/// <summary>
	/// Reports the sum of lifetime destroyed turrets across all types.
	/// </summary>
	void CheckTurretsAchievement()
	{
		int num = 0;
		foreach(KeyValuePair<string, int> pair in goalsData.battle)
		{
			num += pair.Value;
		}
		AccountsManager.Instance.AchievementProgress(AchievementsIds.turrets, AchievementsIds.turrets_ids, num);
	}
	
	public void TitanAssembled(Titan t)
	{
		if(!goalsData.maxPower.ContainsKey(t.titanClass))
		{
			goalsData.maxPower[t.titanClass] = 0;
		}
		if(goalsData.maxPower[t.titanClass] < t.power)
		{
			goalsData.maxPower[t.titanClass] = (int)t.power;
		}

		if(!goalsData.assembled.ContainsKey(t.titanClass))
		{
			goalsData.assembled[t.titanClass] = 0;
		}
		goalsData.assembled[t.titanClass]++;
		CheckPowerAchievement();
		CheckTitansAchievement();
	}

	public void AutoBattleUsed()
	{
		dailyData.autobattle++;
	}

	public void PVE_Completed()
	{
		dailyData.pveMap++;
	}

	public void PVP_Attack()
	{
		dailyData.pvpAttack++;
	}

	public void PVP_WIN()
	{
		dailyData.pvpWin++;
	}

	/// <summary>
	/// Despite the variable name, this reports the highest power among completed titans, not a sum.
	/// Powers 120, 300 and 250 report 300.
	/// </summary>
	public void CheckPowerAchievement()
	{
		uint totalPower = 0;
		foreach(Titan t in PlayerManager.Instance.player.completedTitans.Values)
		{
			if(t.power > totalPower)
			{
				totalPower = t.power;
			}
		}

		AccountsManager.Instance.AchievementProgress(AchievementsIds.power, AchievementsIds.power_ids, (int)totalPower);
	}

	/// <summary>
	/// Reports the number of completed titans for both the pilots achievement and the titans
	/// achievement.
	/// </summary>
	public void CheckTitansAchievement()
	{
		AccountsManager.Instance.AchievementProgress(AchievementsIds.pilots, AchievementsIds.pilots_ids, PlayerManager.Instance.player.completedTitans.Count);
		AccountsManager.Instance.AchievementProgress(AchievementsIds.titans, AchievementsIds.titans_ids, PlayerManager.Instance.player.completedTitans.Count);
	}

	public void CheckPlayerLevelAchievement()
	{
		AccountsManager.Instance.AchievementProgress(AchievementsIds.player_level, AchievementsIds.player_level_ids, PlayerManager.Instance.player.Level);
	}

	/// <summary>
	/// Counts the boss levels from GameDataManager that appear as keys in the player's NORMAL-mode
	/// PVE map dictionary.
	/// </summary>
	public void CheckBossesDefeated()
	{
		// Check bosses defeated
		int bossesDefeated = 0;
		ObmelorDictionary<int, int> maps = PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL];
		foreach(int lvlWithBoss in GameDataManager.Instance.levelsWithBosses)
		{
			if(maps.ContainsKey(lvlWithBoss))
				bossesDefeated++;
		}
		AccountsManager.Instance.AchievementProgress(AchievementsIds.bosses, AchievementsIds.bosses_ids, bossesDefeated);
	}
}
