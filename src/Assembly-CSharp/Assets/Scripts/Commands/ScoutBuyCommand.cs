/*
 * Builds a scout_buy request holding only the command name and timestamp, once in the constructor.
 * ToJSON returns that object.
 */
using SimpleJSON;
using UnityEngine;

public class ScoutBuyCommand : Command
{
    private JSONClass objData = new JSONClass();

    public ScoutBuyCommand()
    {
        this.ts = Utils.GetTimestamp();
        this.objData = new JSONClass();
        this.objData["cmd"] = "scout_buy";
        this.objData["ts"] = new JSONData(this.ts);
    }

    public override JSONClass ToJSON()
    {
        return this.objData;
    }
}
