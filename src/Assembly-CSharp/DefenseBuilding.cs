/*
 * Tracks scout points that refill over time, using the same startTs scheme as the academy's skill
 * points. Points are floor((now - startTs) / time2point), capped at maxPoints, and 0 means full.
 * ScoutUsed spends one point and RefillScoutPoints refills the pool.
 */
using SimpleJSON;
using UnityEngine;

public class DefenseBuilding : PlayerBuilding
{
	public int startTs;

	/// <summary>
	/// The start time comes from aStartTs; obj is not read.
	/// </summary>
	public DefenseBuilding(BuildingType aBuildingType, int aCurrentLevel, JSONClass obj, int aStartTs) : base(aBuildingType, aCurrentLevel)
	{
		this.startTs = aStartTs;
	}

	public override JSONClass CreateJSONData()
	{
		JSONClass jsonclass = base.CreateJSONData();
		jsonclass["start"] = new JSONData(this.startTs);
		return jsonclass;
	}

	public void ScoutUsed()
	{
		ScoutsPointData scoutsPointData = GameDataManager.Instance.scoutsPointData;
		int timestamp = Utils.GetTimestamp();
		if (this.startTs == 0)
		{
			// A full pool drops to maxPoints - 1: with maxPoints 3 and time2point 300, startTs
			// becomes now - 600.
			this.startTs = timestamp - (scoutsPointData.maxPoints - 1) * scoutsPointData.time2point;
		}
		else
		{
			int num = Mathf.FloorToInt((float)(timestamp - this.startTs) / (float)scoutsPointData.time2point);
			num = Mathf.Min(num, scoutsPointData.maxPoints);
			// Below the cap, startTs moves forward one interval. At the cap, startTs is
			// re-anchored so that any surplus time is discarded.
			if (num < scoutsPointData.maxPoints)
			{
				this.startTs += scoutsPointData.time2point;
			}
			else
			{
				this.startTs = timestamp - (scoutsPointData.maxPoints - 1) * scoutsPointData.time2point;
			}
		}
	}

	public void RefillScoutPoints()
	{
		this.startTs = 0;
	}
}
