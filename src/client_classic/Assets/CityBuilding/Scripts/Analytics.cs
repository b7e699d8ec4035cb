using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;

#if UNITY_ANDROID
#endif

using UnityEngine.Purchasing;
using UnityEngine.Analytics;
using SimpleJSON;

#if ENABLE_NATIVETOOLSPLUGIN
#endif

public class AnalyticsManager
{
	private static AnalyticsManager _instance = null;
	
	#region Register
	private const string Step = "step";
	private const string Separator = " ";
	
	private const string GenericFunnelTag = "###### ";
	
	public const string OdrDonwloadFunnel = "odr_v1";
	
	#endregion

	private string userId;
	
	private AnalyticsManager() {}
	public static AnalyticsManager Instance
	{
		get
		{
			if(_instance == null) _instance = new AnalyticsManager();
			return _instance;
		}
	}
	
	#region UserInfo
	public void SetUserId(string aUserId)
	{
	}
	
	public void SetAge(int age)
	{
		age = 13;
		DateTime dt=DateTime.Now.AddYears(-age);
		Analytics.SetUserBirthYear(dt.Year);
		
		Dictionary<string, string> values = new Dictionary<string, string>();
		
		values["group"] = age.ToString();
	}
	
	
	#endregion
	#region PlayerLevelUp
	public void PlayerLevelUp(int levelId)
	{
		Dictionary<string,object> dic=new Dictionary<string, object>()
		{
			{"level",levelId}
		};

		UnityEngine.Analytics.Analytics.CustomEvent ("player_levelup", dic);
		CalvenoAnalytics.Instance.SendEvent ("player_levelup", dic);
		KongregateAPI.GetAPI().Analytics.AddEvent("player_levelup", dic);
	}
	#endregion
	#region TitanAssemble
	public void Assemble(Titan t)
	{
		Dictionary<string,object> dic=new Dictionary<string, object>()
		{
			{"key",t.uid},
			{"power0",t.withPilotPower}
		};
		
		UnityEngine.Analytics.Analytics.CustomEvent ("collection_start", dic);
		CalvenoAnalytics.Instance.SendEvent ("collection_start", dic);
		KongregateAPI.GetAPI().Analytics.AddEvent("collection_start", dic);
	}
	#endregion
	#region AutoBattle
	public void AutoBattle(int pveId, List<GameObject> titans, bool win, float completed)
	{
		int[] ids = new int[3];
		uint[] powers = new uint[3];
		int damaged = 0;
		int destroyed = 0;
		int i = 0;
		foreach(GameObject g in titans)
		{
			Titan t = g.GetComponent<ObjectID>().titanClass;
			ids[i] = int.Parse(t.uid);
			powers[i] = t.withPilotPower;
			if(g.GetComponent<StatsControl>().didReciveAnyDamage())
			{
				if(g.GetComponent<StatsControl>().getCurrentArmor()<=0)
				{
					destroyed++;
				}
				else
				{
					damaged++;
				}
			}
			i++;
		}
		
		Dictionary<string,object> dic=new Dictionary<string, object>()
		{
			{"key",pveId},
			{"key0",ids[0]},
			{"key1",ids[1]},
			{"key2",ids[2]},
			{"power0",powers[0]},
			{"power1",powers[1]},
			{"power2",powers[2]},
			{"win", win},
			{"completed",completed},
			{"damaged",damaged},
			{"destroyed",destroyed},
		};
		
		UnityEngine.Analytics.Analytics.CustomEvent ("autobattle_end", dic);
		CalvenoAnalytics.Instance.SendEvent ("autobattle_end", dic);
		KongregateAPI.GetAPI().Analytics.AddEvent("autobattle_end", dic);
	}
	#endregion
	#region BuildingUpgrage
	public void BuildingUpgrade(string buildingId, int level)
	{		
		Dictionary<string,object> dic=new Dictionary<string, object>()
		{
			{"id",buildingId.ToLower()},
			{"level",level}
		};
		
		UnityEngine.Analytics.Analytics.CustomEvent ("building_upgrade", dic);
		CalvenoAnalytics.Instance.SendEvent ("building_upgrade", dic);
		KongregateAPI.GetAPI().Analytics.AddEvent("building_upgrade", dic);
	}
	#endregion
	#region Economy
	
