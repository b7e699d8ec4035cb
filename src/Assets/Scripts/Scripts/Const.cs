/// <summary>
/// Gives enum names to object ids defined in ObjectCreationManager, with each member taking its
/// value from one of those constants.
/// </summary>
public static class Const
{
	public enum Ids
	{
		WAR_TITAN_ARMORED = ObjectCreationManager.TITAN_TANK_ID,
		WAR_TITAN_WARCHIEF = ObjectCreationManager.TITAN_RANGE_ID,
		WAR_TITAN_JUGGERNAUT = ObjectCreationManager.TITAN_SUPPORT_ID,
		BUILDING_ENERGY_1 = ObjectCreationManager.ENERGY_GENERATOR_ID,
		DEFENSES_EDITOR_SPAWN_AREA_INVALID = ObjectCreationManager.UNWALKABLE_CUSTOM_ID,
		DEFENSES_EDITOR_SPAWN_AREA = ObjectCreationManager.DOOR_ID
	}
}
