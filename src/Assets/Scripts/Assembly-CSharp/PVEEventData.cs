/*
 * Builds one PvE event's settings from its JSON object under the given event id, turning the
 * rewards object into a map from integer key to reward JSON.
 */
using System.Collections.Generic;
using SimpleJSON;

public class PVEEventData
{
	public int EventId;
	public int TitanId;
	public int Sector;
	public int Ambient;
	public int Obstacles;
	public float GameTime;
	public bool DestroyAllMode;
	public string MapHash;
	public Dictionary<int, JSONClass> Rewards = new Dictionary<int, JSONClass>();

	public PVEEventData(int id, JSONClass obj)
	{
		EventId = id;
		TitanId = obj["titan"].AsInt;
		Sector = obj["sector"].AsInt;
		Ambient = obj["ambient"].AsInt;
		Obstacles = obj["obstacles"].AsInt;
		GameTime = obj["time"].AsFloat;
		DestroyAllMode = obj["destroy_all"].AsBool;
		MapHash = obj["map"].Value;
		foreach (KeyValuePair<string, JSONNode> kv in obj["rewards"].AsObject)
		{
			// int.Parse throws on a non-numeric key, and Add throws when two keys parse to the
			// same number, as "1" and "01" do.
			Rewards.Add(int.Parse(kv.Key), kv.Value.AsObject);
		}
	}
}
