/*
 * Builds a forge_random command with a forge type and one piece, whose uid string is parsed to an
 * integer; int.Parse throws if it is not numeric.
 */
using SimpleJSON;

public class ForgeRandomCommand : Command
{
    private JSONClass objData;

    public ForgeRandomCommand(string ptpUid, int forgeType)
    {
        this.id = "forge_random";
        this.ts = Utils.GetTimestamp();
        this.objData = new JSONClass();
        this.objData["cmd"] = this.id;
        this.objData["forge"] = new JSONData(forgeType);
        this.objData["piece"] = new JSONData(int.Parse(ptpUid));
        this.objData["ts"] = new JSONData(this.ts);
    }

    public override JSONClass ToJSON()
    {
        return this.objData;
    }
}
