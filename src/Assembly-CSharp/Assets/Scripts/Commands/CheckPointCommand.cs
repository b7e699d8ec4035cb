/*
 * Wraps a checkpoint command: either a received object, whose cmd and ts fill id and ts, or a new
 * one that carries a checkpoint number.
 */
using SimpleJSON;

public class CheckPointCommand : Command
{
    private JSONClass objData;

    public CheckPointCommand(JSONClass objData)
    {
        this.id = objData["cmd"].Value;
        this.ts = objData["ts"].AsInt;
        this.objData = objData;
    }

    public CheckPointCommand(int checkPoint)
    {
        this.id = "checkpoint";
        this.ts = Utils.GetTimestamp();
        this.objData = new JSONClass();
        this.objData["cmd"] = this.id;
        // The JSON id key holds the checkpoint number, while the command's own id field stays
        // checkpoint.
        this.objData["id"] = new JSONData(checkPoint);
        this.objData["ts"] = new JSONData(this.ts);
    }

    public override JSONClass ToJSON()
    {
        return this.objData;
    }
}
