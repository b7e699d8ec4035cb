/*
 * Builds the defense_buy command, which carries only cmd and the creation timestamp; ToJSON
 * returns this same object.
 */
using SimpleJSON;

public class DefenseBuyCommand : Command
{
    private JSONClass objData;

    public DefenseBuyCommand()
    {
        this.id = "defense_buy";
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
