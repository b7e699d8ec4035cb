/*
 * Represents a lost PvE battle report, either rebuilt from received JSON or built from the
 * battle's titan objects. ToJSON creates a new object on every call. Both constructors fill the
 * same fields, so the output always carries check, cmd, pve, titans (armor and id pairs), ts and
 * turrets.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

public class PVELoseCommand : Command
{
    private string pve_id;
    private List<TitanCommandData> _titans;
    private int turrets;
    private uint check;

    /// <summary>
    /// Parses an already serialized command. If the titans entry is missing, not an array, or
    /// empty, the titan list stays empty.
    /// </summary>
    public PVELoseCommand(JSONClass objData)
    {
        this.id = objData["cmd"].Value;
        this.ts = objData["ts"].AsInt;
        this.turrets = objData["turrets"].AsInt;
        this.pve_id = objData["pve"].Value;
        this.check = objData["check"].AsUInt;
        this._titans = new List<TitanCommandData>();
        if ((objData["titans"].AsArray != null) && (objData["titans"].AsArray.Count > 0))
        {
            foreach (JSONNode node in objData["titans"].AsArray)
            {
                TitanCommandData item = new TitanCommandData {
                    armor = node["armor"].AsInt,
                    ID = node["id"].AsInt
                };
                this._titans.Add(item);
            }
        }
    }

    /// <summary>
    /// Builds the report from live objects. The check value is the last random seed, which must
    /// parse as a uint, and aTitans must not be null.
    /// </summary>
    public PVELoseCommand(string aPveId, List<GameObject> aTitans, int aTurrets)
    {
        this.id = "pve_lose";
        this.ts = Utils.GetTimestamp();
        this.pve_id = aPveId;
        this.turrets = aTurrets;
        this.check = uint.Parse(ObmelorRandomManager.Instance.lastSeed);
        // This is the fallback id counter, and it advances for every titan. A titan without a
        // titanClass therefore gets its index in aTitans as its ID: the third object gets 2.
        int num = 0;
        this._titans = new List<TitanCommandData>();
        foreach (GameObject obj2 in aTitans)
        {
            TitanCommandData item = new TitanCommandData();
            if (obj2.GetComponent<ObjectID>().titanClass != null)
            {
                item.ID = int.Parse(obj2.GetComponent<ObjectID>().titanClass.uid);
            }
            else
            {
                item.ID = num;
            }
            num++;
            // The cast truncates toward zero, so an armor of 12.9 is sent as 12.
            item.armor = (int) obj2.GetComponent<StatsControl>().getCurrentArmor();
            this._titans.Add(item);
        }
    }

    public override JSONClass ToJSON()
    {
        JSONClass class2 = new JSONClass();
        class2["check"] = new JSONData(this.check);
        class2["cmd"] = this.id;
        class2["pve"] = this.pve_id;
        JSONArray array = new JSONArray();
        if (this._titans.Count > 0)
        {
            foreach (TitanCommandData data in this._titans)
            {
                JSONClass class3 = new JSONClass();
                class3["armor"] = new JSONData(data.armor);
                class3["id"] = new JSONData(data.ID);
                array.Add(class3);
            }
        }
        class2["titans"] = array;
        class2["ts"] = new JSONData(this.ts);
        class2["turrets"] = new JSONData(this.turrets);
        return class2;
    }
}
