/*
 * Builds an opponent's state from one JSON object (resources, trophies and power, titan parts,
 * titans, buildings, artifacts and pilots) and offers lookups over it. The constructor runs the
 * parse. The parse fills parts before titans and then links each part through SetTitan. It creates
 * the hangar before the pilots, since each pilot takes the hangar and the titan map, and it marks
 * defender titans after both. Game-wide tables in GameDataManager fill in pilots the JSON lacks
 * and supply defense stats and turret model thresholds. Two seeded pickers thin sorted pools of
 * free parts or artifact copies by hashing the seed, and they cache their first result.
 */
using System.Collections.Generic;
using SimpleJSON;
using System;

public class EnemyPlayer
{
	public string UID = string.Empty;
	private int titanium;
	private int uranium;
	private int credits;
	public int trophies;
	public int totalTitanPower;
	private HangarBuilding hangar;
	private DefenseBuilding defense;
	private MainBaseBuilding mainBase;
	private AlliancesBuilding alliances;
	public ObmelorDictionary<string,PlayerTitanPart> titanParts = new ObmelorDictionary<string,PlayerTitanPart>();
	public ObmelorDictionary<string,Titan> titans = new ObmelorDictionary<string,Titan>(); // string is the titan's uid
	public ObmelorDictionary<string,int> artifacts = new ObmelorDictionary<string,int>();
	public ObmelorDictionary<string, PlayerPilot> pilots = new ObmelorDictionary<string, PlayerPilot>(); // string corresponds to the pilot name
	public string pvpName;
	public List<int> modifiedCollections = new List<int>();

	/// <summary>
	/// Filled on the first GetNumberOfRandomPieces call and reused after that; nothing in this
	/// class resets it, and the same holds for the artifact list below.
	/// </summary>
	private List<PlayerTitanPart> _rParts; // cached random list of parts
	private List<Artifact> _rArtifacts; // cached random list of artifacts

	public EnemyPlayer (JSONClass obj)
	{
		ParseUserData(obj);
	}

	public int GetTitanium()
	{
		return titanium;
	}
	public int GetUranium()
	{
		return uranium;
	}
	public int GetCredits()
	{
		return credits;
	}

