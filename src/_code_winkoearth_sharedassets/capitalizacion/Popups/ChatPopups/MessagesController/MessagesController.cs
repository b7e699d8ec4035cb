/*
 * Hosts the message center. Init sets up the top bar and tab toggles, then loads the player's
 * alliance state before any tab is shown. Both the success and failure paths of that load call
 * UpdateMessagesScreen, which activates the log, private or search panel and calls its Init with
 * this controller. The panels show loading and result text on the shared blocker. The controller
 * exposes alliance id, rank and flag through getters, and OnTogglePressed routes later tab changes
 * the same way.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;


public class MessagesController : MonoBehaviour
{	
	/// <summary>
	/// Every panel shows its loading and response text on this blocker; SetBlocker can replace it.
	/// </summary>
	public BlockerMessager blocker;

	public TopBarController myPrivateTopBar;

	public Toggle defenseLogToggle;
	public Toggle privateToggle;
	public Toggle searchToggle;
	public Button allianceButton;
	
	public MessagesBattleLogPanel logController;
	public MessagesPrivatePanel privateController;
	public MessageCenterSendMessagePanel allianceMessageController;
	public MessagesSearchPlayer serachController;

	/// <summary>
	/// Init sets each toggle's callBack to OnTogglePressed.
	/// </summary>
	public BtnTgglSwitchOnOff[] toggles;

	AlliancePlayer _player;
	AlliancePlayer player {
		get { return _player; }
		set{ _player = value; }
	}
	
	FlagAlliance flag;


	void OnDestroy()
	{
		if(blocker != null)
		{
			blocker.gameObject.SetActive(false);
			blocker = null;
		}
		defenseLogToggle = null;
		privateToggle = null;
		
		logController = null;
		privateController = null;

		player = null;

		flag = null;
		
		CleanUpUtils.CleanUp(ref toggles);
	}


	//***********************************
	// LOGIC
	//***********************************

	public void Init(bool initial = false)
	{
		// The alliance button stays disabled until GotAlliance runs.
		allianceButton.interactable = false;
		player = PlayerManager.Instance.player.allianceData;
		// A true initial forces the defense log tab; otherwise the current toggle states pick the
		// tab.
		if(initial) defenseLogToggle.isOn = true;
		foreach(BtnTgglSwitchOnOff tgl in toggles)
		{
			tgl.callBack = OnTogglePressed;
		}
		
		myPrivateTopBar.ShowSimpleInfo(LocalizationManager.Instance.GetText("tid_message_center"));
		myPrivateTopBar.HidePlayerInfo();
		myPrivateTopBar.primeryBackButtonAction = ClosePressed;
		myPrivateTopBar.UpdateTopBar();

		// The blocker shows loading while GetPlayer runs; after that, the chosen panel's Init
		// drives it.
		blocker.gameObject.SetActive(true);
		this.blocker.Init("tid_loading");
		GetPlayer();
		if(PVPCommunicationManager.Instance!= null)
			PVPCommunicationManager.Instance.ResetCurrentAttacks();

	}	

	public void SetBlocker(BlockerMessager blocker)
	{
		this.blocker = blocker;
	}

	public int GetMyAlliance()
	{
		return PlayerManager.Instance.player.allianceData.allianceId;
	}

	/// <summary>
	/// UpdateRank sets this value; it is 0 when the player id is in none of the four rank arrays.
	/// </summary>
	public int GetMyRank()
	{
		return player.rank; 
	}

	public FlagAlliance GetFlag()
	{
		return flag;
	}

	/// <summary>
	/// Only the first toggle found on, checked in the order defense log, private, search, picks a
	/// panel. With none on, no panel changes. The alliance message panel is hidden in every branch.
	/// </summary>
	void UpdateMessagesScreen()
	{
		if(defenseLogToggle.isOn)
		{
			privateController.gameObject.SetActive(false);
			logController.gameObject.SetActive(true);
			allianceMessageController.gameObject.SetActive(false);
			serachController.gameObject.SetActive(false);
			logController.Init(this);
		}
		else if(privateToggle.isOn)
		{
			logController.gameObject.SetActive(false);
			privateController.gameObject.SetActive(true);
			allianceMessageController.gameObject.SetActive(false);
			serachController.gameObject.SetActive(false);
			privateController.Init(this);
		}
		else if(searchToggle.isOn)
		{
			logController.gameObject.SetActive(false);
			privateController.gameObject.SetActive(false);
			allianceMessageController.gameObject.SetActive(false);
			serachController.gameObject.SetActive(true);
			serachController.Init(this);
		}
	}




	//Get player's allianceID
	void GetPlayer()
	{
		// An alliance id of 0 skips the request and goes straight to the default-flag path with an
		// empty message.
		if(player.allianceId == 0)
		{
			allianceButton.interactable = false;
			DidntGetAlliance(string.Empty);
		}
		else
		{
			GetAllianceInfo(player.allianceId);
		}

	}

	void GetAllianceInfo(int alliance)
	{
		ObmelorDictionary<string,string> values = Utils.CreateCommonDictionary();
		values.Add("alliance",alliance.ToString());
		StartCoroutine(ConnectionManager.Instance.CallService(
			Constants.ServicesSignature, 
			"alliance/state", 
			"GET", 
			values, 
			GotAlliance, 
			DidntGetAlliance, 
			ConnectionManager.SERVICE.GAME));
	}

	/// <summary>
	/// Enables the alliance button and shows the selected panel. It then builds the flag from
	/// data.alliance.flag and updates the rank.
	/// </summary>
	public void GotAlliance(JSONClass json)
	{
		blocker.ShowMsg(json.ToString());
		allianceButton.interactable = true;
		UpdateMessagesScreen();
		Debug.Log(json);
		JSONClass objResponse = json["data"].AsObject;
		flag = new FlagAlliance(objResponse["alliance"].AsObject["flag"].Value);

		UpdateRank(objResponse);
	}

	/// <summary>
	/// Checks rank_1 to rank_4 in order, so a player listed in several arrays gets the lowest
	/// number. A player in none gets 0.
	/// </summary>
	void UpdateRank(JSONClass allianceInfo)
	{
		Debug.Log(allianceInfo.ToString());

		if(allianceInfo["alliance"].AsObject["rank_1"].AsArray.Contains(player.playerId))
		{
			player.rank = 1;
		}
		else if(allianceInfo["alliance"].AsObject["rank_2"].AsArray.Contains(player.playerId))
		{
			player.rank = 2;
		}
		else if(allianceInfo["alliance"].AsObject["rank_3"].AsArray.Contains(player.playerId))
		{
			player.rank = 3;
		}
		else if(allianceInfo["alliance"].AsObject["rank_4"].AsArray.Contains(player.playerId))
		{
			player.rank = 4;
		}
		else
		{
			player.rank = 0;
		}
	}

	/// <summary>
	/// Runs both for a failed alliance request and for players without an alliance. It shows the
	/// selected panel and builds a fixed default flag.
	/// </summary>
	public void DidntGetAlliance(string s)
	{
		UpdateMessagesScreen();
		flag = new FlagAlliance();
		flag.backPatern = 4;
		flag.backPaternColor = 5;
		flag.color = 7;
		flag.frontSymbol = 7;
		flag.frontSymbolColor = 11;
	}
	
	public void ClosePressed()
	{
		// The blocker is turned on before the chat manager closes the messages view.
		if (blocker != null) {
			blocker.gameObject.SetActive(true);
		}
		ChatManager.Instance.CloseMessagesPressed();
	}
	/// <summary>
	/// Opens the device email composer with a subject and body taken from PlayerManager.
	/// </summary>
	public void FeedbackPressed()
	{
		PlayerManager pm = PlayerManager.Instance;
		string subj = pm.GetFeedbackSubject ();
		string body = pm.GetFeedbackBody ();

		NativeToolbox.MessagingKit.ShowEmailComposer("support@helpdesk.example", null, null, subj, body, null);
	}
	
	/// <summary>
	/// Builds a recipient with id -777, a localized name, icon 0 and alliance 0, then opens the
	/// send-message popup for it.
	/// </summary>
	public void Feedback2Pressed()
	{
		JSONClass obmelorPlayer = new JSONClass();
		obmelorPlayer.Add("id", new JSONData(-777));
		obmelorPlayer.Add("name", new JSONData(LocalizationManager.Instance.GetText("tid_obmelor_name")));
		obmelorPlayer.Add("icon", new JSONData(0));
		obmelorPlayer.Add("alliance", new JSONData(0));
		PopupManager.Instance.ShowSendMessage(obmelorPlayer, null);
	}

	/// <summary>
	/// Builds an alliance target from GetMyAlliance, the player name and the text of the player's
	/// alliance flag.
	/// </summary>
	public void AlliancePressed()
	{
		JSONClass allianceJSON = new JSONClass();
		allianceJSON.Add("id", new JSONData(GetMyAlliance()));
		allianceJSON.Add("name", PlayerManager.Instance.GetPlayerName()); 
		allianceJSON.Add("flag", PlayerManager.Instance.player.allianceFlag.ToString());

		PopupManager.Instance.ShowSendMessage(null, allianceJSON);
	}

	/// <summary>
	/// Toggles report changes both on and off, and only a toggle turning on acts. An unknown toggle
	/// hides all four panels.
	/// </summary>
	public void OnTogglePressed(Toggle tgl)
	{
		if(!tgl.isOn) return;

		if(tgl == defenseLogToggle)
		{
			privateController.gameObject.SetActive(false);
			logController.gameObject.SetActive(true);
			allianceMessageController.gameObject.SetActive(false);
			serachController.gameObject.SetActive(false);
			logController.Init(this);
		}
		else if(tgl == privateToggle)
		{
			logController.gameObject.SetActive(false);
			privateController.gameObject.SetActive(true);
			allianceMessageController.gameObject.SetActive(false);
			serachController.gameObject.SetActive(false);
			privateController.Init(this);
		}
		else if(tgl == searchToggle)
		{
			logController.gameObject.SetActive(false);
			privateController.gameObject.SetActive(false);
			allianceMessageController.gameObject.SetActive(false);
			serachController.gameObject.SetActive(true);
			serachController.Init(this);
		}
		else
		{
			logController.gameObject.SetActive(false);
			privateController.gameObject.SetActive(false);
			allianceMessageController.gameObject.SetActive(false);
			serachController.gameObject.SetActive(false);
		}
	}

	public void PressPrivateToggle()
	{
		OnTogglePressed(privateToggle);
	}

	public bool IsPrivateToggleOn()
	{
		return privateToggle.isOn;
	}
}
