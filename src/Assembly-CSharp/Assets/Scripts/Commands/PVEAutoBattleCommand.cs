/*
 * Builds the automatic PvE battle request once in the constructor, and ToJSON returns that same
 * object on every call. Titans are sent as an array of numeric uids in list order. A check value
 * is added only when the last random seed differs from the session id.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

public class PVEAutoBattleCommand : Command
{
    private JSONClass objData;

    public PVEAutoBattleCommand(int pveId, List<GameObject> titans, int turrets, bool win)
    {
        this.id = "pve_autobattle";
        this.ts = Utils.GetTimestamp();
        this.objData = new JSONClass();
        JSONArray array = new JSONArray();
        // A null titan list still sends an empty titans array.
        if (titans != null)
        {
            foreach (GameObject obj2 in titans)
            {
                array.Add(new JSONData(int.Parse(obj2.GetComponent<ObjectID>().titanClass.uid)));
            }
        }
        // When the seed equals the session id the check key is left out. Otherwise the seed string
        // must parse as an unsigned int.
        if (ObmelorRandomManager.Instance.lastSeed != ConnectionManager.Instance.sessionID)
        {
            this.objData["check"] = new JSONData(uint.Parse(ObmelorRandomManager.Instance.lastSeed));
        }
        this.objData["cmd"] = this.id;
        this.objData["pve"] = new JSONData(pveId);
        this.objData["titans"] = array;
        this.objData["ts"] = new JSONData(Utils.GetTimestamp());
    }

    public override JSONClass ToJSON()
    {
        return this.objData;
    }
}
