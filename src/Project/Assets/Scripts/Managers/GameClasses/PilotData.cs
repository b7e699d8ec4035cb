/*
 * Describes one pilot: its name, titan id, base stats with per-level and per-upgrade increments,
 * and a map from unlock level to skill names, all parsed from JSON. GetSkillsForPilot gathers the
 * skills unlocked at or below a level and sorts them with CompareSkillsOrder. getXP and
 * GetPiloMaxXP evaluate one quadratic XP curve in (level - 1), built from GameDataManager's
 * pilotXPValues. GetLevelByXP inverts that curve with the quadratic formula.
 */
using System;
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;

public class PilotData
{
	public string name = "";
	public int titanId;

	public float statAttack = 0;
	public float statDefense = 0;
	public float statAgility = 0;
	public float statTactic = 0;

	public float statAttackLevelUp = 0;
	public float statDefenseLevelUp = 0;
	public float statAgilityLevelUp = 0;
	public float statTacticLevelUp = 0;

	public float statAttackUpgrade = 0;
	public float statDefenseUpgrade = 0;
	public float statAgilityUpgrade = 0;
	public float statTacticUpgrade = 0;

	/// <summary>
	/// Maps an unlock level to the names of the skills that become available at that level.
	/// </summary>
	public ObmelorDictionary<int, List<string>> skills;

	public PilotData(string aName, int aTitanId, JSONClass obj)
	{
		name = aName;
		titanId = aTitanId;
		skills = new ObmelorDictionary<int, List<string>>();

		foreach(KeyValuePair<string, JSONNode> pair in obj["skills_unlock"].AsObject)
		{
			JSONArray array = pair.Value.AsArray;
			List<string> items = new List<string>();
			foreach(JSONNode pairnode in array)
			{
				items.Add(pairnode.Value);
			}

			// Each JSON key is parsed with int.Parse, so a key that is not an integer throws
			// FormatException.
			skills[int.Parse(pair.Key)] = items;
		}

		statAttack = obj["strength"].AsFloat;
		statDefense = obj["defense"].AsFloat;
		statAgility = obj["agility"].AsFloat;
		statTactic = obj["tactic"].AsFloat;

		statAttackLevelUp = obj["strength_levelup"].AsFloat;
		statDefenseLevelUp = obj["defense_levelup"].AsFloat;
		statAgilityLevelUp = obj["agility_levelup"].AsFloat;
		statTacticLevelUp = obj["tactic_levelup"].AsFloat;

		statAttackUpgrade = obj["strength_upgrade"].AsFloat;
		statDefenseUpgrade = obj["defense_upgrade"].AsFloat;
		statAgilityUpgrade = obj["agility_upgrade"].AsFloat;
		statTacticUpgrade = obj["tactic_upgrade"].AsFloat;
	}

	public int GetStat(PilotStat statType)
	{
		return 1;
	}

	public Color GetPilotLevelColor()
	{
		return Color.white;
	}



	/// <summary>
	/// Sort comparer: skills with SYNERGY_EFFECT come before all others. Within the same group,
	/// skills are ordered by ascending unlock level, which is the pair's Value. Both skill names
	/// must exist in GameDataManager.Instance.skills.
	/// </summary>
	public static int CompareSkillsOrder(KeyValuePair<string, int> a, KeyValuePair<string, int> b)
	{
		SkillsParams pA = GameDataManager.Instance.skills[a.Key];
		SkillsParams pB = GameDataManager.Instance.skills[b.Key];

		if(pA.type_effect == SkillsParams.TYPE_EFFECT.SYNERGY_EFFECT && pB.type_effect != SkillsParams.TYPE_EFFECT.SYNERGY_EFFECT)
		{
			return -1;
		}
		if(pA.type_effect != SkillsParams.TYPE_EFFECT.SYNERGY_EFFECT && pB.type_effect == SkillsParams.TYPE_EFFECT.SYNERGY_EFFECT)
		{
			return 1;
		}

		return a.Value.CompareTo(b.Value);
	}

