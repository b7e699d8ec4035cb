using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

// Battle grid, screen and rank helpers.
public static class Tools
{
	// tiles a titan may pass through this battle, cleared as the objects on them go
	public static List<Vector3[]> passThroughTiles = new List<Vector3[]>();

	#region Grid

	public static bool CheckIfTileInRange(int x, int z)
	{
		return x >= 0 && z >= 0 && x < GridControl.WORLD_WIDTH && z < GridControl.WORLD_HEIGHT;
	}

	// distance on the ground plane between the tiles of two positions
	public static float GetTileBasedDistance(Vector3 a, Vector3 b)
	{
		return Vector2.Distance(new Vector2(Mathf.Round(a.x), Mathf.Round(a.z)), new Vector2(Mathf.Round(b.x), Mathf.Round(b.z)));
	}

	// turrets, mines and power buildings (ObjectCreationManager ids); walls only when asked
	public static bool IsTheIdDefense(int id, bool includeWall = false)
	{
		switch (id) {
			case 2: case 3: case 4: case 8: case 9: case 10: case 13: case 14: case 15: case 23:
				return true;
			case ObjectCreationManager.WALL_ID:
				return includeWall;
		}
		return IsTheIdDefenseBig(id);
	}

	public static bool IsTheIdDefenseBig(int id)
	{
		return id >= ObjectCreationManager.MORTAR_BIG_ID && id <= ObjectCreationManager.ENERGY_TOWER_BIG_ID_02;
	}

	public static bool IsTheIdDefenseToCountForSlotBarier(int id)
	{
		return IsTheIdDefense(id) && id != ObjectCreationManager.MINE_HEAVY_ID;
	}

	static bool IsObstacle(int x, int z)
	{
		int id = GridControl.instance.gridIDs[GridControl.GridLayers.LAYER_NORMAL, x, z];
		return id == ObjectCreationManager.WALL_ID || id == ObjectCreationManager.UNWALKABLE_CUSTOM_ID;
	}

	// walks the ground line between the two points and tells whether an obstacle tile lies between them
	public static bool FindIfObstaclesBeetweenObjects(Vector3 from, Vector3 to, float step = 0.2f)
	{
		int fx = Mathf.RoundToInt(from.x), fz = Mathf.RoundToInt(from.z), tx = Mathf.RoundToInt(to.x), tz = Mathf.RoundToInt(to.z);
		float length = Vector2.Distance(new Vector2(from.x, from.z), new Vector2(to.x, to.z));
		for (float d = 0f; d <= length; d += Mathf.Max(0.05f, step)) {
			Vector3 p = Vector3.Lerp(from, to, length > 0f ? d / length : 0f);
			int x = Mathf.RoundToInt(p.x), z = Mathf.RoundToInt(p.z);
			if ((x == fx && z == fz) || (x == tx && z == tz) || !CheckIfTileInRange(x, z))
				continue;
			if (IsObstacle(x, z))
				return true;
		}
		return false;
	}

	public static bool FindIfObstaclesBeetweenObjects(Vector3 from, Transform target, float step = 0.2f)
	{
		return FindIfObstaclesBeetweenObjects(from, target.position, step);
	}

	// first tile of the path from which the target is in range (and in sight when obstacles block)
	public static int[] FindFarestTileInRangeInPath(int[][] path, float range, Vector3 target, bool obstaclesBlock, Transform attacker, int attackerId, StatsControl stats)
	{
		foreach (int[] tile in path) {
			if (tile == null)
				continue;
			Vector3 p = new Vector3(tile[0], 0f, tile[1]);
			if (GetTileBasedDistance(p, target) <= range && (!obstaclesBlock || !FindIfObstaclesBeetweenObjects(p, target)))
				return tile;
		}
		return null;
	}

	// the tile next to the goal (one further back for a big target)
	public static int[] FindLastTileInPath(int[][] path, bool big)
	{
		if (path == null)
			return null;
		int n = 0;
		while (n < path.Length && path[n] != null)
			n++;
		int i = n - (big ? 3 : 2);
		return i >= 0 ? path[i] : null;
	}

