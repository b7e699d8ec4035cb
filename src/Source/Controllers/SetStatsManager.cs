/*
 * Scene singleton. Each defense gets a level picked by the editor or battle mode: above 0 its
 * stats scale with that level, and at 0 (PvE) they come from the defense's getters for the
 * battle's level and type. Titans copy their pilot-adjusted stats and class ranges, and their arms
 * are split into shooting and striking. A Pilot with the pilot's known skills is then set on the
 * titan's TitansPilotComponent.
 */
using System.Collections.Generic;
using UnityEngine;

// Gives the objects on the grid their battle stats: turrets from the defense data at the level of whoever owns the map, titans from their parts and pilot.
public class SetStatsManager : MonoBehaviour
{
	public static SetStatsManager instance;
	/// <summary>
	/// When true, every skill GameDataManager knows is written at level 1 into the pilot's own
	/// skills dictionary before the Pilot is built.
	/// </summary>
	public static bool ADD_ALL_SKILLS;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this) instance = null;
	}

	public void initSetStatsToAllObjects()
	{
		foreach (GameObject g in ObjectCreationManager.ALL_OBJECTS_ON_GRID)
		{
			ObjectID id = g.GetComponent<ObjectID>();
			// Objects without an ObjectID are skipped, and a null titanClass marks a defense.
			if (id != null && id.titanClass == null) SetStatstoThisDefense(id.myID, g, true);
		}
	}

	public void SetStatstoThisDefense(int id, GameObject obj, bool initial)
	{
		string n = DefenseEditorManager.getDefenseNameBasedOnID(id);
		StatsControl sc = obj.GetComponent<StatsControl>();
		GameDataManager m = GameDataManager.Instance;
		GridControl g = GridControl.instance;
		SimpleJSON.JSONClass a = MegaManagerAllianceDefense.allianceInfo;
		// In the alliance editor the level is the larger of the info's level and its alliance's
		// level, so 2 and 5 give 5.
		int lvl = g.isAllianceEditor ? Mathf.Max(a["level"].AsInt, a["alliance"]["level"].AsInt)
			: g.isDefenseEditor ? PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.DEFENSE).currentLevel
			: MegaManagerBattle.instance.isPvP ? GlobalVariables.PvP.LEVEL : 0;
		// the door holds out with the armor of the base's defense level (a PvE map's own)
		if (id == 7 && sc != null)
			sc.armor = g.isAllianceEditor ? m.allianceData.defenseBuildingData[lvl].doorArmor : lvl > 0 ? m.defenseBuildingData[lvl].doorArmor
				: m.levelGeneratorData[GlobalVariables.Map.PVE_MODE][MegaManagerBattle.LEVEL_TYPE].doorArmor;
		// A door with its own defensesStats entry gets its armor replaced below.
		if (sc == null || !m.defensesStats.ContainsKey(n)) return;
		DefenseStats d = m.defensesStats[n];
		System.Func<float, float, float, float> v = (a, b, c) => Utils.GetValue(lvl, d.max_level, a, b, c);
		sc.armor = lvl > 0 ? v(d.armor_min, d.armor_max, d.armor_last) : d.GetArmor(MegaManagerBattle.LEVEL, MegaManagerBattle.LEVEL_TYPE);
		sc.energyDPS = lvl > 0 ? v(d.energyDPS_min, d.energyDPS_max, d.energyDPS_last) : d.GetDPS(MegaManagerBattle.LEVEL, MegaManagerBattle.LEVEL_TYPE);
		sc.bonus = lvl > 0 ? v(d.bonus_min, d.bonus_max, d.bonus_last) : d.GetBonus(MegaManagerBattle.LEVEL, MegaManagerBattle.LEVEL_TYPE);
		// A value of -1 stands for no melee damage, as it does for titans below.
		sc.explosionDPS = -1;
		sc.shield = d.shield;
		sc.energyRange = d.energyRange;
		sc.cadency = d.cadency;
		sc.canAttackThroughObstacles = d.canAttackThroughObstacles;
		sc.canAttackWithAirBomb = d.canAttackWithAirBomb;
		sc.areaDamageOfAirBomb = d.areaDamageOfAirBomb;
	}

	// which arm shoots and which strikes
	public void prepareArmsForTitan(GameObject obj, Titan t)
	{
		BattleComponent b = obj.GetComponent<BattleComponent>();
		// With no arm parts, rangeDamage 10 and meleeDamage 5, the left arm shoots and the right
		// arm strikes.
		bool l = t.arm_left == null ? t.stats.rangeDamage > 0 : t.arm_left.titanPart.attackType == AttackType.RANGED;
		bool r = t.arm_right == null ? t.stats.meleeDamage == 0 : t.arm_right.titanPart.attackType == AttackType.RANGED;
		b.attackWithLeftRange = l;
		b.attackWithLeftMelee = !l;
		b.attackWithRightRange = r;
		b.attackWithRightMelee = !r;
	}

	public void setStatsToThisTitan(StatsControl sc, Titan t, bool withPilot = false, PlayerPilot pilot = null)
	{
		TitanStats s = t.withPilotStats;
		StatsByClass c = t.baseStatsByClass;
		sc.armor = s.armor;
		// Damage of zero or less becomes -1, so rangeDamage 0 gives energyDPS -1.
		sc.energyDPS = s.rangeDamage > 0 ? s.rangeDamage : -1;
		sc.explosionDPS = s.meleeDamage > 0 ? s.meleeDamage : -1;
		sc.energyRange = c.distance;
		sc.explosionRange = c.melee_distance;
		sc.cadency = c.cadency;
		sc.meleeCadency = c.melee_cadency;
		sc.movementSpeed = s.movementSpeed;
		sc.energyResistance = s.energyResistance;
		sc.balisticResistance = s.balisticResistance;
		pilot = pilot ?? t.pilot; // an attacker is flown by its own pilot
		// Without a pilot only the stats are set, and the pilot name and component keep their old
		// values.
		if (pilot == null) return;
		sc.pilotName = pilot.name;
		if (ADD_ALL_SKILLS && pilot.skills != null)
			foreach (string k in GameDataManager.Instance.skills.Keys) pilot.skills[k] = 1;
		// the titan's pilot flies it with his skills at their levels
		Pilot p = new Pilot { name = pilot.name };
		// Skills that GameDataManager doesn't know are left out.
		if (pilot.skills != null)
			foreach (KeyValuePair<string, int> k in pilot.skills)
				if (GameDataManager.Instance.skills.ContainsKey(k.Key)) p.skills.Add(SkillsManager.GetTheSkill(k.Key, k.Value));
		// The StatsControl's object must also carry a TitansPilotComponent.
		sc.GetComponent<TitansPilotComponent>().myPilot = p;
	}
}
