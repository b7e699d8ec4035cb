/*
 * Builds an alliance_edit command that carries only cmd and the creation timestamp; ToJSON hands
 * back this same object, not a copy.
 */
using SimpleJSON;

public class AllianceEditCommand : Command
{
    private JSONClass objData;

    public AllianceEditCommand()
    {
        this.id = "alliance_edit";
        this.ts = Utils.GetTimestamp();
        this.objData = new JSONClass();
        this.objData["cmd"] = this.id;
        this.objData["ts"] = new JSONData(this.ts);
    }

    public override JSONClass ToJSON()
    {
        return this.objData;
    }
}
