/*
 * Carries a message to another player with optional resources, piece uids and artifact counts,
 * built either from received JSON or from collections. The building constructor URL-escapes the
 * text, sorts pieces numerically and artifacts by name, and counts duplicate artifacts. ToJSON
 * leaves out the artifacts, pieces and resources keys when they are empty.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

public class SendAlliancePlayerMessageCommand : Command
{
    private string to;
    private string text;
    private JSONClass res;
    private JSONClass ars;
    private JSONArray pis;

    public SendAlliancePlayerMessageCommand(JSONClass objData)
    {
        this.id = objData["cmd"].Value;
        this.ts = objData["ts"].AsInt;
        this.to = objData["to"].Value;
        this.text = objData["text"].Value;
        // Resources, artifacts and pieces are kept as the JSON nodes read from objData.
        this.res = objData["resources"].AsObject;
        this.ars = objData["artifacts"].AsObject;
        this.pis = objData["pieces"].AsArray;
    }

    public SendAlliancePlayerMessageCommand(string aTo, string aText, List<KeyValuePair<string, PlayerTitanPart>> pieces, List<Artifact> artifacts, int aT, int aU)
    {
        this.id = "message_send";
        this.ts = Utils.GetTimestamp();
        this.to = aTo;
        // The text is URL-escaped here, so the stored and sent text is the escaped form. The JSON
        // constructor keeps the text as received.
        this.text = WWW.EscapeURL(aText);
        JSONClass class2 = new JSONClass();
        // Zero or negative amounts are left out, so an empty resources object means nothing to
        // send.
        if (aT > 0)
        {
            class2.Add("t", new JSONData(aT));
        }
        if (aU > 0)
        {
            class2.Add("u", new JSONData(aU));
        }
        List<int> list = new List<int>();
        // Only the keys are used, and each must be a numeric piece uid. Sorting them as ints fixes
        // the array order, so 12 and 3 become [3, 12].
        foreach (KeyValuePair<string, PlayerTitanPart> pair in pieces)
        {
            list.Add(int.Parse(pair.Key));
        }
        list.Sort();
        JSONArray array = new JSONArray();
        foreach (int num in list)
        {
            array.Add(new JSONData(num));
        }
        JSONClass class3 = new JSONClass();
        // Sorting by name groups duplicates and fixes the key order. The sort mutates the caller's
        // list.
        artifacts.Sort(new Comparison<Artifact>(this.CompareArtifactsOrder));
        foreach (Artifact artifact in artifacts)
        {
            if (class3.ContainsKey(artifact.name))
            {
                // A repeated name adds one to the stored count, so three artifacts named x give x
                // = 3.
                class3[artifact.name] = new JSONData((int.Parse((string) class3[artifact.name]) + 1));
            }
            else
            {
                class3.Add(artifact.name, new JSONData(1));
            }
        }
        this.pis = array;
        this.ars = class3;
        this.res = class2;
    }

    private int CompareArtifactsOrder(Artifact a, Artifact b)
    {
        return a.name.CompareTo(b.name);
    }

    public override JSONClass ToJSON()
    {
        JSONClass class2 = new JSONClass();
        if (this.ars.Count > 0)
        {
            class2["artifacts"] = this.ars;
        }
        class2["cmd"] = this.id;
        if (this.pis.Count > 0)
        {
            class2["pieces"] = this.pis;
        }
        // Resources are sent only if t or u is present; on the building path that means a positive
        // amount was given.
        if (this.res.ContainsKey("t") || this.res.ContainsKey("u"))
        {
            class2["resources"] = this.res;
        }
        class2["text"] = new JSONData(this.text);
        // to must be a numeric string, since it is sent as an int.
        class2["to"] = new JSONData(int.Parse(this.to));
        class2["ts"] = new JSONData(this.ts);
        return class2;
    }
}
