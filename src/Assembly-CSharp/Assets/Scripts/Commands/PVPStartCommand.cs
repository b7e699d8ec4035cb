/*
 * Builds the PvP start request once in the constructor: the defender id as an int, the map name,
 * stats for the chosen titans and their uids. ToJSON then returns it.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;

public class PVPStartCommand : Command
{
    private JSONClass objData;

    public PVPStartCommand(string defender, string map, List<Titan> titans)
    {
        this.id = "pvp_start";
        this.objData = new JSONClass();
        this.ts = Utils.GetTimestamp();
        this.objData["cmd"] = this.id;
        this.objData["defender"] = new JSONData(int.Parse(defender));
        this.objData["map"] = map;
        this.objData["stats"] = Utils.Titans.GetTitansStats(titans);
        this.objData["titans"] = this.GetTitansJson(titans);
        this.objData["ts"] = new JSONData(this.ts);
    }

    /// <summary>
    /// Titan uids are parsed to ints and sorted numerically, so titans given as 12 and 3 are sent
    /// as [3, 12]. Every uid must be numeric, and titans must not be null.
    /// </summary>
    private JSONArray GetTitansJson(List<Titan> titans)
    {
        List<int> list = new List<int>();
        foreach (Titan titan in titans)
        {
            list.Add(int.Parse(titan.uid));
        }
        list.Sort();
        JSONArray array = new JSONArray();
        foreach (int num in list)
        {
            array.Add(new JSONData(num));
        }
        return array;
    }

    public override JSONClass ToJSON()
    {
        return this.objData;
    }
}
