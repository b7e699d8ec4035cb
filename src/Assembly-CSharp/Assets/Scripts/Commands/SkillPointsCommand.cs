/*
 * Sends a skill point purchase holding only the command name and timestamp, building a new object
 * on each ToJSON call.
 */
using SimpleJSON;
using UnityEngine;

public class SkillPointsCommand : Command
{
    public SkillPointsCommand()
    {
        this.id = "skillpoint_buy";
        this.ts = Utils.GetTimestamp();
    }

    public override JSONClass ToJSON()
    {
        JSONClass class2 = new JSONClass();
        class2["cmd"] = this.id;
        class2["ts"] = new JSONData(this.ts);
        return class2;
    }
}
