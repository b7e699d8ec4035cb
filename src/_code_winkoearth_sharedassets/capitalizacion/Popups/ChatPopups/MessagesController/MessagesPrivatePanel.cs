/*
 * Lists private messages. Init clears earlier slots and fetches the player's messages; for an
 * alliance member it also fetches alliance messages before building slots. Each message shown is a
 * clone of the slot template placed beside it. All clones share the slots list, which SortMessages
 * orders by timestamp before moving item messages by claimed state. The getingMessgaes flag makes
 * Init ignore calls while the first request is pending.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using System.Collections.Generic;

public class MessagesPrivatePanel : MonoBehaviour
{
	public MessageSlot slot;
	List<GameObject> slots;
	
	MessagesController controller;

	bool getingMessgaes;
	
	JSONClass messagesJSON;

	void OnDestroy()
	{
		slot = null;
		controller = null;
		CleanUpUtils.CleanUp(ref slots);
	}
	

	public void Init(MessagesController aController)
	{
		// Init does nothing while the personal message request is pending; either callback of that
		// request clears the flag.
		if(getingMessgaes) return;
		DestroySlots();
		
		slots = new List<GameObject>();
		// The template stays hidden; only its clones are shown.
		slot.gameObject.SetActive(false);
		
		controller =  aController;
		GetMessages();
	}

	void DestroySlots()
	{
		if(slots == null) return;
		
		for(int i=0; i < slots.Count; i++)
		{
			Destroy(slots[i]);
		}
	}

	public void GetMessages()
	{
		getingMessgaes = true;
		controller.blocker.gameObject.SetActive(true);
		controller.blocker.Init("tid_loading");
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
		getingMessgaes = false;
		Debug.Log(json.ToString());
		controller.blocker.ShowMsg(json.ToString());
		
		messagesJSON = json;
		// For an alliance member, the stored personal messages are built only after the alliance
		// request ends, in either of its callbacks.
		if(controller.GetMyAlliance() > 0)
		{
			GetMessagesAlliance();
		}
		else
		{
			PopulatMessages(messagesJSON);
		}
	}


	void PopulatMessages(JSONClass json)
	{
		JSONArray messages = json["data"].AsArray;
		
		// Without an alliance building, invite and item messages are left out.
		bool hidePopups = PlayerManager.Instance.player.GetBuildingLevelByBuildingType(BuildingType.ALLIANCE) == 0;
		
		foreach(JSONNode msg in messages)
		{	
			JSONClass aux = msg.AsObject;
			
			string head = aux["head"].Value;
			string body = aux["body"].Value;

			// Keeps every p2p message and any w2p message whose body is not reward. Reward
			// messages are shown by the battle log panel.
			if(head != "p2p" && !(head == "w2p" && body != "reward"))continue;
			
			//PLAYER HAVENT THE BUILDING
			if(hidePopups && (body == "invite" || body == "item")) continue;
			
			GameObject obj = slot.gameObject;
			obj = ObjectsInstantiator.LoadObject(slot.gameObject);
			obj.transform.SetParent(slot.transform.parent);
			obj.transform.SetAsFirstSibling();
			obj.transform.localScale =  slot.transform.localScale;
			obj.transform.localRotation = slot.transform.localRotation;
			obj.transform.localPosition = slot.transform.localPosition;
			obj.SetActive(true);

			obj.GetComponent<MessageSlot>().Init(aux, controller, null);
			slots.Add(obj);
			
		}
		SortMessages();
	}

	/// <summary>
	/// Newer ts comes first; equal ts compares as 0.
	/// </summary>
	int SortMessagesMethod(GameObject o1, GameObject o2)
	{
		JSONClass j1 = o1.GetComponent<MessageSlot>().data;
		JSONClass j2 = o2.GetComponent<MessageSlot>().data;
		
		if(j1["ts"].AsInt > j2["ts"].AsInt) return -1;
		if(j1["ts"].AsInt < j2["ts"].AsInt) return 1;
		return 0;
	}

	void SortMessages()
	{
		slots.Sort(SortMessagesMethod);
		
		foreach (GameObject go in slots)
		{
			go.transform.SetSiblingIndex(slots.IndexOf(go));
		}

		// Walking from the end, claimed items go to the bottom and unclaimed ones to the top.
		// Unclaimed items keep newest-first order at the top, while claimed ones end at the bottom
		// in reverse, with the newest last.
		for(int i=slots.Count - 1; i >= 0; i--)
		{
			var json = slots[i].GetComponent<MessageSlot>().data;

			if(json["body"].Value == "item")
			{
				if(json["claimed"].AsBool)
				{
					slots[i].transform.SetAsLastSibling();
				}
				else
				{
					slots[i].transform.SetAsFirstSibling();
				}
			}
		}
	}

	public void CouldntGetMsg(string msg)
	{
		getingMessgaes = false;
		Debug.Log(msg);	
		SoundManager.instance.PlayClick(ButtonClicks.ERROR);
		controller.blocker.ShowMsg(msg);
	}

	public void GetMessagesAlliance()
	{
		controller.blocker.gameObject.SetActive(true);
		controller.blocker.Init("tid_loading");
		ObmelorDictionary<string,string> values = Utils.CreateCommonDictionary();
		values.Add("alliance", controller.GetMyAlliance().ToString());
		StartCoroutine(ConnectionManager.Instance.CallService(
			Constants.ServicesSignature, 
			"messages", 
			"GET", 
			values, 
			SuccessGettingMsgAlliance, 
			CouldntGetMsgAlliance, 
			ConnectionManager.SERVICE.GAME));
	}
	
	/// <summary>
	/// Adds and sorts the alliance slots first, then PopulatMessages adds the personal ones and
	/// sorts the whole list again.
	/// </summary>
	public void SuccessGettingMsgAlliance(JSONClass json)
	{
		Debug.Log(json.ToString());
		controller.blocker.ShowMsg(json.ToString());
        PopulatMessagesAlliance(json);
        PopulatMessages(messagesJSON);
	}

	void PopulatMessagesAlliance(JSONClass json)
	{
		JSONArray messages = json["data"].AsArray;
		
		foreach(JSONNode msg in messages)
		{	
			string head = msg.AsObject["head"].Value;
			
			// Only p2a messages are taken from the alliance response, and no building check
			// applies to them.
			if(head != "p2a")continue;
			
			GameObject obj = slot.gameObject;
			obj = ObjectsInstantiator.LoadObject(slot.gameObject);
			obj.transform.SetParent(slot.transform.parent);
			obj.transform.localScale =  slot.transform.localScale;
			obj.transform.localRotation = slot.transform.localRotation;
			obj.transform.localPosition = slot.transform.localPosition;
			obj.SetActive(true);
			obj.GetComponent<MessageSlot>().Init(msg.AsObject, controller, null);
			
			slots.Add(obj);
			
		}

		SortMessages();
	}

	//Couldn't mgesAlliances.. we just show the message we had.
	public void CouldntGetMsgAlliance(string msg)
	{
		Debug.Log(msg);
		controller.blocker.ShowMsg(msg);
		PopulatMessages(messagesJSON);
	}
}
