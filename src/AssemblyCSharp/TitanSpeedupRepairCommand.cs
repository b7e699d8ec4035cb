/*
 * Builds a repair_speedup command for a titan, adding the speed-up items recorded in
 * PopupSpeedUpItems.SPEED_UPS_USED at construction time.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class TitanSpeedupRepairCommand : Command
{
	int titanId;
    private JSONClass speeupds;

	//Constructor for parsing
	public TitanSpeedupRepairCommand(JSONClass objData)
	{
		id = objData["cmd"].Value;
        speeupds = objData["speedups"].AsObject;
		ts = objData["ts"].AsInt;
		titanId = objData["titan"].AsInt;
	}

	public TitanSpeedupRepairCommand( Titan titan )
	{
        id = "repair_speedup";
        ts = Utils.GetTimestamp();
        titanId = int.Parse( titan.uid );
        // Only items with a positive count are kept, keyed by the item id as text, so pairs 3→2
        // and 5→0 give {"3":2}.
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
        data["cmd"] = id;
        // When no items were used, the speedups key is left out rather than sent empty.
        if (speeupds.Count > 0)
        {
            data["speedups"] = speeupds;
        }
        data["titan"] = new JSONData(titanId);
        data["ts"] = new JSONData(ts);
        return data;
}
}
