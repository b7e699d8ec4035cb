/*
 * Sends a resource conversion request with the b2c amount, the command name and the timestamp,
 * building a new object on each ToJSON call.
 */
using SimpleJSON;
using UnityEngine;

public class ResourcesConvertCommand : Command
{
    private int b2c;

    public ResourcesConvertCommand(int ab2c)
    {
        this.id = "resources_convert";
        this.ts = Utils.GetTimestamp();
        this.b2c = ab2c;
    }

    public override JSONClass ToJSON()
    {
        JSONClass class2 = new JSONClass();
        class2["b2c"] = new JSONData(this.b2c);
        class2["cmd"] = this.id;
        class2["ts"] = new JSONData(this.ts);
        return class2;
    }
}