	public void ResourcesSpend(int t, int u, string reason, string genericReason)
	{
		Dictionary<string,object> dic=new Dictionary<string, object>()
		{
			{"t",t},
			{"u",u},
			{"c",0},
			{"id",reason.ToLower()}
		};
		
		UnityEngine.Analytics.Analytics.CustomEvent ("resources_spent", dic);
		CalvenoAnalytics.Instance.SendEvent ("resources_spent", dic);
		
		dic = new Dictionary<string, object>()
		{
			{"type",genericReason.ToLower()},
			{"resources_summary",reason},
			{"hard_currency_change",0},
			{"soft_currency_change",-t},
			{"soft_currency_2_change",-u}
		};
		
		KongregateAPI.GetAPI().Analytics.AddEvent ("economy_transactions", dic);
	}

	public void HardCurrencySpend(int ammount, string reason, string genericReason)
	{
		Dictionary<string,object> dic=new Dictionary<string, object>()
		{
			{"t",0},
			{"u",0},
			{"c",ammount},
			{"id",reason.ToLower()}
		};
		
		UnityEngine.Analytics.Analytics.CustomEvent ("resources_spent", dic);
		CalvenoAnalytics.Instance.SendEvent ("resources_spent", dic);
		KongregateAPI.GetAPI().Analytics.AddEvent("resources_spent", dic);
		
		dic = new Dictionary<string, object>()
		{
			{"type",genericReason.ToLower()},
			{"resources_summary",reason},
			{"hard_currency_change",-ammount},
			{"soft_currency_change",0},
			{"soft_currency_2_change",0}
		};
		
		KongregateAPI.GetAPI().Analytics.AddEvent ("economy_transactions", dic);
	}
	
	public void ResourcesObtained(int t, int u, int c, string reason, string genericReason)
	{
		Dictionary<string,object> dic=new Dictionary<string, object>()
		{
			{"t",t},
			{"u",u},
			{"c",c},
			{"id",reason.ToLower()}
		};
		
		UnityEngine.Analytics.Analytics.CustomEvent ("resources_obtained", dic);
		CalvenoAnalytics.Instance.SendEvent ("resources_obtained", dic);
		
		dic = new Dictionary<string, object>()
		{
			{"type",genericReason.ToLower()},
			{"resources_summary",reason},
			{"hard_currency_change",c},
			{"soft_currency_change",t},
			{"soft_currency_2_change",u}
		};
		
		KongregateAPI.GetAPI().Analytics.AddEvent ("economy_transactions", dic);
	}
	
	#endregion
	#region Forge
	public void Forge(int forgeType, string reward)
	{		
		Dictionary<string,object> dic=new Dictionary<string, object>()
		{
			{"id",reward},
			{"key",forgeType }
		};
		
		UnityEngine.Analytics.Analytics.CustomEvent ("forge_random", dic);
		CalvenoAnalytics.Instance.SendEvent ("forge_random", dic);
		KongregateAPI.GetAPI().Analytics.AddEvent("forge_random", dic);
	}
	
	public void ForgePackage(int forgeType)
	{		
		Dictionary<string,object> dic=new Dictionary<string, object>()
		{
			{"key",forgeType }
		};
		
		UnityEngine.Analytics.Analytics.CustomEvent ("forge_package", dic);
		CalvenoAnalytics.Instance.SendEvent ("forge_package", dic);
	}
	#endregion
	#region Fusion
	public void Fussion(Titan t)
	{
		Dictionary<string,object> dic=new Dictionary<string, object>()
		{
			{"key",t.titanData.id},
			{"level",t.level}
		};
		
		UnityEngine.Analytics.Analytics.CustomEvent ("titan_fuse", dic);
		CalvenoAnalytics.Instance.SendEvent ("titan_fuse", dic);
	}

	public void RankUp(Titan t,int level)
	{
		Dictionary<string,object> dic=new Dictionary<string, object>()
		{
			{"key",t.titanData.id},
			{"level",t.level}
		};
		
		UnityEngine.Analytics.Analytics.CustomEvent ("titan_rankup", dic);
		CalvenoAnalytics.Instance.SendEvent ("titan_rankup", dic);
	}
	
