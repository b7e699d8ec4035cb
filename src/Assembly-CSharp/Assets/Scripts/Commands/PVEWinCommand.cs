using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Carries a won PvE battle report: titan armor, collected piece uids, turret count and a check
/// seed. It is either rebuilt from received JSON or built from battle objects. The fields hold the
/// data, and ToJSON builds a new object on each call, writing pieces as an int array and titans as
/// armor and id pairs.
/// </summary>
public class PVEWinCommand : Command
{
    private string pve_id;
    private List<TitanCommandData> _titans;
    /// <summary>
    /// Piece uids as ints, serialized under the pieces key.
    /// </summary>
    private List<int> _parts;
    private int turrets;
    private uint check;

    /// <summary>
    /// Parses a serialized command. If the titans or pieces arrays are missing, not arrays, or
    /// empty, the matching list stays empty.
    /// </summary>
    public PVEWinCommand(JSONClass objData)
    {
        this.id = objData["cmd"].Value;
        this.ts = objData["ts"].AsInt;
        this.pve_id = objData["pve"].Value;
        this.turrets = objData["turrets"].AsInt;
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
        this._parts = new List<int>();
        if ((objData["pieces"].AsArray != null) && (objData["pieces"].AsArray.Count > 0))
        {
            foreach (JSONNode node2 in objData["pieces"].AsArray)
            {
                this._parts.Add(node2.AsInt);
            }
        }
    }

    /// <summary>
    /// Only titans that took damage are recorded. The check value comes from the last random seed,
    /// which must parse as a uint; titans and parts must not be null.
    /// </summary>
    public PVEWinCommand(string aPveId, List<GameObject> titans, int aTurrets, List<PlayerTitanPart> parts)
    {
        this.id = "pve_win";
        this.ts = Utils.GetTimestamp();
        this.pve_id = aPveId;
        this.turrets = aTurrets;
        this.check = uint.Parse(ObmelorRandomManager.Instance.lastSeed);
        // The fallback id counter advances only for damaged titans. A damaged titan without a
        // titanClass gets its rank among damaged titans, not its list index. With titans A
        // (undamaged), B, and C (no class), C gets 1.
        int num = 0;
        this._titans = new List<TitanCommandData>();
        foreach (GameObject obj2 in titans)
        {
            TitanCommandData item = new TitanCommandData();
            if (obj2.GetComponent<StatsControl>().didReciveAnyDamage())
            {
                if (obj2.GetComponent<ObjectID>().titanClass != null)
                {
                    item.ID = int.Parse(obj2.GetComponent<ObjectID>().titanClass.uid);
                }
                else
                {
                    item.ID = num;
                }
                num++;
                // The cast truncates armor toward zero, so 7.8 is sent as 7.
                item.armor = (int) obj2.GetComponent<StatsControl>().getCurrentArmor();
                this._titans.Add(item);
            }
        }
        this._parts = new List<int>();
        // Every part uid must be numeric. The order follows the parts list.
        foreach (PlayerTitanPart part in parts)
        {
            this._parts.Add(int.Parse(part.uid));
        }
    }

    public override JSONClass ToJSON()
    {
        JSONClass class2 = new JSONClass();
        class2["check"] = new JSONData(this.check);
        class2["cmd"] = this.id;
        JSONArray array = new JSONArray();
        if (this._parts.Count > 0)
        {
            foreach (int num in this._parts)
            {
                array.Add(new JSONData(num));
            }
        }
        class2["pieces"] = array;
        class2["pve"] = this.pve_id;
        JSONArray array2 = new JSONArray();
        if (this._titans.Count > 0)
        {
            foreach (TitanCommandData data in this._titans)
            {
                JSONClass class3 = new JSONClass();
                class3["armor"] = new JSONData(data.armor);
                class3["id"] = new JSONData(data.ID);
                array2.Add(class3);
            }
        }
        class2["titans"] = array2;
        class2["ts"] = new JSONData(this.ts);
        class2["turrets"] = new JSONData(this.turrets);
        return class2;
    }
}
