/*
 * Builds a scrolling list of battle-log entries and reward messages inside a chat panel. Init
 * checks the player's defense building level: at level zero it only shows the panel, otherwise it
 * requests the battle log from the game service. On success FillData rebuilds the log slots and
 * then GetMessages requests the message list, whose reward entries PopulatMessages adds to the
 * same shared slots list. Both stages end in SortMessages, which orders slots and copies that
 * order into their sibling indices. A failed request opens a choice popup that either retries Init
 * or returns to the private tab.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using SimpleJSON;
using System.Collections.Generic;


public class MessagesBattleLogPanel : MonoBehaviour
{
	public Transform root;
	public Transform loaded;
	public GameObject slotReward;

	public GameObject BattleLogSlotPrefab;

	bool loading = false;
	Coroutine coroutine;
	
	public ScrollRect scrollRect;

	List<ILogSlot> slots;

	public GameObjectHolder reportPanelRef;

	BattleReportPanel _reportPanel;
	
	MessagesController controller;

	JSONClass messagesJSON;

	void OnDestroy()
	{
		root = null;
		loaded = null;
		
		BattleLogSlotPrefab = null;
		
		coroutine = null;
		
		scrollRect = null;
		
		controller = null;

		CleanUpUtils.CleanUp(ref slots);

		// Releases the report panel through the caching loader and drops the cached reference.
		DestroyReportPanel();
	}


	BattleReportPanel LoadReportPanel()
	{
		GameObject go = GenericSingleton<CachingLoader>.Instance.Load(this.reportPanelRef, false, true, false, null);
		go.transform.SetParent(ChatManager.Instance.allPanel.transform, false);
		go.SetActive(true);
		return go.GetComponent<BattleReportPanel>();
	}
	
	void DestroyReportPanel()
	{
		// OnDestroy also calls this, when the loader instance may already be null, so the call is
		// guarded.
		if(GenericSingleton<CachingLoader>.Instance != null){
			GenericSingleton<CachingLoader>.Instance.Destroy(reportPanelRef, true, false);
		}
		_reportPanel = null;
	}


	//**************************************
	//LOGIC
	//**************************************
	public void Init(MessagesController aController)
	{
		controller = aController;

		int defenseHallLvl = PlayerManager.Instance.player.GetBuildingLevelByBuildingType(BuildingType.DEFENSE);

		// With no defense building, no request is made and the panel is shown straight away with
		// an empty blocker message.
		if (defenseHallLvl == 0)
		{
			loaded.gameObject.SetActive(true);
			this.controller.blocker.ShowMsg(string.Empty);
		}
		else 
		{
			loaded.gameObject.SetActive(false);
			this.controller.blocker.gameObject.SetActive(true);
			this.controller.blocker.Init("tid_loading");
			
			// A new list on each Init means a retry from ErrorHandled starts empty. FillData and
			// PopulatMessages add to this list, so they need Init to have run with a nonzero level
			// first.
			slots = new List<ILogSlot>();
			
			GetMessagesLog();
			DestroyReportPanel();
		}


	}	

	public void GetMessagesLog()
	{
		controller.blocker.gameObject.SetActive(true);
		this.controller.blocker.Init("tid_loading");
		ObmelorDictionary<string,string> values = Utils.CreateCommonDictionary();
		values.Add("log","true");
		StartCoroutine(ConnectionManager.Instance.CallService(
			Constants.ServicesSignature, 
			"messages", 
			"GET", 
			values, 
			SuccessGettingMsgLog, 
			CouldntGetMsgLog, 
			ConnectionManager.SERVICE.GAME));
	}

	public void SuccessGettingMsgLog(JSONClass json)
	{
		Debug.Log(json.ToString());
		controller.blocker.ShowMsg(json.ToString());
		
		FillData(json);

		// The message list is requested only after the log request succeeds, so the two calls
		// always run one after the other.
		GetMessages();
	}

	public void CouldntGetMsgLog(string msg)
	{
		Debug.Log(msg);	
		SoundManager.instance.PlayClick(ButtonClicks.ERROR);
		controller.blocker.ShowMsg(msg);
		HandleError("battlelog_error_connecting");
	}


	//***********************************
	void FillData(JSONClass objResponse)
	{
		// Removes the slots from an earlier load but keeps the slotReward template, which is
		// cloned later.
		foreach (Transform trans in root)
		{
			if(trans.gameObject == slotReward) continue;
			Destroy(trans.gameObject);
		}
		
		JSONArray responseData = objResponse["data"].AsArray;

		var localRevenges = PlayerPrefs.GetString("Revenges");

		// Revenge hashes are stored in PlayerPrefs as a JSON array string. A missing or empty
		// value becomes an empty array, so Contains below finds nothing.
		JSONArray aux = string.IsNullOrEmpty(localRevenges) ? new JSONArray() : JSON.Parse(localRevenges).AsArray;

		for(int i=0;i<responseData.Count;++i)
		{
			JSONClass log = responseData[i].AsObject;
			int myTrophies = PlayerManager.Instance.player.trophies;
			string fakeP = "asdf555";

			// The hash joins the attacker id and timestamp. For example, attacker "42" at ts
			// "1000" gives "42_1000". The slot's last Init argument is true when that hash is not
			// stored.
			string hash = log["attacker"].AsObject["id"].Value + "_" + log["ts"].Value;

			GameObject logSlot = ObjectsInstantiator.LoadObject(BattleLogSlotPrefab);
			// The slot index passed in is 1-based.
			logSlot.GetComponent<BattleLogSlot>().Init(i+1, log, this, myTrophies, fakeP, !aux.Contains(hash));
			logSlot.transform.SetParent(root);
			logSlot.transform.SetAsFirstSibling();
			logSlot.transform.localScale = Vector3.one;
			logSlot.transform.localPosition = Vector3.zero;
			logSlot.transform.localRotation = Quaternion.identity;

			BattleLogSlot slot = logSlot.GetComponent<BattleLogSlot>();
			slots.Add(slot);
		}
		// A value of 1 scrolls the list to its top.
		scrollRect.verticalNormalizedPosition  = 1;

		SortMessages();
	}


	//Get All messages
	public void GetMessages()
	{
		controller.blocker.gameObject.SetActive(true);
		this.controller.blocker.Init("tid_loading");
		ObmelorDictionary<string,string> values = Utils.CreateCommonDictionary();
		StartCoroutine(ConnectionManager.Instance.CallService(
			Constants.ServicesSignature, 
			"messages", 
			"GET", 
			values, 
			SuccessGettingMsg, 
			CouldntGetMsg, 
			ConnectionManager.SERVICE.GAME));
	}
	
	public void SuccessGettingMsg(JSONClass json)
	{
		Debug.Log(json.ToString());
		controller.blocker.ShowMsg(json.ToString());
		
		messagesJSON = json;
		PopulatMessages(messagesJSON);

		loaded.gameObject.SetActive(true);
		controller.blocker.ShowMsg(json.ToString());
	}

	void PopulatMessages(JSONClass json)
	{
		JSONArray messages = json["data"].AsArray;
		
		foreach(JSONNode msg in messages)
		{	
			string head = msg.AsObject["head"].Value;
			string body = msg.AsObject["body"].Value;

			// Only messages whose head is "w2p" and whose body is "reward" get a slot. All other
			// messages are skipped.
			if (head == "w2p" && body == "reward")
			{
				GameObject obj = ObjectsInstantiator.LoadObject(slotReward);
				// Each clone sits beside the template and copies its local transform.
				obj.transform.SetParent(slotReward.transform.parent);
				obj.transform.localScale =  slotReward.transform.localScale;
				obj.transform.localRotation = slotReward.transform.localRotation;
				obj.transform.localPosition = slotReward.transform.localPosition;
				obj.SetActive(true);
				
				MessageSlot mSlot = obj.GetComponent<MessageSlot>();
				mSlot.Init(msg.AsObject, controller, null);
				
				slots.Add(mSlot);

				// A hash listed under "MessagesClaimed" can only set claimed to true. The flag
				// from the server is never cleared here.
				if(PlayerPrefs.HasKey("MessagesClaimed"))
				{
					var aux = JSON.Parse(PlayerPrefs.GetString("MessagesClaimed")).AsArray;
					foreach(JSONNode n in aux)
					{
						if(n.Value == msg.AsObject["hash"].Value)
						{
							msg.AsObject["claimed"] = new JSONData(true);
							break;
						}
					}
				}

				// Unclaimed rewards go to the top and claimed ones to the bottom, but SortMessages
				// afterwards resets every sibling index.
				if(!msg.AsObject["claimed"].AsBool)
				{
					obj.transform.SetAsFirstSibling();
					
				}
				else
				{
					obj.transform.SetAsLastSibling();
				}
			}
		}
		
		SortMessages();
	}

	public void CouldntGetMsg(string msg)
	{
		Debug.Log(msg);	
		SoundManager.instance.PlayClick(ButtonClicks.ERROR);
		controller.blocker.ShowMsg(msg);
		HandleError("battlelog_error_connecting");
	}

	//****GENERIC HANDLER****
	public void HandleError(string error) {
		string title = LocalizationManager.Instance.GetText("tid_battle_log_error_searching_title"); 
		string desc = LocalizationManager.Instance.GetText("tid_battle_log_error_searching_desc"); 
		string choice1 = LocalizationManager.Instance.GetText("tid_battle_log_error_searching_c1"); 
		string choice2 = LocalizationManager.Instance.GetText("tid_battle_log_error_searching_c2"); 
		PopupManager.Instance.ShowPopupChoice(title, desc, choice1, choice2, ErrorHandled);
	}

	public void ErrorHandled(bool res){
		if (res) {
			// Retrying through Init checks the building level again and restarts the log request.
			Init(controller);
		} else {
			ClosePressed();
		}
	}
	
	public void ClosePressed()
	{
		// Turns on the private toggle before the controller reinitializes.
		controller.privateToggle.isOn = true;
		controller.Init(false);
	}

	/* REPORT PANEL */
	public void ShowBattleReport(JSONClass data)
	{
		Debug.Log(data);
		// The lookup key is attacker id, user id and the "s" value joined by underscores. For
		// example, 7, 15 and 3 give "7_15_3".
		string alliedID = string.Format("{0}_{1}_{2}", data["attacker"].AsObject["id"].Value, ConnectionManager.userID, data["data"].AsObject["s"].AsInt);
		
		if(PlayerManager.Instance.player.battleResults.ContainsKey(alliedID))
		{
			PVPResultData pvpData = PlayerManager.Instance.player.battleResults[alliedID];
			// A stored result is shown as an items popup. When no result is stored, an alert is
			// shown instead.
			PopupManager.Instance.ShowItemsShow(pvpData, RewardType.COUNT, null, null, null, null, null, null, null, false);
		}
		else
		{
			string title = LocalizationManager.Instance.GetText("tid_battle_report_no_data_title"); 
			string desc = LocalizationManager.Instance.GetText("tid_battle_report_no_data_desc"); 
			PopupManager.Instance.ShowAlertPopup(title, desc);
			return;
		}
	}

	public void ReportClosePressed()
	{
		DestroyReportPanel();
	}

	/// <summary>
	/// Orders slots by ascending sorting value. Ties are broken by timestamp, newest first. For
	/// example, values 1 and 2 put the first slot ahead; equal values with ts 500 and 300 put 500
	/// first.
	/// </summary>
	int SortMessagesMethod(ILogSlot o1, ILogSlot o2)
	{
		int s1 = o1.GetSortingValue();
		int s2 = o2.GetSortingValue();

		if(s1 < s2)	return -1;
		if(s1 > s2) return 1;

		int t1 = o1.GetData()["ts"].AsInt;
		int t2 = o2.GetData()["ts"].AsInt;

			
		if(t1 > t2) return -1;
		if(t1 < t2) return 1;

		return 0;

	}

	void SortMessages()
	{
		slots.Sort(SortMessagesMethod);

		foreach (ILogSlot go in slots)
		{
			// Each slot's sibling index is set to its position in the sorted list, so the display
			// matches the list order.
			go.GetTransform().SetSiblingIndex(slots.IndexOf(go));
		}
	}
}
