/*
 * Builds the PvE start request once in the constructor: the level, stats for the chosen titans,
 * their numeric uids and the timestamp. ToJSON returns that prebuilt object.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

public class PVEStartCommand : Command
{
    private JSONClass _json;

    public PVEStartCommand(int pveLevel, List<Titan> titansList)
    {
        this.id = "pve_start";
        this.ts = Utils.GetTimestamp();
        this._json = new JSONClass();
        JSONArray array = new JSONArray();
        foreach (Titan titan in titansList)
        {
            // Each uid must be a numeric string. The order follows titansList as given, without
            // sorting.
            array.Add(new JSONData(int.Parse(titan.uid)));
        }
        this._json["cmd"] = new JSONData(this.id);
        this._json["pve"] = new JSONData(pveLevel);
        this._json["stats"] = Utils.Titans.GetTitansStats(titansList);
        this._json["titans"] = array;
        this._json["ts"] = new JSONData(this.ts);
    }

    public override JSONClass ToJSON()
    {
        return this._json;
    }
}
