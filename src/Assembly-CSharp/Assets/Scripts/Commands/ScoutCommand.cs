/*
 * Builds a pvp_scout request holding only the command name and timestamp, once in the constructor.
 * ToJSON returns it.
 */
using SimpleJSON;
using UnityEngine;

public class ScoutCommand : Command
{
    private JSONClass objData = new JSONClass();

    public ScoutCommand()
    {
        this.ts = Utils.GetTimestamp();
        this.objData = new JSONClass();
        this.objData["cmd"] = "pvp_scout";
        this.objData["ts"] = new JSONData(this.ts);
    }

    public override JSONClass ToJSON()
    {
        return this.objData;
    }
}
