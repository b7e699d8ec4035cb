/*
 * Main base building with no extra state. obj is ignored, and serialization is the base class's.
 */
using SimpleJSON;

public class MainBaseBuilding : PlayerBuilding
{
	public MainBaseBuilding(BuildingType aBuildingType, int aCurrentLevel, JSONClass obj) : base(aBuildingType, aCurrentLevel)
	{
	}

	public override JSONClass CreateJSONData()
	{
		return base.CreateJSONData();
	}
}
