/*
 * Init must run with the grid size first; until then _w is 0 and Search returns null. A cell is
 * free when it lies inside the grid and below the barrier row, is not listed in blocked, and is
 * empty on layer 0 or holds the searcher's own object.
 */
using System.Collections.Generic;
using UnityEngine;

// A* over the battle grid (GridControl layer 0): 8 neighbours, no corner cutting, rows from MAX_Z[0] on are closed (slot barriers).
public static class AStar {
	public static List<int> MAX_Z = new List<int>();
	static int _w, _h;

	public static void Init(int width, int height) {
		_w = width;
		_h = height;
		// Rows stay open until callers lower MAX_Z[0] below height.
		MAX_Z = new List<int> { height };
	}

	static bool Free(int x, int z, GameObject go, int[][] blocked) {
		if (x < 0 || z < 0 || x >= _w || z >= _h || (MAX_Z.Count > 0 && z >= MAX_Z[0])) return false;
		if (blocked != null)
			foreach (int[] b in blocked)
				if (b != null && b[0] == x && b[1] == z) return false;
		GridControl g = GridControl.instance;
		return g.gridIDs[0, x, z] == 0 || g.gridGameObjects[0, x, z] == go;
	}

	// path from start to end, both included; null when there is none. ommitLastNode: end may be occupied (a target).
	public static int[][] Search(int[] start, int[] end, bool ommitLastNode, int myID, GameObject go, int[][] blocked) {
		int ex = end[0], ez = end[1];
		if (_w == 0 || ex < 0 || ez < 0 || ex >= _w || ez >= _h) return null;
		// Cells use the flat index x * height + z, so with height 10 cell (3,4) is 34. start must
		// lie inside the grid.
		int n = _w * _h, s = start[0] * _h + start[1], e = ex * _h + ez;
		float[] cost = new float[n];
		int[] from = new int[n];
		bool[] closed = new bool[n];
		for (int i = 0; i < n; i++) cost[i] = float.MaxValue;
		cost[s] = 0f;
		from[s] = -1;
		var open = new SortedSet<(float f, int id)>();
		open.Add((H(start[0], start[1], ex, ez), s));
		while (open.Count > 0) {
			var top = open.Min;
			open.Remove(top);
			int c = top.id;
			// A node re-added with a lower cost leaves its older entry in the set, and that entry
			// is skipped here.
			if (closed[c]) continue;
			closed[c] = true;
			if (c == e) {
				var path = new List<int[]>();
				for (int p = e; p != -1; p = from[p]) path.Add(new int[] { p / _h, p % _h });
				path.Reverse();
				return path.ToArray();
			}
			int cx = c / _h, cz = c % _h;
			for (int dx = -1; dx <= 1; dx++)
				for (int dz = -1; dz <= 1; dz++) {
					int x = cx + dx, z = cz + dz, id = x * _h + z;
					if ((dx == 0 && dz == 0) || x < 0 || z < 0 || x >= _w || z >= _h || closed[id]) continue;
					bool target = id == e && ommitLastNode;
					if (!target && !Free(x, z, go, blocked)) continue;
					// A diagonal step from (0,0) to (1,1) also needs (1,0) and (0,1) to be free.
					if (dx != 0 && dz != 0 && (!Free(cx + dx, cz, go, blocked) || !Free(cx, cz + dz, go, blocked))) continue;
					float g = cost[c] + (dx != 0 && dz != 0 ? 1.4142f : 1f);
					if (g >= cost[id]) continue;
					cost[id] = g;
					from[id] = c;
					open.Add((g + H(x, z, ex, ez), id));
				}
		}
		return null;
	}

	static float H(int x, int z, int ex, int ez) {
		int dx = Mathf.Abs(x - ex), dz = Mathf.Abs(z - ez);
		// Octile distance: dx 3 and dz 1 give 3 + 0.4142 = 3.4142, the cost of one diagonal and
		// two straight steps.
		return Mathf.Max(dx, dz) + 0.4142f * Mathf.Min(dx, dz);
	}
}