	// neighbouring tile whose defense deals the most damage, {-1, -1} when none
	public static int[] GetClossestTileWithDefenseWithHeighestDPS(int[] tile)
	{
		int[] best = { -1, -1 };
		float bestDps = -1f;
		for (int i = -1; i <= 1; i++)
			for (int j = -1; j <= 1; j++) {
				int x = tile[0] + i, z = tile[1] + j;
				if ((i == 0 && j == 0) || !CheckIfTileInRange(x, z) || !IsTheIdDefense(GridControl.instance.gridIDs[0, x, z]))
					continue;
				GameObject go = GridControl.instance.gridGameObjects[0, x, z];
				StatsControl sc = go != null ? go.GetComponent<StatsControl>() : null;
				float dps = sc != null ? sc.explosionDPS : 0f;
				if (go != null && dps > bestDps) {
					bestDps = dps;
					best = new int[] { x, z };
				}
			}
		return best;
	}

	static Vector3 PositionOf(object o)
	{
		BattleObject b = o as BattleObject;
		if (b != null)
			return b.transform.position;
		GameObject g = o as GameObject;
		return g != null ? g.transform.position : ((Component)o).transform.position;
	}

	static bool Alive(object o)
	{
		BattleObject b = o as BattleObject;
		return b != null ? b.obj != null : (o as Object) != null;
	}

	public static List<T> GetDefensesInRange<T>(List<T> objects, Vector3 center, float range)
	{
		return objects.FindAll(o => o != null && Alive(o) && GetTileBasedDistance(PositionOf(o), center) <= range);
	}

	public static List<T> GetDefensesInCone<T>(List<T> objects, Vector3 origin, Vector3 forward, float angle, float range)
	{
		Vector2 f = new Vector2(forward.x, forward.z);
		return objects.FindAll(o => {
			if (o == null || !Alive(o))
				return false;
			Vector3 d = PositionOf(o) - origin;
			Vector2 d2 = new Vector2(d.x, d.z);
			return d2.magnitude <= range && (d2.sqrMagnitude < 0.0001f || System.Math.Acos(Mathf.Clamp(Vector2.Dot(f.normalized, d2.normalized), -1f, 1f)) * 180.0 / System.Math.PI <= angle / 2f);
		});
	}

	// up to max defenses (or titans) nearest to the tile within range
	public static List<BattleObject> GetNumberOfDefensesInRange(int max, float range, int x, int z, bool onlyDefenses, bool titans)
	{
		Vector3 c = new Vector3(x, 0f, z);
		List<BattleObject> l = GetDefensesInRange(titans ? ObjectCreationManager.ALL_TITANS_ON_GRID : ObjectCreationManager.ALL_DEFENSES, c, range);
		if (onlyDefenses && !titans)
			l.RemoveAll(b => !IsTheIdDefense(b.objectId.myID));
		l.Sort((a, b) => GetTileBasedDistance(a.transform.position, c).CompareTo(GetTileBasedDistance(b.transform.position, c)));
		if (l.Count > max)
			l.RemoveRange(max, l.Count - max);
		return l;
	}

	public static void CheckAndRemoveThisPassThroughTile(Vector3 position)
	{
		int x = Mathf.RoundToInt(position.x), z = Mathf.RoundToInt(position.z);
		passThroughTiles.RemoveAll(tiles => System.Array.Exists(tiles, t => Mathf.RoundToInt(t.x) == x && Mathf.RoundToInt(t.z) == z));
	}

	public static bool CheckIfTouchAroundVector2(Vector2 tile, Vector3 point)
	{
		return Mathf.Abs(tile.x - point.x) <= 1f && Mathf.Abs(tile.y - point.z) <= 1f;
	}

	#endregion

	#region Slots (ordered along z: left = nearest the attacker's side)

	public static List<GameObject> GetSortedSlotsFromList(List<GameObject> slots)
	{
		List<GameObject> l = slots.FindAll(s => s != null);
		l.Sort((a, b) => a.transform.position.z.CompareTo(b.transform.position.z));
		return l;
	}

