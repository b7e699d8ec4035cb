/*
 * Sends a rank-up request for one titan under the fuser_rankup command. The uid is parsed to an
 * int at construction, and ToJSON writes cmd, titan and ts into a new object.
 */
using SimpleJSON;
using UnityEngine;

public class RankPieceCommand : Command
{
    private int mbase;

    public RankPieceCommand(Titan aBase)
    {
        this.id = "fuser_rankup";
        this.ts = Utils.GetTimestamp();
        this.mbase = int.Parse(aBase.uid);
    }

    public override JSONClass ToJSON()
    {
        JSONClass class2 = new JSONClass();
        class2["cmd"] = this.id;
        class2["titan"] = new JSONData(this.mbase);
        class2["ts"] = new JSONData(this.ts);
        return class2;
    }
}
