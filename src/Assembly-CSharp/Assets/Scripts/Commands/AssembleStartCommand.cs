/*
 * Builds an assemble_start command that names a titan and the uid of each of its four part slots,
 * or wraps a received command object as it is.
 */
using SimpleJSON;

public class AssembleStartCommand : Command
{
    private JSONClass objData;

    public AssembleStartCommand(JSONClass objData)
    {
        this.id = objData["cmd"].Value;
        this.ts = objData["ts"].AsInt;
        this.objData = objData;
    }

    public AssembleStartCommand(Titan t)
    {
        this.id = "assemble_start";
        this.ts = Utils.GetTimestamp();
        this.objData = new JSONClass();
        this.objData["cmd"] = this.id;
        this.objData["titan"] = new JSONData(int.Parse(t.uid));
        // An empty slot is sent as an empty string, so all four keys (arml, armr, body and legs)
        // are always present.
        this.objData["arml"] = t.arm_left != null ? t.arm_left.uid : string.Empty;
        this.objData["armr"] = t.arm_right != null ? t.arm_right.uid : string.Empty;
        this.objData["body"] = t.body != null ? t.body.uid : string.Empty;
        this.objData["legs"] = t.legs != null ? t.legs.uid : string.Empty;
        this.objData["ts"] = new JSONData(this.ts);
    }

    public override JSONClass ToJSON()
    {
        return this.objData;
    }
}