	public void GoalCompleted(string category, int id)
	{
		Dictionary<string,object> dic=new Dictionary<string, object>()
		{
			{"id",category},
			{"key",id}
		};
		
		UnityEngine.Analytics.Analytics.CustomEvent ("goal_claim", dic);
		CalvenoAnalytics.Instance.SendEvent ("goal_claim", dic);
	}

	#endregion
	#region PVE
	public void PveEventBattleEnd(int eventId, bool win, bool timedOut, float timeLeft, List<GameObject> titans, float towers )
	{		
		int damaged = 0;
		int destroyed = 0;
		for (int i = 0, totalTitans = titans.Count; i < totalTitans; i++)
		{
			StatsControl sc = titans[i].GetComponent<StatsControl>();
			if (sc.didReciveAnyDamage())
			{
				if(sc.getCurrentArmor()<=0)
				{
					destroyed++;
				}
				else
				{
					damaged++;			
				}
			}
		}
		
		Dictionary<string,object> dic=new Dictionary<string, object>()
		{
			{"key",eventId},
			{"win", win},
			{"completed",towers},
			{"damaged",damaged},
			{"destroyed",destroyed},
			{"timeleft",timeLeft}
			
		};
		
		UnityEngine.Analytics.Analytics.CustomEvent ("pve_event_end", dic);
		CalvenoAnalytics.Instance.SendEvent ("pve_event_end", dic);
		
		string endType = string.Empty;
		if (win)
		{
			endType = "win";
		}
		else if(timedOut) 
		{
			endType = "timeOut";
		}
		else
		{
			endType = "defeat";
		}
		
		float timeSpent = GlobalVariables.PveEvents.SelectedEvent.GameTime - timeLeft;
		Debug.Log("timeSpent " + timeSpent);
		
		dic = new Dictionary<string, object>()
		{
			{"mode","pve_event"},
			{"mission_number",eventId},
			{"pve_energy_used",0},
			{"length_ms", Mathf.RoundToInt(timeSpent * 1000) },
			{"end_type",endType}
		};
		
		KongregateAPI.GetAPI().Analytics.AddEvent ("play_ends", dic);
	}
		
	public void BattleEnd(int pveId, bool win, bool timedOut, float timeLeft, List<GameObject> titans, float towers, int t, int u)
	{		
		int damaged = 0;
		int destroyed =0;
		int i = 0;
		foreach(GameObject g in titans)
		{
			if(g.GetComponent<StatsControl>().didReciveAnyDamage())
			{
				if(g.GetComponent<StatsControl>().getCurrentArmor()<=0)
				{
					destroyed++;
				}
				else
				{
					damaged++;
				}
			}
			i++;
		}
		
		Dictionary<string,object> dic=new Dictionary<string, object>()
		{
			{"key",pveId},
			{"win", win},
			{"completed",towers},
			{"damaged",damaged},
			{"destroyed",destroyed},
			{"timeleft",timeLeft}
			
		};
		
		UnityEngine.Analytics.Analytics.CustomEvent ("pve_end", dic);
		CalvenoAnalytics.Instance.SendEvent ("pve_end", dic);
		
		string endType = string.Empty;
		if (win)
		{
			endType = "win";
		}
		else if(timedOut) 
		{
			endType = "timeOut";
		}
		else
		{
			endType = "defeat";
		}
		
		JSONArray resourcesChanged = new JSONArray();
		
		resourcesChanged["t"] = new JSONData(t);
		resourcesChanged["u"] = new JSONData(u);
		
		float timeSpent = GameDataManager.Instance.levelGeneratorData[PVEMode.NORMAL].ContainsKey(pveId)? GameDataManager.Instance.levelGeneratorData[PVEMode.NORMAL][pveId].time  - timeLeft : 0f;
		Debug.Log("timeSpent " + timeSpent);
		
		dic = new Dictionary<string, object>()
		{
			{"play_id", GlobalVariables.LAST_BATTLE_ID },
			{"mode","pve"},
			{"mission_number",pveId},
			{"pve_energy_used",0},
			{"length_ms", Mathf.RoundToInt(timeSpent * 1000) },
			{"end_type",endType},
			{"resources_change", resourcesChanged as object}
		};
		
		KongregateAPI.GetAPI().Analytics.AddEvent ("play_ends", dic);
	}
	