	private void ParseUserData(JSONClass obj)
	{
		UnityEngine.Debug.Log(obj);

		JSONClass buildingsObj = obj["buildings"].AsObject;
		JSONClass resourcesObj = obj["resources"].AsObject;
		JSONClass partsObj = obj["pieces"].AsObject;
		JSONClass titansObj = obj["titans"].AsObject;
		JSONClass artifactsObj = obj["artifacts"].AsObject;
		JSONClass pilotsObj = obj["pilots"].AsObject;
		JSONClass defensesObj = obj["defenses"].AsObject;
		JSONClass userData = obj["userData"].AsObject;
		// The defender list comes from locked.titans_defense; each id in it is later used directly
		// as a key into titans.
		JSONArray titanIdsDefenders = obj["locked"].AsObject["titans_defense"].AsArray;
		JSONClass playerData = obj["player"].AsObject;

		// Resources
		titanium = resourcesObj["t"].AsInt;
		uranium = resourcesObj["u"].AsInt;
		credits = resourcesObj["c"].AsInt;

		// Trophies & total titan power
		totalTitanPower = playerData["power"].AsInt;
		trophies = playerData["trophies"].AsInt;

		// Parts
		titanParts = new ObmelorDictionary<string, PlayerTitanPart>();
		if (partsObj != null)
		{
			foreach (KeyValuePair<string,JSONNode> kpair in partsObj)
			{
				JSONClass part = kpair.Value.AsObject;
				PlayerTitanPart ptp = new PlayerTitanPart(kpair.Key, part);
				titanParts.Add(ptp.uid, ptp);
			}
		}

		// Titans
		titans = new ObmelorDictionary<string, Titan>();
		if (titansObj != null)
		{
			foreach (KeyValuePair<string,JSONNode> kpair in titansObj)
			{
				Titan titan = new Titan(kpair.Key, kpair.Value.AsObject, true, this);
				titans.Add(titan.uid, titan);
			}
		}

		// Update PlayerTitanPart to Titan reference
		foreach (var kpair in titanParts.Values)
		{
			kpair.SetTitan(this);
		}

		// Set main buildings
		hangar = new HangarBuilding(BuildingType.HANGAR, buildingsObj["hangar"].AsObject["level"].AsInt, buildingsObj["hangar"].AsObject, true);
		JSONClass pvpData = obj["pvp"].AsObject;

		// Alliance
		if (buildingsObj.ContainsKey("alliance"))
		{
			alliances = new AlliancesBuilding(BuildingType.ALLIANCE, buildingsObj["alliance"].AsObject["level"].AsInt, buildingsObj["alliance"].AsObject);
		}
		else
		{
			// With no alliance entry the building gets level 0 and no data, while a missing
			// defense or main base falls back to level 1.
			alliances = new AlliancesBuilding(BuildingType.ALLIANCE, 0, null);
		}

		// Defense & tiles (for pvp)
		if (buildingsObj["defense"] != null)
		{
			// Defense also takes the pvp start value; the fallback below passes 0 for it.
			defense = new DefenseBuilding(BuildingType.DEFENSE, buildingsObj["defense"].AsObject["level"].AsInt, buildingsObj["defense"].AsObject, pvpData["start"].AsInt);
		}
		else
		{
			defense = new DefenseBuilding(BuildingType.DEFENSE, 1, null, 0);
		}

		// Main Base
		if (buildingsObj["main_base"] != null)
		{
			mainBase = new MainBaseBuilding(BuildingType.MAIN_BASE, buildingsObj["main_base"].AsObject["level"].AsInt, buildingsObj["main_base"].AsObject);
		}
		else
		{
			mainBase = new MainBaseBuilding(BuildingType.MAIN_BASE, 1, null);
		}

		// Pvp Name
		pvpName = userData["pvp_name"].Value;

		// Titan Artifacts
		artifacts = new ObmelorDictionary<string, int>();
		// Each artifact name ends up mapped to its count from JSON; GetNumberOfRandomArtifacts
		// later expands these counts into copies.
		foreach(KeyValuePair<string,JSONNode> kpair in artifactsObj) 
		{
			if (!artifacts.ContainsKey(kpair.Key))
			{
				artifacts [kpair.Key] = 0;
			}
			artifacts [kpair.Key] = kpair.Value.AsInt;
		}

		// Pilots
		foreach(KeyValuePair<string,JSONNode> pilotKpair in pilotsObj)
		{
			// Pilots are keyed by the JSON key and receive the hangar and titan map, so this loop
			// must follow both.
			PlayerPilot pilot = new PlayerPilot(pilotKpair.Key, pilotKpair.Value.AsObject, hangar, titans, this);
			pilots.Add(pilotKpair.Key, pilot);
		}

		// Update titans defenders
		foreach(var titanId in titanIdsDefenders)
		{
			titans[titanId.Value].enemy = true;
			titans[titanId.Value].defender = true;
		}

		// Adds each game pilot this player lacks as a default PlayerPilot with one medal, so
		// pilots covers every name in GameDataManager.Instance.pilots as well as any from the
		// JSON.
		foreach (var pilotKVPair in GameDataManager.Instance.pilots)
		{
			string pilotName = pilotKVPair.Key;
			if (!pilots.ContainsKey(pilotName))
			{
				PlayerPilot pilot = new PlayerPilot(pilotKVPair.Value);
				pilot.medals = 1;
				pilot.enemyPlayer = this;
				pilots.Add(pilotName, pilot);
			}
		}

	}

	public ObmelorDictionary<string,PlayerTitanPart> GetTitanParts()
	{
		return titanParts;
	}

	public int GetBuildingLevelByBuildingType(BuildingType buildingType)
	{
		PlayerBuilding building = GetBuildingByBuildingType(buildingType);
		return building.currentLevel;
	}

	public PlayerBuilding GetBuildingByBuildingType(BuildingType buildingType)
	{
		switch(buildingType)
		{
			case BuildingType.HANGAR: return hangar;
			case BuildingType.DEFENSE: return defense;
			case BuildingType.ALLIANCE: return alliances;
			case BuildingType.MAIN_BASE: return mainBase;
			default: return null;
		}
	}

