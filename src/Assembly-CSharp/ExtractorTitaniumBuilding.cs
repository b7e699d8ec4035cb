/*
 * Titanium extractor that produces over time. Amounts are computed on read from _startTs, not
 * stored. Stats come from the global titanium extraction data, not from currentLevel. The
 * constructor loads the stats, then the start time. StartTs replaces a missing start time with
 * now. resetGathered restarts accumulation after a collection.
 */
using SimpleJSON;
using UnityEngine;

public class ExtractorTitaniumBuilding : PlayerBuilding, IExtractorBuilding
{
	private int _max;

	private int _min;

	private int _prod;

	private int _startTs;

	public ExtractorTitaniumBuilding(BuildingType aBuildingType, int aCurrentLevel, JSONClass obj) : base(aBuildingType, aCurrentLevel)
	{
		this.updateStats();
		this._startTs = obj["start"].AsInt;
		this.StartTs();
	}

	public BuildingData getBuildingData()
	{
		return this.buildingData;
	}

	public int getCurrentLevel()
	{
		return this.currentLevel;
	}

	public int max()
	{
		return this._max;
	}

	public int min()
	{
		return this._min;
	}

	public int gathered()
	{
		// Production is per hour, so it is divided by 3600 to get a per-second rate, then sped up.
		// With production 360, a speed-up of 0.5 and 1000 s elapsed, this gives 1000 × 0.1 × 1.5 =
		// 150.
		float num = (float)(Utils.GetTimestamp() - this._startTs) * ((float)this._prod / 3600f) * (1f + GlobalVariables.SPEED_UP_EXTRACTORS);
		if (num >= (float)this._max)
		{
			num = (float)this._max;
		}
		return Mathf.RoundToInt(num);
	}

	public void StartTs()
	{
		// A zero or negative start time means none was saved, so accumulation begins now.
		if (this._startTs <= 0)
		{
			this._startTs = Utils.GetTimestamp();
		}
	}

	public void updateStats()
	{
		ExtractorBuildingData titaniumExtraction = GameDataManager.Instance.TitaniumExtraction;
		this._max = titaniumExtraction.max;
		this._prod = titaniumExtraction.production;
		this._min = titaniumExtraction.min;
	}

	public void resetGathered()
	{
		this._startTs = Utils.GetTimestamp();
	}

	public override JSONClass CreateJSONData()
	{
		JSONClass jsonclass = base.CreateJSONData();
		jsonclass["start"] = new JSONData(this._startTs);
		return jsonclass;
	}

	public int timeToFill()
	{
		if (this.gathered() == this._max)
		{
			return 0;
		}
		// Remaining amount divided by the per-second rate: with max 300 and 150 gathered at 0.15
		// per second, this gives 1000 s.
		return Mathf.RoundToInt(((float)this._max - (float)this.gathered()) / ((float)this._prod / 3600f * (1f + GlobalVariables.SPEED_UP_EXTRACTORS)));
	}
}