	public void BattleStart(int pveId, List<Titan> titans, int numSlots)
	{
		BattleStart(pveId, titans.ToArray(), numSlots);
	}
	
	public void BattleStart(int pveId, Titan[] titans, int numSlots)
	{
		int[] ids = new int[3];
		uint[] powers = new uint[3];
		int damaged =0;
		uint units = 0;
		int i = 0;
		foreach(Titan t in titans)
		{
			ids[i] = int.Parse(t.uid);
			powers[i] = t.withPilotPower;
			units +=t.withPilotPower;
			if(t.armor < t.stats.armor)
				damaged ++;
			i++;
		}
		
		Dictionary<string,object> dic=new Dictionary<string, object>()
		{
			{"key",pveId},
			{"key0",ids[0]},
			{"key1",ids[1]},
			{"key2",ids[2]},
			{"power0",powers[0]},
			{"power1",powers[1]},
			{"power2",powers[2]},
			{"damaged",damaged},
		};
		
		UnityEngine.Analytics.Analytics.CustomEvent ("pve_start", dic);
		CalvenoAnalytics.Instance.SendEvent ("pve_start", dic);

		GlobalVariables.LAST_BATTLE_ID = string.Format("{0}_{1}_{2}", ConnectionManager.userID, pveId,  Utils.GetTimestamp());

		
		dic = new Dictionary<string, object>()
		{
			{"play_id", GlobalVariables.LAST_BATTLE_ID },
			{"mode","pve"},
			{"pve_energy_used",0},
			{"mission_number",pveId},
			
		};
		
		KongregateAPI.GetAPI().Analytics.AddEvent ("play_starts", dic);
	}
	#endregion
	#region PVP
	///Calculations DamagedDestroyed TItans
	
	public static void CalculateDamagedDestroyedTitans(List<GameObject> titans, out int damaged, out int destroyed)
	{
		destroyed = 0;
		damaged = 0;

		for (int i = 0, totalTitans = titans.Count; i < totalTitans; i++)
		{
			GameObject g = titans[i];
			if(g.GetComponent<StatsControl>().didReciveAnyDamage())
			{
				if(g.GetComponent<StatsControl>().getCurrentArmor()<=0)
				{
					destroyed ++;
				}
				else
				{
					damaged ++;
				}
			}
		}
	}


	public void BattleEnd_PVP(bool win, bool timedOut, float timeLeft, List<GameObject> titans, float towers, int defenderDefenseLevel, int attackerDefenseLevel, int t,int u, int pieces, int artifacts, int trophies, int inDamaged = -1, int inDestroyed = -1)
	{		
		int damaged = 0;
		int destroyed = 0;

		if (inDamaged < 0){
			CalculateDamagedDestroyedTitans(titans, out damaged, out destroyed);
		}else{
			damaged = inDamaged;
			destroyed = inDestroyed;
		}
		
		Dictionary<string,object> dic = new Dictionary<string, object>()
		{
			{"artifacts",artifacts},
			{"pieces",pieces},
			{"trophies",trophies},
			{"win", win},
			{"completed",towers},
			{"destroyed",destroyed},
			{"timeleft",timeLeft},
			{"attacker",attackerDefenseLevel},
			{"defender",defenderDefenseLevel},
			{"damaged",damaged},
		};
		
		UnityEngine.Analytics.Analytics.CustomEvent ("pvp_end", dic);
		CalvenoAnalytics.Instance.SendEvent ("pvp_end", dic);
		
		string endType = string.Empty;
		if (win)
		{
			endType = "win";
		}
		else if(timedOut)
		{
			endType = "timeOut";
		}
		else
		{
			endType = "defeat";
		}
		
		JSONArray resourcesChanged = new JSONArray();
		
		resourcesChanged["t"] = new JSONData(t);
		resourcesChanged["u"] = new JSONData(u);
		
		float timeSpent = GameDataManager.Instance.pvpStartData[GlobalVariables.PvP.LEVEL].time - timeLeft;
		
		dic = new Dictionary<string, object>()
		{
			{"play_id", GlobalVariables.LAST_BATTLE_ID },
			{"mode","pvp"},
			{"pve_energy_used",0},
			{"defender_id",GlobalVariables.PvP.ENEMY_USER_ID},
			{"length_ms", Mathf.RoundToInt(timeSpent * 1000) },
			{"end_type",endType},
			{"resources_change", resourcesChanged as object}
		};
		
		KongregateAPI.GetAPI().Analytics.AddEvent ("play_ends", dic);
	}
		
