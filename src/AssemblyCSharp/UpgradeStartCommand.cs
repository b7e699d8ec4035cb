/*
 * Carries an upgrade_start command naming a building. The name is read from parsed JSON or taken
 * from a BuildingType, whose member name is sent in lowercase.
 */
using UnityEngine;
using System;
using SimpleJSON;

public class UpgradeStartCommand : Command
{
	private string building;
	
	//Constructor for parsing
	public UpgradeStartCommand(JSONClass objData)
	{
		id = objData["cmd"].Value;
		ts = objData["ts"].AsInt;
		building = objData["building"].Value;
	}
	
	public UpgradeStartCommand(BuildingType aBuildingType)
	{
		id = "upgrade_start";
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
