/*
 * Builds the JSON body for a skill_upgrade command once in the constructor, holding the pilot,
 * skill name and timestamp; ToJSON returns that same object.
 */
using UnityEngine;
using SimpleJSON;

public class SkillUpgradeCommand : Command
{
	private JSONClass objData;
	
	public SkillUpgradeCommand(string aPilot, string aSkill)
	{
		objData = new JSONClass();
		id = "skill_upgrade";
		ts = Utils.GetTimestamp();
		
		string skill = aSkill;
		string pilot = aPilot;
		objData["cmd"] = id;
		objData["pilot"] = pilot;
		objData["skill"] =  skill;
		objData["ts"] = new JSONData(ts);
		Debug.Log(objData);
	}

	public override JSONClass ToJSON()
	{
		return objData;
	}
}
