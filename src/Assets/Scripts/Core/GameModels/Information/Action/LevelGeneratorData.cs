/*
 * Describes one generated level, covering permissions, layout, titan limits, multipliers, rewards
 * and the boss id, plus small records for unlocks and min/max ranges. GetArtifacts finds the
 * level's PVE artifact data in GameDataManager by levelId. It then returns one artifact list per
 * rarity.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class UnlockData
{
    public string Feature;
    public string Section;

    public UnlockData(string feature, string section)
    {
        Feature = feature;
        Section = section;
    }
}

public class LevelGeneratorData
{
    public int FeaturePermission;
    public int SectionPermission;
    public int DefenseLevel;
    public int levelId;
    public bool destroyAllMode;
    public uint direction;
    public Vector3 pveMapPosition;
    public string levelCustomName;
    public string sectorName;
    public int sector;
    public int ambient;
    public int obstaclesType;
    public int[] orderType;
    public int turretsPerSlot;
    public ObmelorDictionary<string, int> turretsAmount;
    public int maxTitans;
    public List<TitanClass> allowedClasses;
    public float dpsMultiplier;
    public float armorMultiplier;
    public float doorArmor;

    public float time;
    public int titaniumReward;
    public int uraniumReward;

    public int pieces;
    public int forgeLevel;
    public int xp;
    public int playerXp;
    public int autobattleXP;
    public JSONClass artifactChances;
    public JSONClass pieceReward;
    public JSONArray piecesRewards;
    public int bossId;
    public int difficulty;
    public Dictionary<string, float> pilotsCardsChances = new Dictionary<string, float>();

    /// <summary>
    /// A level counts as a boss level only when bossId is positive. A bossId of zero or below means
    /// no boss.
    /// </summary>
    public bool isBoss { get { return bossId > 0; } }
    public ObmelorDictionary<ArtifactRarity, List<Artifact>> GetArtifacts()
    {
        // Every rarity gets a list up front, so the result has all six keys. A list stays empty
        // when the level names none of that rarity.
        ObmelorDictionary<ArtifactRarity, List<Artifact>> artifacts = new ObmelorDictionary<ArtifactRarity, List<Artifact>>();
        artifacts[ArtifactRarity.POOR] = new List<Artifact>();
        artifacts[ArtifactRarity.COMMON] = new List<Artifact>();
        artifacts[ArtifactRarity.UNCOMMON] = new List<Artifact>();
        artifacts[ArtifactRarity.RARE] = new List<Artifact>();
        artifacts[ArtifactRarity.EPIC] = new List<Artifact>();
        artifacts[ArtifactRarity.LEGENDARY] = new List<Artifact>();

        // The shared levelArtifacts table is indexed first by the PVE map mode and then by
        // levelId.
        JSONClass list = GameDataManager.Instance.levelArtifacts[GlobalVariables.Map.PVE_MODE][levelId];
        // Only the keys of reward_artifact matter. Each key that matches a rarity name, ignoring
        // case, adds exactly one Artifact of that rarity whatever its value; for example, keys
        // "Rare" and "epic" give one RARE and one EPIC. Keys that name no rarity are skipped.
        foreach(KeyValuePair<string, JSONNode> kvp in list["reward_artifact"].AsObject)
        {
            if(kvp.Key.ToLower() == ArtifactRarity.POOR.ToString().ToLower())
            {
                artifacts[ArtifactRarity.POOR].Add(new Artifact(ArtifactRarity.POOR));
            }
            else if(kvp.Key.ToLower() == ArtifactRarity.COMMON.ToString().ToLower())
            {
                artifacts[ArtifactRarity.COMMON].Add(new Artifact(ArtifactRarity.COMMON));
            }
            else if (kvp.Key.ToLower() == ArtifactRarity.UNCOMMON.ToString().ToLower())
            {
                artifacts[ArtifactRarity.UNCOMMON].Add(new Artifact(ArtifactRarity.UNCOMMON));
            }
            else if (kvp.Key.ToLower() == ArtifactRarity.RARE.ToString().ToLower())
            {
                artifacts[ArtifactRarity.RARE].Add(new Artifact(ArtifactRarity.RARE));
            }
            else if (kvp.Key.ToLower() == ArtifactRarity.EPIC.ToString().ToLower())
            {
                artifacts[ArtifactRarity.EPIC].Add(new Artifact(ArtifactRarity.EPIC));
            }
            else if (kvp.Key.ToLower() == ArtifactRarity.LEGENDARY.ToString().ToLower())
            {
                artifacts[ArtifactRarity.LEGENDARY].Add(new Artifact(ArtifactRarity.LEGENDARY));
            }
        }
        return artifacts;
    }
}

public class MinMaxValue
{
    /// <summary>
    /// The constructor stores the bounds exactly as given and does not compare them.
    /// </summary>
    public uint min;
    public uint max;
    public MinMaxValue(uint aMin, uint aMax)
    {
        min = aMin;
        max = aMax;
    }
}
