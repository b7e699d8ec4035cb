/*
 * Holds the player's live game state. ParseUserData reads a user-data JSON object into typed
 * fields and collections and keeps that object, and SaveData writes the fields back into the same
 * object before storing it as a string in PlayerPrefs. Saving edits sections in place, so keys the
 * fields don't cover survive a round trip, while Section drops entries the player no longer owns.
 * ParseUserData has to run first, since it creates forge, goals, videoAdsRewards and every
 * building that later calls dereference. Limits, level tables, offers and ad rewards come from
 * GameDataManager.Instance, and many mutators end by calling SaveData.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class Player
{
	/// <summary>
	/// The JSON object last passed to ParseUserData; SaveData mutates and serialises this same
	/// object rather than building a new one.
	/// </summary>
	private JSONClass state;
	private int titanium;
	private int uranium;
	private int credits;
	public int trophies;
	public int totalPower;
	public int xp;
	public int levelServerSide;
	/// <summary>
	/// -777 marks a checkpoint the data never supplied; ParseUserData keeps it when the key is
	/// absent, and SaveData then skips writing it.
	/// </summary>
	public int checkPoint = -777;
	public int PveEventPoints;
	public int autoBattleTs;
	public bool autoBattleUnlocked;
	public PlayerGoals goals;
	public ForgeBuilding forge;
	public PlayerBuilding market;
	public AlliancePlayer allianceData = new AlliancePlayer();
	public FlagAlliance allianceFlag;
	public DamageBoost damageBoost;
	public VideoAdsRewards videoAdsRewards;
	public JSONClass objTimestamps;
	public ObmelorDictionary<string, PlayerTitanPart> titanParts = new ObmelorDictionary<string, PlayerTitanPart>();
	public ObmelorDictionary<string, Titan> titans = new ObmelorDictionary<string, Titan>();
	public ObmelorDictionary<string, int> artifacts = new ObmelorDictionary<string, int>();
	public ObmelorDictionary<string, PlayerPilot> pilots = new ObmelorDictionary<string, PlayerPilot>();
	public ObmelorDictionary<BuildingType, PlayerBuilding> buildings = new ObmelorDictionary<BuildingType, PlayerBuilding>();
	public ObmelorDictionary<PVEMode, ObmelorDictionary<int, int>> availablePveMaps = new ObmelorDictionary<PVEMode, ObmelorDictionary<int, int>>();
	public ObmelorDictionary<OfferTypes, ObmelorDictionary<string, int>> offers = new ObmelorDictionary<OfferTypes, ObmelorDictionary<string, int>>();
	public ObmelorDictionary<int, int> speedUps = new ObmelorDictionary<int, int>();
	public ObmelorDictionary<int, PlayerTimeBoxData> timeBoxes = new ObmelorDictionary<int, PlayerTimeBoxData>();
	public ObmelorDictionary<string, PVPResultData> battleResults = new ObmelorDictionary<string, PVPResultData>();
	public List<string> contextTutorials = new List<string>();
	public List<string> titansDefenders = new List<string>();
	public List<string> titansDefendersAlliance = new List<string>();
	public List<string> modifiedTitanParts = new List<string>();
	public List<int> modifiedCollections = new List<int>();

	public void ParseUserData(JSONClass obj)
	{
		// Kept by reference, so everything SaveData writes also lands in the caller's object.
		state = obj;
		JSONClass res = obj["resources"].AsObject, pd = obj["player"].AsObject, ud = obj["userData"].AsObject, b = obj["buildings"].AsObject;
		titanium = res["t"].AsInt;
		uranium = res["u"].AsInt;
		credits = res["c"].AsInt;
		totalPower = pd["power"].AsInt;
		trophies = pd["trophies"].AsInt;
		xp = pd["xp"].AsInt;
		levelServerSide = pd["level"].AsInt;
		// Only an explicit key replaces the -777 default.
		if (pd.ContainsKey("checkpoint")) checkPoint = pd["checkpoint"].AsInt;
		PveEventPoints = pd["pve_points"].AsInt;
		autoBattleTs = pd["autobattle_ts"].AsInt;
		autoBattleUnlocked = pd["autobattle"].AsBool;
		allianceData.playerId = ConnectionManager.userID;
		allianceData.playerName = ud["pvp_name"].Value;
		allianceData.icon = ud["icon"].AsInt;
		goals = new PlayerGoals(obj["goals"].AsObject);
		JSONClass al = obj["alliance"].AsObject;
		// Alliance fields are set only when the section carries an id; otherwise allianceData
		// holds just the player id, name and icon.
		if (al.ContainsKey("id")) SetAllianceInfo(al);

		foreach (KeyValuePair<string, JSONNode> kv in obj["pieces"].AsObject)
			titanParts.Add(kv.Key, new PlayerTitanPart(kv.Key, kv.Value.AsObject));
		foreach (KeyValuePair<string, JSONNode> kv in obj["titans"].AsObject)
			titans.Add(kv.Key, new Titan(kv.Key, kv.Value.AsObject));
		// Runs only after both pieces and titans are filled, so SetTitan sees every titan that
		// exists.
		foreach (PlayerTitanPart ptp in titanParts.Values)
			ptp.SetTitan();
		foreach (KeyValuePair<string, JSONNode> kv in obj["artifacts"].AsObject)
			artifacts[kv.Key] = kv.Value.AsInt;

		// Each building type below COUNT reads the object stored under its lowercase name, for
		// example MAIN_BASE from "main_base". FORGE also takes the forges section, and DEFENSE
		// takes the pvp start time.
		for (BuildingType t = BuildingType.FORGE; t < BuildingType.COUNT; t++)
		{
			JSONClass o = b[Key(t)].AsObject;
			int lvl = o["level"].AsInt;
			PlayerBuilding pb;
			switch (t)
			{
				case BuildingType.FORGE: pb = forge = new ForgeBuilding(o, obj["forges"].AsObject); break;
				case BuildingType.HANGAR: pb = new HangarBuilding(t, lvl, o); break;
				case BuildingType.DEFENSE: pb = new DefenseBuilding(t, lvl, o, obj["pvp"].AsObject["start"].AsInt); break;
				case BuildingType.EXTRACTOR_T: pb = new ExtractorTitaniumBuilding(t, lvl, o); break;
				case BuildingType.EXTRACTOR_U: pb = new ExtractorUraniumBuilding(t, lvl, o); break;
				case BuildingType.ACADEMY: pb = new AcademyBuilding(t, lvl, o); break;
				case BuildingType.MAIN_BASE: pb = new MainBaseBuilding(t, lvl, o); break;
				case BuildingType.ALLIANCE: pb = new AlliancesBuilding(t, lvl, o); break;
				// Every type without its own case becomes a plain PlayerBuilding and is assigned
				// to market. If several types land here, market holds the last one the loop
				// reaches.
				default: pb = market = new PlayerBuilding(t, lvl); break;
			}
			buildings[t] = pb;
		}

		// Pilots are read after the buildings so that the academy exists and CheckCards sees the
		// full pilot set.
		foreach (KeyValuePair<string, JSONNode> kv in obj["pilots"].AsObject)
			pilots.Add(kv.Key, new PlayerPilot(kv.Key, kv.Value.AsObject));
		(buildings[BuildingType.ACADEMY] as AcademyBuilding).CheckCards();

		JSONClass locked = obj["locked"].AsObject;
		foreach (JSONNode n in locked["titans_defense"].AsArray) titansDefenders.Add(n.Value);
		foreach (JSONNode n in locked["titans_alliance"].AsArray) titansDefendersAlliance.Add(n.Value);
		// Defender flags go only to ids present in titans. Ids in the lists that have no titan
		// stay in the lists but mark nothing.
		foreach (string id in titansDefenders) if (titans.ContainsKey(id)) titans[id].defender = true;
		foreach (string id in titansDefendersAlliance) if (titans.ContainsKey(id)) titans[id].defenderAlliance = true;

		objTimestamps = Obj(obj, "timestamps");
		foreach (JSONNode n in obj["context_tutorials"].AsArray) contextTutorials.Add(n.Value);
		// Every speed-up type known to the game data starts at 0 and saved counts then overwrite
		// it, so speedUps has an entry for each known type even when the save lists none.
		foreach (int k in GameDataManager.Instance.speedUps.Keys) speedUps[k] = 0;
		foreach (KeyValuePair<string, JSONNode> kv in obj["speedups"].AsObject) speedUps[int.Parse(kv.Key)] = kv.Value.AsInt;
		foreach (KeyValuePair<string, JSONNode> kv in obj["timeboxes"].AsObject)
		{
			int k = int.Parse(kv.Key);
			// Time boxes whose id the game data doesn't know are dropped.
			if (GameDataManager.Instance.timeBoxes.ContainsKey(k)) timeBoxes[k] = new PlayerTimeBoxData(k, kv.Value.AsObject);
		}
		for (PVEMode m = PVEMode.NORMAL; m < PVEMode.COUNT; m++)
		{
			availablePveMaps[m] = new ObmelorDictionary<int, int>();
			foreach (KeyValuePair<string, JSONNode> kv in obj["maps"].AsObject[m.ToString().ToLower()].AsObject)
				availablePveMaps[m][int.Parse(kv.Key)] = kv.Value.AsInt;
		}
		// Each offer type gets an empty dictionary first because ReadOffers indexes offers[t]
		// directly.
		foreach (OfferTypes t in Enum.GetValues(typeof(OfferTypes))) offers[t] = new ObmelorDictionary<string, int>();
		ReadOffers(obj["offers"].AsObject);
		videoAdsRewards = new VideoAdsRewards(obj["video_ads"].AsObject);
		JSONClass boost = obj["boost"].AsObject;
		// damageBoost stays null unless the section has an end time.
		if (boost.ContainsKey("end")) damageBoost = new DamageBoost(boost["end"].AsInt, boost["total"].AsInt);
	}

	/// <summary>
	/// Lowercase enum name used as the JSON key; for example, BuildingType.DEFENSE gives "defense".
	/// </summary>
	private static string Key(BuildingType t)
	{
		return t.ToString().ToLower();
	}

	/// <summary>
	/// Deep-merges f into o. When both are objects, each key of f is merged into o recursively and
	/// keys only in o are kept; otherwise f replaces o. Example: o {level:2, x:{a:1}} and f
	/// {x:{b:2}} give {level:2, x:{a:1,b:2}}. The returned node is o itself, changed in place.
	/// </summary>
	private static JSONNode Merge(JSONNode o, JSONNode f)
	{
		JSONClass oc = o as JSONClass, fc = f as JSONClass;
		// ReferenceEquals tests the cast results directly, bypassing the == operator that
		// SimpleJSON's JSONNode overloads.
		if (ReferenceEquals(oc, null) || ReferenceEquals(fc, null)) return f;
		foreach (KeyValuePair<string, JSONNode> kv in fc) oc[kv.Key] = Merge(oc.ContainsKey(kv.Key) ? oc[kv.Key] : null, kv.Value);
		return oc;
	}

	/// <summary>
	/// Returns parent[key] as an object after removing every key not present in keep, so saved
	/// entries the player no longer owns disappear.
	/// </summary>
	private static JSONClass Section(JSONClass parent, string key, System.Collections.IDictionary keep)
	{
		JSONClass o = Obj(parent, key);
		List<string> gone = new List<string>();
		// Keys are collected first because removing from o while enumerating its keys would break
		// the enumeration.
		foreach (string k in o.Keys) if (!keep.Contains(k)) gone.Add(k);
		foreach (string k in gone) o.Remove(k);
		return o;
	}

	/// <summary>
	/// Makes sure parent[key] is an object, replacing a missing or non-object value with an empty
	/// one, and returns it so writes go into parent.
	/// </summary>
	private static JSONClass Obj(JSONClass parent, string key)
	{
		if (!parent.ContainsKey(key) || !(parent[key] is JSONClass)) parent[key] = new JSONClass();
		return parent[key].AsObject;
	}

	/// <summary>
	/// Builds a JSON array of each item's ToString, so numbers are stored as strings.
	/// </summary>
	private static JSONArray Arr<T>(IEnumerable<T> items)
	{
		JSONArray a = new JSONArray();
		foreach (T i in items) a.Add(i.ToString());
		return a;
	}

	/// <summary>
	/// Writes the current fields into the state object section by section, then persists the whole
	/// object. Scalars are overwritten, and owned collections are trimmed with Section before being
	/// updated entry by entry.
	/// </summary>
	public void SaveData()
	{
		JSONClass s = state;
		JSONClass res = Obj(s, "resources"), pd = Obj(s, "player"), ud = Obj(s, "userData"), b = Obj(s, "buildings");
		res["t"] = new JSONData(titanium);
		res["u"] = new JSONData(uranium);
		res["c"] = new JSONData(credits);
		pd["power"] = new JSONData(totalPower);
		pd["trophies"] = new JSONData(trophies);
		pd["xp"] = new JSONData(xp);
		pd["level"] = new JSONData(levelServerSide);
		// Writes the checkpoint once one was parsed or set; the key stays absent while the -777
		// default stands and was never stored.
		if (checkPoint != -777 || pd.ContainsKey("checkpoint")) pd["checkpoint"] = new JSONData(checkPoint);
		pd["pve_points"] = new JSONData(PveEventPoints);
		pd["autobattle_ts"] = new JSONData(autoBattleTs);
		pd["autobattle"] = new JSONData(autoBattleUnlocked);
		ud["pvp_name"] = allianceData.playerName ?? string.Empty;
		ud["icon"] = new JSONData(allianceData.icon);
		// The alliance section is written once an alliance id is set or the section exists. After
		// ClearAllianceInfo it therefore stays, with id 0 and rank 0, rather than being removed.
		if (allianceData.allianceId != 0 || s.ContainsKey("alliance"))
		{
			JSONClass al = Obj(s, "alliance");
			al["id"] = new JSONData(allianceData.allianceId);
			al["name"] = allianceData.allianceName ?? string.Empty;
			al["rank"] = new JSONData(allianceData.rank);
			if (allianceFlag != null) al["flag"] = allianceFlag.ToString();
		}

		JSONClass pieces = Section(s, "pieces", titanParts);
		foreach (KeyValuePair<string, PlayerTitanPart> kv in titanParts)
		{
			JSONClass o = Obj(pieces, kv.Key);
			// Stored piece fields win over CreateJSONData, except rarity, which is always
			// refreshed; new keys are added.
			foreach (KeyValuePair<string, JSONNode> f in kv.Value.CreateJSONData())
				if (!o.ContainsKey(f.Key) || f.Key == "rarity") o[f.Key] = f.Value;
			// A linked part stores its titan uid. An unlinked part clears a stored titan id only
			// when that id still names an existing titan.
			if (kv.Value.titan != null) o["titan"] = kv.Value.titan.uid;
			else if (o.ContainsKey("titan") && titans.ContainsKey(o["titan"].Value)) o["titan"] = string.Empty;
		}
		JSONClass ts = Section(s, "titans", titans);
		int now = Utils.GetTimestamp();
		foreach (KeyValuePair<string, Titan> kv in titans)
		{
			Titan t = kv.Value;
			JSONClass o = Obj(ts, kv.Key);
			o["arml"] = t.arm_left != null ? t.arm_left.uid : string.Empty;
			o["armr"] = t.arm_right != null ? t.arm_right.uid : string.Empty;
			o["body"] = t.body != null ? t.body.uid : string.Empty;
			o["legs"] = t.legs != null ? t.legs.uid : string.Empty;
			o["xp"] = new JSONData((long)t.xp);
			// end is written when a repair is running, or when the stored value is empty or not
			// yet past now. Example: with now 1000 and endRepairTs 0, a stored end of 1200 is
			// overwritten with 0, while a stored 900 is left as it is. -1 is stored as an empty
			// string.
			if (t.endRepairTs != 0 || (o.ContainsKey("end") && (o["end"].Value == string.Empty || o["end"].AsInt >= now)))
				o["end"] = t.endRepairTs == -1 ? new JSONData(string.Empty) : new JSONData(t.endRepairTs);
			// armor is only refreshed where it is already stored, never added.
			if (o.ContainsKey("armor")) o["armor"] = new JSONData((long)t.armor);
			// A collected titan loses its collect key; otherwise collect is written, with -1
			// stored as an empty string.
			if (t.collected) o.Remove("collect");
			else o["collect"] = t.collect == -1 ? new JSONData(string.Empty) : new JSONData(t.collect);
		}
		JSONClass arts = Section(s, "artifacts", artifacts);
		foreach (KeyValuePair<string, int> kv in artifacts) arts[kv.Key] = new JSONData(kv.Value);
		JSONClass pls = Section(s, "pilots", pilots);
		foreach (KeyValuePair<string, PlayerPilot> kv in pilots)
		{
			PlayerPilot p = kv.Value;
			JSONClass o = Obj(pls, kv.Key), sk = Obj(o, "skills");
			o["xp"] = new JSONData(p.xp);
			o["medals"] = new JSONData(p.medals);
			// The pilot's titan link is removed when the pilot has none and the stored id names an
			// existing titan. Skills are merged key by key, so skills absent from p.skills stay
			// stored.
			if (p.titan != null) o["titan"] = p.titan.uid;
			else if (o.ContainsKey("titan") && titans.ContainsKey(o["titan"].Value)) o.Remove("titan");
			foreach (KeyValuePair<string, int> k in p.skills) sk[k.Key] = new JSONData(k.Value);
		}
		// Buildings are stored once levelled above 0 or already present, and Merge keeps stored
		// keys that CreateJSONData doesn't produce.
		foreach (KeyValuePair<BuildingType, PlayerBuilding> kv in buildings)
			if (kv.Value.currentLevel > 0 || b.ContainsKey(Key(kv.Key)))
				b[Key(kv.Key)] = Merge(b.ContainsKey(Key(kv.Key)) ? b[Key(kv.Key)] : null, kv.Value.CreateJSONData());
		JSONClass fr = Obj(s, "forges");
		foreach (KeyValuePair<int, int> kv in forge.free) fr[kv.Key.ToString()] = new JSONData(kv.Value);
		Obj(s, "pvp")["start"] = new JSONData((buildings[BuildingType.DEFENSE] as DefenseBuilding).startTs);
		JSONClass locked = Obj(s, "locked");
		locked["titans_defense"] = Arr(titansDefenders);
		locked["titans_alliance"] = Arr(titansDefendersAlliance);
		s["goals"] = Merge(s.ContainsKey("goals") ? s["goals"] : null, goals.CreateJSONData());
		// objTimestamps was taken from this same object at parse time, so unless it was replaced
		// since, this reassigns the same node.
		s["timestamps"] = objTimestamps;
		s["context_tutorials"] = Arr(contextTutorials);
		JSONClass su = Obj(s, "speedups");
		// A zero count is written only over an existing key, so the zero entries ParseUserData
		// seeds for every known type aren't all saved.
		foreach (KeyValuePair<int, int> kv in speedUps) if (kv.Value != 0 || su.ContainsKey(kv.Key.ToString())) su[kv.Key.ToString()] = new JSONData(kv.Value);
		// Time boxes and maps are written over existing keys without removing any, unlike offers
		// below.
		JSONClass tb = Obj(s, "timeboxes");
		foreach (KeyValuePair<int, PlayerTimeBoxData> kv in timeBoxes)
		{
			JSONClass o = Obj(tb, kv.Key.ToString());
			o["start"] = new JSONData(kv.Value.start);
			o["claimed"] = Arr(kv.Value.claimed);
		}
		JSONClass maps = Obj(s, "maps");
		foreach (KeyValuePair<PVEMode, ObmelorDictionary<int, int>> m in availablePveMaps)
		{
			JSONClass o = Obj(maps, m.Key.ToString().ToLower());
			foreach (KeyValuePair<int, int> kv in m.Value) o[kv.Key.ToString()] = new JSONData(kv.Value);
		}
		JSONClass of = Obj(s, "offers");
		foreach (KeyValuePair<OfferTypes, ObmelorDictionary<string, int>> t in offers)
		{
			// Each offer type's section is trimmed to the offers held now, so removed ones drop
			// out.
			JSONClass o = Section(of, t.Key.ToString().ToLower(), t.Value);
			foreach (KeyValuePair<string, int> kv in t.Value) o[kv.Key] = new JSONData(kv.Value);
		}
		JSONClass va = Obj(s, "video_ads"), cnt = Obj(va, "counter"), last = Obj(va, "last");
		foreach (KeyValuePair<string, VideoAdsRewards.VideoAdData> kv in videoAdsRewards.Dictionary)
		{
			cnt[kv.Key] = new JSONData(kv.Value.Seen);
			last[kv.Key] = new JSONData(kv.Value.LastTS);
			// Besides the counter and last maps, each ad type's AdditionalData sits directly under
			// its type name in video_ads.
			va[kv.Key] = kv.Value.AdditionalData;
		}
		if (damageBoost != null)
		{
			JSONClass o = Obj(s, "boost");
			o["end"] = new JSONData(damageBoost.end);
			o["total"] = new JSONData(damageBoost.numBoosts);
		}
		// PlayerPrefs keeps the whole state as one string under storedPlayer, and Save flushes it
		// to disk.
		PlayerPrefs.SetString("storedPlayer", s.ToString());
		PlayerPrefs.Save();
	}

	#region Resources
	public int GetTitanium() { return titanium; }
	public int GetUranium() { return uranium; }
	public int GetCredits() { return credits; }
	public int GetMaximumTitaniumStorage() { return GameDataManager.Instance.MaxTitanium; }
	public int GetMaximumUraniumStorage() { return GameDataManager.Instance.MaxUranium; }
	public bool CanGatherTitanium() { return titanium < GetMaximumTitaniumStorage(); }
	public bool CanGatherUranium() { return uranium < GetMaximumUraniumStorage(); }

	/// <summary>
	/// Titanium and uranium are capped at storage unless overMax is set; credits are never capped.
	/// origin and origin_attr don't affect the result, and nothing is saved unless save is true.
	/// </summary>
	public void AddResources(int t, int u, int c = 0, bool overMax = false, string origin = "", string origin_attr = "", bool save = false)
	{
		// Max keeps an amount already above the cap instead of cutting it: titanium 900 with cap
		// 1000 and t 300 gives 1000, and titanium 1200 with t 100 stays 1200. Without overMax a
		// negative t leaves titanium unchanged, since the Max restores the old amount.
		titanium = overMax ? titanium + t : Mathf.Max(titanium, Mathf.Min(titanium + t, GetMaximumTitaniumStorage()));
		uranium = overMax ? uranium + u : Mathf.Max(uranium, Mathf.Min(uranium + u, GetMaximumUraniumStorage()));
		credits += c;
		if (save) SaveData();
	}

	/// <summary>
	/// Each missing value is the shortfall, or 0 when covered: t 500 with 300 titanium gives
	/// missingT 200.
	/// </summary>
	public bool ResourcesAvailable(int t, int u, int c, out int missingT, out int missingU, out int missingC)
	{
		missingT = Mathf.Max(0, t - titanium);
		missingU = Mathf.Max(0, u - uranium);
		missingC = Mathf.Max(0, c - credits);
		return missingT == 0 && missingU == 0 && missingC == 0;
	}

	/// <summary>
	/// All or nothing: if any resource is short it returns false with nothing removed; otherwise it
	/// subtracts all three and saves by default.
	/// </summary>
	public bool RemoveResources(int t, int u, int c, string origin = "", string origin_attr = "", bool save = true)
	{
		int a, b, d;
		if (!ResourcesAvailable(t, u, c, out a, out b, out d)) return false;
		titanium -= t;
		uranium -= u;
		credits -= c;
		if (save) SaveData();
		return true;
	}
	#endregion

	#region Buildings
	public PlayerBuilding GetBuildingByBuildingType(BuildingType type)
	{
		return buildings.ContainsKey(type) ? buildings[type] : null;
	}

	// a goal names its building as the data does ("main_base")
	public PlayerBuilding GetBuildingByBuildingType(string type)
	{
		// Enum.Parse ignores case here and throws ArgumentException for a name that matches no
		// BuildingType.
		return GetBuildingByBuildingType((BuildingType)System.Enum.Parse(typeof(BuildingType), type, true));
	}

	public int GetBuildingLevelByBuildingType(BuildingType type)
	{
		PlayerBuilding b = GetBuildingByBuildingType(type);
		return b == null ? 0 : b.currentLevel;
	}

	/// <summary>
	/// The cast throws if the ALLIANCE building is another type; the three properties below read
	/// and write their counters through it.
	/// </summary>
	private AlliancesBuilding alliance { get { return (AlliancesBuilding)buildings[BuildingType.ALLIANCE]; } }
	public int allianceWarAttacks { get { return alliance.allianceWarAttacks; } set { alliance.allianceWarAttacks = value; } }
	public int allianceWarDefends { get { return alliance.allianceWarDefends; } set { alliance.allianceWarDefends = value; } }
	public int allianceWarActionsTS { get { return alliance.allianceWarActionsTS; } set { alliance.allianceWarActionsTS = value; } }

	/// <summary>
	/// Picks a turret model suffix from the defense building level. The stat named by the model's
	/// reference (armor, dmg or bonus) is computed for that level and rounded; any other reference
	/// yields 0.
	/// </summary>
	public string GetModelSuffix(string defense)
	{
		GameDataManager g = GameDataManager.Instance;
		DefenseData d = g.defensesData[defense];
		int lvl = GetBuildingLevelByBuildingType(BuildingType.DEFENSE);
		string r = g.turretModels[defense].reference;
		float v = r == "armor" ? Utils.GetValue(lvl, g.defensesLevelMax, d.armorMin, d.armorMax, d.armorLast)
			: r == "dmg" ? Utils.GetValue(lvl, g.defensesLevelMax, d.dpsMin, d.dpsMax, d.dpsLast)
			: r == "bonus" ? Utils.GetValue(lvl, g.defensesLevelMax, d.bonusMin, d.bonusMax, d.bonusLast) : 0;
		int value = r == "armor" || r == "dmg" || r == "bonus" ? Mathf.RoundToInt(v) : 0, counter = 0;
		// Counts thresholds from the start of values that the stat reaches and stops at the first
		// one it doesn't, so the values are read as ascending.
		foreach (int val in g.turretModels[defense].values)
		{
			if (value < val) break;
			counter++;
		}
		// Fewer than two thresholds reached gives no suffix. Example: values {0,100,250} with stat
		// 180 reach two thresholds, giving "_Ev1".
		return counter < 2 ? string.Empty : "_Ev" + (counter - 1);
	}

	/// <summary>
	/// Opens every building whose lowercase key equals the Feature or Section of either unlock
	/// entry; ids missing from UnlockDict are skipped.
	/// </summary>
	public void CheckUnlockedThings(int feature, int section, int defenseLevel)
	{
		foreach (int id in new int[] { feature, section })
		{
			if (!GameDataManager.Instance.UnlockDict.ContainsKey(id)) continue;
			UnlockData u = GameDataManager.Instance.UnlockDict[id];
			foreach (KeyValuePair<BuildingType, PlayerBuilding> kv in buildings)
				if (Key(kv.Key) == u.Feature || Key(kv.Key) == u.Section) kv.Value.Open();
		}
		PlayerBuilding def = buildings[BuildingType.DEFENSE];
		// The defense level is only ever raised to defenseLevel, never lowered.
		if (def.currentLevel < defenseLevel) def.currentLevel = defenseLevel;
		SaveData();
	}
	#endregion

	#region Maps
	/// <summary>
	/// A normal level is playable if its id is at or below the lowest configured level id, is
	/// already completed, or directly follows a completed id. Example: with lowest 1 and completed
	/// {1,2,3}, level 4 is playable and 6 isn't. With no configured levels the lowest stays
	/// int.MaxValue and every id passes.
	/// </summary>
	public bool CanPlayLevel(int levelId)
	{
		ObmelorDictionary<int, int> done = availablePveMaps[PVEMode.NORMAL];
		int first = int.MaxValue;
		foreach (int k in GameDataManager.Instance.levelGeneratorData[PVEMode.NORMAL].Keys) first = Mathf.Min(first, k);
		return levelId <= first || done.ContainsKey(levelId) || done.ContainsKey(levelId - 1);
	}

	public int GetCompletedLevelsForSector(int sector)
	{
		int n = 0;
		foreach (LevelGeneratorData g in GameDataManager.Instance.levelGeneratorData[PVEMode.NORMAL].Values)
			if (g.sector == sector && availablePveMaps[PVEMode.NORMAL].ContainsKey(g.levelId)) n++;
		return n;
	}

	/// <summary>
	/// Complete once the count of finished levels reaches the sector's configured level count.
	/// </summary>
	public bool SectorComplete(int sector)
	{
		return GetCompletedLevelsForSector(sector) >= GameDataManager.Instance.GetNumLevelsForSector(sector);
	}

	/// <summary>
	/// Built fresh on each read: the classes allowed by any currently playable normal level, each
	/// listed once, in first-seen order.
	/// </summary>
	public List<TitanClass> allowedClasses
	{
		get
		{
			List<TitanClass> l = new List<TitanClass>();
			foreach (LevelGeneratorData g in GameDataManager.Instance.levelGeneratorData[PVEMode.NORMAL].Values)
				if (CanPlayLevel(g.levelId))
					foreach (TitanClass c in g.allowedClasses) if (!l.Contains(c)) l.Add(c);
			return l;
		}
	}
	#endregion

	#region Level
	/// <summary>
	/// Level reached with value extra xp. px[l].xp is the total needed to leave level l, and the
	/// result never exceeds playerXpMax.
	/// </summary>
	public int GetLevelWithhAddValue(int value)
	{
		ObmelorDictionary<int, PlayerLevel> px = GameDataManager.Instance.playerXp;
		// Example: with px[1].xp 100, px[2].xp 250 and xp 120, 120 ≥ 100 moves to level 2, and 120
		// < 250 stops there, giving level 2.
		int l = 1;
		while (l < GameDataManager.Instance.playerXpMax && px.ContainsKey(l) && xp + value >= px[l].xp) l++;
		return l;
	}

	public int Level { get { return GetLevelWithhAddValue(0); } }
	public int GetCurrentLevel() { return Level; }
	/// <summary>
	/// The xp threshold of the level below, for example 100 at level 2 in the example above; 0 when
	/// the table has no such entry.
	/// </summary>
	public int GetPreviousLevelXPWithAddValue(int value)
	{
		int l = GetLevelWithhAddValue(value) - 1;
		return GameDataManager.Instance.playerXp.ContainsKey(l) ? GameDataManager.Instance.playerXp[l].xp : 0;
	}
	public int PreviousLevelXP { get { return GetPreviousLevelXPWithAddValue(0); } }

	/// <summary>
	/// Returns how many levels the added xp crossed; callback runs after xp changes and before the
	/// count is taken.
	/// </summary>
	public int AddXP(int value, Action callback)
	{
		int before = Level;
		xp += value;
		if (callback != null) callback();
		return Level - before;
	}
	#endregion

	#region Titans and pieces
	public ObmelorDictionary<string, PlayerTitanPart> GetTitanParts() { return titanParts; }

	/// <summary>
	/// A new dictionary on each read, holding only collected titans that have every piece.
	/// </summary>
	public ObmelorDictionary<string, Titan> completedTitans
	{
		get
		{
			ObmelorDictionary<string, Titan> d = new ObmelorDictionary<string, Titan>();
			foreach (KeyValuePair<string, Titan> kv in titans) if (kv.Value.collected && kv.Value.HasAllPieces()) d.Add(kv.Key, kv.Value);
			return d;
		}
	}

	public bool canFuse { get { return completedTitans.Count > 0; } }

	public List<Titan> GetTitans(TitanClass tc)
	{
		List<Titan> l = new List<Titan>();
		foreach (Titan t in titans.Values) if (t.titanClass == tc) l.Add(t);
		return l;
	}

	/// <summary>
	/// First titan in the dictionary's enumeration order, or null when there are none.
	/// </summary>
	public Titan GetFirstTitan()
	{
		foreach (Titan t in titans.Values) return t;
		return null;
	}

	/// <summary>
	/// 0 when the player has no titan of that class.
	/// </summary>
	public uint GetMaxTitanPower(TitanClass tc)
	{
		uint m = 0;
		foreach (Titan t in GetTitans(tc)) m = Math.Max(m, t.power);
		return m;
	}

	/// <summary>
	/// Next numeric id: the highest id parsed from ids and also, plus one; non-numeric ids are
	/// ignored. Example: ids "3", "7", "x" with also "9" give 10, and nothing numeric gives 1.
	/// GetNextPieceID passes exclude as also, so ids listed there aren't reused.
	/// </summary>
	private static int NextId(IEnumerable<string> ids, List<string> also)
	{
		int m = 0, v;
		foreach (string s in ids) if (int.TryParse(s, out v)) m = Mathf.Max(m, v);
		if (also != null) foreach (string s in also) if (int.TryParse(s, out v)) m = Mathf.Max(m, v);
		return m + 1;
	}

	public string GetNextPieceID(List<string> exclude = null) { return NextId(titanParts.Keys, exclude).ToString(); }
	public string GetNextTitanID() { return NextId(titans.Keys, null).ToString(); }

	/// <summary>
	/// Adds a piece and tries to fit it into the titan of its collection, returning what to
	/// celebrate. unlocked is only ever switched on, so a caller can pass one flag through several
	/// calls to learn whether any of them produced something.
	/// </summary>
	public PieceCelebrationData AddTitanPart(PlayerTitanPart ptp, ref bool unlocked)
	{
		// An empty or already used uid is replaced with the next free numeric id, so no owned
		// piece is overwritten.
		if (string.IsNullOrEmpty(ptp.uid) || titanParts.ContainsKey(ptp.uid)) ptp.uid = GetNextPieceID();
		titanParts[ptp.uid] = ptp;
		modifiedTitanParts.Add(ptp.uid);
		PieceCelebrationType type = PieceCelebrationType.NONE;
		uint old = 0;
		TitanPart tp = ptp.titanPart;
		// The collection lookup uses the attack type only for arms; other parts match on
		// AttackType.NONE. A piece with no collection is stored with no celebration.
		TitanCollectionData tcd = GameDataManager.Instance.GetTitanCollectionData(tp.titanClass, tp.titanCategory, tp.partType == TitanPartType.ARM ? tp.attackType : AttackType.NONE, tp.partModification);
		if (tcd != null)
		{
			string id = tcd.id.ToString();
			// A titan is keyed by its collection id and created when the first piece of that
			// collection arrives.
			if (!titans.ContainsKey(id)) titans.Add(id, new Titan(tcd.titanClass) { uid = id });
			Titan t = titans[id];
			// cur is the slot the piece would fill: body or legs, and for an arm null while the
			// left slot is free, otherwise the right arm.
			PlayerTitanPart cur = tp.partType == TitanPartType.BODY ? t.body : tp.partType == TitanPartType.LEGS ? t.legs : t.arm_left == null ? null : t.arm_right;
			// The piece is slotted only when that slot is empty and the titan isn't yet collected;
			// stats, power and offers are then recomputed.
			if (cur == null && !t.collected)
			{
				if (tp.partType == TitanPartType.BODY) t.body = ptp;
				else if (tp.partType == TitanPartType.LEGS) t.legs = ptp;
				else if (t.arm_left == null) t.arm_left = ptp;
				else t.arm_right = ptp;
				ptp.titan = t;
				type = t.HasAllPieces() ? PieceCelebrationType.TITAN_COMPLETED : PieceCelebrationType.NEW;
				if (!modifiedCollections.Contains(tcd.id)) modifiedCollections.Add(tcd.id);
				t.CalculateStats();
				t.CalculatePower();
				CheckForOffer(t);
			}
			else if (cur != null && cur.rarity < ptp.rarity)
			{
				// A higher-rarity piece for an occupied slot isn't slotted. It only reports BETTER
				// with the current piece's damage for arms, or its armor otherwise.
				type = PieceCelebrationType.BETTER;
				old = tp.partType == TitanPartType.ARM ? cur.damage : cur.armor;
			}
		}
		unlocked |= type != PieceCelebrationType.NONE;
		return new PieceCelebrationData(type, old, ptp);
	}

	public void RemoveTitanPart(string uid)
	{
		titanParts.Remove(uid);
		modifiedTitanParts.Remove(uid);
	}

	/// <summary>
	/// Also drops the titan from both defender lists, so SaveData doesn't store its id as locked.
	/// </summary>
	public void RemoveTitan(string uid)
	{
		titans.Remove(uid);
		titansDefenders.Remove(uid);
		titansDefendersAlliance.Remove(uid);
	}

	/// <summary>
	/// Adds count to the held amount, starting from 0, and always reports
	/// ArtifactCelebrationType.NONE with the new total.
	/// </summary>
	public ArtifactCelebrationData AddArtifact(Artifact a, int count = 1)
	{
		artifacts[a.name] = (artifacts.ContainsKey(a.name) ? artifacts[a.name] : 0) + count;
		return new ArtifactCelebrationData(ArtifactCelebrationType.NONE, a, artifacts[a.name]);
	}

	/// <summary>
	/// Never goes below 0, and creates an entry at 0 for an unknown id.
	/// </summary>
	public void RemoveArtifact(string id, int count)
	{
		artifacts[id] = Mathf.Max(0, (artifacts.ContainsKey(id) ? artifacts[id] : 0) - count);
	}
	#endregion

	#region Pilots
	/// <summary>
	/// A pilot already held is left untouched.
	/// </summary>
	public void AddPilot(PilotData pd)
	{
		if (!pilots.ContainsKey(pd.name)) pilots.Add(pd.name, new PlayerPilot(pd));
	}

	public PilotCelebrationData AddCards(string pilot, int cards, bool fromUserData = false)
	{
		return (buildings[BuildingType.ACADEMY] as AcademyBuilding).AddCards(pilot, cards, fromUserData);
	}

	public int GetPilotMedals(string pilot)
	{
		return pilots.ContainsKey(pilot) ? pilots[pilot].medals : 0;
	}

	public int MaxPilotLevel()
	{
		int m = 0;
		foreach (PlayerPilot p in pilots.Values) m = Mathf.Max(m, p.level);
		return m;
	}

	/// <summary>
	/// Highest skill level among pilots whose titan type has this class, or 0 when there are none.
	/// </summary>
	public int GetMaxSkillLevel(TitanClass tc)
	{
		int m = 0;
		foreach (PlayerPilot p in pilots.Values)
			if (GameDataManager.Instance.titanTypes[p.pilotData.titanId].titanClass == tc)
				foreach (int l in p.skills.Values) m = Mathf.Max(m, l);
		return m;
	}
	#endregion

	#region Items
	public void AddSpeedUp(int type, int amount)
	{
		speedUps[type] = (speedUps.ContainsKey(type) ? speedUps[type] : 0) + amount;
	}

	public void UseSpeedUp(int type)
	{
		// Ignores unknown types and never goes below zero.
		if (speedUps.ContainsKey(type) && speedUps[type] > 0) speedUps[type]--;
	}

	/// <summary>
	/// autoBattleTs is the start from which points accrue, one per timeToNextPoint up to maxPoints.
	/// When it is 0 or the pool is full, a use sets the start so that exactly maxPoints − 1 points
	/// remain; otherwise the start moves one interval later, spending a point.
	/// </summary>
	public void AutoBattleUsed()
	{
		AutoBattleData d = GameDataManager.Instance.autoBattleData;
		int now = Utils.GetTimestamp();
		// Example: with maxPoints 3, interval 600, now 10000 and autoBattleTs 0, it becomes 8800,
		// and floor(1200/600) leaves 2 points; the next use moves it to 9400, leaving 1.
		if (autoBattleTs == 0 || Mathf.FloorToInt((now - autoBattleTs) / (float)d.timeToNextPoint) >= d.maxPoints)
			autoBattleTs = now - (d.maxPoints - 1) * d.timeToNextPoint;
		else
			autoBattleTs += d.timeToNextPoint;
		SaveData();
	}

	/// <summary>
	/// AutoBattleUsed reads 0 as a full pool.
	/// </summary>
	public void RefillAutoBattle()
	{
		autoBattleTs = 0;
		SaveData();
	}

	/// <summary>
	/// Rewards are keyed by the defense building level and by the battle level of the highest
	/// trophy threshold not above trophiesValue.
	/// </summary>
	public Dictionary<int, int> GetPvpForgeRewards(int trophiesValue)
	{
		GameDataManager g = GameDataManager.Instance;
		Dictionary<int, int> r = new Dictionary<int, int>();
		int world = GetBuildingLevelByBuildingType(BuildingType.DEFENSE), best = int.MinValue, battle = 0;
		// Example: thresholds {0:1, 500:2, 1000:3} with 750 trophies give battle level 2. If no
		// threshold is at or below the trophies, battle stays 0; an unknown level pair returns an
		// empty dictionary.
		foreach (KeyValuePair<int, int> kv in g.pvpRewardsBattleLevel)
			if (kv.Key <= trophiesValue && kv.Key > best) { best = kv.Key; battle = kv.Value; }
		if (g.pvpForgeRewards.ContainsKey(world) && g.pvpForgeRewards[world].ContainsKey(battle))
			foreach (KeyValuePair<int, int> p in g.pvpForgeRewards[world][battle]) r[p.Key] = (r.ContainsKey(p.Key) ? r[p.Key] : 0) + p.Value;
		return r;
	}

	/// <summary>
	/// Lowest id among free forge boxes, or int.MaxValue when none exists.
	/// </summary>
	public int GetCurrentFree()
	{
		int id = int.MaxValue;
		foreach (ForgeBoxData f in GameDataManager.Instance.forgeBoxes.Values) if (f.type == ForgeType.FREE && f.id < id) id = f.id;
		return id;
	}

	/// <summary>
	/// Non-free boxes always show; a free one shows when it is the current free box or the forge
	/// holds it. level isn't used.
	/// </summary>
	public bool ShowShouldForge(int id, int level, int type)
	{
		return type != (int)ForgeType.FREE || id == GetCurrentFree() || forge.HasFree(id);
	}

	public void ShowShouldPremiumForge(int id, int level, out bool show, out bool shine)
	{
		ForgeBoxData f = GameDataManager.Instance.forgeBoxes[id];
		int now = Utils.GetTimestamp();
		// A box with no positive duration always shows; otherwise it shows from start up to, but
		// not including, start + duration.
		show = f.duration <= 0 || (now >= f.start && now < f.start + f.duration);
		shine = false; // locks the box (NewForgeController); forge.json names no level that locks a premium box
	}
	#endregion

	#region Offers
	/// <summary>
	/// Each offer type reads the section named by its lowercase name, and the stored values are the
	/// offer start times. Existing entries are overwritten, but none are removed.
	/// </summary>
	private void ReadOffers(JSONClass obj)
	{
		foreach (OfferTypes t in Enum.GetValues(typeof(OfferTypes)))
			foreach (KeyValuePair<string, JSONNode> kv in obj[t.ToString().ToLower()].AsObject)
				offers[t][kv.Key] = kv.Value.AsInt;
	}

	public void LoadOffers()
	{
		ReadOffers(ConnectionManager.Instance.offers);
	}

	/// <summary>
	/// The three titan offer types share global durations from offersConst; every other type uses
	/// its own time field.
	/// </summary>
	private int OfferDuration(OfferTypes t, JSONClass data)
	{
		JSONClass c = GameDataManager.Instance.offersConst;
		switch (t)
		{
			case OfferTypes.LAST_PART: return c["time_titan_last_part"].AsInt;
			case OfferTypes.TITAN_COMPLETED: return c["time_titan_completed"].AsInt;
			case OfferTypes.TITAN_CLAIM: return c["time_titan_claim"].AsInt;
			default: return data["time"].AsInt;
		}
	}

	/// <summary>
	/// Returns the first offer still running, in enumeration order, as {type, offer data, start
	/// time, titan id as an int for titan offers or else null, offer key}, or null when none is
	/// running.
	/// </summary>
	public object[] GetCurrentOffer()
	{
		int now = Utils.GetTimestamp();
		foreach (KeyValuePair<OfferTypes, ObmelorDictionary<string, int>> t in offers)
		{
			ObmelorDictionary<string, JSONClass> data = GameDataManager.Instance.offers[t.Key];
			foreach (KeyValuePair<string, int> kv in t.Value)
			{
				// Offers missing from the game data or past start + duration are skipped. Example:
				// start 1000 with duration 3600 runs while now is below 4600.
				if (!data.ContainsKey(kv.Key) || now >= kv.Value + OfferDuration(t.Key, data[kv.Key])) continue;
				bool titan = t.Key == OfferTypes.LAST_PART || t.Key == OfferTypes.TITAN_COMPLETED || t.Key == OfferTypes.TITAN_CLAIM;
				return new object[] { t.Key, data[kv.Key], kv.Value, titan ? (object)int.Parse(kv.Key) : null, kv.Key };
			}
		}
		return null;
	}

	/// <summary>
	/// Records the offer that matches the titan's state: claim if collected and complete, completed
	/// if complete, otherwise last part, but only when exactly one part is missing.
	/// </summary>
	public void CheckForOffer(Titan t)
	{
		OfferTypes type = t.collected && t.HasAllPieces() ? OfferTypes.TITAN_CLAIM : t.HasAllPieces() ? OfferTypes.TITAN_COMPLETED : OfferTypes.LAST_PART;
		if (type == OfferTypes.LAST_PART && !t.HasOneMissingPart()) return;
		// Needs a configured offer for this titan uid, and starts an offer only once: an existing
		// start time is never reset.
		if (GameDataManager.Instance.offers[type].ContainsKey(t.uid) && !offers[type].ContainsKey(t.uid))
			offers[type].Add(t.uid, Utils.GetTimestamp());
	}

	/// <summary>
	/// Grants a purchased offer's contents and saves once at the end, since AddResources here
	/// doesn't save.
	/// </summary>
	public void GiveOffers(JSONClass data, string productId)
	{
		// overMax is true so bought resources aren't cut at storage limits.
		AddResources(data["t"].AsInt, data["u"].AsInt, data["c"].AsInt, true, "offer_purchase_" + productId, "offer");
		foreach (KeyValuePair<string, JSONNode> kv in data["items"].AsObject["speedups"].AsObject) AddSpeedUp(int.Parse(kv.Key), kv.Value.AsInt);
		foreach (KeyValuePair<string, JSONNode> kv in data["pilot_cards"].AsObject) AddCards(kv.Key, kv.Value.AsInt, true);
		foreach (KeyValuePair<string, JSONNode> kv in data["forge_packages"].AsObject) forge.AddFree(int.Parse(kv.Key), kv.Value.AsInt);
		bool u = false;
		// The celebration flag from AddTitanPart is discarded.
		foreach (JSONNode n in data["pieces"].AsArray) AddTitanPart(PlayerTitanPart.CreateFromTitanJSON(n.AsObject, false), ref u);
		SaveData();
	}
	#endregion

	#region Video ads
	/// <summary>
	/// Returns the ad type's record, creating it if needed, with Seen reset to 0 once the last view
	/// falls on a different 86400-second day. Example: LastTS 172799 is day 1 and now 172800 is day
	/// 2, so the count resets.
	/// </summary>
	private VideoAdsRewards.VideoAdData Ad(string type)
	{
		videoAdsRewards.AddAdType(type);
		VideoAdsRewards.VideoAdData d = videoAdsRewards.Dictionary[type];
		if (d.LastTS / 86400 != Utils.GetTimestamp() / 86400) d.Seen = 0;
		return d;
	}

	/// <summary>
	/// An ad may be watched when the config has a reward for the next view number; for example,
	/// Seen 2 asks for key 3.
	/// </summary>
	public bool CanSeeAnAd(string type)
	{
		return GameDataManager.Instance.videoAdsData[type].ContainsKey(Ad(type).Seen + 1);
	}

	public void VideoAdSeen(string type, JSONClass obj)
	{
		VideoAdsRewards.VideoAdData d = Ad(type);
		d.VideoAdSeen();
		ObmelorDictionary<int, IVideoAds> ads = GameDataManager.Instance.videoAdsData[type];
		// The reward is looked up by the Seen count left after VideoAdSeen. With no entry there is
		// no reward, but the view is still saved.
		if (ads.ContainsKey(d.Seen)) ads[d.Seen].GiveRewards(obj);
		SaveData();
	}

	/// <summary>
	/// Refreshes the timestamp through UpdateVideoAdTS and saves; apart from the daily reset in Ad,
	/// Seen isn't touched here.
	/// </summary>
	public void VideoAdNotSeet(string type)
	{
		Ad(type).UpdateVideoAdTS();
		SaveData();
	}
	#endregion

	#region Alliance and battles
	public void SetAllianceInfo(JSONClass obj)
	{
		// Accepts both shapes: an alliance key when present, otherwise id as in the saved section.
		// Rank defaults to 1, and the flag is replaced only by a non-empty value, so an old flag
		// stays otherwise.
		allianceData.allianceId = obj.ContainsKey("alliance") ? obj["alliance"].AsInt : obj["id"].AsInt;
		allianceData.allianceName = obj["name"].Value;
		allianceData.rank = obj.ContainsKey("rank") ? obj["rank"].AsInt : 1;
		if (!string.IsNullOrEmpty(obj["flag"].Value)) allianceFlag = new FlagAlliance(obj["flag"].Value);
	}

	public void SetAllianceInfo(AllianceCreateData data)
	{
		// int.Parse throws FormatException for a non-numeric id; a newly created alliance starts
		// at rank 1.
		allianceData.allianceId = int.Parse(data.id);
		allianceData.allianceName = data.allianceName;
		allianceData.rank = 1;
		allianceFlag = data.flag;
	}

	/// <summary>
	/// Resets to id 0 with no flag; SaveData still writes the alliance section with these values
	/// because it already exists.
	/// </summary>
	public void ClearAllianceInfo()
	{
		allianceData.allianceId = 0;
		allianceData.allianceName = string.Empty;
		allianceData.rank = 0;
		allianceFlag = null;
	}

	public void AddLocalBattleResult(int seed, string attacker, string defender, PVPResultData data)
	{
		// The key is attacker_defender_seed, for example "12_34_99"; a repeated triple replaces
		// the earlier result.
		battleResults[string.Format("{0}_{1}_{2}", attacker, defender, seed)] = data;
	}
	#endregion
}
