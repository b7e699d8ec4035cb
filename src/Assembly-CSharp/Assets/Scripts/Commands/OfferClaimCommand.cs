/*
 * Builds an offer_claim command with an offer type string and a titan id, adding a pieces array
 * only when a list is given.
 */
using System.Collections.Generic;
using SimpleJSON;

public class OfferClaimCommand : Command
{
    private JSONClass objData;

    public OfferClaimCommand(string type, int titanId, List<int> pieces)
    {
        this.id = "offer_claim";
        this.ts = Utils.GetTimestamp();
        this.objData = new JSONClass();
        this.objData["cmd"] = this.id;
        this.objData["type"] = type;
        this.objData["titan"] = new JSONData(titanId);
        // A null list leaves out the pieces key altogether, while an empty list sends an empty
        // array.
        if (pieces != null)
        {
            JSONArray arr = new JSONArray();
            foreach (var p in pieces)
            {
                arr.Add(new JSONData(p));
            }
            this.objData["pieces"] = arr;
        }
        this.objData["ts"] = new JSONData(this.ts);
    }

    public override JSONClass ToJSON()
    {
        return this.objData;
    }
}
