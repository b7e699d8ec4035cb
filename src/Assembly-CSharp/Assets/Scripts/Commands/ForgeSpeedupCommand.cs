/*
 * Wraps a forge_speedup command for one forge type, or reuses a received command object as it is,
 * copying its cmd and ts into id and ts.
 */
using SimpleJSON;

public class ForgeSpeedupCommand : Command
{
    private JSONClass objData;

    public ForgeSpeedupCommand(JSONClass objData)
    {
        this.id = objData["cmd"].Value;
        this.ts = objData["ts"].AsInt;
        this.objData = objData;
    }

    public ForgeSpeedupCommand(int forgeType)
    {
        this.id = "forge_speedup";
        this.ts = Utils.GetTimestamp();
        this.objData = new JSONClass();
        this.objData["cmd"] = this.id;
        this.objData["forge"] = new JSONData(forgeType);
        this.objData["ts"] = new JSONData(this.ts);
    }

    public override JSONClass ToJSON()
    {
        return this.objData;
    }
}
