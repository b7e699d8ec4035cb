/*
 * Builds PvE boss titans from JSON entries keyed by int and stores each in bossesTitanes under its
 * original key. Each boss whose pilot name matches a known pilot also gets a copy of that pilot,
 * which is added to MegaManagerBattle.pilotsCloned.
 */
using SimpleJSON;
using UnityEngine;

public class TitansAsBossesPveManager
{
	
	public ObmelorDictionary<int,Titan> bossesTitanes;
	
	public TitansAsBossesPveManager(ObmelorDictionary<int,JSONClass> titansData)
	{
		bossesTitanes = new ObmelorDictionary<int, Titan>();
        var i = 1000;
		foreach(var tit in titansData)
		{
            // The entry's "uid" is written before Titan.CreateForPve reads it. t.uid is then set
            // to the id of the collection entry matching the titan's class, body category,
            // right-arm attack type and body modification.
            tit.Value["uid"] = new JSONData(i);
            Titan t = Titan.CreateForPve(tit.Value);
			t.uid = GameDataManager.Instance.GetTitanCollectionData(t.titanClass,t.body.titanPart.titanCategory,t.arm_right.titanPart.attackType,t.body.titanPart.partModification).id.ToString();
			// The first pilot whose name equals the entry's "pilot" string is copied, bound to
			// this boss and given the entry's skills as name-to-int pairs; with no match no pilot
			// is added.
			foreach(var pilotMaster in GameDataManager.Instance.pilots)
            {
                if (pilotMaster.Value.name == tit.Value["pilot"].Value)
                {

                    PlayerPilot p = new PlayerPilot(pilotMaster.Value);
		            p.bossTitan = t;
		            p.skills = new ObmelorDictionary<string, int> ();
		            foreach(var s in tit.Value["skills"].AsObject){
			            p.skills.Add(s.Key,s.Value.AsInt);
		            }

                    MegaManagerBattle.pilotsCloned.Add(p);
                    break;
                }
            }


            bossesTitanes.Add(tit.Key, t);
		}
	}
	/// <summary>
	/// Subtracts 1000000, e.g. 1000007 → 7.
	/// </summary>
	public static int GetBossTitanIdBasedOnBigTurretId(int id)
	{
		return id - 1000000;
	}
	
}
