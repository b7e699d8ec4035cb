/*
 * Builds display data for a building type. The id is the lowercase enum name, and it keys the
 * localized title and menu title.
 */
using System;

public class BuildingData
{
	public BuildingType type;

	public string name;

	public string menuTitle;

	public string id;

	public BuildingData(BuildingType aType)
	{
		this.id = aType.ToString().ToLower();
		// For FORGE this looks up "tid_building_forge", and the next line looks up
		// "tid_building_forge_menu".
		this.name = LocalizationManager.Instance.GetText("tid_building_" + this.id);
		this.menuTitle = LocalizationManager.Instance.GetText("tid_building_" + this.id + "_menu");
		this.type = aType;
	}
}
