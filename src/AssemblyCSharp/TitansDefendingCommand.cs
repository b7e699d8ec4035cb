/*
 * Carries a defense_titans command listing titan ids, parsed from JSON or built from a list that
 * is first sorted in ascending order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class TitansDefendingCommand : Command
{
	JSONArray titans;
	
	//Constructor for parsing
	public TitansDefendingCommand(JSONClass objData)
	{
        id = objData["cmd"].Value;
        ts = objData["ts"].AsInt;
		titans = objData["titans"].AsArray;
	}
	
	public TitansDefendingCommand(List<int> aTitans)
	{
		id = "defense_titans";
        ts = Utils.GetTimestamp();
        // Sorts the caller's list in place, so [7, 2, 5] becomes [2, 5, 7] both here and for the
        // caller.
        aTitans.Sort();
        titans = new JSONArray();
        foreach (int titan in aTitans)
		{
			titans.Add(new JSONData(titan));
		}
	}
	
	public override JSONClass ToJSON()
	{
		return new JSONClass()
		{
				{"cmd", id},
				{"titans", titans},
				{"ts", new JSONData(ts)}
		};
	}
}
