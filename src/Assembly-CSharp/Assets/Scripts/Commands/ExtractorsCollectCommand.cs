/*
 * Builds an extractors_collect command that names a resource and carries a min flag, both passed
 * as given, along with cmd and the creation timestamp.
 */
using SimpleJSON;

public class ExtractorsCollectCommand : Command
{
    private JSONClass objData;

    public ExtractorsCollectCommand(string r, bool minRequired)
    {
        this.id = "extractors_collect";
        this.ts = Utils.GetTimestamp();
        this.objData = new JSONClass();
        this.objData["cmd"] = this.id;
        this.objData["resource"] = r;
        this.objData["min"] = new JSONData(minRequired);
        this.objData["ts"] = new JSONData(this.ts);
    }

    public override JSONClass ToJSON()
    {
        return this.objData;
    }
}
