/*
 * Reads a PvP battle log into what was stolen and who attacked: the t and u resources, the
 * attacker's power, and each titan's pilot, class, power and medals. It also collects the stolen
 * pieces and artifacts. The default constructor leaves empty lists.
 */
using System.Collections.Generic;
using SimpleJSON;

public class PVPResultData
{
    public int t;
    public int u;
    public int total_power;
    public List<PVPTitanData> titanData = new List<PVPTitanData>();
    public List<PlayerTitanPart> titanParts = new List<PlayerTitanPart>();
    public List<Artifact> artifacts = new List<Artifact>();

    public PVPResultData() {}

    public PVPResultData(JSONClass log)
    {
        // Stolen goods sit under data.stolen, and its resources are keyed t and u.
        JSONClass d = log["data"].AsObject, stolen = d["stolen"].AsObject;
        t = stolen["resources"].AsObject["t"].AsInt;
        u = stolen["resources"].AsObject["u"].AsInt;
        total_power = log["attacker"].AsObject["power"].AsInt;
        foreach (JSONNode n in d["titans"].AsArray)
        {
            titanData.Add(new PVPTitanData { pilot = n["pilot"].Value, titanClass = n["class"].Value, power = n["power"].AsInt, medals = n["medals"].AsInt });
        }
        foreach (KeyValuePair<string, JSONNode> kv in stolen["pieces"].AsObject)
        {
            PlayerTitanPart ptp = PlayerTitanPart.CreateUselessTitanPart(kv.Value.AsObject);
            // The piece's uid is its key in stolen.pieces, and it is set after creation.
            ptp.uid = kv.Key;
            titanParts.Add(ptp);
        }
        foreach (KeyValuePair<string, JSONNode> kv in stolen["artifacts"].AsObject)
        {
            // Artifacts map a name to a count, so a count of 3 adds three entries.
            for (int i = 0; i < kv.Value.AsInt; i++)
            {
                artifacts.Add(Artifact.GetArtifactBasedOnString(kv.Key));
            }
        }
    }
}
