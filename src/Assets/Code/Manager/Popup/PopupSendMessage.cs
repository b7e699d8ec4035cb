/*
 * Runs a popup that composes a text message to one player or to an alliance, and can attach
 * titanium, uranium, titan pieces and artifacts when the recipient is in the sender's alliance.
 * Init picks player mode when the player JSON is non-null and alliance mode otherwise, and
 * SendPressed later routes by whether playerObj is active. Plain text goes to the "message"
 * service with head p2w, p2p or p2a, and SuccessSendingMsg or CouldntSendMsg handles the reply. A
 * message with items goes through CommandManager instead: it starts the alliance building's
 * itemMessageTS cooldown and deducts the items locally. Update then drives the cooldown bar and
 * shows the add-items button again once the timestamp has passed.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine.UI;
using UnityEngine;

public class PopupSendMessage : MonoBehaviour, IResourcesModuleHooked
{
	private const string PlayerUrlFormat = "https://{0}/{1}/{2}.json";
	
	public BlockerMessager blocker;
	public InputField messageField;

	public GameObject	playerObj;
	public GameObject	allianceObj;

	public Image		imgPlayerIcon;
	public Text			lblPlayerName;

	public FlagConstructor	allianceFlag;
	public Text				lblAllianceName;

	public Text			lblUranium;
	public Text			lblTitanium;
	public Text			lblPieces;
	public Text			lblArtifacts;

	public GameObject	uraniumObj;
	public GameObject	titaniumObj;
	public GameObject	piecesObj;
	public GameObject	artifactsObj;
	
	public Button		btnSendItem;
	public Button		btnAddItems;

	private int			myAllianceBuildingLevel = 1;
	private int			allianceBuildingLevel;
	private int			lowestAllianceBuildingLevel;
	/// <summary>
	/// True only after SendSelectedResources got a non-empty selection; SendPressed uses it to
	/// choose between a plain p2p message and the item-carrying alliance command.
	/// </summary>
	private bool		addItems = false;

	public Slider 		progressTimer;
	public Text			timerText;

	/// <summary>
	/// Null means the popup was opened for an alliance.
	/// </summary>
	private JSONClass	player;
	private JSONClass	alliance;
	private int			allianceId;

	private Action 		_closeCallback;

	/// <summary>
	/// t is shown in lblTitanium and u in lblUranium; both are passed to RemoveResources and to the
	/// alliance command.
	/// </summary>
	private int			t;
	private int			u;
	private List<Artifact> artifacts;
	private List<KeyValuePair<string, PlayerTitanPart>> pieces;
	
	/// <summary>
	/// The recipient's alliance id, compared with the local player's alliance id in OnAllianceIdGot
	/// and Update to decide whether items may be attached.
	/// </summary>
	private int 		allianceIdPlayer;

	/// <summary>
	/// Resets the blocker, text, resource indicators, add-items button and timer before choosing a
	/// mode, so nothing from an earlier selection stays visible.
	/// </summary>
	public void Init(JSONClass player, JSONClass alliance, Action closeCallback)
	{
		this.player = player;
		this.alliance = alliance;
		_closeCallback = closeCallback;
		
		// Blocker
		blocker.gameObject.SetActive (false);
		
		// Message
		messageField.text = string.Empty;
		
		// Restart Resources
		uraniumObj.SetActive(false);
		titaniumObj.SetActive(false);
		piecesObj.SetActive(false);
		artifactsObj.SetActive(false);
		btnAddItems.gameObject.SetActive(false);
		progressTimer.gameObject.SetActive(false);
		
		// A non-null player wins even if alliance is also given.
		if (player != null) {
			// Player
			InitPlayer(player);
		} else {
			// Alliance
			InitAlliance(alliance);
		}
	}
	
	/// <summary>
	/// Clears the selection so the next send is plain text; the lists become empty rather than
	/// null, so later Count reads stay valid.
	/// </summary>
	public void CancelResourcesPressed() {
		// Restart Resources
		addItems = false;
		uraniumObj.gameObject.SetActive(false);
		titaniumObj.gameObject.SetActive(false);
		piecesObj.gameObject.SetActive(false);
		artifactsObj.gameObject.SetActive(false);
		
		t = 0;
		u = 0;
		artifacts = new List<Artifact>();
		pieces = new List<KeyValuePair<string, PlayerTitanPart>>();
	}
	
	/// <summary>
	/// Stores the lists by reference, and both must be non-null because Count is read. Example:
	/// t=0, u=500 and empty lists show only uraniumObj with "500" and set addItems to true.
	/// </summary>
	public void SendSelectedResources(int t, int u, List<Artifact> artifacts, List<KeyValuePair<string, PlayerTitanPart>> pieces) {
		this.t = t;
		this.u = u;
		this.artifacts = artifacts;
		this.pieces = pieces;

		if (pieces.Count == 0 && artifacts.Count == 0 && t == 0 && u == 0) {
			// Restart Resources
			addItems = false;
			uraniumObj.gameObject.SetActive(false);
			titaniumObj.gameObject.SetActive(false);
			piecesObj.gameObject.SetActive(false);
			artifactsObj.gameObject.SetActive(false);
		} else {
			// Resources values
			uraniumObj.gameObject.SetActive(u > 0);
			titaniumObj.gameObject.SetActive(t > 0);
			piecesObj.gameObject.SetActive(pieces.Count > 0);
			artifactsObj.gameObject.SetActive(artifacts.Count > 0);
			
			lblUranium.text	= u.ToString();
			lblTitanium.text	= t.ToString ();
			lblArtifacts.text	= artifacts.Count.ToString ();
			lblPieces.text	= pieces.Count.ToString();

			addItems = true;
		}
	}
	
	/// <summary>
	/// Reads the id, icon, URL-escaped name and alliance id. An id of -777 takes a separate branch
	/// with its own icon and never offers attachments.
	/// </summary>
	private void InitPlayer(JSONClass initData)
	{
		playerObj.SetActive(true);
		allianceObj.SetActive(false);

		int ownerId = initData["id"].AsInt;
		int iconId = initData["icon"].AsInt;
		string userName = WWW.UnEscapeURL(initData["name"].Value);
		allianceIdPlayer = initData["alliance"].AsInt;

		if (ownerId != -777) {
			imgPlayerIcon.sprite = SharedImagesManagerEx.Instance.GetPlayerIcon(iconId);
			
			lblPlayerName.text = userName;
			// Matches the 0.12 offset in Update, so the bar runs from 0.12 when the cooldown
			// starts to 1.12 when it ends.
			progressTimer.maxValue = 1.12f;
			OnAllianceIdGot ();
			
		} else {
			imgPlayerIcon.sprite = SharedImagesManagerEx.Instance.GetObmelorPlayerIcon();
			
			lblPlayerName.text = userName;

			btnAddItems.gameObject.SetActive(false);
			progressTimer.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Requests player info by id and state; GotPlayer shows the reply and re-evaluates the button,
	/// and DidntGetPlayer shows the error.
	/// </summary>
	private void GetPlayer(JSONClass obj)
	{
		PVPCommunicationManager.Instance.GetPlayerInfo(obj["id"].Value, obj["state"].Value, GotPlayer, DidntGetPlayer);
	}
	
	private void GotPlayer(JSONClass json)
	{
		blocker.ShowMsg(json.ToString(), 0f);
		Debug.Log( json.ToString() );

		OnAllianceIdGot ();
	}
	
	private void DidntGetPlayer(string msg)
	{
		Debug.Log( msg );
		blocker.ShowMsg(msg, 0f);
	}

	/// <summary>
	/// Items are offered only when the recipient shares the sender's positive alliance id and the
	/// sender's alliance building level is above 0. An itemMessageTS of 0 then means no cooldown,
	/// so the button shows; any other value shows the timer instead.
	/// </summary>
	private void OnAllianceIdGot()
	{
		if (allianceIdPlayer == PlayerManager.Instance.player.allianceData.allianceId && allianceIdPlayer > 0 && PlayerManager.Instance.player.GetBuildingLevelByBuildingType(BuildingType.ALLIANCE) > 0) {
			btnAddItems.gameObject.SetActive (true);
			
			if ((PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.ALLIANCE) as AlliancesBuilding).itemMessageTS == 0) {
				btnAddItems.gameObject.SetActive (true);
				progressTimer.gameObject.SetActive (false);
			} else {
				btnAddItems.gameObject.SetActive(false);
				progressTimer.gameObject.SetActive (true);
			}
		} else {
			btnAddItems.gameObject.SetActive (false);
			progressTimer.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Alliance mode never offers attachments; the flag string is parsed into a FlagAlliance for
	/// the flag view.
	/// </summary>
	private void InitAlliance(JSONClass initData)
	{
		playerObj.SetActive(false);
		allianceObj.SetActive(true);
		btnAddItems.gameObject.SetActive(false);
		progressTimer.gameObject.SetActive(false);
		
		allianceId = initData["id"].AsInt;
		string allianceName = WWW.UnEscapeURL(initData["name"].Value);
		string flagData = initData["flag"].Value;
		
		FlagAlliance flag = new FlagAlliance(flagData);
		
		allianceFlag.Init(flag);
		
		lblAllianceName.text = allianceName;
	}
	
	public void Close()
	{
		if (_closeCallback != null) {
			_closeCallback();
		}
	}

	public void AddItemsPressed()
	{
		// Passes this popup as the hook for the resources module.
		PopupManager.Instance.ShowResourcesModule(this);
	}
	
	/// <summary>
	/// The final else pairs with the playerObj.activeSelf check, not the -777 check, because the
	/// inner if/else is a single statement.
	/// </summary>
	public void SendPressed()
	{
		if(playerObj.activeSelf) //ENVIO EL TEXTO A PLAYER
			if(player["id"].AsInt == -777) {
				// Only this branch trims, so whitespace-only text counts as empty here but not in
				// the p2p or p2a paths.
				messageField.text = messageField.text.Trim();
				
				if (string.IsNullOrEmpty(messageField.text)) {
					PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_message_obmelor_required"), LocalizationManager.Instance.GetText("tid_message_obmelor_required_desc"), null, true, false);
					SoundManager.instance.PlayClick(ButtonClicks.ERROR);
					return;
				}
				
				blocker.gameObject.SetActive(true);
				blocker.Init("tid_loading");
				ObmelorDictionary<string, string> data = Utils.CreateCommonDictionary ("-1");
				data.Add ("head", "p2w");
				data.Add ("to", "0");
				data.Add ("body", "text");
				data.Add ("text", messageField.text);
				
				PVPCommunicationManager.Instance.StartCallService("message", "POST", data, SuccessSendingMsg, CouldntSendMsg);
			} else {
				// Text is required even when items are attached; the popup closes before the alert
				// shows.
				if (string.IsNullOrEmpty(messageField.text)) {
					Close();
					PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_message_required"), LocalizationManager.Instance.GetText("tid_message_required_desc"), null, true, false);
					SoundManager.instance.PlayClick(ButtonClicks.ERROR);
					return;
				}

				if (!addItems) {
					blocker.gameObject.SetActive(true);
					blocker.Init("tid_loading");
					ObmelorDictionary<string, string> data = Utils.CreateCommonDictionary ("-1");
					data.Add ("head", "p2p");
					data.Add ("to", player["id"].Value);
					data.Add ("body", "text");
					data.Add ("text", messageField.text);
					
					PVPCommunicationManager.Instance.StartCallService ("message", "POST", data, SuccessSendingMsg, CouldntSendMsg);
				} else {
					(PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.ALLIANCE) as AlliancesBuilding).itemMessageTS = Utils.GetTimestamp() + GameDataManager.Instance.allianceData.sendResources.time;
					
					btnAddItems.gameObject.SetActive(false);
					progressTimer.gameObject.SetActive (true);
					
					// This path does not wait for a server reply; the items are deducted and the
					// success alert shows straight away.
					CommandManager.Instance.SendPlayerMessageAlliance(player["id"].Value, messageField.text, pieces, artifacts, t, u);

					// Runs while the stored lists and amounts still hold the sent selection.
					RemoveAddedItemsFromPlayer();
					addItems = false;
					uraniumObj.gameObject.SetActive(false);
					titaniumObj.gameObject.SetActive(false);
					piecesObj.gameObject.SetActive(false);
					artifactsObj.gameObject.SetActive(false);

					PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_message_sent_title"), LocalizationManager.Instance.GetText("tid_message_sent_desc"), null, true, false);
				}
			}
		else //ENVIO EL TEXTO A UNA ALIANZA
			SendAlliance();
	}
	
	/// <summary>
	/// Sends text only, with allianceId from InitAlliance as the target; no trimming and no items.
	/// </summary>
	public void SendAlliance()
	{
		if (string.IsNullOrEmpty(messageField.text)) {
			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_message_required_alliance"), LocalizationManager.Instance.GetText("tid_message_required_alliance_desc"), null, true, false);
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			return;
		}
		
		blocker.gameObject.SetActive(true);
		blocker.Init("tid_loading");
		ObmelorDictionary<string, string> data = Utils.CreateCommonDictionary ("-1");
		data.Add ("head", "p2a");
		data.Add ("to", allianceId.ToString());
		data.Add ("body", "text");
		data.Add ("text", messageField.text);
		
		PVPCommunicationManager.Instance.StartCallService("message", "POST", data, SuccessSendingMsg, CouldntSendMsg);
	}
	
	/// <summary>
	/// Clears the text only on success. In alliance mode, if chat's private toggle is on, it is
	/// pressed.
	/// </summary>
	public void SuccessSendingMsg(JSONClass json)
	{
		messageField.text = string.Empty;
		Debug.Log( json.ToString() );
		blocker.ShowMsg(json.ToString(), 0f);
		
		PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_message_sent_title"), LocalizationManager.Instance.GetText("tid_message_sent_desc"), null, true, false);

		if (!playerObj.activeSelf && ChatManager.Instance.IsMessageControllerPrivateToggleOn()) {
			ChatManager.Instance.MessageControllerPressPrivateToggle ();
		}
	}
	
	/// <summary>
	/// Leaves the message text in place so it can be sent again.
	/// </summary>
	public void CouldntSendMsg(string msg)
	{
		Debug.Log(msg);

		SoundManager.instance.PlayClick(ButtonClicks.ERROR);
		blocker.ShowMsg(msg, 0f);
		
		PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_message_not_sent_title"), LocalizationManager.Instance.GetText("tid_message_not_sent_desc"), null, true, false);
	}

	/// <summary>
	/// Pieces are removed by key. Each artifact entry takes one from the count under its name and
	/// removes the name at 0, so a name listed twice with a count of 2 ends up removed. Then t and
	/// u are taken, the top bar is refreshed and the data saved.
	/// </summary>
	private void RemoveAddedItemsFromPlayer()
	{
		// Pieces
		foreach (KeyValuePair<string, PlayerTitanPart> item in pieces) {
			PlayerManager.Instance.player.RemoveTitanPart(item.Key);
		}

		// Artifacts
		foreach (Artifact item in artifacts) {
			if (PlayerManager.Instance.player.artifacts.ContainsKey(item.name)) {
				PlayerManager.Instance.player.artifacts[item.name] -= 1;
				if (PlayerManager.Instance.player.artifacts[item.name] <= 0) {
					PlayerManager.Instance.player.artifacts.Remove(item.name);
				}
			}
		}

		// Titanium & Uranium
		PlayerManager.Instance.player.RemoveResources (t, u, 0, "message", "alliance", false);
		MegaManager.Instance.UpdateTopBar();

		PlayerManager.Instance.player.SaveData ();
	}

	/// <summary>
	/// Each frame, it returns early unless all managers and widgets exist and the recipient is in
	/// the sender's alliance in player mode. When itemMessageTS is 0, nothing changes.
	/// </summary>
	private void Update()
	{
		int timestamp = Utils.GetTimestamp ();
		
		if (PlayerManager.Instance == null || PlayerManager.Instance.player == null || PlayerManager.Instance.player.GetBuildingByBuildingType (BuildingType.ALLIANCE) == null) {
			return;
		}

		if (this.progressTimer == null || this.progressTimer.gameObject == null) {
			return;
		}

		if (this.btnAddItems == null) {
			return;
		}

		if (GameDataManager.Instance == null) {
			return;
		}

		if (allianceIdPlayer != PlayerManager.Instance.player.allianceData.allianceId || allianceIdPlayer == 0 || PlayerManager.Instance.player.GetBuildingLevelByBuildingType (BuildingType.ALLIANCE) == 0) {
			return;
		}

		if (allianceObj.activeSelf) {
			return;
		}
		
		// At expiry the timestamp is reset to 0 and saved, so OnAllianceIdGot shows the button
		// next time too.
		if ((PlayerManager.Instance.player.GetBuildingByBuildingType (BuildingType.ALLIANCE) as AlliancesBuilding).itemMessageTS > 0 && (PlayerManager.Instance.player.GetBuildingByBuildingType (BuildingType.ALLIANCE) as AlliancesBuilding).itemMessageTS <= timestamp) {
			progressTimer.gameObject.SetActive(false);
			(PlayerManager.Instance.player.GetBuildingByBuildingType (BuildingType.ALLIANCE) as AlliancesBuilding).itemMessageTS = 0;
			PlayerManager.Instance.player.SaveData ();
			btnAddItems.gameObject.SetActive (true);
		} else if ((PlayerManager.Instance.player.GetBuildingByBuildingType (BuildingType.ALLIANCE) as AlliancesBuilding).itemMessageTS > 0) {
			// Example: time 3600 and 900 seconds left give 0.12 + (1 - 900/3600) = 0.87, out of
			// maxValue 1.12.
			progressTimer.value = 0.12f + (1 - (float)((PlayerManager.Instance.player.GetBuildingByBuildingType (BuildingType.ALLIANCE) as AlliancesBuilding).itemMessageTS - timestamp) / (GameDataManager.Instance.allianceData.sendResources.time));
			timerText.text = Utils.SecondsToDHMS ((PlayerManager.Instance.player.GetBuildingByBuildingType (BuildingType.ALLIANCE) as AlliancesBuilding).itemMessageTS - timestamp);
			
			btnAddItems.gameObject.SetActive(false);
			progressTimer.gameObject.SetActive (true);
		}
	}
}
