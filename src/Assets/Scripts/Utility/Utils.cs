/*
 * Gathers the static helpers that screens and managers call. They cover server time and its
 * display strings, level and XP curves for skills, titan ranks and pilots, parsing game-data
 * strings into enums, device ids and request signing, the record of a PvP battle in progress, and
 * titan loading and shader changes. The XP helpers build on GetValue. StorePVPInfo writes the PvP
 * record under one PlayerPrefs key, CheckStoredPVP reads it, and CleanStorePVP deletes it. The
 * timers and the common request fields read the server clock through GetTimestamp.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Utils
{
	/// <summary>
	/// The PlayerPrefs key that StorePVPInfo, CheckStoredPVP and CleanStorePVP share; the record
	/// lives there between those calls.
	/// </summary>
	const string PvPInfoKey = "pvp_info";

	#region Time

	// seconds since the epoch on the server's clock
	public static int GetTimestamp()
	{
		// Fractions are dropped, so 1700000000.9 becomes 1700000000.
		return (int)Math.Floor(CustomTime.serverTime);
	}

	public static double GetTimestampDouble()
	{
		return CustomTime.serverTime;
	}

	// the two largest units: "1d 02h", "3h 05m", "4m 09s", "7s"
	public static string SecondsToDHMS(int seconds)
	{
		// A negative input is treated as zero and gives "0s".
		if (seconds < 0)
			seconds = 0;
		// Trace for 93784: d = 1, h = 26 % 24 = 2, m = 1563 % 60 = 3, s = 4, so the result is "1d
		// 02h". Units below the second-largest one are dropped, not rounded.
		int d = seconds / 86400, h = seconds / 3600 % 24, m = seconds / 60 % 60, s = seconds % 60;
		if (d > 0)
			return string.Format("{0}d {1:00}h", d, h);
		if (h > 0)
			return string.Format("{0}h {1:00}m", h, m);
		if (m > 0)
			return string.Format("{0}m {1:00}s", m, s);
		return s + "s";
	}

	// clock style: "02:03:04", or "03:04" under an hour
	public static string SecondsToTimer(int seconds)
	{
		if (seconds < 0)
			seconds = 0;
		// Hours do not wrap at 24, so 90000 gives "25:00:00", and 3723 gives "01:02:03".
		int h = seconds / 3600, m = seconds / 60 % 60, s = seconds % 60;
		return h > 0 ? string.Format("{0:00}:{1:00}:{2:00}", h, m, s) : string.Format("{0:00}:{1:00}", m, s);
	}

	// part of a wait that has gone by (0..1); shows the time left on the label if one is given
	public static float GetProgressBarValue(int startTs, int duration, Text lblTimer = null)
	{
		// elapsed keeps growing past duration. The label's remaining time then goes negative and
		// SecondsToTimer shows it as "00:00".
		int elapsed = GetTimestamp() - startTs;
		if (lblTimer != null)
			lblTimer.text = SecondsToTimer(duration - elapsed);
		// A zero or negative duration counts as finished, which also avoids dividing by zero.
		// Example: start 100, duration 60, now 130 gives 0.5 and "00:30".
		return duration <= 0 ? 1f : Mathf.Clamp01((float)elapsed / duration);
	}

	#endregion

	#region Levels and XP

	// value of a level curve: min at level 1, last at levelMax, linear towards max plus a quadratic term (as the skills use)
	public static float GetValue(int level, int levelMax, float min, float max, float last)
	{
		// levelMax below 2 would make n zero in the division below, so min is returned instead.
		if (level < 2 || levelMax < 2)
			return min;
		float l = level - 1, n = levelMax - 1;
		// At level = levelMax, l equals n, and the sum is min + (max - min) + (last - max) = last.
		// Example: levelMax 11, min 10, max 110, last 210, level 6 gives 10 + 50 + 25 = 85.
		return min + (max - min) / n * l + (last - max) / (n * n) * l * l;
	}

	// GetValue(level) is the XP that fills a level: the level for xp is the first whose cap is not below it
	public static int GetLevel(int levelMax, int min, int max, int last, int xp)
	{
		// Linear scan from level 1. With the numbers above, the caps are 10, 21, 34, 49, 66, so xp
		// 50 gives level 5. XP above the cap of levelMax - 1 gives levelMax, even beyond its own
		// cap.
		for (int l = 1; l < levelMax; l++)
			if (xp <= GetValue(l, levelMax, min, max, last))
				return l;
		// levelMax of 0 or less still gives level 1.
		return Mathf.Max(1, levelMax);
	}

	// levels and XP span of a titan rank (fuse const: rank_N_max = last level of rank N)
	public static void GetRankXP(int rank, out int minLevel, out int maxLevel, out float minXp, out float maxXp)
	{
		JSONClass c = GameDataManager.Instance.objFuse["const"].AsObject;
		int levelMax = c["level_max"].AsInt;
		float xpMin = c["xp_min"].AsFloat, xpMax = c["xp_max"].AsFloat, xpLast = c["xp_last"].AsFloat;
		// A rank starts one level after the previous rank's last level. For example, rank_1_max =
		// 10 makes rank 2 start at 11. Rank 1 starts at level 1.
		minLevel = rank > 1 ? c["rank_" + (rank - 1) + "_max"].AsInt + 1 : 1;
		// When the rank has no rank_N_max key, it runs to level_max.
		maxLevel = c.ContainsKey("rank_" + rank + "_max") ? c["rank_" + rank + "_max"].AsInt : levelMax;
		// A rank's XP starts at the cap of the level just before it, so consecutive ranks share
		// their boundary value.
		minXp = minLevel > 1 ? GetValue(minLevel - 1, levelMax, xpMin, xpMax, xpLast) : 0f;
		maxXp = GetValue(maxLevel, levelMax, xpMin, xpMax, xpLast);
	}

	// adds battle XP to a pilot, capped at the XP of the highest level its medals allow
	public static void CalculatePilotAddedXp(PlayerPilot pilot, int xp)
	{
		// The cap is the XP that fills the highest level allowed, with that level taken as at
		// least 1.
		int cap = pilot.pilotData.GetPiloMaxXP(Mathf.Max(1, pilot.GetMaxLevel()));
		// The outer Max never lets XP drop. With cap 1000: xp 900 plus 300 becomes 1000, and xp
		// 1100 (already over the cap) stays 1100.
		pilot.xp = Mathf.Max(pilot.xp, Mathf.Min(pilot.xp + xp, cap));
	}

	// end screen: bars show the XP before (initialBar) and after (addBar) within the current level
	public static void ManagePilotXP(PlayerPilot pilot, int xp, bool add, Slider initialBar, Slider addBar, Text lblXp, Text lblLevel, Text lblXpAdded, GameObject levelUp, GameObject maxLevel, float armor)
	{
		// Taken before any XP is added, so the bars and labels can compare before and after.
		int oldXp = pilot.xp, oldLevel = pilot.level;
		// XP is only added when add is set and the titan has armor left. Otherwise everything
		// below shows the pilot unchanged.
		if (add && armor > 0f)
			CalculatePilotAddedXp(pilot, xp);
		// from and to are the caps of the previous and current level, so both bars show progress
		// within the current level.
		int from = pilot.level > 1 ? pilot.pilotData.GetPiloMaxXP(pilot.level - 1) : 0, to = pilot.pilotData.GetPiloMaxXP(pilot.level);
		if (initialBar != null)
			initialBar.value = pilot.level > oldLevel ? 0f : Mathf.InverseLerp(from, to, oldXp);
		if (addBar != null)
			addBar.value = Mathf.InverseLerp(from, to, pilot.xp);
		if (lblXp != null)
			lblXp.text = pilot.xp + "/" + to;
		if (lblLevel != null)
			lblLevel.text = pilot.level.ToString();
		if (lblXpAdded != null)
			lblXpAdded.text = "+" + (pilot.xp - oldXp);
		if (levelUp != null)
			levelUp.SetActive(pilot.level > oldLevel);
		if (maxLevel != null)
			maxLevel.SetActive(pilot.level >= pilot.GetMaxLevel());
	}

	public static int GetStarsByCategoryAndModification(TitanCategory category, TitanPartModification modification)
	{
		// Each category takes COUNT consecutive star values, and the +1 makes them start at 1. If
		// COUNT were 3, category 1 with modification 2 would give 1 * 3 + 2 + 1 = 6.
		return (int)category * (int)TitanPartModification.COUNT + (int)modification + 1;
	}

	#endregion

	#region Strings of the game data to enums

	static T ToEnum<T>(string s, T fallback) where T : struct
	{
		T v;
		// Case-insensitive. Null, empty or unknown names give the fallback. A numeric string
		// parses to that number even when no member has it.
		return Enum.TryParse(s, true, out v) ? v : fallback;
	}

	public static TitanClass GetClassByString(string s) { return ToEnum(s, TitanClass.TANK); }
	public static TitanClass ClassTextToClass(string s) { return GetClassByString(s); }
	public static TitanCategory GetCategoryByString(string s) { return ToEnum(s, TitanCategory.BASIC); }
	public static TitanPartModification GetModificationByString(string s) { return ToEnum(s, TitanPartModification.X); }
	public static AttackType GetAttackTypeByString(string s) { return ToEnum(s, AttackType.NONE); }

	// "body", "legs", "arm_melee", "arm_ranged"
	public static TitanPartType GetBodyPartByString(string s)
	{
		AttackType a;
		TitanPartType t;
		GetBodyPartByString(s, out t, out a);
		return t;
	}

	public static void GetBodyPartByString(string s, out TitanPartType type, out AttackType attack)
	{
		// Null becomes "", so the part type falls back to BODY. "arm_melee" splits into "arm" and
		// "melee". Parts after the second underscore are ignored.
		string[] p = (s ?? string.Empty).Split('_');
		type = ToEnum(p[0], TitanPartType.BODY);
		// Names without an underscore give AttackType.NONE.
		attack = p.Length > 1 ? GetAttackTypeByString(p[1]) : AttackType.NONE;
	}

	public static Color GetColorByClass(TitanClass c)
	{
		switch (c) {
			case TitanClass.TANK: return new Color(0.85f, 0.25f, 0.2f);
			case TitanClass.RANGED: return new Color(0.2f, 0.5f, 0.9f);
			case TitanClass.HEALER: return new Color(0.3f, 0.8f, 0.3f);
			// Any class not listed above gets this yellow.
			default: return new Color(0.95f, 0.75f, 0.2f);
		}
	}

	#endregion

	#region Ids, requests and signatures

	// the device's id, made once and kept
	public static string GetUUID()
	{
		if (!PlayerPrefs.HasKey("uuid"))
			PlayerPrefs.SetString("uuid", Guid.NewGuid().ToString("N"));
		return PlayerPrefs.GetString("uuid");
	}

	public static string GenerateUID()
	{
		// Returns the stored device id, not a fresh one per call.
		return GetUUID();
	}

	public static string GenerateRandomSessionId()
	{
		// Range's upper bound is exclusive for ints, so the id runs from 1 to int.MaxValue - 1.
		return UnityEngine.Random.Range(1, int.MaxValue).ToString();
	}

	// xxHash of salt + method + endpoint + query + body; requests of a session (services) also sign the user and session ids
	public static string GenerateRequestSignature(string salt, string method, string endpoint, string query, string body, bool noSession = false)
	{
		// Parts are joined without separators, so both ends must use this exact order;
		// Constants.Release goes between salt and method.
		string s = salt + Constants.Release + method + endpoint + query + body;
		if (!noSession)
			s += ConnectionManager.userID + ConnectionManager.Instance.sessionID;
		// The hash of the UTF-8 bytes is returned as a decimal string.
		return xxHash.CalculateHash(Encoding.UTF8.GetBytes(s), -1, 0).ToString();
	}

	public static ObmelorDictionary<string, string> CreateCommonDictionary(string nonce = "-1")
	{
		ObmelorDictionary<string, string> d = new ObmelorDictionary<string, string>();
		d["player"] = ConnectionManager.userID;
		d["session"] = ConnectionManager.Instance.sessionID;
		d["release"] = Constants.Release;
		// Read from the server clock, like every other timestamp here.
		d["ts"] = GetTimestamp().ToString();
		d["nonce"] = nonce;
		return d;
	}

	public static JSONClass EscapeJSON(JSONClass data)
	{
		JSONClass r = new JSONClass();
		// Only top-level keys are copied. Each value is read as its string Value and URL-escaped,
		// and a null value becomes "".
		foreach (KeyValuePair<string, JSONNode> kv in data)
			r[kv.Key] = Uri.EscapeDataString(kv.Value.Value ?? string.Empty);
		return r;
	}

	public static string GetDefaultLanguage()
	{
		string lang = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
		GameDataManager g = GameDataManager.Instance;
		// Before the game data and globals are loaded, the device language is returned unchecked.
		// Once they are loaded, any language missing from AVAILABLE_LANGUAGES falls back to "en".
		if (g != null && g.globals != null && !g.GetGlobal(GLOBAL.AVAILABLE_LANGUAGES).AsObject.ContainsKey(lang))
			return "en";
		// "iv" is the invariant culture's code.
		return lang == "iv" ? "en" : lang;
	}

	public static bool isTestVersion()
	{
		return Application.isEditor;
	}

	#endregion

	#region PvP in progress

	// kept until the battle ends, so a battle cut off (crash, quit) can be settled as lost on the next start
	public static void StorePVPInfo(string enemyId, string pvpName, List<Titan> titans, string ranking, int level, int trophiesLost)
	{
		JSONClass o = new JSONClass();
		o["enemy"] = enemyId;
		o["pvp"] = pvpName;
		o["ranking"] = ranking;
		o["level"] = new JSONData(level);
		o["lose"] = new JSONData(trophiesLost);
		// Server time of the battle's start, kept with the record.
		o["ts"] = new JSONData(GetTimestamp());
		JSONArray a = new JSONArray();
		foreach (Titan t in titans)
			a.Add(t.uid);
		o["titans"] = a;
		PlayerPrefs.SetString(PvPInfoKey, o.ToString());
		// Written to disk at once, so the record survives a crash.
		PlayerPrefs.Save();
	}

	public static bool CheckStoredPVP()
	{
		// Returns false, with nothing changed, when no battle was left open.
		if (!PlayerPrefs.HasKey(PvPInfoKey))
			return false;
		JSONClass o = JSON.Parse(PlayerPrefs.GetString(PvPInfoKey)).AsObject;
		var p = PlayerManager.Instance.player;
		// The stored loss is taken from the trophies, floored at zero. Example: 20 trophies and a
		// loss of 30 leave 0.
		p.trophies = Mathf.Max(0, p.trophies - o["lose"].AsInt);
		p.SaveData();
		// Deleting the record right away makes the loss apply only once.
		CleanStorePVP();
		return true;
	}

	public static void CleanStorePVP()
	{
		PlayerPrefs.DeleteKey(PvPInfoKey);
		PlayerPrefs.Save();
	}

	#endregion

	#region Objects and visuals

	public static string GetTitanUri(TitanCollectionData data)
	{
		// For example, TANK, BASIC, X and NONE give "titans/tank_basic_x_none".
		return string.Format("titans/{0}_{1}_{2}_{3}", data.titanClass, data.category, data.modification, data.attackType).ToLowerInvariant();
	}

	public static void InstantiateTitan(GameObject parent, TitanCollectionData data, out GameObject titan, out string uri, string key = "", string tag = null, bool registerTag = true, bool deallocateAssets = false)
	{
		uri = GetTitanUri(data);
		titan = CachingLoader.Instance.LoadWithUniqueId(new GameObjectHolder { path = uri }, key, registerTag, true, deallocateAssets, null, tag);
		// A titan that failed to load, or one given no parent, is left where the loader put it.
		if (titan != null && parent != null) {
			// With worldPositionStays false the titan keeps its local values, and the next line
			// centres it on the parent.
			titan.transform.SetParent(parent.transform, false);
			titan.transform.localPosition = Vector3.zero;
		}
	}

	public static void CopyTransform(Transform from, Transform to)
	{
		// Local values are copied, so the result matches only under parents with the same
		// transform.
		to.localPosition = from.localPosition;
		to.localRotation = from.localRotation;
		to.localScale = from.localScale;
	}

	static void SetShader(Transform root, Shader shader)
	{
		// Inactive children are included. Reading materials gives each renderer its own material
		// instances, so shared materials stay unchanged.
		foreach (Renderer r in root.GetComponentsInChildren<Renderer>(true))
			foreach (Material m in r.materials)
				if (m != null)
					m.shader = shader;
	}

	public static void SetTitanShader(Transform root, Shader shader) { SetShader(root, shader); }
	public static void SetUnlitShader(Transform root) { SetShader(root, Shader.Find("Unlit/Texture")); }
	public static void SetGrayScaleShader(Transform root) { SetShader(root, Shader.Find("Custom/GrayScale")); }

	// the spent amounts float up from origin (SharedImagesManagerEx's UIFloatingResources prefab)
	public static void CreateResourcesParticles(int titanium, int uranium, int credits, GameObject origin)
	{
		// Created under origin's root, then moved to origin's world position.
		GameObject go = Object.Instantiate(SharedImagesManagerEx.Instance.flotingResources, origin.transform.root, false);
		go.transform.position = origin.transform.position;
		go.GetComponent<UIFloatingResources>().Init(titanium, uranium, credits, Color.red);
	}

	public static void CreateFloatingText(RectTransform parent, Vector3 position, string text, Color color)
	{
		GameObject go = new GameObject("FloatingText", typeof(RectTransform));
		go.transform.SetParent(parent, false);
		go.transform.position = position;
		go.AddComponent<Text>();
		go.AddComponent<UIFloatingText>().Init(text, color);
		// Destroyed after 1.5 seconds whatever the floating text is doing.
		Object.Destroy(go, 1.5f);
	}

	public static int CompareTitansOrder(KeyValuePair<string, int> a, KeyValuePair<string, int> b)
	{
		// Keys are compared as integers, so "10" comes after "9". A non-numeric key throws
		// FormatException.
		return int.Parse(a.Key).CompareTo(int.Parse(b.Key));
	}

	#endregion

	// titan data sent with the battle commands for the server to check
	public static class Titans
	{
		public static JSONClass GetTitanStats(Titan titan)
		{
			return GetTitansStats(new List<Titan> { titan });
		}

		// uid -> stats, in uid order
		public static JSONClass GetTitansStats(List<Titan> titans)
		{
			// Sorting a copy leaves the caller's list order untouched.
			List<Titan> l = new List<Titan>(titans);
			l.Sort((a, b) => int.Parse(a.uid).CompareTo(int.Parse(b.uid)));
			JSONClass r = new JSONClass();
			foreach (Titan t in l)
				r[t.uid] = t.GetStatsJson();
			return r;
		}

		public static JSONClass GetTitansStats(List<GameObject> titans)
		{
			return GetTitansStats(titans.ConvertAll(go => go.GetComponent<ObjectID>().titanClass));
		}

		// uid -> armor left, in uid order
		public static JSONClass GetTitansJson(List<GameObject> titans)
		{
			// Each titan's current armor is rounded to the nearest integer.
			List<KeyValuePair<string, int>> l = titans.ConvertAll(go => new KeyValuePair<string, int>(go.GetComponent<ObjectID>().titanClass.uid, Mathf.RoundToInt(go.GetComponent<StatsControl>().getCurrentArmor())));
			l.Sort(CompareTitansOrder);
			JSONClass r = new JSONClass();
			foreach (KeyValuePair<string, int> kv in l)
				r[kv.Key] = new JSONData(kv.Value);
			return r;
		}
	}
}
