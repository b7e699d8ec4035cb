/*
 * Builds an offer_purchase command with a store id string under id, adding a pieces array only
 * when a list is given.
 */
using System.Collections.Generic;
using SimpleJSON;

public class OfferPurchaseCommand : Command
{
    private JSONClass objData;

    public OfferPurchaseCommand(string idStore, List<int> pieces)
    {
        this.id = "offer_purchase";
        this.ts = Utils.GetTimestamp();
        this.objData = new JSONClass();
        this.objData["cmd"] = this.id;
        this.objData["id"] = idStore;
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
