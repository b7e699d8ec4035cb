/*
 * Lets the player post one text message to the whole current alliance through the PVP message
 * service. The alliance screen's loading blocker shows while the request runs, and a sent or
 * not-sent popup appears when it ends.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class AllianceSendMessagePanel : MonoBehaviour {

	public InputField inputMsg;
	
	private MyAllianceScreen controller;

	private void OnDestroy() {
		controller = null;
		inputMsg = null;
	}

	public void Init(MyAllianceScreen aController)
	{
		controller = aController;
		inputMsg.text = string.Empty;
	}
	
	public void CancelPressed()
	{
		controller.WriteAllianceMessagePressed();
	}
	
	/// <summary>
	/// Empty text is refused with an error click. Right after starting the request, this calls
	/// WriteAllianceMessagePressed, the same call CancelPressed makes, without waiting for a reply,
	/// so the outcome reaches the player only through the callbacks.
	/// </summary>
	public void SendPressed()
	{
		if (inputMsg.text == string.Empty) {
			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_message_required_alliance"), 
			LocalizationManager.Instance.GetText("tid_message_required_alliance_desc"));
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			return;
		}
		controller.controller.blocker.gameObject.SetActive(true);
		controller.controller.blocker.Init("tid_loading");
		ObmelorDictionary<string, string> parameters = Utils.CreateCommonDictionary("-1");
		parameters.Add("head", "p2a");
		// The recipient is the current alliance's id as text.
		parameters.Add("to", controller.GetCurrentAlliance().ToString());
		parameters.Add("body", "text");
		parameters.Add("text", inputMsg.text);
		PVPCommunicationManager.Instance.StartCallService("/message",
			"POST",
			parameters,
			SuccessSendingMsg,
			CouldntSendMsg);
		controller.WriteAllianceMessagePressed();
	}
	
	public void SuccessSendingMsg(JSONClass json)
	{
		Debug.Log(json.ToString());
		controller.controller.blocker.ShowMsg(json.ToString(), 0);
		PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_message_sent_title"), 
			LocalizationManager.Instance.GetText("tid_message_sent_desc"));
	}
	
	/// <summary>
	/// On failure: play the error click, hand the message to the blocker and show the not-sent
	/// popup.
	/// </summary>
	public void CouldntSendMsg(string msg)
	{
		Debug.Log(msg);
		SoundManager.instance.PlayClick(ButtonClicks.ERROR);
		controller.controller.blocker.ShowMsg(msg, 0);
		PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_message_not_sent_title"), 
			LocalizationManager.Instance.GetText("tid_message_not_sent_desc"));
	}
}