	public void BattleStart_PVP(List<Titan> titans, bool fromRevange)
	{
		int[] ids = new int[3];
		uint[] powers = new uint[3];
		int damaged =0;
		uint units = 0;
		int i = 0;
		foreach(Titan t in titans)
		{
			ids[i] = int.Parse(t.uid);
			powers[i] = t.withPilotPower;
			units +=t.withPilotPower;
			if(t.armor < t.stats.armor)
				damaged ++;
			i++;
		}
		
		Dictionary<string,object> dic = new Dictionary<string, object>()
		{
			{"key0",ids[0]},
			{"key1",ids[1]},
			{"key2",ids[2]},
			{"power0",powers[0]},
			{"power1",powers[1]},
			{"power2",powers[2]},
			{"damaged",damaged},
			{"revenge",fromRevange},
		};
		
		UnityEngine.Analytics.Analytics.CustomEvent ("pvp_start", dic);
		CalvenoAnalytics.Instance.SendEvent ("pvp_start", dic);
		
		GlobalVariables.LAST_BATTLE_ID = string.Format("{0}_{1}_{2}", ConnectionManager.userID, GlobalVariables.PvP.ENEMY_USER_ID,  Utils.GetTimestamp());

		
		dic = new Dictionary<string, object>()
		{
			{"play_id", GlobalVariables.LAST_BATTLE_ID },
			{"mode","pvp"},
			{"pve_energy_used",0},
			{"defender_id",GlobalVariables.PvP.ENEMY_USER_ID},
			
		};
		
		KongregateAPI.GetAPI().Analytics.AddEvent ("play_starts", dic);
	}
	#endregion
	#region Skills
	public void SkillLevelUp(string pilot, string skill, int level)
	{
		Dictionary<string,object> dic=new Dictionary<string, object>()
		{
			{"level",level},	
			{"pilot",pilot},
			{"id",skill}
		};
		
		UnityEngine.Analytics.Analytics.CustomEvent ("skill_levelup", dic);
		CalvenoAnalytics.Instance.SendEvent ("skill_levelup", dic);
		KongregateAPI.GetAPI().Analytics.AddEvent("skill_levelup", dic);
	}
	#endregion

	#region Pilot
	public void UnlockPilot(string pilot)
	{
		Dictionary<string,object> dic=new Dictionary<string, object>()
		{
			{"pilot",pilot}
		};
		
		UnityEngine.Analytics.Analytics.CustomEvent ("pilot_unlock", dic);
		CalvenoAnalytics.Instance.SendEvent ("pilot_unlock", dic);
		KongregateAPI.GetAPI().Analytics.AddEvent("pilot_unlock", dic);
	}
	
	public void PilotLevelUp(string pilot, int level)
	{
		Dictionary<string,object> dic=new Dictionary<string, object>()
		{
			{"pilot",pilot},
			{"level",level}
		};
		
		UnityEngine.Analytics.Analytics.CustomEvent ("pilot_levelup", dic);
		CalvenoAnalytics.Instance.SendEvent ("pilot_levelup", dic);
		KongregateAPI.GetAPI().Analytics.AddEvent("pilot_levelup", dic);
	}

