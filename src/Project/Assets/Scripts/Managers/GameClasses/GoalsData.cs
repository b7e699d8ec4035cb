/*
 * Holds lifetime goal totals: plain counters, dictionaries keyed by TitanClass, and turret counts
 * keyed by type string. The constructor turns class names from JSON into TitanClass values through
 * Utils.ClassTextToClass, and CreateJSONData writes them back as lowercase enum names. The Get
 * methods return 0 for a class or type with no entry, except GetTitanMaxPower, which falls back to
 * the player's current maximum. PlayerGoals creates and updates the entries in these dictionaries
 * as events arrive.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class GoalsData
{
	public int fuserUsed;
	public int numForged;

	public int titanium;
	public int uranium;

	/// <summary>
	/// Number of pilots unlocked for each class. PlayerGoals.PilotUnlocked adds one per unlock.
	/// </summary>
	public ObmelorDictionary<TitanClass, int> pilotClasses = new ObmelorDictionary<TitanClass, int>();
	public ObmelorDictionary<TitanClass, int> skillClasses = new ObmelorDictionary<TitanClass, int>();

	public ObmelorDictionary<TitanClass, int> assembled = new ObmelorDictionary<TitanClass, int>();
	/// <summary>
	/// Highest titan power seen for each class, stored as an int. PlayerGoals raises it only when a
	/// titan with higher power is reported.
	/// </summary>
	public ObmelorDictionary<TitanClass, int> maxPower = new ObmelorDictionary<TitanClass, int>();

	/// <summary>
	/// Destroyed-turret counts keyed by turret type string. PlayerGoals.TurretsDestroyed adds to
	/// these.
	/// </summary>
	public ObmelorDictionary<string, int> battle = new ObmelorDictionary<string, int>();

	public GoalsData(JSONClass obj)
	{
		fuserUsed = obj["fuser_used"].AsInt;
		numForged = obj["num_forged"].AsInt;

		foreach(KeyValuePair<string, JSONNode> pair in obj["pilot_classes"].AsObject)
		{
			TitanClass titanClass = Utils.ClassTextToClass(pair.Key);
			pilotClasses[titanClass] = pair.Value.AsInt;
		}

		foreach(KeyValuePair<string, JSONNode> pair in obj["skill_classes"].AsObject)
		{
			TitanClass titanClass = Utils.ClassTextToClass(pair.Key);
			skillClasses[titanClass] = pair.Value.AsInt;
		}

		foreach(KeyValuePair<string, JSONNode> pair in obj["assembled"].AsObject)
		{
			TitanClass titanClass = Utils.ClassTextToClass(pair.Key);
			assembled[titanClass] = pair.Value.AsInt;
		}

		// The JSON key "power" fills maxPower, and CreateJSONData writes maxPower back under the
		// same key.
		foreach(KeyValuePair<string, JSONNode> pair in obj["power"].AsObject)
		{
			TitanClass titanClass = Utils.ClassTextToClass(pair.Key);
			maxPower[titanClass] = pair.Value.AsInt;
		}

		foreach(KeyValuePair<string, JSONNode> pair in obj["battle"].AsObject)
		{
			battle[pair.Key] = pair.Value.AsInt;
		}

		// Resource totals sit in a nested object: "t" holds titanium and "u" holds uranium.
		JSONClass resources = obj["resources"].AsObject;
		titanium = resources["t"].AsInt;
		uranium = resources["u"].AsInt;
	}

	public JSONClass CreateJSONData()
	{
		JSONClass obj = new JSONClass();
		obj["fuser_used"] = new JSONData(fuserUsed);
		obj["num_forged"] = new JSONData(numForged);

		JSONClass pclasses = new JSONClass();
		foreach(KeyValuePair<TitanClass, int> pair in pilotClasses)
		{
			// Keys are saved as the lowercased enum name, and loading sends them back through
			// Utils.ClassTextToClass. That method must therefore accept this form for the data to
			// round-trip.
			pclasses[pair.Key.ToString().ToLower()] = new JSONData(pair.Value);
		}
		obj["pilot_classes"] = pclasses;

		JSONClass sclasses = new JSONClass();
		foreach(KeyValuePair<TitanClass, int> pair in skillClasses)
		{
			sclasses[pair.Key.ToString().ToLower()] = new JSONData(pair.Value);
		}
		obj["skill_classes"] = sclasses;

		JSONClass aclasses = new JSONClass();
		foreach(KeyValuePair<TitanClass, int> pair in maxPower)
		{
			aclasses[pair.Key.ToString().ToLower()] = new JSONData(pair.Value);
		}
		obj["power"] = aclasses;

		JSONClass asmclasses = new JSONClass();
		foreach(KeyValuePair<TitanClass, int> pair in assembled)
		{
			asmclasses[pair.Key.ToString().ToLower()] = new JSONData(pair.Value);
		}
		obj["assembled"] = asmclasses;

		JSONClass bclasses = new JSONClass();
		foreach(KeyValuePair<string, int> pair in battle)
		{
			bclasses[pair.Key] = new JSONData(pair.Value);
		}
		obj["battle"] = bclasses;

		JSONClass rclasses = new JSONClass();
		foreach(KeyValuePair<TitanClass, ObmelorDictionary<TitanPartType, int>> pair in (JSONNode)rclasses)
		{
			JSONClass tmp = new JSONClass();
			foreach(KeyValuePair<TitanPartType, int> pair2 in pair.Value)
			{
				tmp[pair.Key.ToString().ToLower()] = new JSONData(pair2.Value);
			}
			rclasses[pair.ToString().ToLower()] = tmp;	
		}
		obj["rank"] = rclasses;

		JSONClass resources = new JSONClass();
		resources["t"] = new JSONData(titanium);
		resources["u"] = new JSONData(uranium);
		obj["resources"] = resources;
		return obj;
	}

	public int GetUnlockedPilots(TitanClass titanClass)
	{
		if(!pilotClasses.ContainsKey(titanClass))
		{
			return 0;
		}
		return pilotClasses[titanClass];
	}
	
	public int GetNumSkillsUnlocked(TitanClass titanClass)
	{
		if(!skillClasses.ContainsKey(titanClass))
		{
			return 0;
		}
		return skillClasses[titanClass];
	}
	
	public int GetTitanMaxPower(TitanClass titanClass)
	{
		if(!maxPower.ContainsKey(titanClass))
		{
			// A class with no recorded entry reports the player's current GetMaxTitanPower for
			// that class, truncated to int, instead of 0.
			return (int)PlayerManager.Instance.player.GetMaxTitanPower(titanClass);
		}
		return maxPower[titanClass];
	}

	public int GetNumDestroyedTurrets(string type)
	{
		if(!battle.ContainsKey(type))
		{
			return 0;
		}
		return battle[type];
	}

	public int GetNumTitansAssembled(TitanClass titanClass)
	{
		if(!assembled.ContainsKey(titanClass))
		{
			return 0;
		}
		return assembled[titanClass];
	}
}
