/*
 * Parses map rewards from JSON. It reads c, t, u, xp and player_xp as ints, and reads
 * forge_packages as integer key/value pairs sorted by ascending key.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class MapRewards
{
    public int c;
    public int t;
    public int u;
    public int xp;
    public int player_xp;
    public List<KeyValuePair<int, int>> forge_packages;

    public MapRewards(JSONClass json)
    {
        c = json["c"].AsInt;
        t = json["t"].AsInt;
        u = json["u"].AsInt;
        xp = json["xp"].AsInt;
        player_xp = json["player_xp"].AsInt;
        forge_packages = new List<KeyValuePair<int, int>>();

        foreach (KeyValuePair<string, JSONNode> kvp in json["forge_packages"].AsObject)
        {
            // Package keys must parse as integers, because int.Parse throws otherwise.
            forge_packages.Add(new KeyValuePair<int, int>(int.Parse(kvp.Key), kvp.Value.AsInt));
        }

        forge_packages.Sort(SortRolls);
	}

    /// <summary>
    /// Orders pairs by Key alone, so {5:1, 2:4} becomes (2,4), (5,1). Equal keys return 0, and
    /// because List.Sort is not stable, pairs with equal keys keep no guaranteed order.
    /// </summary>
    private int SortRolls(KeyValuePair<int, int> a, KeyValuePair<int, int> b)
    {
        if (a.Key < b.Key)
        {
            return -1;
        }
        else if (a.Key > b.Key)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }
}