	public List<string> GetSkillsForPilot(string pilot, int level)
	{
		List<KeyValuePair<string, int>> allSkills = new List<KeyValuePair<string, int>>();
		foreach(KeyValuePair<int, List<string>> pair in skills)
		{
			// The comparison includes skills that unlock exactly at the given level. For example,
			// with {1:[A], 5:[B]} and level 3, only A is collected.
			if(level >= pair.Key)
			{
				foreach(string s in pair.Value)
				{
					allSkills.Add(new KeyValuePair<string, int>(s, pair.Key));
				}
			}
		}

		// List.Sort is not stable, so skills in the same group with the same unlock level may come
		// out in any order.
		allSkills.Sort(CompareSkillsOrder);

		List<string> returnList = new List<string>();
		foreach(KeyValuePair<string, int> pair in allSkills)
		{
			returnList.Add(pair.Key);
		}
		return returnList;
	}

	/// <summary>
	/// Returns the level of the first entry found that lists the skill, or -1 if no entry lists it.
	/// </summary>
	public int GetLevelUnlock(string skill)
	{
		foreach(KeyValuePair<int, List<string>> pair in skills)
		{
			foreach(string s in pair.Value)
			{
				if(s == skill)
				{
					return pair.Key;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Computes xp = min + (max - min)/(Lmax - 1)·(level - 1) + (last - max)/(Lmax - 1)²·(level -
	/// 1)², and returns min for any level below 2. With min 100, max 1000, last 2000 and Lmax 11,
	/// level 6 gives 100 + 90·5 + 10·25 = 800, and level 11 gives exactly 2000.
	/// </summary>
	public int getXP(int level)
	{
		PilotXPValues vals = GameDataManager.Instance.pilotXPValues;
		if(level < 2)
			return vals.pilotXpMin;

		try
		{
			int xp = Mathf.RoundToInt(vals.pilotXpMin +
			                          (float)(vals.pilotXpMax - vals.pilotXpMin)/(vals.pilotLevelMax - 1) * (level - 1) +
			                          (vals.pilotXpLast - vals.pilotXpMax) / Mathf.Pow(vals.pilotLevelMax - 1, 2) * Mathf.Pow(level - 1, 2));
			return xp;
		}
		catch(DivideByZeroException e)
		{
			Debug.LogException(e);
			return vals.pilotXpMin;
		}
	}

	/// <summary>
	/// Solves a·n² + b·n + (min - xp) = 0 for n = level - 1 using the positive root, then rounds
	/// and adds 1. If xp is still above GetPiloMaxXP of that level, it moves up one level. With the
	/// curve above, xp 800 gives n = (-90 + 190)/20 = 5, so level 6. Xp 850 gives n ≈ 5.26, which
	/// rounds to level 6, but 850 &gt; 800, so the result is 7.
	/// </summary>
	public int GetLevelByXP(int xp)
	{
		PilotXPValues vals = GameDataManager.Instance.pilotXPValues;
		int LEVEL_MAX = vals.pilotLevelMax;
		int XP_MIN = vals.pilotXpMin;
		int XP_MAX = vals.pilotXpMax;
		int XP_LAST = vals.pilotXpLast;
		float LEVEL_MAXF = LEVEL_MAX;

		// Any xp below the curve's minimum maps to level 1.
		if(xp < XP_MIN)
			return 1;

		float a = (XP_LAST - XP_MAX) / Mathf.Pow(LEVEL_MAX - 1, 2);
		float b = (XP_MAX - XP_MIN) / (LEVEL_MAXF - 1);
		float c = XP_MIN - xp;

		float level = (-b + Mathf.Sqrt(b * b - 4 * a * c)) / (2 * a);
		int outLvl = Mathf.RoundToInt(level + 1);
		if(xp > GetPiloMaxXP(outLvl))
			outLvl += 1;
		return outLvl;
	}

	/// <summary>
	/// Evaluates the same quadratic as getXP, but without the guard for levels below 2. Level 1
	/// yields XP_MIN.
	/// </summary>
	public int GetPiloMaxXP(int level)
	{
		PilotXPValues vals = GameDataManager.Instance.pilotXPValues;
		int LEVEL_MAX = vals.pilotLevelMax;
		int XP_MIN = vals.pilotXpMin;
		int XP_MAX = vals.pilotXpMax;
		int XP_LAST = vals.pilotXpLast;
		float LEVEL_MAXF = LEVEL_MAX;

		float a = (XP_LAST - XP_MAX) / Mathf.Pow(LEVEL_MAX - 1, 2) * Mathf.Pow(level - 1, 2);
		float b = (XP_MAX - XP_MIN) / (LEVEL_MAXF - 1)               * (level - 1);
		float c = XP_MIN;

		return Mathf.RoundToInt(a + b + c);
	}
}
