/*
 * Carries an upgrade_done command naming a building. The name is parsed from JSON or taken from a
 * BuildingType, whose enum member name is sent in lowercase.
 */
using UnityEngine;
using System;
using SimpleJSON;

public class UpgradeDoneCommand : Command
{
	private string building;
	
	//Constructor for parsing
	public UpgradeDoneCommand(JSONClass objData)
	{
		id = objData["cmd"].Value;
		ts = objData["ts"].AsInt;
		building = objData["building"].Value;
	}
	
	public UpgradeDoneCommand(BuildingType aBuildingType)
	{
		id = "upgrade_done";
        ts = Utils.GetTimestamp();
        building = aBuildingType.ToString().ToLower();
	}
	
	public override JSONClass ToJSON()
	{
		return new JSONClass()
		{
				{"building", building},
				{"cmd", id},
				{"ts", new JSONData(ts)}
		};
	}
}
