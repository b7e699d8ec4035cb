/*
 * Carries a titan_regenerate_start command with the titan id and timestamp. The values are read
 * either from parsed JSON or from a titan whose uid must parse as an int.
 */
using UnityEngine;
using SimpleJSON;

public class TitanRegenerateStartCommand : Command
{
	int titanId;
	
	//Constructor for parsing
	public TitanRegenerateStartCommand(JSONClass objData)
	{
		id = objData["cmd"].Value;
		ts = objData["ts"].AsInt;
		titanId = objData["titan"].AsInt;
	}
	
	public TitanRegenerateStartCommand( Titan titan )
	{
        Debug.Log("pq");
		id = "titan_regenerate_start";
		ts = Utils.GetTimestamp();
		titanId = int.Parse( titan.uid );
	}
	
	public override JSONClass ToJSON()
	{
		return new JSONClass()
		{
				{"ts", new JSONData(ts)},
				{"cmd", id},
				{"titan", new JSONData(titanId)}
		};
	}
}
