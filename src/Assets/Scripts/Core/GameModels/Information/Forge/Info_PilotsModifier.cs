/*
 * Reads four float factors from a JSON object. Each factor links a pilot stat (strength, defense,
 * agility, tactic) to a combat value such as damage or armor.
 */
using SimpleJSON;
using UnityEngine;

public class PilotModifierData
{
    public float strength2dmg;
    public float defense2armor;
    public float agility2speed;
    public float tactic2res;

    public PilotModifierData(JSONClass obj)
    {
        strength2dmg = obj["strength2dmg"].AsFloat;
        defense2armor = obj["defense2armor"].AsFloat;
        agility2speed = obj["agility2speed"].AsFloat;
        tactic2res = obj["tactic2res"].AsFloat;
    }
}
