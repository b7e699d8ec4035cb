/*
 * Carries a repair_start command for one titan, read from parsed JSON or built from a titan whose
 * uid must parse as an int, and written out as cmd, titan and ts.
 */
using UnityEngine;
using SimpleJSON;

public class TitanStartRepairCommand : Command
{
	int titanId;
	
	//Constructor for parsing
	public TitanStartRepairCommand(JSONClass objData)
	{
		id = objData["cmd"].Value;
		ts = objData["ts"].AsInt;
		titanId = objData["titan"].AsInt;
	}
	
	public TitanStartRepairCommand( Titan titan )
	{
        id = "repair_start";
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