	/// <summary>
	/// Maps the same key names used during parsing to the four buildings; any other string gives
	/// null.
	/// </summary>
	public PlayerBuilding GetBuildingByBuildingType(string buildingType)
	{
		switch(buildingType)
		{
			case "hangar": return hangar;
			case "defense": return defense;
			case "main_base": return mainBase;
			case "alliance": return alliances; 
			default: return null;
		}

	}
	
	public List<PlayerTitanPart> GetParts (TitanClass tc, TitanPartType partType)
	{
		// Get all parts of the given type
		List<PlayerTitanPart> results = new List<PlayerTitanPart>();
		foreach (PlayerTitanPart titanPart in titanParts.Values)
		{
			// Passing TitanPartType.COUNT acts as a wildcard that returns every part of the class;
			// unlike GetFreeParts, parts already on a titan are included.
			bool titanPartCheckByType = titanPart.titanPart.titanClass == tc && (partType == TitanPartType.COUNT || titanPart.titanPart.partType == partType);
			if (titanPartCheckByType)
			{
				results.Add(titanPart);
			}
		}
		
		// All done
		return results;
	}

	private int ComparePieces(PlayerTitanPart p1, PlayerTitanPart p2) 
	{
		// Compares uids as integers, so each uid must parse as an int; for example "9" sorts
		// before "10", which text order would reverse.
		return int.Parse(p1.uid).CompareTo(int.Parse(p2.uid));
	}

	/// <summary>
	/// Once the cache is built it is returned whatever n is, and seed is left unchanged.
	/// </summary>
	public List<PlayerTitanPart> GetNumberOfRandomPieces(int n, ref uint seed)
	{
		if (_rParts != null)
			return _rParts;

		// Get all free parts
		_rParts = new List<PlayerTitanPart>();
		foreach (PlayerTitanPart titanPart in titanParts.Values)
		{
			if (titanPart.titan == null) // is not used by other enemy
			{
				_rParts.Add(titanPart);
			}
		}

		// Order it
		_rParts.Sort(ComparePieces);
		
		// reduce it
		System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding(); //convert to raw bytes

		while(_rParts.Count > n) {
			// Each removal hashes the decimal text of the current seed with xxHash and stores the
			// result back into seed, so the caller's seed advances once per removed item. Example:
			// with 5 free parts and n = 3 there are two removals; if the new seed mod 5 is 2 the
			// third part goes, then the next seed mod 4 picks among the remaining four.
			seed = xxHash.CalculateHash(encoding.GetBytes(seed.ToString()), -1, 0);;
			_rParts.RemoveAt((int)((uint)seed % _rParts.Count));

		}

		// All done
		return _rParts;
	}

	private int CompareArtifacts(Artifact a1, Artifact a2)
	{
		// Orders by the rarity's name text rather than by its numeric enum value.
		return a1.rarity.ToString().CompareTo(a2.rarity.ToString());
	}

	public List<Artifact> GetNumberOfRandomArtifacts(int n, ref uint seed)
	{
		if (_rArtifacts != null)
			return _rArtifacts;

		// Get all existing artifacts
		_rArtifacts = new List<Artifact>();
		// Adds one Artifact per owned copy; for example, counts {a: 2, b: 1} give three entries
		// before thinning.
		foreach (var item in artifacts.Keys)
		{
			for (int i = 0; i < artifacts[item]; i++)
			{
				_rArtifacts.Add(Artifact.GetArtifactBasedOnString(item));
			}
		}

		// Order it
		_rArtifacts.Sort(CompareArtifacts);

		// INT.MAX VALUE 2147483647
		// UINT.MAX VALUE 4294967295

		// reduce it
		System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding(); //convert to raw bytes

		// Same thinning as GetNumberOfRandomPieces on the caller's seed, so when both pickers
		// share one seed variable, the second result depends on the first.
		while(_rArtifacts.Count > n) {
			seed = xxHash.CalculateHash(encoding.GetBytes(seed.ToString()), -1, 0);;
			_rArtifacts.RemoveAt((int)((uint)seed % _rArtifacts.Count));

		}
		
		// All done
		return _rArtifacts;
	}

