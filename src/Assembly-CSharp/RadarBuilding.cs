/*
 * Radar building with no state beyond PlayerBuilding. It serializes only the base data.
 */
using SimpleJSON;

public class RadarBuilding : PlayerBuilding
{
	private SimpleJSON.JSONClass objSingleMap;

	private int pve_id;

	public RadarBuilding(BuildingType aBuildingType, int aCurrentLevel, JSONClass obj) : base(aBuildingType, aCurrentLevel)
	{
	}

	public override JSONClass CreateJSONData()
	{
		JSONClass jsonclass = base.CreateJSONData();
		return jsonclass;
	}
}
