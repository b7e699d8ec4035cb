/*
 * Defines player goals read from JSON and decides when each one can be claimed. A scene-bound
 * manager shows how many goals are claimable and resets daily progress. Each Goal subclass reads
 * its JSON in the constructor to pick a specifcType and a target. GetProgressText and readyToClaim
 * then switch on that type and read live counters from PlayerManager's player: dailyData,
 * goalsData, titans and buildings. GoalsManager counts goals from GameDataManager that are ready
 * but whose ids are not in the player's per-category claimed sets; Goal.Claim adds to that set,
 * grants the reward and saves. RefreshGoals runs CheckDeleteProgressDaily before recounting, so
 * daily counters and the DAILY claimed set belong to the current interval.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;
using System;

#region ENUMs
/// <summary>
/// Categories key both GameDataManager's goal tables and the player's claimed-id sets;
/// UpdateNotifications counts all four.
/// </summary>
public enum GoalCategory
{
	BATTLE,
	DAILY,
	TITANS,
	UPGRADE
}

/// <summary>
/// When a constructor's JSON matches none of its branches, specifcType is never assigned and keeps
/// the enum default WIN_PVP, the first member; subclasses that switch on it then fall through to
/// "0/1" text and a not-ready result.
/// </summary>
public enum GoalTypes
{
	WIN_PVP,
	PC_WIN_PVP,
	AUTOBATTLE,
	PVE_CONQUER_ALL_LEVELS,
	PVE_CONQUER_DAILY,
	PVE_CONQUER_NUMBER_OF_LEVELS,
	PIECE_FORGE,
	PIECE_USE_FUSER,
	PIECE_RANK_UP,
	PIECE_RANK_UP_SPECIFIC,
	PILOT_DAILY,
	PILOT_HIRE,
	PILOT_LEVEL_UP,
	TITAN_CREATE,
	TITAN_COMBO_MODIFICATION,
	TITAN_REACH_POWER,
	SKILL_LEVEL_UP,
	SKILL_UNLOCK,
	PIECE_DAILY,
	PIECE_FUSE_DAILY,
	PLAY_PVP,
	DESTROY_TURRETS_DAILY,
	DESTROY_TURRETS_OF_TYPE,
	BUILDING_BUILD,
	BUILDING_LEVEL_UP
}
#endregion

#region Player Progress
public class PlayerGoalProgress
{
	public int amount;

	public PlayerGoalProgress(int aAmount)
	{
		amount = aAmount;
	}
}
#endregion

#region Goal Classes

public class Goal
{
	public int id;
	public GoalCategory category;
	/// <summary>
	/// Set only by Claim on this object; the claim state the rest of the code reads lives in the
	/// player's claimed sets, which finished checks.
	/// </summary>
	public bool claimed;
	public JSONClass data;
	public string typeGoal;
	public GoalTypes specifcType;
	public uint rewardT;
	public uint rewardU;
	public uint rewardC;
	public int order;

	/// <summary>
	/// rewardType selects which single reward field receives rewardValue; the other two stay 0, and
	/// any other rewardType leaves all three at 0.
	/// </summary>
	public Goal(int idValue, GoalCategory categoryValue, JSONClass dataValue, string typeValue, string rewardType, uint rewardValue, int timeValue, int aOrder)
	{
		id = idValue;
		category = categoryValue;
		data = dataValue;
		typeGoal = typeValue;
		order = aOrder;
		if (rewardType == "c")
		{
			rewardC = rewardValue;
		}
		else if (rewardType == "t")
		{
			rewardT = rewardValue;
		}
		else if (rewardType == "u")
		{
			rewardU = rewardValue;
		}
	}

	public bool active
	{
		get 
		{
			return true;
		}
	}

	/// <summary>
	/// True once the id is in the player's claimed set for this category; DAILY entries drop out
	/// when CheckDeleteProgressDaily clears that set.
	/// </summary>
	public bool finished
	{
		get
		{
			return PlayerManager.Instance.player.goals.claimed[category].Contains(id);
		}
	}

	/// <summary>
	/// Readiness ignores whether the goal was already claimed; callers such as
	/// GetNumberOfReadyToClaimGoals pair it with the claimed set.
	/// </summary>
	public virtual bool readyToClaim() 
	{
		return false;
	}

	/// <summary>
	/// Order: mark the object, report analytics, record the id and save through AddClaimedGoal
	/// (which also recounts the badges), then grant resources and refresh the top bar.
	/// </summary>
	public void Claim()
	{
		claimed = true;
		AnalyticsManager.Instance.GoalCompleted(category.ToString().ToLower(), id);
		GoalsManager.instance.AddClaimedGoal(this, true);
		// The source label is goal_<category lowercased>_<id>, so BATTLE goal 12 gives
		// "goal_battle_12"; the uint rewards are cast to int, so values above int.MaxValue become
		// negative.
		PlayerManager.Instance.player.AddResources((int)rewardT, (int)rewardU, (int)rewardC, false, "goal_" +category.ToString().ToLower() + "_" + id, "goal", false);
		MegaManager.Instance.UpdateTopBar();
	}

	/// <summary>
	/// Fallback text, used when a subclass switch has no case for specifcType.
	/// </summary>
	public virtual string GetProgressText()
	{
		return "0/1";
	}
}

public class GoalAutoBattle : Goal
{
	public string titanClass;
	public int rank;
	public string type;
	public int number;

	public GoalAutoBattle(int idValue, GoalCategory categoryValue, JSONClass dataValue, string typeValue, string rewardType, uint rewardValue, int time, bool daily, int order) : base(idValue, categoryValue, dataValue, typeValue, rewardType, rewardValue, time, order)
	{
		specifcType = GoalTypes.AUTOBATTLE;
		// Always an AUTOBATTLE goal; the JSON "amount" is compared with the daily autobattle
		// counter.
		number = dataValue["amount"].AsInt;
	}

	public override string GetProgressText()
	{
		return string.Format("{0}/{1}", PlayerManager.Instance.player.goals.dailyData.autobattle, number);
	}

	public override bool readyToClaim() 
	{
		return PlayerManager.Instance.player.goals.dailyData.autobattle >= number;
	}
}

public class GoalBattle : Goal
{
	public int number;
	public string type;

	public GoalBattle(int idValue, GoalCategory categoryValue, JSONClass dataValue, string typeValue, string rewardType, uint rewardValue, int time, bool daily, int order) : base(idValue, categoryValue, dataValue, typeValue, rewardType, rewardValue, time, order)
	{
		number = dataValue["amount"].AsInt;
		type = dataValue["defense"].Value;
		
		// The "defense" type only matters for the non-daily variant: daily counts every destroyed
		// turret in dailyData.turrets, while non-daily counts by type through
		// GetNumDestroyedTurrets.
		if (daily)
		{
			specifcType = GoalTypes.DESTROY_TURRETS_DAILY;
		}
		else
		{
			specifcType = GoalTypes.DESTROY_TURRETS_OF_TYPE;
		}
	}

	public override string GetProgressText()
	{
		if (specifcType == GoalTypes.DESTROY_TURRETS_DAILY)
		{
			return string.Format("{0}/{1}", PlayerManager.Instance.player.goals.dailyData.turrets, number);
		}
		return string.Format("{0}/{1}", PlayerManager.Instance.player.goals.goalsData.GetNumDestroyedTurrets(type), number);
	}

	public override bool readyToClaim() 
	{
		if (specifcType == GoalTypes.DESTROY_TURRETS_DAILY)
		{
			return PlayerManager.Instance.player.goals.dailyData.turrets >= number;
		}
		return PlayerManager.Instance.player.goals.goalsData.GetNumDestroyedTurrets(type) >= number;
	}
}

public class GoalBuilding : Goal
{
	public string building;
	public int level;

	public GoalBuilding(int idValue, GoalCategory categoryValue, JSONClass dataValue, string typeValue, string rewardType, uint rewardValue, int time, bool daily, int order) : base(idValue, categoryValue, dataValue, typeValue, rewardType, rewardValue, time, order)
	{
		building = dataValue["building"].Value;
		// A "level" key makes this a level-up goal on that level; without it the goal is met once
		// the building's currentLevel reaches 1.
		if (dataValue.ContainsKey("level"))
		{
			specifcType = GoalTypes.BUILDING_LEVEL_UP;
			level = dataValue["level"].AsInt;
		}
		else
		{
			specifcType = GoalTypes.BUILDING_BUILD;
		}
	}

	public override string GetProgressText()
	{
		switch (specifcType)
		{
			case GoalTypes.BUILDING_BUILD:
				return string.Format("{0}/{1}", PlayerManager.Instance.player.GetBuildingByBuildingType(building).currentLevel, 1);
			case GoalTypes.BUILDING_LEVEL_UP:
				return string.Format("{0}/{1}", PlayerManager.Instance.player.GetBuildingByBuildingType(building).currentLevel, level);
		}
		return base.GetProgressText();
	}

	public override bool readyToClaim() 
	{
		switch (specifcType)
		{
			case GoalTypes.BUILDING_BUILD:
				return PlayerManager.Instance.player.GetBuildingByBuildingType(building).currentLevel >= 1;
			case GoalTypes.BUILDING_LEVEL_UP:
				return PlayerManager.Instance.player.GetBuildingByBuildingType(building).currentLevel >= level;
		}
		return false;
	}
}

public class GoalMap : Goal
{
	public int level;
	public int number;

	public GoalMap(int idValue, GoalCategory categoryValue, JSONClass dataValue, string typeValue, string rewardType, uint rewardValue, int time, bool daily, int order) : base(idValue, categoryValue, dataValue, typeValue, rewardType, rewardValue, time, order)
	{
		// Daily goals read only "amount" and count dailyData.pveMap. Otherwise "level" holds a
		// sector number passed to the sector queries, and the presence of "amount" chooses between
		// reaching a count and conquering every level of that sector.
		if (daily)
		{
			specifcType = GoalTypes.PVE_CONQUER_DAILY;
			number = dataValue["amount"].AsInt;
		}
		else
		{
			level = dataValue["level"].AsInt;
			if (dataValue.ContainsKey("amount"))
			{
				specifcType = GoalTypes.PVE_CONQUER_NUMBER_OF_LEVELS;
				number = dataValue["amount"].AsInt;
			}
			else
			{
				specifcType = GoalTypes.PVE_CONQUER_ALL_LEVELS;
			}
		}
	}

	public override string GetProgressText()
	{
		switch (specifcType)
		{
			case GoalTypes.PVE_CONQUER_DAILY:
				return string.Format("{0}/{1}", PlayerManager.Instance.player.goals.dailyData.pveMap, number);
			case GoalTypes.PVE_CONQUER_NUMBER_OF_LEVELS:
				return string.Format("{0}/{1}", PlayerManager.Instance.player.GetCompletedLevelsForSector(level), number);
			case GoalTypes.PVE_CONQUER_ALL_LEVELS:
				// The target is the sector's total level count: 7 of 10 completed shows "7/10" and
				// is not ready until all 10 are done.
				return string.Format("{0}/{1}", PlayerManager.Instance.player.GetCompletedLevelsForSector(level), GameDataManager.Instance.GetNumLevelsForSector(level));
		}
		return base.GetProgressText();
	}

	public override bool readyToClaim() 
	{
		switch (specifcType)
		{
			case GoalTypes.PVE_CONQUER_DAILY:
				return PlayerManager.Instance.player.goals.dailyData.pveMap >= number;
			case GoalTypes.PVE_CONQUER_NUMBER_OF_LEVELS:
				return PlayerManager.Instance.player.GetCompletedLevelsForSector(level) >= number;
			case GoalTypes.PVE_CONQUER_ALL_LEVELS:
				return PlayerManager.Instance.player.GetCompletedLevelsForSector(level) >= GameDataManager.Instance.GetNumLevelsForSector(level);
		}
		return false;
	}
}

public class GoalPiece : Goal
{
	public TitanClass titanClass;
	public int rank;
	public TitanPartType partType;
	public int number;

	public GoalPiece(int idValue, GoalCategory categoryValue, JSONClass dataValue, string typeValue, string rewardType, uint rewardValue, int time, bool daily, int order) : base(idValue, categoryValue, dataValue, typeValue, rewardType, rewardValue, time, order)
	{
		// Daily: number defaults to 1 when "amount" is missing, and "action" picks the forge or
		// fuse counter; any other or missing action leaves the default type, so the goal is never
		// ready.
		if (daily)
		{
			number = 1;
			if (dataValue.ContainsKey("amount"))
			{
				number = dataValue["amount"].AsInt;
			}
			if (dataValue.ContainsKey("action") && dataValue["action"].Value == "forge")
			{
				specifcType = GoalTypes.PIECE_DAILY;
			}
			else if (dataValue.ContainsKey("action") && dataValue["action"].Value == "fuse")
			{
				specifcType = GoalTypes.PIECE_FUSE_DAILY;
			}
		}
		else
		{
			// Non-daily keys are checked in order: an empty JSON object means using the fuser
			// once, an "amount" means a forge count, and otherwise "class" and "rank" set a rank
			// target, with "type" selecting the specific variant.
			if (dataValue.ToString() == "{}")
			{
				specifcType = GoalTypes.PIECE_USE_FUSER;
			}
			else if (dataValue.ContainsKey("amount"))
			{
				number = dataValue["amount"].AsInt;
				specifcType = GoalTypes.PIECE_FORGE;
			}
			else
			{
				titanClass = Utils.GetClassByString(dataValue["class"].Value);
				rank = dataValue["rank"].AsInt;
				if (dataValue.ContainsKey("type"))
				{
					specifcType = GoalTypes.PIECE_RANK_UP_SPECIFIC;
					partType = Utils.GetBodyPartByString(dataValue["type"].Value);
				}
				else
				{
					specifcType = GoalTypes.PIECE_RANK_UP;
				}
			}	
		}
	}

	public override string GetProgressText()
	{
		switch(specifcType)
		{
			case GoalTypes.PIECE_FUSE_DAILY:
				return string.Format("{0}/{1}", PlayerManager.Instance.player.goals.dailyData.fused, number);
			case GoalTypes.PIECE_DAILY:
				return string.Format("{0}/{1}", PlayerManager.Instance.player.goals.dailyData.numForged, number);
			case GoalTypes.PIECE_USE_FUSER:
				return string.Format("{0}/{1}", PlayerManager.Instance.player.goals.goalsData.fuserUsed, 1);
			case GoalTypes.PIECE_FORGE:
				return string.Format("{0}/{1}", PlayerManager.Instance.player.goals.goalsData.numForged, number);
			case GoalTypes.PIECE_RANK_UP:
			// Both rank-up kinds share one measure: the best rank among the class's collected
			// titans.
			case GoalTypes.PIECE_RANK_UP_SPECIFIC:
				return string.Format("{0}/{1}", GetMaxRank(), rank);
		}
		return base.GetProgressText();
	}

	public override bool readyToClaim()
	{
		switch(specifcType)
		{
			case GoalTypes.PIECE_FUSE_DAILY:
				return PlayerManager.Instance.player.goals.dailyData.fused >= number;
			case GoalTypes.PIECE_DAILY:
				return PlayerManager.Instance.player.goals.dailyData.numForged >= number;
			case GoalTypes.PIECE_USE_FUSER:
				return PlayerManager.Instance.player.goals.goalsData.fuserUsed >= 1;
			case GoalTypes.PIECE_FORGE:
				return PlayerManager.Instance.player.goals.goalsData.numForged >= number;
			case GoalTypes.PIECE_RANK_UP:
			case GoalTypes.PIECE_RANK_UP_SPECIFIC:
				return GetMaxRank() >= rank;
		}
		return false;
	}

	// the highest rank of the player's assembled titans of the class: a titan's pieces rank up with it in the fuser
	int GetMaxRank()
	{
		// Starts at 0, so with no collected titan of the class the progress shows 0 and any rank
		// target of 1 or more is unmet.
		int m = 0;
		foreach (Titan t in PlayerManager.Instance.player.titans.Values)
		{
			if (t.titanClass == titanClass && t.collected)
			{
				m = Mathf.Max(m, t.rank);
			}
		}
		return m;
	}
}

public class GoalPilot : Goal
{
	public TitanClass titanClass;
	public int level;

	public GoalPilot(int idValue, GoalCategory categoryValue, JSONClass dataValue, string typeValue, string rewardType, uint rewardValue, int time, bool daily, int order) : base(idValue, categoryValue, dataValue, typeValue, rewardType, rewardValue, time, order)
	{
		// Branch order matters: daily comes first, then "class" (hire a pilot of that class)
		// before "level", so JSON with both keys becomes a hire goal. JSON with neither leaves the
		// default type, reads "0/1" and is never ready.
		if (daily)
		{
			specifcType = GoalTypes.PILOT_DAILY;
		}
		else if (dataValue.ContainsKey("class"))
		{
			specifcType = GoalTypes.PILOT_HIRE;
			titanClass = Utils.GetClassByString(dataValue["class"].Value);
		}
		else if (dataValue.ContainsKey("level"))
		{
			specifcType = GoalTypes.PILOT_LEVEL_UP;
			level = dataValue["level"].AsInt;
		}
	}

	public override string GetProgressText()
	{
		switch (specifcType)
		{
			case GoalTypes.PILOT_DAILY:
				return string.Format("{0}/{1}", PlayerManager.Instance.player.goals.dailyData.pilot, 1);
			case GoalTypes.PILOT_HIRE:
				return string.Format("{0}/{1}", PlayerManager.Instance.player.goals.goalsData.GetUnlockedPilots(titanClass), 1);
			case GoalTypes.PILOT_LEVEL_UP:
				// Level goals compare MaxPilotLevel with level, with no class filter.
				return string.Format("{0}/{1}", PlayerManager.Instance.player.MaxPilotLevel(), level);
		}
		return base.GetProgressText();
	}

	public override bool readyToClaim()
	{
		switch (specifcType)
		{
			case GoalTypes.PILOT_DAILY:
				return PlayerManager.Instance.player.goals.dailyData.pilot >= 1;
			case GoalTypes.PILOT_HIRE:
				return PlayerManager.Instance.player.goals.goalsData.GetUnlockedPilots(titanClass) >= 1;
			case GoalTypes.PILOT_LEVEL_UP:
				return PlayerManager.Instance.player.MaxPilotLevel() >= level;
		}
		return false;
	}
}

public class GoalPlayPVP : Goal
{
	public string titanClass;
	public int rank;
	public string type;
	public int number;

	public GoalPlayPVP(int idValue, GoalCategory categoryValue, JSONClass dataValue, string typeValue, string rewardType, uint rewardValue, int time, bool daily, int order) : base(idValue, categoryValue, dataValue, typeValue, rewardType, rewardValue, time, order)
	{
		specifcType = GoalTypes.PLAY_PVP;
		// Counts PvP attacks from the daily counter, which CheckDeleteProgressDaily resets each
		// interval.
		number = dataValue["amount"].AsInt;
	}

	public override string GetProgressText()
	{
		return string.Format("{0}/{1}", PlayerManager.Instance.player.goals.dailyData.pvpAttack, number);
	}
	
	public override bool readyToClaim() 
	{
		return PlayerManager.Instance.player.goals.dailyData.pvpAttack >= number;
	}
}

public class GoalSkill : Goal
{
	public TitanClass titanClass;
	public int level;

	public GoalSkill(int idValue, GoalCategory categoryValue, JSONClass dataValue, string typeValue, string rewardType, uint rewardValue, int time, int order) : base(idValue, categoryValue, dataValue, typeValue, rewardType, rewardValue, time, order)
	{
		// "class" is always read. A "level" key makes this a level-up goal measured by
		// GetMaxSkillLevel; otherwise it is met once at least one skill of the class is unlocked.
		titanClass = Utils.GetClassByString(dataValue["class"].Value);
		if (dataValue.ContainsKey("level"))
		{
			specifcType = GoalTypes.SKILL_LEVEL_UP;
			level = dataValue["level"].AsInt;
		}
		else
		{
			specifcType = GoalTypes.SKILL_UNLOCK;
		}
	}

	public override string GetProgressText()
	{
		switch (specifcType)
		{
			case GoalTypes.SKILL_UNLOCK:
				return string.Format("{0}/{1}", PlayerManager.Instance.player.goals.goalsData.GetNumSkillsUnlocked(titanClass), 1);
			case GoalTypes.SKILL_LEVEL_UP:
				return string.Format("{0}/{1}", PlayerManager.Instance.player.GetMaxSkillLevel(titanClass), level);
		}
		return base.GetProgressText();
	}

	public override bool readyToClaim() 
	{
		switch (specifcType)
		{
			case GoalTypes.SKILL_UNLOCK:
				return PlayerManager.Instance.player.goals.goalsData.GetNumSkillsUnlocked(titanClass) >= 1;
			case GoalTypes.SKILL_LEVEL_UP:
				return PlayerManager.Instance.player.GetMaxSkillLevel(titanClass) >= level;
		}
		return false;
	}
}

public class GoalTitan : Goal
{
	public TitanClass titanClass;
	public int power;
	public string modification;

	public GoalTitan(int idValue, GoalCategory categoryValue, JSONClass dataValue, string typeValue, string rewardType, uint rewardValue, int time, bool daily, int order) : base(idValue, categoryValue, dataValue, typeValue, rewardType, rewardValue, time, order)
	{
		// "power" is checked before "mod", so JSON with both becomes a power goal; with neither,
		// the goal is met once one titan of the class is assembled.
		titanClass = Utils.GetClassByString(dataValue["class"].Value);
		if (dataValue.ContainsKey("power"))
		{
			specifcType = GoalTypes.TITAN_REACH_POWER;
			power = dataValue["power"].AsInt;
		}
		else if (dataValue.ContainsKey("mod"))
		{
			specifcType = GoalTypes.TITAN_COMBO_MODIFICATION;
			modification = dataValue["mod"].Value;
		}
		else
		{
			specifcType = GoalTypes.TITAN_CREATE;
		}
	}

	public override string GetProgressText()
	{
		switch (specifcType)
		{
			case GoalTypes.TITAN_CREATE:
				return string.Format("{0}/{1}", PlayerManager.Instance.player.goals.goalsData.GetNumTitansAssembled(titanClass), 1);
			case GoalTypes.TITAN_REACH_POWER:
				return string.Format("{0}/{1}", PlayerManager.Instance.player.goals.goalsData.GetTitanMaxPower(titanClass), power);
			case GoalTypes.TITAN_COMBO_MODIFICATION:
				// Combo progress is binary: 1/1 once any qualifying titan exists, otherwise 0/1.
				return string.Format("{0}/{1}", HasComboTitan() ? 1 : 0, 1);
		}
		return base.GetProgressText();
	}

	public override bool readyToClaim() 
	{
		switch (specifcType)
		{
			case GoalTypes.TITAN_CREATE:
				return PlayerManager.Instance.player.goals.goalsData.GetNumTitansAssembled(titanClass) >= 1;
			case GoalTypes.TITAN_REACH_POWER:
				return PlayerManager.Instance.player.goals.goalsData.GetTitanMaxPower(titanClass) >= power;
			case GoalTypes.TITAN_COMBO_MODIFICATION:
				return HasComboTitan();
		}
		return false;
	}

	// an assembled titan of the class whose four pieces all have the goal's modification
	bool HasComboTitan()
	{
		// Matches a collected hero titan of the class whose body piece's modification name,
		// lowercased, equals modification, so a "mod" value containing uppercase letters never
		// matches; it returns on the first match.
		foreach (Titan t in PlayerManager.Instance.player.titans.Values)
		{
			if (t.titanClass == titanClass && t.collected && t.IsHero() && t.body.titanPart.partModification.ToString().ToLower() == modification)
			{
				return true;
			}
		}
		return false;
	}
}

public class GoalWinPVP : Goal
{
	public string titanClass;
	public int rank;
	public string type;
	public int number;

	public GoalWinPVP(int idValue, GoalCategory categoryValue, JSONClass dataValue, string typeValue, string rewardType, uint rewardValue, int time, bool daily, int order) : base(idValue, categoryValue, dataValue, typeValue, rewardType, rewardValue, time, order)
	{
		// An empty JSON object means one win, and an "amount" key sets the target. With neither,
		// number stays 0, so any non-negative pvpWin counts as ready.
		if (dataValue.ToString() == "{}")
		{
			specifcType = GoalTypes.WIN_PVP;
			number = 1;
		}
		else if (dataValue.ContainsKey("amount"))
		{
			number = dataValue["amount"].AsInt;
			specifcType = GoalTypes.WIN_PVP;
		}
	}

	public override string GetProgressText()
	{
		// Progress is the daily win counter, so it restarts whenever CheckDeleteProgressDaily
		// resets dailyData.
		return string.Format("{0}/{1}", PlayerManager.Instance.player.goals.dailyData.pvpWin, number);
	}

	public override bool readyToClaim()
	{
		return PlayerManager.Instance.player.goals.dailyData.pvpWin >= number;
	}

}

#endregion

public class GoalsManager : MonoBehaviour, IOnSceneLoadedObserver {
	public PopupAllGoalsControl popupAllGoals;

	/// <summary>
	/// Awake sets this to the latest instance; OnDestroy clears it only while it still points here,
	/// so a newer manager is not wiped.
	/// </summary>
	public static GoalsManager instance;

	public GameObject blocker;

	public const int GOAL_FINISHED_VALUE = -777;
	public const int GOAL_READY_TO_CLAIM_VALUE = -555;
	public const int GOAL_TITANS_LAST_GOAL_VALUE = -444;
	/// <summary>
	/// Static, so it persists across scene loads for the life of the process; the first-time
	/// callback path runs only on the first main menu load outside the tutorial.
	/// </summary>
	private static bool _MAIN_MENU_LOADED = false;

		public bool dontActivateMissionButton = false;

    private void OnDestroy()
    {
		popupAllGoals = null;
        blocker = null;
        if (instance == this)
        {
            instance = null;
        }
    }

    void Awake()
	{
		instance = this;
		// Registration makes OnLevelWasLoadedEx run on scene loads.
		OnSceneLoadedManager.Subscribe(this);
	}

	public void OnLevelWasLoadedEx(string loadedLevelName)
	{
		// During the tutorial the badge is hidden on the main menu and nothing else runs,
		// including setting _MAIN_MENU_LOADED, so the first-load path waits for a main menu load
		// after the tutorial.
		if (TutorialManager.instance.active)
		{
			if (loadedLevelName == "MainMenuSceneAndroid" && GotoGoalPopupButtonControl.instance != null )
			{
				GotoGoalPopupButtonControl.instance.notificationObj.SetActive(false);
			}
			return;
		}
		if (loadedLevelName == "MainMenuSceneAndroid" || loadedLevelName == "RadarScene")
		{
			UpdateNotifications();
		}
		if (loadedLevelName == "MainMenuSceneAndroid")
		{
			if (!_MAIN_MENU_LOADED && PopupManager.Instance.IsUnlockedPopupActive == false)
			{
				// Invoke calls by method name after 0.2 seconds, so renaming either target method
				// stops the call without a compile error.
				Invoke("AssignCallbackToLoadingController", 0.2f);
			}
			else
			{
				Invoke("AssignCallbackToLoadingControllerNoFirstTime", 0.2f);
			}
			
			_MAIN_MENU_LOADED = true;
		}

	}

	private void AssignCallbackToLoadingControllerNoFirstTime()
	{
		// Replaces any callback already set on the loading panel.
		UILoadingPanelControl.instance.callbackWhenHide = new UILoadingPanelControl.CallBack(CallWhenFinishedLoadingNoFirstTime);
	}

	private void AssignCallbackToLoadingController()
	{
		if (UILoadingPanelControl.instance != null)
		{
			UILoadingPanelControl.instance.callbackWhenHide = new UILoadingPanelControl.CallBack(CallWhenFinishedLoading);
		}
	}

	private void CallWhenFinishedLoadingNoFirstTime()
	{
	}

	private void CallWhenFinishedLoading()
	{
		InitNextGoalsPopup();
	}

		public void InitNextGoalsPopup()
		{
			if (PopupManager.Instance.IsUnlockedPopupActive)
			{
				return;
			}
			
			if (MegaManager.Instance.currentPlayerBuilding != null)
			{
				return;
			}
		}

	public void ShowGoals()
	{
		// ShowGoals initializes the popup before activating it; GoToGoalsPressed activates it
		// first, then initializes.
		popupAllGoals.Init();
		popupAllGoals.gameObject.SetActive(true);
	}


	public void Init()
	{
		UpdateNotifications();
	}

	public void GoToGoalsPressed()
	{
		popupAllGoals.gameObject.SetActive(true);
		popupAllGoals.Init();
	}

	public void UpdateNotifications()
	{
		// Returns quietly when no goal button exists in the current scene.
		if (GotoGoalPopupButtonControl.instance == null)
		{
			return;
		}
		// All four categories are counted: 2 ready, unclaimed BATTLE goals and 1 DAILY goal give a
		// badge of 3.
		int numberOfReadyToClaimGoals = GetNumberOfReadyToClaimGoals(new GoalCategory[]{GoalCategory.BATTLE, GoalCategory.UPGRADE, GoalCategory.TITANS, GoalCategory.DAILY});
		if (numberOfReadyToClaimGoals > 0)
		{
			// With goals ready, the badge stays hidden while the tutorial is active, but its text
			// is still updated.
			GotoGoalPopupButtonControl.instance.notificationObj.SetActive(!TutorialManager.instance.active);
			if (int.Parse(GotoGoalPopupButtonControl.instance.notificationText.text) < numberOfReadyToClaimGoals)
			{
			}
			GotoGoalPopupButtonControl.instance.notificationText.text = numberOfReadyToClaimGoals.ToString();
		}
		else
		{
			GotoGoalPopupButtonControl.instance.notificationObj.SetActive(false);
		}
	}

	public int GetNumberOfReadyToClaimGoals(params GoalCategory[] cats)
	{
		int num = 0;
		foreach (GoalCategory cat in cats)
		{
			foreach (KeyValuePair<int, Goal> g in GameDataManager.Instance.goals[cat])
			{ // todas las metas de todas las categorias
				if (g.Value.readyToClaim() && !PlayerManager.Instance.player.goals.claimed[cat].Contains(g.Value.id))
				{
					num++;
				}
			}
		}
		return num;
	}

	public void RefreshGoals()
	{
		// Resets stale daily progress first, so the recount and the save use current-interval
		// data.
		CheckDeleteProgressDaily();
		UpdateNotifications();
		PlayerManager.Instance.player.SaveData();
	}

	public void AddClaimedGoal(Goal g, bool saveData = false)
	{
		// Adding the id before UpdateNotifications keeps the just-claimed goal out of the new
		// count; popupAllGoals must be assigned. Data is saved only when saveData is true, which
		// Claim passes.
		PlayerManager.Instance.player.goals.claimed[g.category].Add(g.id);

		UpdateNotifications();
		popupAllGoals.UpdateNotifications();
		if (saveData)
		{
			PlayerManager.Instance.player.SaveData();
		}
	}

	public void CheckDeleteProgressDaily()
	{
		double current = Utils.GetTimestampDouble();
		int now = Utils.GetTimestamp();
		// Splits the day into numIntervals windows of 86400 / numIntervals seconds, aligned to
		// multiples of that length from timestamp 0; integer division truncates, and a
		// numIntervals of 0 throws DivideByZeroException.
		int timeBetweenProgressDailyReset = 86400 / GameDataManager.Instance.goalsConst.numIntervals;
		double tsLast = (double)PlayerManager.Instance.player.goals.goalsLastDeletedTs / timeBetweenProgressDailyReset;
		// Floors each timestamp to the start of its window. With numIntervals 2 (43200 seconds), a
		// last reset of 100000 floors to 86400 and a current time of 130000 floors to 129600; they
		// differ, so daily progress resets.
		int normalizedTsLast = (int)(Math.Floor(tsLast)) * timeBetweenProgressDailyReset;
		double tsCurrent = current / timeBetweenProgressDailyReset;
		int normalizedTsCurrent = (int)(Math.Floor(tsCurrent)) * timeBetweenProgressDailyReset;
		int normalizedTsOfReset = normalizedTsCurrent + timeBetweenProgressDailyReset;
		// Any mismatch between the two windows, earlier or later, triggers the reset.
		if(normalizedTsLast != normalizedTsCurrent)
		{ 
			// Daily counters and DAILY claims are cleared together so daily goals can be claimed
			// again; the stored timestamp is the current time, which floors to the current window
			// on the next check.
			PlayerManager.Instance.player.goals.dailyData.Reset();
			PlayerManager.Instance.player.goals.claimed[GoalCategory.DAILY].Clear();
			PlayerManager.Instance.player.goals.goalsLastDeletedTs = now;
			PlayerManager.Instance.player.SaveData();
			Debug.Log(string.Format("Deleting because {0} is different than {1}", normalizedTsLast, normalizedTsCurrent));
		}
	}
}
