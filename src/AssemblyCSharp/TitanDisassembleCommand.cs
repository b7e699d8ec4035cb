/*
 * Holds two plain data classes and a titan_disassemble command. The command is built either from
 * parsed JSON or from a titan, and is written back out as cmd, titan and ts.
 */
using UnityEngine;
using SimpleJSON;

public class ArtifactsCommandClass
{
    public int ID;
    public string rarity;
}

public class TitanCommandData
{
    public int ID;

    public int armor;
}

public class TitanDisassembleCommand : Command
{
	int titanId;

	//Constructor for parsing
	public TitanDisassembleCommand(JSONClass objData)
	{
		id = objData["cmd"].Value;
		ts = objData["ts"].AsInt;
        titanId = objData["titan"].AsInt;
	}

	public TitanDisassembleCommand( Titan titan )
	{
		id = "titan_disassemble";
		ts = Utils.GetTimestamp();
        // int.Parse throws if the uid is not an integer string.
        titanId = int.Parse( titan.uid );
	}

	public override JSONClass ToJSON()
	{
		return new JSONClass()
		{
			{"cmd", id},
				{"titan", new JSONData(titanId)},
				{"ts", new JSONData(ts)},
		};
	}
}
