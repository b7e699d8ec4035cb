/*
 * Wraps a collection_update command, either rebuilt from a received object whose cmd and ts fill
 * id and ts, or built for a titan.
 */
using SimpleJSON;

public class CollectionUpdateCommand : Command
{
    private JSONClass objData;

    public CollectionUpdateCommand(JSONClass objData)
    {
        this.id = objData["cmd"].Value;
        this.ts = objData["ts"].AsInt;
        this.objData = objData;
    }

    public CollectionUpdateCommand(Titan t)
    {
        this.id = "collection_update";
        this.ts = Utils.GetTimestamp();
        this.objData = new JSONClass();
        this.objData["cmd"] = this.id;
        // int.Parse throws if the titan's uid is not a plain integer string.
        this.objData["titan"] = new JSONData(int.Parse(t.uid));
        this.objData["ts"] = new JSONData(this.ts);
    }

    public override JSONClass ToJSON()
    {
        return this.objData;
    }
}
