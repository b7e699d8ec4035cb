/*
 * Lazily created singleton whose string seed advances on every draw. The two range methods map a
 * draw onto a range, and GetRandomKey picks a weighted key with exactly one draw, so client and
 * server stay in step only if they draw in the same order.
 */
using System.Collections.Generic;
using System.Text;

// Seeded random chain shared with the server: each draw hashes the current seed into the next one.
public class ObmelorRandomManager
{
	static ObmelorRandomManager _instance;
	public static ObmelorRandomManager Instance { get { return _instance ?? (_instance = new ObmelorRandomManager()); } }

	public string seed = "0";
	public string lastSeed = "0";

	uint Next()
	{
		// lastSeed keeps the seed used for this draw.
		lastSeed = seed;
		uint n = xxHash.CalculateHash(Encoding.UTF8.GetBytes(seed), -1, 0);
		seed = n.ToString();
		return n;
	}

	// min inclusive, max exclusive
	public uint GetRandom(uint min, uint max)
	{
		uint n = Next();
		// Example: min 2, max 5, hash 7 gives 2 + 7 % 3 = 3. When max is not above min, a draw is
		// still used up and min comes back.
		return max > min ? min + n % (max - min) : min;
	}

	// min and max inclusive
	public uint GetRandomRange(uint min, uint max)
	{
		uint n = Next();
		return max > min ? min + n % (max - min + 1) : min;
	}

	public static string GetRandomKey(SimpleJSON.JSONClass chances, string tag = null)
	{
		ObmelorDictionary<string, int> d = new ObmelorDictionary<string, int>();
		foreach (KeyValuePair<string, SimpleJSON.JSONNode> kv in chances)
			d[kv.Key] = kv.Value.AsInt;
		return GetRandomKey(d, tag);
	}

	public static string GetRandomKey(ObmelorDictionary<string, int> chances, string tag = null)
	{
		List<string> keys = new List<string>(chances.Keys);
		// The ordinal sort makes the key order, and so the pick, independent of dictionary order.
		keys.Sort(System.StringComparer.Ordinal);
		uint total = 0;
		foreach (string k in keys)
			total += (uint)chances[k];
		if (total == 0)
			return null;
		// Example: weights a 1 and b 3 give total 4. For r = 2, 2 is not below 1, so r becomes 1;
		// 1 is below 3, so b is picked. All-zero weights return null without drawing.
		uint r = Instance.GetRandom(0, total);
		foreach (string k in keys) {
			if (r < (uint)chances[k])
				return k;
			r -= (uint)chances[k];
		}
		return keys[keys.Count - 1];
	}
}
