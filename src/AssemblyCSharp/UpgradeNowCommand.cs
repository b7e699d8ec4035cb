/*
 * Carries an upgrade_now command naming a building. The name is read from parsed JSON or taken
 * from a BuildingType, whose member name is sent in lowercase.
 */
using UnityEngine;
using System;
using SimpleJSON;

public class UpgradeNowCommand : Command
{
	private string building;
	
	//Constructor for parsing
	public UpgradeNowCommand(JSONClass objData)
	{
		id = objData["cmd"].Value;
		ts = objData["ts"].AsInt;
		building = objData["building"].Value;
	}

	public UpgradeNowCommand(BuildingType aBuildingType)
	{
		id = "upgrade_now";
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