	public List<PlayerTitanPart> GetParts (TitanClass tc, TitanPartType partType, AttackType attackType)
	{
		// Get all parts of the given type
		List<PlayerTitanPart> results = new List<PlayerTitanPart>();
		foreach (PlayerTitanPart titanPart in titanParts.Values)
		{
			// Exact match on class, part type and attack type; here COUNT has no wildcard meaning.
			bool titanPartCheck = titanPart.titanPart.titanClass == tc && titanPart.titanPart.partType == partType && titanPart.titanPart.attackType == attackType;
			if (titanPartCheck)
			{
				results.Add(titanPart);
			}
		}
		
		// All done
		return results;
	}

	public List<Titan> GetTitans(TitanClass tc)
	{
		// Get all titans of the given TC
		List<Titan> results = new List<Titan>();
		foreach (Titan titan in titans.Values)
		{
			if (titan.titanClass == tc)
			{
				results.Add(titan);
			}
		}

		return results;
	}

	public List<PlayerTitanPart> GetFreeParts (TitanClass tc, TitanPartType partType)
	{
		// Get all parts of the given type
		List<PlayerTitanPart> results = new List<PlayerTitanPart>();
		foreach (PlayerTitanPart titanPart in titanParts.Values)
		{
			bool titanPartCheck = titanPart.titanPart.titanClass == tc && titanPart.titanPart.partType == partType && titanPart.titan == null;
			if (titanPartCheck)
			{
				results.Add(titanPart);
			}
		}
		
		// All done
		return results;
	}

	public float GetDefenseArmor(string name)
	{
		DefenseData defenseData = GameDataManager.Instance.defensesData[name];
		// Passes the enemy's defense building level and the game-wide defense level max to
		// Utils.GetValue, together with the named defense's armor min, max and last values; damage
		// and bonus below follow the same pattern with their own values.
		float newValue = Utils.GetValue(defense.currentLevel, GameDataManager.Instance.defensesLevelMax, defenseData.armorMin, defenseData.armorMax, defenseData.armorLast);
		return newValue;
	}

	public float GetDefenseDamage(string name)
	{
		DefenseData defenseData = GameDataManager.Instance.defensesData[name];
		float newValue = Utils.GetValue(defense.currentLevel, GameDataManager.Instance.defensesLevelMax, defenseData.dpsMin, defenseData.dpsMax, defenseData.dpsLast);
		return newValue;
	}

	public float GetDefenseBonus(string name)
	{
		DefenseData defenseData = GameDataManager.Instance.defensesData[name];
		float newValue = Utils.GetValue(defense.currentLevel, GameDataManager.Instance.defensesLevelMax, defenseData.bonusMin, defenseData.bonusMax, defenseData.bonusLast);
		return newValue;
	}

	public float GetDefenseRange(string name)
	{
		DefenseData defenseData = GameDataManager.Instance.defensesData[name];
		// Range is read as is and does not depend on the defense level.
		float newValue = defenseData.range;
		return newValue;
	}

	public string GetModelSuffix(string defense)
	{
		string reference = GameDataManager.Instance.turretModels[defense].reference;
		List<int> vals = GameDataManager.Instance.turretModels[defense].values; 
		int value = 0;
		// The turret model's reference chooses which stat to measure; any other reference leaves
		// value at 0.
		if (reference == "armor")
		{
			value = UnityEngine.Mathf.RoundToInt(GetDefenseArmor(defense));
		}
		else if (reference == "dmg")
		{
			value = UnityEngine.Mathf.RoundToInt(GetDefenseDamage(defense));
		}
		else if (reference == "bonus")
		{
			value = UnityEngine.Mathf.RoundToInt(GetDefenseBonus(defense)); 
		}


		int counter = 0;
		// Counts the thresholds the rounded stat reaches, stopping at the first one it falls
		// below, so vals needs to be in ascending order.
		foreach (int val in vals)
		{
			if (value < val)
			{
				break;
			}
			counter++;
		}

		// Reaching fewer than two thresholds means no suffix. Example: with vals [0, 10, 20],
		// value 15 gives counter 2 and "_Ev1", value 25 gives "_Ev2", and value 5 gives an empty
		// string.
		if (counter < 2)
		{
			return string.Empty;
		}

		return "_Ev"+(counter-1);
	}


}
