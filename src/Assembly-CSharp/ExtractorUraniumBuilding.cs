/*
 * Uranium extractor that works the same way as the titanium one but reads GameDataManager's
 * uranium extraction data. Gathered amounts are derived from elapsed time since _startTs, capped
 * at max. updateStats must run before gathered or timeToFill is used. resetGathered restarts the
 * count after a collection.
 */
using SimpleJSON;
using UnityEngine;

public class ExtractorUraniumBuilding : PlayerBuilding, IExtractorBuilding
{
	private int _max;

	private int _prod;

	private int _startTs;

	private int _min;

	public ExtractorUraniumBuilding(BuildingType aBuildingType, int aCurrentLevel, JSONClass obj) : base(aBuildingType, aCurrentLevel)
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
		// Elapsed seconds × hourly production / 3600 × (1 + speed-up). With production 720, no
		// speed-up and 600 s elapsed, this gives 120.
		float num = (float)(Utils.GetTimestamp() - this._startTs) * ((float)this._prod / 3600f) * (1f + GlobalVariables.SPEED_UP_EXTRACTORS);
		if (num >= (float)this._max)
		{
			num = (float)this._max;
		}
		return Mathf.RoundToInt(num);
	}

	public void StartTs()
	{
		// Keeps a saved positive start time; otherwise accumulation starts now.
		if (this._startTs <= 0)
		{
			this._startTs = Utils.GetTimestamp();
		}
	}

	public void updateStats()
	{
		ExtractorBuildingData uraniumExtraction = GameDataManager.Instance.UraniumExtraction;
		this._max = uraniumExtraction.max;
		this._prod = uraniumExtraction.production;
		this._min = uraniumExtraction.min;
	}

	public void resetGathered()
	{
		this._startTs = Utils.GetTimestamp();
	}

	public int timeToFill()
	{
		// Zero once capped. Otherwise it is the remaining amount over the per-second rate: with
		// max 240, 120 gathered and a rate of 0.2 per second, this gives 600 s.
		if (this.gathered() == this._max)
		{
			return 0;
		}
		return Mathf.RoundToInt(((float)this._max - (float)this.gathered()) / ((float)this._prod / 3600f * (1f + GlobalVariables.SPEED_UP_EXTRACTORS)));
	}

	public override JSONClass CreateJSONData()
	{
		JSONClass jsonclass = base.CreateJSONData();
		jsonclass["start"] = new JSONData(this._startTs);
		return jsonclass;
	}
}
