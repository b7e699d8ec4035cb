/*
 * Builds a forge_package command with a package id and the uids of the given titan parts, parsed
 * to integers and kept in list order.
 */
using System.Collections.Generic;
using SimpleJSON;

public class ForgePackageCommand : Command
{
    private JSONClass objData;

    public ForgePackageCommand(List<PlayerTitanPart> ptps, int packageId)
    {
        this.id = "forge_package";
        this.ts = Utils.GetTimestamp();
        this.objData = new JSONClass();
        this.objData["cmd"] = this.id;
        this.objData["id"] = new JSONData(packageId);
        JSONArray arr = new JSONArray();
        foreach (var p in ptps)
        {
            // Each uid must be a plain integer string, or int.Parse throws and no command is
            // built.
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
