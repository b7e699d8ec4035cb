/*
 * Wraps a market_claim command that carries an item number and a piece number, or reuses a
 * received object, whose cmd and ts are read into id and ts.
 */
using SimpleJSON;

public class MarketClaimCommand : Command
{
    private JSONClass objData;

    public MarketClaimCommand(JSONClass objData)
    {
        this.id = objData["cmd"].Value;
        this.ts = objData["ts"].AsInt;
        this.objData = objData;
    }

    public MarketClaimCommand(int item, int piece)
    {
        this.id = "market_claim";
        this.ts = Utils.GetTimestamp();
        this.objData = new JSONClass();
        this.objData["cmd"] = this.id;
        this.objData["item"] = new JSONData(item);
        this.objData["piece"] = new JSONData(piece);
        this.objData["ts"] = new JSONData(this.ts);
    }

    public override JSONClass ToJSON()
    {
        return this.objData;
    }
}
