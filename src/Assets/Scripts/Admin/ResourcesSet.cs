/*
 * Builds a "resources_set" command. The constructor fills one JSON object with the three integer
 * arguments, the command id and a creation timestamp, and ToJSON returns that same object.
 */
using SimpleJSON;

public class AdminResourcesSetCommand: Command
{
    JSONClass objData;
    public AdminResourcesSetCommand(int aT, int aU, int aC)
    {
        objData = new JSONClass();
        ts = Utils.GetTimestamp();
        id = "resources_set";
        objData["c"] = new JSONData(aC);
        objData["cmd"] = id;
        objData["t"] = new JSONData(aT);
        objData["ts"] = new JSONData(ts); 
        objData["u"] = new JSONData(aU);
    }
    public override SimpleJSON.JSONClass ToJSON()
    {
        return objData;
    }
}
