/*
 * Assembles the end-of-PvE-battle request once, in the constructor, from the titan objects and a
 * turret count map, and ToJSON hands back that same object. Titans and turrets are each written in
 * sorted order, so the key order of the JSON depends on the data rather than on list or dictionary
 * order.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

public class PVEEndCommand : Command
{
    private JSONClass _json;

    public PVEEndCommand(int pveId, List<GameObject> titans, ObmelorDictionary<string, int> turrets, bool win, bool retreat)
    {
        this.id = "pve_end";
        this.ts = Utils.GetTimestamp();
        this._json = new JSONClass();
        this._json["cmd"] = this.id;
        this._json["pve"] = new JSONData(pveId);
        this._json["retreat"] = new JSONData(retreat);
        this._json["stats"] = Utils.Titans.GetTitansStats(titans);
        this._json["titans"] = this.GetTitansJson(titans);
        this._json["ts"] = new JSONData(this.ts);
        this._json["turrets"] = this.GetTurretsJson(turrets);
        this._json["win"] = new JSONData(win);
    }

    /// <summary>
    /// Maps each titan uid to its current armor, rounded to the nearest int. Entries are sorted
    /// with Utils.CompareTitansOrder before insertion, so the keys appear in that order. A null
    /// list yields an empty object.
    /// </summary>
    private JSONClass GetTitansJson(List<GameObject> titans)
    {
        List<KeyValuePair<string, int>> list = new List<KeyValuePair<string, int>>();
        JSONClass class2 = new JSONClass();
        if (titans != null)
        {
            foreach (GameObject obj2 in titans)
            {
                list.Add(new KeyValuePair<string, int>(obj2.GetComponent<ObjectID>().titanClass.uid, Mathf.RoundToInt(obj2.GetComponent<StatsControl>().getCurrentArmor())));
            }
            list.Sort(new Comparison<KeyValuePair<string, int>>(Utils.CompareTitansOrder));
            foreach (KeyValuePair<string, int> pair in list)
            {
                class2[pair.Key] = new JSONData(pair.Value);
            }
        }
        return class2;
    }

    /// <summary>
    /// Copies the keys out and sorts them with the default string comparer, so keys are written in
    /// that order. A null map leaves the list empty, so turrets is never indexed and the result is
    /// an empty object.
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