	public static GameObject GetLastSlotFromList(List<GameObject> slots)
	{
		List<GameObject> l = GetSortedSlotsFromList(slots);
		return l.Count > 0 ? l[l.Count - 1] : null;
	}

	public static Transform GetLastLeftSlot()
	{
		List<GameObject> l = GetSortedSlotsFromList(ObjectCreationManager.instance.slotsObjects);
		return l.Count > 0 ? l[0].transform : null;
	}

	public static Transform GetLastRightSlot()
	{
		GameObject s = GetLastSlotFromList(ObjectCreationManager.instance.slotsObjects);
		return s != null ? s.transform : null;
	}

	// the deploy tiles: the row band of the first slot
	public static bool CheckIfTileBelongsToLastLeftSlot(int x, int z)
	{
		Transform s = GetLastLeftSlot();
		return s != null && CheckIfTileInRange(x, z) && Mathf.Abs(z - s.position.z) <= 3f;
	}

	#endregion

	#region Screen

	public static Vector3 GetScreenPositionFromWorldPosition(Vector3 world, float addY = 0f)
	{
		Camera cam = Camera.main;
		Vector3 p = cam != null ? cam.WorldToScreenPoint(world) : Vector3.zero;
		return new Vector3(p.x, p.y + addY, 0f);
	}

	// inside the screen, at least margin pixels from its sides
	public static bool CheckIfPointIsOnScreen(Vector3 p, float marginX, float marginY)
	{
		return p.x >= marginX && p.x <= Screen.width - marginX && p.y >= marginY && p.y <= Screen.height - marginY;
	}

	public static bool Is_iPhone()
	{
		return Application.platform == RuntimePlatform.IPhonePlayer;
	}

	// the long notched screens
	public static bool Is_iPhoneScreenSize()
	{
		return (float)Mathf.Max(Screen.width, Screen.height) / Mathf.Min(Screen.width, Screen.height) > 2f;
	}

	public static Transform SearchTranformOfName(Transform root, string name)
	{
		if (root.name == name)
			return root;
		foreach (Transform child in root) {
			Transform t = SearchTranformOfName(child, name);
			if (t != null)
				return t;
		}
		return null;
	}

	#endregion

	// waits in real time, so it runs while the game is paused (timeScale 0)
	public static IEnumerator WaitForRealSeconds(float seconds)
	{
		float end = Time.realtimeSinceStartup + seconds;
		while (Time.realtimeSinceStartup < end)
			yield return null;
	}

	// "m:ss"
	public static string GetParsedTimeString(int seconds)
	{
		seconds = Mathf.Max(0, seconds);
		return string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
	}

	public static bool IsBitSet(int value, int bit)
	{
		return (value & (1 << bit)) != 0;
	}

	// rank whose level span (fuse const rank_N_max) holds the level
	public static int GetRank(int level)
	{
		JSONClass c = GameDataManager.Instance.objFuse["const"].AsObject;
		int rank = 1;
		while (c.ContainsKey("rank_" + rank + "_max") && level > c["rank_" + rank + "_max"].AsInt && c.ContainsKey("rank_" + (rank + 1) + "_max"))
			rank++;
		return rank;
	}

	public static int GetMaxLevel(int level)
	{
		return GameDataManager.Instance.objFuse["const"].AsObject["rank_" + GetRank(level) + "_max"].AsInt;
	}

	// stats of a piece at the top of its rarity
	public static PlayerTitanPart GetMaxArmor(PlayerTitanPart part, bool toLegendary)
	{
		if (toLegendary)
			part.rarity = TitanSubCategory.LEGENDARY;
		part.SetStats();
		return part;
	}

	// the "Level Up reducer": a battle's resources are cut to the room the base's storage still has
	public static void CheckIfAddResources(ref int titanium, ref int uranium, int baseLevel)
	{
		Player player = PlayerManager.Instance.player;
		titanium = Mathf.Clamp(titanium, 0, Mathf.Max(0, player.GetMaximumTitaniumStorage() - player.GetTitanium()));
		uranium = Mathf.Clamp(uranium, 0, Mathf.Max(0, player.GetMaximumUraniumStorage() - player.GetUranium()));
	}
}
