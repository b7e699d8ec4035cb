/*
 * Builds the end-of-event request once in the constructor, and ToJSON returns it. Only the first
 * titan in the list is reported, as stats and rounded armor keyed by its uid. The request also
 * carries the event id, the remaining time rounded to a whole number, turret counts sorted by key,
 * and the win flag.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

public class PveEventEndCommand : Command
{
    private JSONClass _json;

    public PveEventEndCommand(int eventId, List<GameObject> titans, ObmelorDictionary<string, int> turrets, bool win, float remainingTime)
    {
        this.id = "pve_event_end";
        this.ts = Utils.GetTimestamp();
        JSONClass class2 = new JSONClass();
        JSONClass class3 = new JSONClass();
        // An empty list gives empty stats and titan objects. titans itself must not be null, and
        // its first entry must have a titanClass.
        if (titans.Count > 0)
        {
            GameObject obj2 = titans[0];
            Titan titanClass = obj2.GetComponent<ObjectID>().titanClass;
            class2[titanClass.uid] = titanClass.GetStatsJson();
            class3[titanClass.uid] = new JSONData(Mathf.RoundToInt(obj2.GetComponent<StatsControl>().getCurrentArmor()));
        }
        this._json = new JSONClass();
        this._json["cmd"] = this.id;
        this._json["id"] = new JSONData(eventId);
        this._json["stats"] = class2;
        // Mathf.RoundToInt rounds halves to even, so 2.5 gives 2 and 3.5 gives 4.
        this._json["time"] = new JSONData(Mathf.RoundToInt(remainingTime));
        this._json["titan"] = class3;
        this._json["ts"] = new JSONData(this.ts);
        this._json["turrets"] = this.GetTurretsJson(turrets);
        this._json["win"] = new JSONData(win);
    }

    /// <summary>
    /// Keys are sorted with the default string comparer before insertion. A null map leaves the
    /// list empty and yields an empty object.
    /// </summary>
    private JSONClass GetTurretsJson(ObmelorDictionary<string, int> turrets)
    {
        List<string> list = new List<string>();
        if (turrets != null)
        {
            foreach (string str in turrets.Keys)
            {
                list.Add(str);
            }
        }
        list.Sort();
        JSONClass class2 = new JSONClass();
        foreach (string str2 in list)
        {
            int num = turrets[str2];
            class2.Add(str2, new JSONData(num));
        }
        return class2;
    }

    public override JSONClass ToJSON()
    {
        return this._json;
    }
}
