/*
 * Builds an upgrade_speedup command for a building, named by its lowercased BuildingType member.
 * It also adds the speed-up items recorded in PopupSpeedUpItems.SPEED_UPS_USED when constructed,
 * and ToJSON logs the result.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class UpgradeFinishCommand : Command
{
	private string building;
    private JSONClass speeupds;
	
	//Constructor for parsing
	public UpgradeFinishCommand(JSONClass objData)
	{
		id = objData["cmd"].Value;
		ts = objData["ts"].AsInt;
		speeupds = objData["speedups"].AsObject;
		building = objData["building"].Value;
	}

	public UpgradeFinishCommand(BuildingType aBuildingType)
	{
		id = "upgrade_speedup";
        ts = Utils.GetTimestamp();
        building = aBuildingType.ToString().ToLower();
        // Only items with a positive count are kept, keyed by item id as text, so pairs 4→1 and
        // 9→0 give {"4":1}.
        JSONClass speeupds = new JSONClass();
        if (PopupSpeedUpItems.SPEED_UPS_USED != null)
        {
            foreach (KeyValuePair<int, int> item in PopupSpeedUpItems.SPEED_UPS_USED)
            {
                if (item.Value > 0)
                {
                    speeupds[item.Key.ToString()] = new JSONData(item.Value);
                }
            }
        }
        this.speeupds = speeupds;
	}
	
	public override JSONClass ToJSON()
	{
        JSONClass data = new JSONClass();
        data["building"] = building;
        data["cmd"] =  id;
        // An empty speed-up set leaves the speedups key out entirely.
        if( speeupds.Count > 0 ) {
            data["speedups"] = speeupds;
        }
        data["ts"] = new JSONData(ts);
        Debug.Log( "BUILDING UPGRADE SPEEDUP: " + data.ToString());
        return data;
	}
}
