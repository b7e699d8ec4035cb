/*
 * Builds the timebox_claim JSON at construction; ToJSON logs and returns the same object.
 */
using UnityEngine;
using SimpleJSON;

public class TimeBoxClaimCommand : Command
{
	private JSONClass objData;

	public TimeBoxClaimCommand(int boxId, PlayerTitanPart ptp)
	{
		objData = new JSONClass();
		id = "timebox_claim";
		ts = Utils.GetTimestamp();
		objData["cmd"] = id;
		objData["id"] = new JSONData(boxId);
		// With no part, the piece key is left out; otherwise the part's uid must parse as an int.
		if (ptp != null) {
			objData["piece"] = new JSONData(int.Parse(ptp.uid));
		}
		objData["ts"] = new JSONData(ts);
	}
	
	public override JSONClass ToJSON()
	{
		Debug.Log(objData.ToString());
		return objData;
	}
}
