/*
 * Carries two resource amounts, t and u, with the command name and timestamp, either read from
 * JSON or passed in. ToJSON writes the same four keys the JSON constructor reads, so a round trip
 * keeps every value.
 */
using SimpleJSON;
using UnityEngine;

public class ResourcesAddCommand : Command
{
    private int t;
    private int u;

    public ResourcesAddCommand(JSONClass objData)
    {
        this.id = objData["cmd"].Value;
        this.ts = objData["ts"].AsInt;
        this.t = objData["t"].AsInt;
        this.u = objData["u"].AsInt;
    }

    public ResourcesAddCommand(int aT, int aU)
    {
        this.id = "resources_add";
        this.ts = Utils.GetTimestamp();
        this.t = aT;
        this.u = aU;
    }

    public override JSONClass ToJSON()
    {
        JSONClass class2 = new JSONClass();
        class2["cmd"] = this.id;
        class2["ts"] = new JSONData(this.ts);
        class2["t"] = new JSONData(this.t);
        class2["u"] = new JSONData(this.u);
        return class2;
    }
}
