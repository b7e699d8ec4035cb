/*
 * Holds a titan's combat stats, read from a JSON object with short keys ("speed", "dmg_range",
 * "resb", "rese" and so on) or copied with Clone.
 */
using UnityEngine;
using SimpleJSON;

public class TitanStats {

    public uint rangeDamage;
    public uint meleeDamage;
    public uint armor;
    public uint movementSpeed;
    public float energyResistance;
    public float balisticResistance;

    public TitanStats()
    {

    }

    public TitanStats(JSONClass obj)
    {
        armor = obj["armor"].AsUInt;
        movementSpeed = obj["speed"].AsUInt;
        rangeDamage = obj["dmg_range"].AsUInt;
        meleeDamage = obj["dmg_melee"].AsUInt;
        balisticResistance = obj["resb"].AsFloat;
        energyResistance = obj["rese"].AsFloat;
    }

    /// <summary>
    /// Copies every field into a new instance; all fields are value types, so later changes to
    /// either object do not affect the other.
    /// </summary>
    public TitanStats Clone()
    {
        TitanStats newStats = new TitanStats();
        newStats.rangeDamage = rangeDamage;
        newStats.meleeDamage = meleeDamage;
        newStats.armor = armor;
        newStats.movementSpeed = movementSpeed;
        newStats.energyResistance = energyResistance;
        newStats.balisticResistance = balisticResistance;
        return newStats;
    }
}
