/*
 * Alliance building state that round-trips four integers through JSON.
 */
using SimpleJSON;

public class AlliancesBuilding : PlayerBuilding
{
	public int allianceWarAttacks;

	public int allianceWarDefends;

	public int allianceWarActionsTS;

	public int itemMessageTS;

	/// <summary>
	/// Reads "attacks", "defends", "ts" and "end". CreateJSONData writes the same keys back, so the
	/// two must stay in step.
	/// </summary>
	public AlliancesBuilding(BuildingType aBuildingType, int aCurrentLevel, JSONClass obj) : base(aBuildingType, aCurrentLevel)
	{
		this.allianceWarAttacks = obj["attacks"].AsInt;
		this.allianceWarDefends = obj["defends"].AsInt;
		this.allianceWarActionsTS = obj["ts"].AsInt;
		this.itemMessageTS = obj["end"].AsInt;
	}

	public override JSONClass CreateJSONData()
	{
		JSONClass jsonclass = base.CreateJSONData();
		jsonclass["attacks"] = new JSONData(this.allianceWarAttacks);
		jsonclass["defends"] = new JSONData(this.allianceWarDefends);
		jsonclass["ts"] = new JSONData(this.allianceWarActionsTS);
		jsonclass["end"] = new JSONData(this.itemMessageTS);
		return jsonclass;
	}
}
