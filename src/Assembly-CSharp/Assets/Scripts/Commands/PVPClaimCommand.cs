/*
 * Builds a PvP reward claim with the ranking string and at most one piece uid, once in the
 * constructor, and ToJSON returns it. A null piece sends an empty pieces array.
 */
using SimpleJSON;
using UnityEngine;

public class PVPClaimCommand : Command
{
    private JSONClass objData;

    public PVPClaimCommand(string ranking, PlayerTitanPart ptp)
    {
        this.ts = Utils.GetTimestamp();
        this.objData = new JSONClass();
        this.objData["cmd"] = "pvp_claim";
        JSONArray array = new JSONArray();
        if (ptp != null)
        {
            array.Add(new JSONData(int.Parse(ptp.uid)));
        }
        this.objData["pieces"] = array;
        this.objData["ranking"] = ranking;
        this.objData["ts"] = new JSONData(this.ts);
    }

    public override JSONClass ToJSON()
    {
        return this.objData;
    }
}
