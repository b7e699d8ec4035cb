/*
 * Carries a repair request with only a command name and timestamp. The parameterless constructor
 * names it repair_one, while the JSON constructor keeps whatever cmd it reads.
 */
using SimpleJSON;
using UnityEngine;

public class RepairAllCommand : Command
{
    public RepairAllCommand(JSONClass objData)
    {
        this.id = objData["cmd"].Value;
        this.ts = objData["ts"].AsInt;
    }

    public RepairAllCommand()
    {
        this.id = "repair_one";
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
