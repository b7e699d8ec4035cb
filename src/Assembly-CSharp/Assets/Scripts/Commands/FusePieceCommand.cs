/*
 * Builds a fuser_fuse command from the base titan's uid and the material parts' uids, all parsed
 * to integers, so any non-numeric uid throws.
 */
using System.Collections.Generic;
using SimpleJSON;

public class FusePieceCommand : Command
{
    private JSONClass objData;

    public FusePieceCommand(Titan aBase, List<PlayerTitanPart> materials)
    {
        this.id = "fuser_fuse";
        this.ts = Utils.GetTimestamp();
        this.objData = new JSONClass();
        this.objData["cmd"] = this.id;
        this.objData["titan"] = new JSONData(int.Parse(aBase.uid));
        JSONArray arr = new JSONArray();
        // Materials keep their list order; an empty list sends an empty pieces array.
        foreach (var p in materials)
        {
            arr.Add(new JSONData(int.Parse(p.uid)));
        }
        this.objData["pieces"] = arr;
        this.objData["ts"] = new JSONData(this.ts);
    }

    public override JSONClass ToJSON()
    {
        return this.objData;
    }
}
