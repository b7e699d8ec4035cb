/*
 * Holds the player's per-day goal counters. The constructor reads them from a JSON object,
 * CreateJSONData writes them back under the same keys, and Reset zeroes them all. PlayerGoals
 * increments these fields directly as game events happen.
 */
using UnityEngine;
using SimpleJSON;

public class GoalsDailyData
{
	public int numForged;
	public int pilot;
	public int fused;
	public int turrets;
	public int autobattle;
	public int pveMap;
	public int pvpAttack;
	public int pvpWin;

	public GoalsDailyData(JSONClass obj)
	{
		numForged = obj["num_forged"].AsInt;
		pilot = obj["pilot"].AsInt;
		fused = obj["fused"].AsInt;
		turrets = obj["turrets"].AsInt;
		autobattle = obj["autobattle"].AsInt;
		pveMap = obj["pve_map"].AsInt;
		pvpAttack = obj["pvp_attack"].AsInt;
		pvpWin = obj["pvp_win"].AsInt;
	}

	public JSONClass CreateJSONData()
	{
		JSONClass obj = new JSONClass();
		obj["num_forged"] = new JSONData(numForged);
		obj["pilot"] = new JSONData(pilot);
		obj["fused"] = new JSONData(fused);
		obj["turrets"] = new JSONData(turrets);
		obj["autobattle"] = new JSONData(autobattle);
		obj["pve_map"] = new JSONData(pveMap);
		obj["pvp_attack"] = new JSONData(pvpAttack);
		obj["pvp_win"] = new JSONData(pvpWin);
		return obj;
	}

	/// <summary>
	/// Zeroes every counter in place. The JSON round-trip and the PlayerGoals increments keep
	/// working on the same instance afterwards.
	/// </summary>
	public void Reset()
	{
		numForged = 0;
		pilot = 0;
		fused = 0;
		turrets = 0;
		autobattle = 0;
		pveMap = 0;
		pvpAttack = 0;
		pvpWin = 0;
	}
}
