/*
 * Carries a repair_one command for one titan, read from parsed JSON or built from a titan whose
 * uid must parse as an int, and written out as cmd, titan and ts.
 */
using UnityEngine;
using SimpleJSON;

public class TitanRepairCommand : Command
{
	int titanId;
	
	//Constructor for parsing
	public TitanRepairCommand(JSONClass objData)
	{
		id = objData["cmd"].Value;
		ts = objData["ts"].AsInt;
		titanId = objData["titan"].AsInt;
	}
	
	public TitanRepairCommand( Titan titan )
	{
        id = "repair_one";
		ts = Utils.GetTimestamp();
		titanId = int.Parse( titan.uid );
	}
	
	public override JSONClass ToJSON()
	{
		return new JSONClass()
		{
				{"cmd", id},
				{"titan", new JSONData(titanId)},
				{"ts", new JSONData(ts)}
		};
	}
}
