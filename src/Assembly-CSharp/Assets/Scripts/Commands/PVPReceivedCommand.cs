/*
 * Builds a request that acknowledges a received PvP battle by its id, under the command name
 * pvp_steal, once in the constructor. ToJSON returns that object.
 */
using SimpleJSON;
using System;
using UnityEngine;

public class PVPReceivedCommand : Command
{
    private JSONClass objData;

    public PVPReceivedCommand(string battleId)
    {
        this.id = "pvp_steal";
        this.ts = Utils.GetTimestamp();
        this.objData = new JSONClass();
        this.objData["cmd"] = this.id;
        this.objData["id"] = battleId;
        this.objData["ts"] = new JSONData(this.ts);
    }

    /// <summary>
    /// Orders artifacts by name using the default string comparison.
    /// </summary>
    private int CompareArtifactsOrder(Artifact a, Artifact b)
    {
        return a.name.CompareTo(b.name);
    }

    public override JSONClass ToJSON()
    {
        return this.objData;
    }
}