	public void PilotMedalUp(string pilot, int level)
	{
		Dictionary<string,object> dic=new Dictionary<string, object>()
		{
			{"pilot",pilot},
			{"level",level}
		};
		
		UnityEngine.Analytics.Analytics.CustomEvent ("pilot_medalup", dic);
		CalvenoAnalytics.Instance.SendEvent ("pilot_medalup", dic);
		KongregateAPI.GetAPI().Analytics.AddEvent("pilot_medalup", dic);
	}
	#endregion
	#region Market
	public void MarketClaim(string reward)
	{
		Dictionary<string,object> dic=new Dictionary<string, object>()
		{
			{"id",reward}
		};
		
		UnityEngine.Analytics.Analytics.CustomEvent ("market_claim", dic);
		CalvenoAnalytics.Instance.SendEvent ("market_claim", dic);
		KongregateAPI.GetAPI().Analytics.AddEvent("market_claim", dic);
	}
	#endregion
	#region Register
	public void Register(REGISTER_EVENT step)
	{
		Dictionary<string,object> dic=new Dictionary<string, object>()
		{
			{Step, (int)step}
		};
		
		CalvenoAnalytics.Instance.SendEvent ("register_v2", dic, true);
		
		string LoadingType = string.Empty;
		double LoadTimeMs = 0;
		if (step == REGISTER_EVENT.TRY_REGISTER)
		{
			LoadingType = "app_init";
			LoadTimeMs = Time.realtimeSinceStartup * 1000;
			Kong.lastTs = (System.DateTime.Now.ToUniversalTime() - new System.DateTime(1970, 1, 1)).TotalMilliseconds;
		}
		else
		{
			LoadingType = ((REGISTER_EVENT)(step - 1)).ToString();
			LoadTimeMs = Kong.GetNextTime();
		}
		
		dic = new Dictionary<string, object>()
		{
			{"loading_type",LoadingType},
			{"load_time_ms",LoadTimeMs}
		};
		
		KongregateAPI.GetAPI().Analytics.AddEvent ("loading_ends", dic);
	}
	#endregion
	#region Purchase
	public void StartPurchase(Product product)
	{
		Dictionary<string, object> properties = new Dictionary<string, object>();
		
		KongregateAPI kong = KongregateAPI.GetAPI();
		kong.Analytics.StartPurchase(product.definition.id, 1, properties);
	}
	
	public void PurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		Dictionary<string,object> dic=new Dictionary<string, object>()
		{
			{"type",product.definition.id},
			{"reason",failureReason.ToString()}
		};
		
