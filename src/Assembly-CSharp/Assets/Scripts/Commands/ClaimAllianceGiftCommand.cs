/*
 * Builds an alliance_gift_claim command with the gift hash and the chosen piece strings as a JSON
 * array, in list order.
 */
using System.Collections.Generic;
using SimpleJSON;

public class ClaimAllianceGiftCommand : Command
{
    private JSONClass objData;

    public ClaimAllianceGiftCommand(string hash, List<string> pieces)
    {
        this.id = "alliance_gift_claim";
        this.ts = Utils.GetTimestamp();
        this.objData = new JSONClass();
        this.objData["cmd"] = this.id;
        this.objData["hash"] = hash;
        JSONArray arr = new JSONArray();
        // An empty list still sends an empty pieces array; a null list throws here.
        foreach (var p in pieces)
        {
            arr.Add(new JSONData(p));
        }
        this.objData["pieces"] = arr;
        this.objData["ts"] = new JSONData(this.ts);
    }

    public override JSONClass ToJSON()
    {
        return this.objData;
    }
}
