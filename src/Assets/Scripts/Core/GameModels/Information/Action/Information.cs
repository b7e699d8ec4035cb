/*
 * Plain data records for auto-battle, turrets, tutorial steps, extractors and defense
 * descriptions. Three of them fill themselves from SimpleJSON objects. NewAutoBattleData reads a
 * "const" block and turns each entry of "rolls" into an AutoBattleRollData.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class AutoBattleData
{
	public int maxPoints;
	public int timeToNextPoint;
	public int refillCost;
	public int autoBattleMaxArtifacts;
}

public class AutoBattleRollData
{
	public float diff;
	public float win;
	public float completed;
	public float armorMin;
	public float armorMax;
	public int difficulty;
	
	public AutoBattleRollData(KeyValuePair<string,JSONNode> kp)
	{
		// The key is parsed with the invariant culture, so "0.5" reads as 0.5 whatever the device
		// locale. A non-numeric key throws FormatException.
		diff = float.Parse(kp.Key, System.Globalization.CultureInfo.InvariantCulture);
        
		JSONClass obj = kp.Value.AsObject;
		win = obj["win"].AsFloat;
		completed = obj["completed"].AsFloat;
		armorMin = obj["armor_min"].AsFloat;
		armorMax = obj["armor_max"].AsFloat;
		difficulty = obj["difficulty"].AsInt;
	}
}

public class NewAutoBattleData
{
	public int power2difficulty;
	public int skillLevel2difficulty;
	public int numDifficulties;
	public List<AutoBattleRollData> rollData;

	public NewAutoBattleData(JSONClass obj)
	{
		JSONClass constObj = obj["const"].AsObject;
		power2difficulty = constObj["power2difficulty"].AsInt;
		skillLevel2difficulty = constObj["skill_level2difficulty"].AsInt;
		numDifficulties = constObj["num_difficulties"].AsInt;
		
		JSONClass rollsObj = obj["rolls"].AsObject;
		rollData = new List<AutoBattleRollData>();
		// Rolls are added in the JSON object's enumeration order, and nothing sorts them by diff.
		foreach (KeyValuePair<string,JSONNode> kp in rollsObj) {
			rollData.Add(new AutoBattleRollData(kp));
		}
	}
}

public class TurretModelData
{
	public string reference;
	public List<int> values = new List<int>();
		
	public TurretModelData(JSONClass obj)
	{
		reference = obj["ref"].Value;
		// Reads model_0, model_1 and so on until the first missing index. With a gap such as
		// model_0 and model_2, reading stops after model_0. If model_0 is absent, values stays
		// empty.
		for(int i = 0; obj.ContainsKey("model_"+i); ++i)
		{
			values.Add(obj["model_"+i].AsInt);
		}
	}
}

public class TutorialStepData
{
	public string name;
	public JSONClass values;
}

public class ExtractorBuildingData
{
	public int production;
	public int max;
	public int min;
	
}

public class DefensesDescriptionClass
{
	public string technicalName;
	public string name;
	public string type;
	public string description;
	public int damage;
	public int range;
	public int cadency;
	public int armor;
	public int autobattleHide;
	public int pveHide;
}
