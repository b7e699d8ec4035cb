/*
 * Loads the current alliance's message log and fills a list with copies of a template MessageSlot.
 * Init destroys the rows from any earlier load, hides the template and sends a GET "messages"
 * request, which is skipped when GetMyAlliance is 0 or less. The success callback clones the
 * template once per returned entry. Each clone gets the controller's flag, so every row uses
 * MessageSlot's flag layout.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using SimpleJSON;

public class MessagesAllianceNewsPanel : MonoBehaviour {

	public MessageSlot slot;
	
	private List<GameObject> slots;
	private MessagesController controller;

	private void OnDestroy ()
	{
		slot = null;
		controller = null;
		CleanUpUtils.CleanUp (ref slots);
	}
	
	public void Init(MessagesController aController) {
		
		// Rows from an earlier Init are destroyed before the list is replaced.
		DestroySlots();
		slots = new List<GameObject>();
		slot.gameObject.SetActive(false);
		controller = aController;
		
		GetMessages();
	}
	private void DestroySlots() {
		
		if (slots == null) {
			return;
		}
		foreach (GameObject go in slots) {
			Destroy (go);
		}
	}
	
	public void GetMessages() {
		if (controller.GetMyAlliance() <= 0) {
			return;
		}
		controller.blocker.gameObject.SetActive(true);
		controller.blocker.Init("tid_loading");
		
		ObmelorDictionary<string, string> dict = Utils.CreateCommonDictionary();
		dict.Add("alliance", controller.GetMyAlliance().ToString());
		dict.Add("log", "true");
        
		StartCoroutine(ConnectionManager.Instance.CallService(Constants.ServicesSignature, "messages", "GET", dict, SuccessGettingMsg, CouldntGetMsg, 
		                                     ConnectionManager.SERVICE.GAME));
	}
	
	public void SuccessGettingMsg(JSONClass json) {
		Debug.Log(json.ToString());
		controller.blocker.ShowMsg(json.ToString());
		
		PopulatMessages(json);
	}
	private void PopulatMessages(JSONClass json) {
		JSONArray array = json["data"].AsArray;
		foreach (JSONNode node in array) {
			GameObject go = (GameObject)slot.gameObject;
			// The copy is placed under the template's parent with the same local scale, rotation
			// and position, while the template itself stays hidden.
			go = slot.gameObject.LoadObject();
			
			go.transform.SetParent(slot.transform.parent);
			go.transform.localScale = slot.transform.localScale;
			go.transform.localRotation = slot.transform.localRotation;
			go.transform.localPosition = slot.transform.localPosition;
			go.SetActive(true);
			
			// Passing a flag selects the flag branch of MessageSlot.Init for this row.
			go.GetComponent<MessageSlot>().Init(node.AsObject, controller, controller.GetFlag());
			slots.Add(go);
		}
	}
	
	public void CouldntGetMsg(string msg) {
		Debug.Log(msg);
		SoundManager.instance.PlayClick(ButtonClicks.ERROR);
		controller.blocker.ShowMsg (msg);
	}
}