		KongregateAPI kong = KongregateAPI.GetAPI();
		kong.Analytics.FinishPurchase("FAIL", product.transactionID, dic);	
	}
	
	public void PurchaseVerificationFailed(Product product)
	{
		Dictionary<string,object> dic=new Dictionary<string, object>()
		{
			{"type",product.definition.id}
		};
		
		KongregateAPI kong = KongregateAPI.GetAPI();
		kong.Analytics.FinishPurchase("RECEIPT_FAIL", product.transactionID, dic);		
	}
	
	public void PurchaseFunnel(PURCHASE_FUNNEL step)
	{
		Dictionary<string,object> dic=new Dictionary<string, object>()
		{
			{Step, (int)step}
		};
		
		CalvenoAnalytics.Instance.SendEvent ("purchase_v2", dic, true);
	}

	public bool GenericFunnel(int step, string funnelName)
	{
		Dictionary<string,object> dic=new Dictionary<string, object>()
		{
			{Step, (int)step}
		};
		if (CalvenoAnalytics.Instance != null) {
			CalvenoAnalytics.Instance.SendEvent (funnelName, dic, true);

			DebugUtils.LogIOSBoth (GenericFunnelTag + funnelName + " " + step);
			return true;
		} else {
			DebugUtils.LogIOSBoth (GenericFunnelTag + "Analytics is null...");
		}
		return false;
	}

	#endregion

	#region Login

	public void Login(LOGIN_EVENT step)
	{
		Dictionary<string,object> dic=new Dictionary<string, object>()
		{
			{Step, (int)step}
		};
		
		CalvenoAnalytics.Instance.SendEvent ("login_v2", dic, true);

		string LoadingType = string.Empty;
		double LoadTimeMs = 0;
		if (step == LOGIN_EVENT.TRY_LOGIN)
		{
			LoadingType = "app_init";
			LoadTimeMs = Time.realtimeSinceStartup * 1000;
			Kong.lastTs = (System.DateTime.Now.ToUniversalTime() - new System.DateTime(1970, 1, 1)).TotalMilliseconds;
		}
		else
		{
			LoadingType = ((LOGIN_EVENT)(step - 1)).ToString();
			LoadTimeMs = Kong.GetNextTime();
		}
		
		dic = new Dictionary<string, object>()
		{
			{"loading_type",LoadingType},
			{"load_time_ms",LoadTimeMs}
		};
		
		KongregateAPI.GetAPI().Analytics.AddEvent ("loading_ends", dic);
	}

	#endregion
	#region Intro
	public void Intro(int step, bool finished)
	{
		Dictionary<string,object> dic=new Dictionary<string, object>()
		{
			{Step, step}
		};
		
		CalvenoAnalytics.Instance.SendEvent ("intro_v3", dic, true);

		dic=new Dictionary<string, object>()
		{
			{"tutorial_type","intro_tutorial"},
			{"step_number",step},
			{"is_final",false }
		};
		
		KongregateAPI.GetAPI().Analytics.AddEvent ("tutorial_step_ends", dic);
	}
	public void Tutorial(int step)
	{
		Dictionary<string,object> dic=new Dictionary<string, object>()
		{
			{Step, step}
		};
		
		CalvenoAnalytics.Instance.SendEvent ("tutorial_v"+GameDataManager.Instance.tutorialConsts["tutorial_version"].Value, dic, true);
	}
	public void BattleTutorial(int id, int step, bool finished)
	{
		Dictionary<string,object> dic=new Dictionary<string, object>()
		{
			{Step, step}
		};
		
		CalvenoAnalytics.Instance.SendEvent ("battle_"+id.ToString()+"_v"+GameDataManager.Instance.tutorialConsts["battle_0"+id.ToString()+"_tutorial_version"].Value, dic, true);
		Debug.Log ("Analytics battle tutorial: "+id+" | "+step);

		dic=new Dictionary<string, object>()
		{
			{"tutorial_type","battle_tutorial_"+id},
			{"step_number",step},
			{"is_final",finished }
		};
		
		KongregateAPI.GetAPI().Analytics.AddEvent ("tutorial_step_ends", dic);
	}

	public void ContextTutorial(string id, int step, bool finished)
	{
		Dictionary<string,object> dic=new Dictionary<string, object>()
		{
			{Step, step}
		};
		
		CalvenoAnalytics.Instance.SendEvent (id+"_v"+GameDataManager.Instance.tutorialConsts[id+"_tutorial_version"].Value, dic, true);

		dic=new Dictionary<string, object>()
		{
			{"tutorial_type","context_tutorial_"+id},
			{"step_number",step},
			{"is_final",finished }
		};
		
		KongregateAPI.GetAPI().Analytics.AddEvent ("tutorial_step_ends", dic);
	}
	#endregion
	#region Session
	public void SessionStart(string sessionId, int ts, bool onlyDDNA=true)
	{
		if(!onlyDDNA)
		{
			Dictionary<string,object> dic=new Dictionary<string, object>()
			{
				{"key",sessionId},
				{"ts",ts}
			};
			ConnectionManager.Instance.SendCalvenoAnalytics ("session_start", dic);
		}
	}
	
	public void SessionEnd(string sessionId, int ts, int duration)
	{
		Dictionary<string,object> dic = new Dictionary<string, object>()
		{
			{"key",sessionId},
			{"end_ts",ts},
			{"duration",duration}
		};
		
		CalvenoAnalytics.Instance.SendEvent ("session_end", dic);
	}
	#endregion
	#region Memory

	public void MemoryWarning(string message)
	{
		string sceneName = SceneLoaderHelper.GetActiveSceneName ();
		Dictionary<string, object> dic = new Dictionary<string, object>() 
		{
			{ "message",  message},
			{ "scene",  sceneName}
		};
		
		CalvenoAnalytics.Instance.SendEvent ("memoryWarning", dic);
	}

	#endregion
	#region Utility
	
	public void Purchase(Product product, int res, JSONClass objData, string contextOfOffer)
	{
		JSONNode jn2 = (JSON.Parse(product.receipt)).AsObject;
		
		string p = jn2["Payload"].Value;
		
		decimal price = product.metadata.localizedPrice;
		
		Dictionary<string,object> dic=new Dictionary<string, object>()
		{
			{"id",product.definition.id},
			{"price",price},
			{"currency",product.metadata.isoCurrencyCode},
			{"trace",p},
			{"token",product.transactionID},
		};
		
		CalvenoAnalytics.Instance.SendEvent ("purchase", dic);
		
		try
		{ 
			Dictionary<string, string> eventValue = new Dictionary<string, string> ();
			eventValue.Add ("af_currency", product.metadata.isoCurrencyCode );
			eventValue.Add ("af_content_type", product.definition.id);
			eventValue.Add ("af_revenue", product.metadata.localizedPrice.ToString() );
			eventValue.Add ("af_quantity", "1");
			
			AppsFlyer.trackRichEvent ("af_purchase", eventValue);
		}
		catch(Exception e)
		{
			ConnectionManager.Instance.SendError("AppsFlyerPurchase", e.Message);
		}
		
		try
		{
			Dictionary<string, object> packParams = new Dictionary<string, object>();
			packParams["pack"] = product.definition.id;
		}
		catch(Exception e)
		{
			ConnectionManager.Instance.SendError("FacebookPurchase", e.Message);
		}
		
		try
		{
			KongregateAPI kong = KongregateAPI.GetAPI();
			Dictionary<string,object> analyticsData = new Dictionary<string, object>()
			{
				{"hard_currency_change",res},
				{"soft_currency_change",0},
				{"resources_change",objData},
				{"type",product.metadata.localizedTitle},
				{"context_of_offer", contextOfOffer}
			};
			Debug.Log ("kong FinishPurchase 1");
			kong.Analytics.FinishPurchase("SUCCESS", product.transactionID, analyticsData);
		}
		catch(Exception e)
		{
			Debug.Log ("kong FinishPurchase 0");
			ConnectionManager.Instance.SendError("KongPurchase", e.Message);
		}
		Debug.Log ("kong FinishPurchase 2");
	}

	public void AdStarted(SSonicEventData data)
	{
		Dictionary<string,object> dic=new Dictionary<string, object>()
		{
			{"id",data.reward},
			{"key",1},
			{"new",true}
		};
		
		UnityEngine.Analytics.Analytics.CustomEvent ("video_ads_watch", dic);
		CalvenoAnalytics.Instance.SendEvent ("video_ads_watch", dic);

		dic=new Dictionary<string, object>()
		{
			{"is_optional",data.isOptional},
			{"ad_type",data.adType},
			{"context_of_offer",data.contextOffer }
		};
		
		KongregateAPI.GetAPI().Analytics.AddEvent ("ad_start", dic);
	}

	public void AdFinished(SSonicEventData data)
	{
		Dictionary<string,object> dic=new Dictionary<string, object>()
		{
			{"id",data.reward},
			{"key",1},
			{"new",false}
		};
		
		UnityEngine.Analytics.Analytics.CustomEvent ("video_ads_watch", dic);
		CalvenoAnalytics.Instance.SendEvent ("video_ads_watch", dic);

		dic=new Dictionary<string, object>()
		{
			{"reward",data.reward},
			{"ad_type",data.adType},
			{"context_of_offer",data.contextOffer }
		};
		
		KongregateAPI.GetAPI().Analytics.AddEvent ("ad_end", dic);
	}

	public static Dictionary<string, string> DicObject2String(Dictionary<string, object> dic) 
	{
		Dictionary<string, string> newDic = new Dictionary<string, string>(); 
		
		foreach(KeyValuePair<string, object> value in dic)
		{
			newDic[value.Key] = value.Value.ToString();
		}
		
		return newDic;
	}
	
	public static string readIOSReceipt(string originalReceiptUrl)
	{
		string receiptBase64 = string.Empty;
		string receiptURL = string.Empty;
		if (originalReceiptUrl.StartsWith ("file://")) {
			receiptURL = originalReceiptUrl.Substring (7);
		} else {
			receiptURL = originalReceiptUrl;
		}

		if (System.IO.File.Exists (receiptURL)) {
			receiptBase64 = Convert.ToBase64String (System.IO.File.ReadAllBytes (receiptURL));
		} else {
			return string.Empty;
		}

		return receiptBase64;

	}
	#endregion
}
