/*
 * Builds a player level-up request that holds only the command name and timestamp, once in the
 * constructor. ToJSON returns it.
 */
using SimpleJSON;
using UnityEngine;

public class PlayerLevelUpCommand : Command
{
    private JSONClass objData;

    public PlayerLevelUpCommand(string[] aPtpUids)
    {
        this.objData = new JSONClass();
        this.id = "player_levelup";
        this.ts = Utils.GetTimestamp();
        this.objData["cmd"] = this.id;
        this.objData["ts"] = new JSONData(this.ts);
    }

    public override JSONClass ToJSON()
    {
        return this.objData;
    }
}
