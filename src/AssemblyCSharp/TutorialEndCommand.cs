/*
 * Builds a funnel_end JSON body with the given id and timestamp once; ToJSON returns that same
 * object.
 */
using UnityEngine;
using SimpleJSON;

public class TutorialEndCommand : Command
{
	private JSONClass objData;

	public TutorialEndCommand(string tutId)
	{
		objData = new JSONClass();
		id = "funnel_end";
		ts = Utils.GetTimestamp();
		objData["cmd"] = id;
		objData["id"] = tutId;
		objData["ts"] = new JSONData(ts);
	}

	public override JSONClass ToJSON()
	{
		return objData;
	}
}
