/*
 * Wraps a goal_claim command that names a goal group string and a goal number, or reuses a
 * received command object, reading its cmd and ts into id and ts.
 */
using SimpleJSON;

public class GoalClaimCommand : Command
{
    private JSONClass objData;

    public GoalClaimCommand(JSONClass objData)
    {
        this.id = objData["cmd"].Value;
        this.ts = objData["ts"].AsInt;
        this.objData = objData;
    }

    public GoalClaimCommand(string group, int goal)
    {
        this.id = "goal_claim";
        this.ts = Utils.GetTimestamp();
        this.objData = new JSONClass();
        this.objData["cmd"] = this.id;
        this.objData["group"] = group;
        this.objData["goal"] = new JSONData(goal);
        this.objData["ts"] = new JSONData(this.ts);
    }

    public override JSONClass ToJSON()
    {
        return this.objData;
    }
}
