/*
 * Builds a reward claim with the reward name and an int id once in the constructor. ToJSON logs
 * the object's text to the Unity console on every call before returning it.
 */
using SimpleJSON;
using UnityEngine;

public class RewardClaimCommand : Command
{
    private JSONClass objData;

    public RewardClaimCommand(string reward, int aId)
    {
        this.objData = new JSONClass();
        this.id = "reward_claim";
        this.ts = Utils.GetTimestamp();
        this.objData["cmd"] = this.id;
        this.objData["id"] = new JSONData(aId);
        this.objData["reward"] = reward;
        this.objData["ts"] = new JSONData(this.ts);
    }

    public override JSONClass ToJSON()
    {
        UnityEngine.Debug.Log(this.objData.ToString());
        return this.objData;
    }
}
