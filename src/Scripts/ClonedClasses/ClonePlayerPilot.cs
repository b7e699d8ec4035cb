/*
 * Models a pilot owned by the player or by an enemy: its experience, level, medals, skills and
 * assigned titan, along with JSON loading and saving and derived combat stats. Setting xp
 * recomputes level through pilotData, so every constructor assigns pilotData before xp. The titan
 * property looks a titan up in several sources and stores only its uid. CreateJSONData depends on
 * the static usedTitans list, which EmptyUsedTitans must create before each save pass. Skill
 * unlocks read the pilot's skill list from GameDataManager and record new names in
 * justUnlockedSkills.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

using SimpleJSON;

public class PlayerPilot
{
    public EnemyPlayer enemyPlayer;
    /// <summary>
    /// Backing field for xp. Clone writes it directly, so the level is copied rather than
    /// recomputed.
    /// </summary>
    int _xp;
    public int xp
    {
        get { return _xp; }
        set
        {
            _xp = value;
            // Keeps level in step with xp through pilotData.GetLevelByXP. This throws if pilotData
            // is still null.
            SetLevelByXP();
        }
    }

    public int level;
    public List<string> justUnlockedSkills = new List<string>();

    public string name;
    public PilotData pilotData;
    public int medals;
    public string titanId;

    public Titan bossTitan;

    /// <summary>
    /// Resolution order is bossTitan, then titanId in the enemy's titans, then titanId in the
    /// player's titans, then pilotData.titanId in the player's titans. If none of these match, it
    /// returns null.
    /// </summary>
    public Titan titan
    {
        get
        {
            if(bossTitan != null)
            {
                return bossTitan;
            }
            bool auxNotNull = !String.IsNullOrEmpty(titanId);
            if(auxNotNull && enemyPlayer != null && enemyPlayer.titans.ContainsKey(titanId))
            {
                return enemyPlayer.titans[titanId];
            }
            ObmelorDictionary<string, Titan> titans = PlayerManager.Instance.player.titans;
            if (auxNotNull && titans.ContainsKey(titanId))
            {
                return titans[titanId];
            }
            else if (titans.ContainsKey(pilotData.titanId.ToString()))
            {
                return titans[pilotData.titanId.ToString()];
            }
            else return null;
        }
        // Only the uid is kept. A titan assigned here can be returned later only if one of the
        // getter's dictionaries holds that uid.
        set { 
            if (value == null)
            {
                titanId = null;
            }
            else
            {
                titanId = value.uid;
            }
        }
    }

    public ObmelorDictionary<string, int> skills;

    public PlayerPilot Clone()
    {
        // The clone gets the resolved titan's uid but no bossTitan or enemyPlayer, so its getter
        // looks that uid up in the player's titans.
        PlayerPilot clonedPilot = new PlayerPilot()
        {
            _xp = xp,
            titan = titan,
            level = level,
            name = name,
            pilotData = pilotData,
            skills = skills,
            justUnlockedSkills = justUnlockedSkills,
            medals = medals
        };

        return clonedPilot;
    }

    /// <summary>
    /// Copies the pairs into a list, sorts them with CompareSkillsOrder, and refills a fresh
    /// dictionary in that order.
    /// </summary>
    public void SortSkills()
    {
        List<KeyValuePair<string, int>> list = new List<KeyValuePair<string, int>>();
        foreach (KeyValuePair<string, int> pair in skills)
        {
            list.Add(new KeyValuePair<string, int>(pair.Key, pair.Value));
        }

        list.Sort(PilotData.CompareSkillsOrder);

        skills = new ObmelorDictionary<string, int>();
        foreach (KeyValuePair<string, int> pair in list)
        {
            skills.Add(pair.Key, pair.Value);
        }
    }

    /// <summary>
    /// Writes xp, medals, the titan uid and each skill level. EmptyUsedTitans must have run first
    /// whenever titan is non-null.
    /// </summary>
    public JSONClass CreateJSONData()
    {
        JSONClass obj = new JSONClass();

        obj["xp"] = new JSONData(xp);
        obj["medals"] = new JSONData(medals);
        // If two pilots resolve to the same titan in one save pass, the first writes its uid and
        // the second writes null.
        if (titan != null && usedTitans.Contains(titan))
        {
            obj["titan"] = null;
        }
        else if (titan != null)
        {
            obj["titan"] = titan.uid;
            usedTitans.Add(titan);
        }
        else
        {
            obj["titan"] = null;
        }

        JSONClass skillsObj = new JSONClass();
        foreach (KeyValuePair<string, int> pair in skills)
        {
            skillsObj[pair.Key] = new JSONData( pair.Value);
        }
        obj["skills"] = skillsObj;

        return obj;
    }

    public void LevelUpSkill(string skillName)
    {
        skills[skillName]++;
    }

    /// <summary>
    /// Adds at most one missing skill per call, at level 1. It returns that skill's name, or an
    /// empty string when the pilot already has every skill allowed at the current level.
    /// </summary>
    public string CheckSkillsToLevelUp()
    {
        Titan titanAux = titan;
        // Coger el nivel de las skills para el piloto "pilot" y nivel "level"
        List<string> skillsAux = GameDataManager.Instance.GetSkillsForPilot(name, level);
        for (int i = 0; i < skillsAux.Count; i++)
        {
            // Si el piloto no tiene la skill
            if (!skills.ContainsKey(skillsAux[i]))
            {
                skills.Add(skillsAux[i], 1);
                justUnlockedSkills.Add(skillsAux[i]);
                // Reads titanClass from the resolved titan, so the titan must resolve to non-null
                // whenever a skill is added here.
                PlayerManager.Instance.player.goals.SkillUnlocked(titanAux.titanClass);
                GoalsManager.instance.RefreshGoals();
                GlobalVariables.UNLOCKED_SKILL = skillsAux[i];
                return skillsAux[i];
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Passes level 99 to fetch the whole skill list and adds each missing skill at level 1. Unlike
    /// CheckSkillsToLevelUp, it does not notify goals or set UNLOCKED_SKILL.
    /// </summary>
    public void UnlockAllSkills()
    {
        // Coger el nivel de las skills para el piloto "pilot" y nivel "level"
        List<string> skillsAux = GameDataManager.Instance.GetSkillsForPilot(name, 99);
        for (int i = 0; i < skillsAux.Count; i++)
        {
            // Si el piloto no tiene la skill
            if (!skills.ContainsKey(skillsAux[i]))
            {
                skills.Add(skillsAux[i], 1);
                justUnlockedSkills.Add(skillsAux[i]);
            }
        }
    }

    /// <summary>
    /// Only changes skills the pilot already has. Missing skills are not added.
    /// </summary>
    public void AllSkillsToLevel(int l = 99)
    {
        // Coger el nivel de las skills para el piloto "pilot" y nivel "level"
        List<string> skillsAux = GameDataManager.Instance.GetSkillsForPilot(name, 99);
        for (int i = 0; i < skillsAux.Count; i++)
        {
            // Si el piloto no tiene la skill
            if (skills.ContainsKey(skillsAux[i]))
            {
                skills[skillsAux[i]] = l;
            }
        }
    }

    public static List<Titan> usedTitans;

    public static void EmptyUsedTitans()
    {
        usedTitans = new List<Titan>();
    }

    /// <summary>
    /// The constructor sets level to 1, but the xp assignment that follows recomputes it from
    /// GetLevelByXP(1). The starting skills come from the entry under key 1 in pilotData.skills.
    /// </summary>
    public PlayerPilot(PilotData aPilotData)
    {
        pilotData = aPilotData;
        name = pilotData.name;
        level = 1;
        xp = 1;
        // Assigning null through the setter clears titanId.
        titan = null;
        medals = 0;
        skills = new ObmelorDictionary<string, int>();
        List<string> initialSkills = pilotData.skills[1];
        foreach (string skill in initialSkills)
        {
            skills[skill] = 1;
        }
    }

    public PlayerPilot()
    {
    }

    /// <summary>
    /// Restores a player pilot from saved JSON. The titan is looked up only in the player's titans.
    /// </summary>
    public PlayerPilot(string aName, JSONClass obj)
    {
        name = aName;

        if (GameDataManager.Instance.pilots.ContainsKey(name))
        {
            pilotData = GameDataManager.Instance.pilots[name];
        }
        else
        {
            Debug.LogError("Pilot '" + name + "' is missing!");
        }

        // The uid must already exist in the player's titans, so those titans have to be loaded
        // before their pilots.
        if (obj.ContainsKey("titan") && obj["titan"].Value != null)
        {
            if (PlayerManager.Instance.player.titans.ContainsKey(obj["titan"].Value))
            {
                titan = PlayerManager.Instance.player.titans[obj["titan"].Value];
            }
            else
            {
                Debug.LogError("Titan '" + obj["titan"].Value + "' is missing!");
            }
        }
        xp = obj["xp"].AsInt;
        // Saved medals are capped at maxMedals. For example, 7 saved with a cap of 5 gives 5.
        medals = Mathf.Min( obj["medals"].AsInt, GameDataManager.Instance.maxMedals);
        skills = new ObmelorDictionary<string, int>();
        // Level comes from the xp loaded just above, so only skills unlocked at that level are
        // kept. Saved levels override the default of 1, and saved skills outside this list are
        // dropped.
        foreach (string skill in pilotData.GetSkillsForPilot(name, level))
        {
            if (obj["skills"].AsObject.ContainsKey(skill))
            {
                skills.Add(skill, obj["skills"].AsObject[skill].AsInt);
            }
            else
            {
                skills.Add(skill, 1);
            }
        }
    
    }

    /// <summary>
    /// Restores an enemy pilot. The titan is looked up in enemyPlayer.titans, the titans parameter
    /// is not read, and medals are not capped.
    /// </summary>
    public PlayerPilot(string aName, JSONClass obj, HangarBuilding asm, ObmelorDictionary<string, Titan> titans, EnemyPlayer enemyPlayerObj)
    {
        name = aName;
        enemyPlayer = enemyPlayerObj;

        if (GameDataManager.Instance.pilots.ContainsKey(name))
        {
            pilotData = GameDataManager.Instance.pilots[name];
        }
        else { Debug.Log("No se ha encontrado el piloto " + name); }
        if (obj.ContainsKey("titan") && obj["titan"].Value != null)
        {
            if (enemyPlayer.titans.ContainsKey(obj["titan"].Value))
            {
                titan = enemyPlayer.titans[obj["titan"].Value];
            }
            else{ Debug.Log("No se ha encontrado el titan " + obj["titan"].Value); }
        }
        xp = obj["xp"].AsInt;
        medals = obj["medals"].AsInt;
        skills = new ObmelorDictionary<string, int>();
        foreach (string skill in pilotData.GetSkillsForPilot(name, level))
        {
            if (obj["skills"].AsObject.ContainsKey(skill))
            {
                skills.Add(skill, obj["skills"].AsObject[skill].AsInt);
            }
            else
            {
                skills.Add(skill, 1);
            }
        }
    }

    /// <summary>
    /// Looks up the maximum level in maxLevelPerMedal by the medal count the player record holds
    /// for this pilot's name, returning 0 when there is no entry.
    /// </summary>
    public int GetMaxLevel()
    {
        // This local shadows the medals field, so the pilot's own medals value is not used here.
        int medals = PlayerManager.Instance.player.GetPilotMedals(name);
        if (GameDataManager.Instance.maxLevelPerMedal.ContainsKey(medals))
        {
            return GameDataManager.Instance.maxLevelPerMedal[medals];
        }
        return 0;
    }

    public void SetLevelByXP()
    {
        level = pilotData.GetLevelByXP(xp);
    }

    public int GetDamageStat(Titan overrideTitan=null)
    {
        // The result is truncated to an integer after scaling by strength2dmg. For example, 22 ×
        // 1.5 gives 33.
        int val = Mathf.FloorToInt(GetStat(pilotData.statAttack, pilotData.statAttackLevelUp, pilotData.statAttackUpgrade, overrideTitan) * GameDataManager.Instance.pilotModifierData.strength2dmg);
        return val;
    }

    public int GetArmorStat(Titan overrideTitan = null)
    {
        return Mathf.FloorToInt(GetStat(pilotData.statDefense, pilotData.statDefenseLevelUp, pilotData.statDefenseUpgrade, overrideTitan) * GameDataManager.Instance.pilotModifierData.defense2armor);
    }

    public int GetSpeedStat(Titan overrideTitan = null)
    {
        float a = GetStat(pilotData.statAgility, pilotData.statAgilityLevelUp, pilotData.statAgilityUpgrade, overrideTitan);
        float b = GameDataManager.Instance.pilotModifierData.agility2speed;

        int ret = Mathf.FloorToInt(a * b);
        return ret;
    }

    public int GetResistance(Titan overrideTitan = null)
    {
        return Mathf.FloorToInt(GetStat(pilotData.statTactic, pilotData.statTacticLevelUp, pilotData.statTacticUpgrade, overrideTitan) * GameDataManager.Instance.pilotModifierData.tactic2res);
    }

    /// <summary>
    /// Computes base + (levelUp + medals × upgrade) × (level + 2 × medals − 1). At level 1 with no
    /// medals this is just the base value.
    /// </summary>
    float GetStat(float baseStat, float statLevelUp, float statUpgrade, Titan overrideTitan = null)
    {
        float baseVal = baseStat;
        float statsLevelUp = statLevelUp;
        float statUp = statUpgrade;
        float medal = (float)this.medals;
        float bonusMedalStat = (float)(this.level + (this.medals * 2));
        float titanBonus = 1f; //Obsoleta

        
        // Example: base 10, levelUp 2, upgrade 1, level 3 and medals 1 give 10 + (2 + 1) × (3 + 2
        // − 1) = 22. titanBonus is fixed at 1, so it has no effect.
        return (baseVal + (statsLevelUp + (medal * statUp)) * (bonusMedalStat - 1f)) * titanBonus;
    }
}
