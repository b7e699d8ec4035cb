/*
 * Loads localized strings from texts.json in the persistent data folder and looks them up by id,
 * falling back to the id itself when a text is missing. The singleton is created on first Instance
 * access. Its constructor reads the file, first asking ConnectionManager to copy default texts if
 * the file does not exist yet. The format overloads insert arguments with string.Format, and the
 * enum overloads map game enums to fixed text ids.
 */
using UnityEngine;
using System.IO;
using SimpleJSON;

public class LocalizationManager {
	private static LocalizationManager _instance = null;
	
	/// <summary>
	/// The "texts" object of the loaded JSON; null until Init runs.
	/// </summary>
	private JSONClass objTexts;
	
	public static LocalizationManager Instance	
	{
		get 
		{
			if (_instance == null)
			{
				_instance = new LocalizationManager();
			}
			return _instance;
		}
	}

	public LocalizationManager() {
		// Assigned here too, so an instance built with new also becomes the shared one.
		_instance = this;
		LoadTexts ();
    }

    private void LoadTexts()
    {
		if (!File.Exists(string.Format("{0}/{1}.json", Application.persistentDataPath, "texts"))) 
		{
			// This call must leave texts.json in place, since the next step opens it without
			// checking again.
			ConnectionManager.Instance.CopyDefaultTexts();
		}

		StreamReader reader = new StreamReader(string.Format("{0}/{1}.json", Application.persistentDataPath, "texts"));
		string json = reader.ReadToEnd();
		reader.Close();
		// Init keeps only the nested "texts" object from this root.
		JSONClass tJsonNode = (JSONClass)JSON.Parse(json).AsObject;
		Init(tJsonNode);
    }
    
	public void Init(JSONClass obj) {
		objTexts = obj["texts"].AsObject;
	}
	
	public string GetText(string id) {
		// A missing or empty text returns the id, so GetText("tid_x") with no entry gives "tid_x".
		if (objTexts != null && objTexts[id] != null && !string.IsNullOrEmpty(objTexts[id].Value)) {
			return objTexts[id].Value;
		}
		return id;
	}
	
	public string GetText(string id, object p1) {
		string text = string.Empty;
		if (objTexts != null && !string.IsNullOrEmpty(objTexts [id].Value)) {
			text = objTexts [id].Value;
		} else {
			// The fallback keeps the id and appends placeholders: with id "tid_a" and p1 5 the
			// template is "tid_a {0} " and the result is "tid_a 5 ".
			text = string.Format ("{0} {1} ", id, "{0}");
		}
		// A stored text is used as a format string, so it needs a placeholder for each argument
		// and escaped literal braces.
		return string.Format (text, p1);
	}

	public string GetText(string id, object p1, object p2) {
		string text = string.Empty;
		if(objTexts != null && !string.IsNullOrEmpty(objTexts [id].Value)) {
			text = objTexts [id].Value;
		} else {
			// Two-argument fallback, e.g. "tid_a 5 7", with no trailing space.
			text = string.Format ("{0} {1}", id, "{0} {1}");
		}
		return string.Format (text, p1, p2);
	}

	public string GetText(string id, object p1, object p2, object p3) {
		string text = string.Empty;
		if(objTexts != null && !string.IsNullOrEmpty(objTexts [id].Value)) {
			text = objTexts [id].Value;
		} else {
			// Three-argument fallback: "tid_a {0} {1} {2} " before formatting.
			text = string.Format ("{0} {1} ", id, "{0} {1} {2}");
		}
		return string.Format (text, p1, p2, p3);
	}

	public string GetText(TitanClass tc) {
		switch (tc) {
			case TitanClass.TANK: 		return GetText ("tid_class_tank");
			case TitanClass.RANGED: 	return GetText ("tid_class_ranged");
			case TitanClass.SUPPORT: 	return GetText ("tid_class_support");
			case TitanClass.HEALER: 	return GetText ("tid_class_healer");
			// Any other class yields an empty string rather than an id.
			default: return string.Empty;
		}
	}

	public string GetText(TitanCategory tc) {
		switch (tc) {
			case TitanCategory.BASIC: 	return GetText ("tid_category_basic");
			case TitanCategory.PRO: 	return GetText ("tid_category_pro");
			case TitanCategory.ELITE: 	return GetText ("tid_category_elite");
		}
		return string.Empty;
	}

	public string GetText(TitanStatsType ts) {
		switch (ts) {
			case TitanStatsType.ARMOR: 					return GetText ("tid_stat_armor");
			case TitanStatsType.BALISTIC_RESISTANCE: 	return GetText ("tid_stat_balistic_resistance");
			case TitanStatsType.ENERGY_RESISTANCE: 		return GetText ("tid_stat_energy_resistance");
			case TitanStatsType.MELEE_DAMAGE: 			return GetText ("tid_stat_melee_damage");
			case TitanStatsType.MOVEMENT_SPEED: 		return GetText ("tid_stat_movement_speed");
			case TitanStatsType.POWER: 					return GetText ("tid_stat_power");
			case TitanStatsType.RANGE_DAMAGE: 			return GetText ("tid_stat_range_damage");
			case TitanStatsType.LEVEL: 					return GetText ("tid_stat_level");
			case TitanStatsType.RANK: 					return GetText ("tid_stat_rank");
			default: return string.Empty;
		}
	}

	public string GetText(TitanPartType t, AttackType a) {
		switch (t) {
			case TitanPartType.BODY: return GetText ("tid_part_body");
			case TitanPartType.LEGS: return GetText ("tid_part_legs");
			// Arm text depends on the attack type while body and legs ignore it; any other
			// combination returns an empty string.
			case TitanPartType.ARM: 
				switch (a) {
					case AttackType.RANGED: return GetText ("titan_part_arm_ranged");
					case AttackType.MELEE: return GetText ("titan_part_arm_melee");
					case AttackType.NONE: return GetText ("titan_part_arm");
				}
			break;
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Same mapping as the overload above, except body and legs use the titan_part_ keys.
	/// </summary>
	public string GetTextForge(TitanPartType t, AttackType a) {
		switch (t) {
		case TitanPartType.BODY: return GetText ("titan_part_body");
		case TitanPartType.LEGS: return GetText ("titan_part_legs");
		case TitanPartType.ARM: 
			switch (a) {
			case AttackType.RANGED: return GetText ("titan_part_arm_ranged");
			case AttackType.MELEE: return GetText ("titan_part_arm_melee");
			case AttackType.NONE: return GetText ("titan_part_arm");
			}
			break;
		}
		return string.Empty;
	}

	public string GetText(TitanPartType t, TitanArm a) {
		switch (t) {
			case TitanPartType.BODY: return GetText ("tid_part_body");
			case TitanPartType.LEGS: return GetText ("tid_part_legs");
			// Arm text here is chosen by side instead of attack type.
			case TitanPartType.ARM: 
				switch (a) {
					case TitanArm.LEFT: return GetText ("titan_part_left_arm");
					case TitanArm.RIGHT: return GetText ("titan_part_right_arm");
					case TitanArm.NONE: return GetText ("titan_part_arm");
				}
			break;
		}
		return string.Empty;
	}

	public bool ContainsText(string s)
	{
		// Unlike GetText, this reads objTexts without a null check, so texts must already be
		// loaded.
		return objTexts.ContainsKey(s);
	}
}
