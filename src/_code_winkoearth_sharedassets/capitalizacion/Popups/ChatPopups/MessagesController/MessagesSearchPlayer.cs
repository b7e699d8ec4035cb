/*
 * Looks up another player by name and opens the send-message popup for them. SearchPressed rejects
 * an empty name or the player's own name, then GetPlayer asks the player/name service. A returned
 * id other than the current user's leads GetInfo to request player/info through the PVP
 * communication manager. GotShowOf then builds the recipient JSON from that answer, and every
 * failure ends in the same not-found alert with an error click.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class MessagesSearchPlayer : MonoBehaviour
{

	public InputField inputField;

	/// <summary>
	/// Carried from GetInfo to GotShowOf, which uses it as the recipient id.
	/// </summary>
	int playerId;
	
	MessagesController controller;

	JSONClass data;

	public void Init(MessagesController controller)
	{
		this.controller = controller;
	}
	
	public void SearchPressed()
	{
		string playerName = inputField.text;
		// The name is trimmed first, so a name of only spaces counts as empty.
		playerName = playerName.Trim();
		if(string.IsNullOrEmpty(playerName))
		{
			string title = LocalizationManager.Instance.GetText("tid_name_required"); 
			string desc = LocalizationManager.Instance.GetText("tid_name_required_desc"); 
			PopupManager.Instance.ShowAlertPopup(title, desc);

			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			return;
		}
		// This is an exact, case-sensitive comparison with the player's own name.
		if(playerName == PlayerManager.Instance.GetPlayerName ())
		{
			string title = LocalizationManager.Instance.GetText("tid_yourself_title"); 
			string desc = LocalizationManager.Instance.GetText("tid_yourself_desc"); 
			PopupManager.Instance.ShowAlertPopup(title, desc);

			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			return;
		}
		GetPlayer(playerName);
	}
	
	void GetPlayer(string otherPlayer)
	{
		controller.blocker.gameObject.SetActive(true);
		controller.blocker.Init("tid_loading");
		ObmelorDictionary<string,string> values = Utils.CreateCommonDictionary();
		values.Add("name",otherPlayer);
		StartCoroutine(ConnectionManager.Instance.CallService(
			Constants.ServicesSignature,
			"player/name", 
			"GET", 
			values, 
			NameUnique, 
			NameNotUniqe, 
			ConnectionManager.SERVICE.GAME));
	}
	
	void NameUnique(JSONClass json)
	{
		Debug.Log(json.ToString());
		// An empty id, or one equal to ConnectionManager.userID when compared as text, counts as
		// not found.
		if(!string.IsNullOrEmpty(json["data"].AsObject["id"].Value) 
		   && json["data"].AsObject["id"].Value != ConnectionManager.userID )
		{
			GetInfo(json["data"].AsObject["id"].AsInt);
		}
		else
		{
			controller.blocker.ShowMsg(json.ToString());
			string title = LocalizationManager.Instance.GetText("tid_player_not_found"); 
			string desc = LocalizationManager.Instance.GetText("tid_player_not_found_desc"); 
			PopupManager.Instance.ShowAlertPopup(title, desc);
			
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
		}
	}
	
	void GetInfo(int aPlayerId)
	{
		playerId = aPlayerId;
		ObmelorDictionary<string,string> values = Utils.CreateCommonDictionary();
		values.Add("info",aPlayerId.ToString());
		PVPCommunicationManager.Instance.StartCallService( 
			"player/info", 
			"GET", 
			values, 
			GotShowOf, 
			DidntGetShowOf);
	}
	
	void GotShowOf(JSONClass json)
	{
		Debug.Log(json);
		data = json["data"].AsObject;
		
		controller.blocker.ShowMsg(string.Empty);
		
		// The recipient JSON gets id, name, icon, alliance id and state; icon and alliance id are
		// read as ints.
		JSONClass aux = new JSONClass();
		aux.Add("id", new JSONData(playerId));
		aux.Add("name", new JSONData(data["name"].Value));
		aux.Add("icon", new JSONData(data.AsObject["icon"].AsInt));
		aux.Add("alliance", new JSONData(data["alliance"].AsObject["id"].AsInt));
		aux.Add("state", data["state"].Value);
		
		PopupManager.Instance.ShowSendMessage(aux, null);
	}
	
	/// <summary>
	/// A failed info request is reported the same way as a name that was not found.
	/// </summary>
	void DidntGetShowOf(string msg)
	{
		NameNotUniqe(msg);
	}
	
	void NameNotUniqe(string msg)
	{
		Debug.Log(msg);
		controller.blocker.ShowMsg(msg);
		string title = LocalizationManager.Instance.GetText("tid_player_not_found"); 
		string desc = LocalizationManager.Instance.GetText("tid_player_not_found_desc"); 
		PopupManager.Instance.ShowAlertPopup(title, desc);
		
		SoundManager.instance.PlayClick(ButtonClicks.ERROR);
	}
}
