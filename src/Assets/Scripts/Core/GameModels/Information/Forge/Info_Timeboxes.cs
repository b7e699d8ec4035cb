/*
 * Parses time-box configuration from SimpleJSON. PilotXPValues reads XP bounds and a level cap.
 * TimeBoxData reads one box's c/t/u values, timing, titan, pilot and artifact, then builds its
 * TimeBoxElement list from a separate elements object. Elements are sorted by integer key, so
 * their order follows the keys rather than the JSON order.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class PilotXPValues
{
    public int pilotXpMin;
    public int pilotXpMax;
    public int pilotXpLast;
    public int pilotLevelMax;

    public PilotXPValues(JSONClass obj)
    {
        pilotXpMin = obj["xp_min"].AsInt;
        pilotXpMax = obj["xp_max"].AsInt;
        pilotXpLast = obj["xp_last"].AsInt;
        pilotLevelMax = obj["level_max"].AsInt;
    }
}

public class TimeBoxElement
{
    public int key;
    public string pilot;
    public JSONClass piece;
    public string artifact;

    public TimeBoxElement(int aKey, JSONClass obj)
    {
        key = aKey;
        pilot = obj["pilot_card"].Value;
        piece = obj["piece"].AsObject;
        artifact = obj["artifact"].Value;
    }

    /// <summary>
    /// Equality ignores key. Pieces are compared by their serialized JSON text rather than by
    /// reference.
    /// </summary>
    public static bool CompareData(TimeBoxElement t1, TimeBoxElement t2)
    {
        return t1.pilot == t2.pilot && t1.piece.ToString() == t2.piece.ToString() && t1.artifact == t2.artifact;
    }
}

public class TimeBoxData
{
    public int key;
    public int c;
    public int t;
    public int u;
    public int startTS;
    public int duration;
    
    public string pilot = string.Empty;
    public string artifact = string.Empty;
    public int titan;
    public List<TimeBoxElement> elements;

    public TimeBoxData(int aKey, JSONClass obj, JSONClass objElements)
    {
        key = aKey;
        c = obj["c"].AsInt;
        t = obj["t"].AsInt;
        u = obj["u"].AsInt;
        startTS = obj["start"].AsInt;
        duration = obj["duration"].AsInt;
        titan = obj["titan"].AsInt;
        pilot = obj["pilot"].Value;
        artifact = obj["artifact"].Value;
        elements = new List<TimeBoxElement>();

        Debug.Log(objElements);

        foreach (KeyValuePair<string, JSONNode> kp in objElements)
        {
            // Each element key must be an integer string, because int.Parse throws FormatException
            // for a key like "a".
            elements.Add(new TimeBoxElement(int.Parse(kp.Key), kp.Value.AsObject));
        }

        // Sorting by key turns keys 3, 1, 2 into the order 1, 2, 3.
        elements.Sort(CompareSortElements);
    }

    private int CompareSortElements(TimeBoxElement a, TimeBoxElement b)
    {
        return a.key.CompareTo(b.key);
    }
}
