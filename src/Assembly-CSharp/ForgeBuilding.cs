/*
 * Forge building state: counts of free forges per type, and the part being forged. Roll and the
 * reset helpers keep their cooldown timestamps in the player's objTimestamps under "forge_" keys,
 * and each of them saves the player afterwards. HasFree, AddFree and UseFree share the free map.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class ForgeBuilding : PlayerBuilding
{
	public PlayerTitanPart forging;

	public ObmelorDictionary<int, int> free;

	/// <summary>
	/// The level comes from obj["level"]. Free counts come from objForges, whose keys must be
	/// integer strings, since int.Parse throws otherwise.
	/// </summary>
	public ForgeBuilding(JSONClass obj, JSONClass objForges) : base(BuildingType.FORGE, obj["level"].AsInt)
	{
		JSONClass jsonclass = obj["types"].AsObject;
		this.free = new ObmelorDictionary<int, int>();
		foreach (KeyValuePair<string, JSONNode> keyValuePair in objForges)
		{
			this.free.Add(int.Parse(keyValuePair.Key), keyValuePair.Value.AsInt);
		}
	}

	public bool HasFree(int type)
	{
		// A missing type or a count of zero or less both mean no free forge.
		return this.free.ContainsKey(type) && this.free[type] > 0;
	}

	public void AddFree(int type, int num)
	{
		if (this.free.ContainsKey(type))
		{
			// Adds to an existing count, or creates an entry for a new type.
			this.free[type] += num;
		}
		else
		{
			this.free.Add(type, num);
		}
		UnityEngine.Debug.Log("Added free: " + type + " | " + num);
	}

	public bool UseFree(int type)
	{
		// The type must already be present. Returns true once the count reaches zero or below.
		this.free[type]--;
		return this.free[type] <= 0;
	}

	public void SetForgingData(PlayerTitanPart aForging)
	{
		this.forging = aForging;
	}

	public void Roll(int forgeId)
	{
		ForgeBoxData forgeBoxData = GameDataManager.Instance.forgeBoxes[forgeId];
		ForgeCost forgeCost = forgeBoxData.forgeCost;
		// Only boxes with a wait time use the cooldown. If a stored timestamp plus waitTime has
		// not yet passed, an error is reported. Either way the timestamp is set to now.
		if (forgeCost.waitTime != 0)
		{
			int num = PlayerManager.Instance.player.objTimestamps["forge_" + forgeBoxData.group].AsInt;
			if (num != 0 && num + forgeCost.waitTime >= Utils.GetTimestamp())
			{
				ConnectionManager.Instance.SendError("Forge weird", string.Empty);
			}
			else
			{
				num = 0;
			}
			PlayerManager.Instance.player.objTimestamps["forge_" + forgeBoxData.group] = new JSONData(Utils.GetTimestamp());
		}
		PlayerManager.Instance.player.SaveData();
	}

	public void Reset()
	{
		ForgeCost forgeCost = GameDataManager.Instance.forgeBoxes[PlayerManager.Instance.player.GetCurrentFree()].forgeCost;
		// Zeroing "forge_1" clears that group's stored cooldown timestamp. Speedup below does the
		// same.
		PlayerManager.Instance.player.objTimestamps["forge_1"] = new JSONData(0);
		PlayerManager.Instance.player.SaveData();
	}

	public void Speedup()
	{
		ForgeCost forgeCost = GameDataManager.Instance.forgeBoxes[PlayerManager.Instance.player.GetCurrentFree()].forgeCost;
		PlayerManager.Instance.player.objTimestamps["forge_1"] = new JSONData(0);
		PlayerManager.Instance.player.SaveData();
	}

	public override JSONClass CreateJSONData()
	{
		return base.CreateJSONData();
	}
}
