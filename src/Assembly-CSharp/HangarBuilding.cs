/*
 * Hangar building with no state beyond PlayerBuilding. obj and fromEnemy are accepted but not
 * read.
 */
using SimpleJSON;

public class HangarBuilding : PlayerBuilding
{
	public HangarBuilding(BuildingType aBuildingType, int aCurrentLevel, JSONClass obj, bool fromEnemy = false) : base(aBuildingType, aCurrentLevel)
	{
	}

	public override JSONClass CreateJSONData()
	{
		return base.CreateJSONData();
	}
}
