/*
 * Builds an assemble_update command that sends only the titan's part slots that differ from a
 * prior copy, or wraps a received command object unchanged.
 */
using SimpleJSON;

public class AssembleUpdateCommand : Command
{
    private JSONClass objData;

    public AssembleUpdateCommand(JSONClass objData)
    {
        this.id = objData["cmd"].Value;
        this.ts = objData["ts"].AsInt;
        this.objData = objData;
    }

    public AssembleUpdateCommand(Titan t, Titan original)
    {
        this.id = "assemble_update";
        this.ts = Utils.GetTimestamp();
        this.objData = new JSONClass();
        this.objData["cmd"] = this.id;
        this.objData["titan"] = new JSONData(int.Parse(t.uid));
        // keys, parts and old are parallel arrays: index i pairs one JSON key with the same slot
        // on both titans.
        string[] keys = { "arml", "armr", "body", "legs" };
        PlayerTitanPart[] parts = { t.arm_left, t.arm_right, t.body, t.legs };
        PlayerTitanPart[] old = { original.arm_left, original.arm_right, original.body, original.legs };
        for (int i = 0; i < keys.Length; i++)
        {
            // Parts are compared by reference, so a slot holding the same part object is left out,
            // and a slot emptied since the original is sent as an empty string. For example, if
            // only the body was swapped, the keys are cmd, titan, body and ts.
            if (parts[i] != old[i])
            {
                this.objData[keys[i]] = parts[i] != null ? parts[i].uid : string.Empty;
            }
        }
        this.objData["ts"] = new JSONData(this.ts);
    }

    public override JSONClass ToJSON()
    {
        return this.objData;
    }
}
