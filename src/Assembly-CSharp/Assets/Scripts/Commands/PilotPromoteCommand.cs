/*
 * Holds a pilot medal-up request, either read back from JSON or made from a pilot name. ToJSON
 * writes cmd, pilot and ts on each call.
 */
using SimpleJSON;
using UnityEngine;

public class PilotPromoteCommand : Command
{
    private string pilot;

    /// <summary>
    /// Rebuilds from serialized form, reading the same keys that ToJSON writes.
    /// </summary>
    public PilotPromoteCommand(JSONClass objData)
    {
        this.id = objData["cmd"].Value;
        this.ts = objData["ts"].AsInt;
        this.pilot = objData["pilot"].Value;
    }

    public PilotPromoteCommand(string aPilot)
    {
        this.id = "pilot_medalup";
        this.ts = Utils.GetTimestamp();
        this.pilot = aPilot;
    }

    public override JSONClass ToJSON()
    {
        JSONClass class2 = new JSONClass();
        class2["cmd"] = this.id;
        class2["pilot"] = new JSONData(this.pilot);
        class2["ts"] = new JSONData(this.ts);
        return class2;
    }
}
