/*
 * Builds the autobattle_buy command, which carries nothing but cmd and the creation timestamp;
 * ToJSON returns this very object.
 */
using SimpleJSON;

public class AutoBattleBuyCommand : Command
{
    private JSONClass objData;

    public AutoBattleBuyCommand()
    {
        this.id = "autobattle_buy";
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
