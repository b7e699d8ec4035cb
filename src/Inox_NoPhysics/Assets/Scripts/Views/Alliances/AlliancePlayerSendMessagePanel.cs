/*
 * Lets the player write a direct message to one alliance member, optionally with items and two
 * resource amounts picked in the resources module. Init prepares the panel. When it is opened from
 * the alliance screen, Init also fetches the target's info behind a loading blocker.
 * SendSelectedResources stores the selection that SendPressed later reads. SendPressed either
 * posts plain text through the PVP service or, when items are attached, sends them through the
 * command manager, deducts them locally and starts a cooldown stored as an absolute timestamp on
 * the alliance building. Update polls that timestamp every frame to drive the timer bar and
 * re-enable the add button.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using SimpleJSON;

public class AlliancePlayerSendMessagePanel : MonoBehaviour, IResourcesModuleHooked {

	public GameObject messageObj;

	public Image playerIcon;
	public Text playerName;
	public InputField message;
	public Slider progressTimer;
	public Text timerText;
	public Button btnAdd;

	public ShowAddedItems addedItems;

	private MyAllianceScreen controller;
	private MyAllianceRankingScreen rankingController;
	private AlliancePlayer player;
	private int allianceBuildingLevel;

	/// <summary>
	/// The player's own alliance building level, with a level of 0 stored as 1.
	/// </summary>
	private int myAllianceBuildingLevel = 1;
	private int lowestAllianceBuildingLevel;

	/// <summary>
	/// True only while a non-empty selection is attached; it decides which branch SendPressed
	/// takes.
	/// </summary>
	private bool addItems = false;
	/// <summary>
	/// t and u hold the two amounts given to SendSelectedResources and are handed unchanged to the
	/// send command and to RemoveResources.
	/// </summary>
	private int t;
	private int u;
	private List<Artifact> artifacts;
	private List<KeyValuePair<string, PlayerTitanPart>> pieces;

	private void OnDestroy() {
		messageObj = null;
		playerName = null;
		message = null;
		progressTimer = null;
		timerText = null;
		addedItems = null;
		controller = null;
		rankingController = null;
		player = null;
	    CleanUpUtils.CleanUp(ref playerIcon);
		CleanUpUtils.CleanUp(ref btnAdd);
	}

	/// <summary>
	/// The ranking path, where aRankingController is set, skips the server lookup, the loading
	/// blocker, the cooldown check and hiding the attachment preview; only the alliance-screen path
	/// does those.
	/// </summary>
	public void Init(AlliancePlayer aPlayer, MyAllianceScreen aController, MyAllianceRankingScreen aRankingController = null)
	{
		if (messageObj != null) {
			messageObj.SetActive(true);
		}
		message.text = string.Empty;
		player = aPlayer;
		controller = aController;
		rankingController = aRankingController;
		if (rankingController == null) {
			addedItems.gameObject.SetActive(false);
			controller.controller.blocker.gameObject.SetActive(true);
			controller.controller.blocker.Init("tid_loading");
			PVPCommunicationManager.Instance.GetPlayerInfo(player.playerId,
				player.state, CallWhenSuccess, CallWhenFail);

			// Update adds 0.12 to the elapsed fraction, so the bar runs from 0.12 when the
			// cooldown starts to 1.12 when it ends.
			progressTimer.maxValue = 1.12f;

			// An itemMessageTS of 0 means no cooldown is running; any other value is the timestamp
			// at which the cooldown ends.
			if ((PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.ALLIANCE) as AlliancesBuilding).itemMessageTS == 0) {
				btnAdd.interactable = true;
				progressTimer.gameObject.SetActive(false);
			} else {
				btnAdd.interactable = false;
				progressTimer.gameObject.SetActive(true);
			}
		}

		playerIcon.sprite = SharedImagesManagerEx.Instance.GetPlayerIcon(aPlayer.icon);
		playerName.text = aPlayer.playerName;
		myAllianceBuildingLevel = PlayerManager.Instance.player.GetBuildingLevelByBuildingType(BuildingType.ALLIANCE);
		if (myAllianceBuildingLevel == 0) {
			myAllianceBuildingLevel = 1;
		}
	}

	/// <summary>
	/// Copies the target's alliance building level, which CallWhenSuccess reads from the server
	/// reply, and uses 1 when it is 0; if no reply has been processed, the field is still 0 and the
	/// result is 1.
	/// </summary>
	private void UpdateLowestBuilding() {
		lowestAllianceBuildingLevel = allianceBuildingLevel;
		if (lowestAllianceBuildingLevel == 0) {
			lowestAllianceBuildingLevel = 1;
		}
	}

	/// <summary>
	/// When every list and amount is empty, nothing is attached and SendPressed takes the
	/// plain-text path. The lists are kept by reference and are not copied.
	/// </summary>
	public void SendSelectedResources(int t, int u, List<Artifact> artifacts, List<KeyValuePair<string, PlayerTitanPart>> pieces) {
		this.t = t;
		this.u = u;
		this.artifacts = artifacts;
		this.pieces = pieces;
		if (messageObj != null) {
			messageObj.SetActive(true);
		}
		if (pieces.Count == 0 && artifacts.Count == 0 && t == 0 && u == 0) {
			addItems = false;
			addedItems.gameObject.SetActive(false);
		} else {
			addedItems.gameObject.SetActive(true);
			addedItems.Init(pieces, artifacts, t, u);
			addItems = true;
		}
	}

	/// <summary>
	/// Runs every frame. It returns early until the player, the alliance building, the timer
	/// widgets and the game data all exist.
	/// </summary>
	private void Update()
	{
		int now = Utils.GetTimestamp();

		if(PlayerManager.Instance == null || PlayerManager.Instance.player == null ||
			PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.ALLIANCE) == null)
			return;

		if(progressTimer == null || progressTimer.gameObject == null)
			return;

		if(btnAdd == null)
			return;

		if(GameDataManager.Instance == null)
			return;

		// The cooldown is over: clear the timestamp and save, so it stays cleared, then allow
		// adding items again.
		if ((PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.ALLIANCE) as AlliancesBuilding).itemMessageTS > 0
			&& (PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.ALLIANCE) as AlliancesBuilding).itemMessageTS <= now) {
			progressTimer.gameObject.SetActive(false);
			(PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.ALLIANCE) as AlliancesBuilding).itemMessageTS = 0;
			PlayerManager.Instance.player.SaveData();
			btnAdd.interactable = true;
		} else if ((PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.ALLIANCE) as AlliancesBuilding).itemMessageTS > 0) {
			// Elapsed fraction plus 0.12: with a 3600 s cooldown and 900 s left, 1 - 900/3600 =
			// 0.75, so the bar shows 0.87 and the label formats 900 s with SecondsToDHMS.
			progressTimer.value = 0.12f + (1 - (((PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.ALLIANCE) as AlliancesBuilding).itemMessageTS - now) / (float) GameDataManager.Instance.allianceData.sendResources.time));
			timerText.text = Utils.SecondsToDHMS((PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.ALLIANCE) as AlliancesBuilding).itemMessageTS - now);
			btnAdd.interactable = false;
		}
	}

	/// <summary>
	/// Reply to the player-info request made in Init. It builds an EnemyPlayer only to read the
	/// target's alliance building level, then passes the reply to the blocker that Init raised.
	/// </summary>
	public void CallWhenSuccess(JSONClass json)
	{
		EnemyPlayer p = new EnemyPlayer(json);
		p.UID = this.player.dataHash;
		this.allianceBuildingLevel = p.GetBuildingLevelByBuildingType(BuildingType.ALLIANCE);
		controller.controller.blocker.ShowMsg(json.Value, 0);
	}

	/// <summary>
	/// On a lookup failure the error goes to the same blocker, and CancelPressed is then called.
	/// </summary>
	public void CallWhenFail(string data)
	{
		Debug.Log("Fail: "+data);
		controller.controller.blocker.ShowMsg(data, 0);
		CancelPressed();
	}

	/// <summary>
	/// Hands the cancel to whichever screen opened the panel: the ranking screen when Init received
	/// one, otherwise the alliance screen.
	/// </summary>
	public void CancelPressed()
	{
		if (rankingController != null) {
			rankingController.CancelSendPressed();
		} else {
			controller.CancelSendPressed();
		}
	}

	/// <summary>
	/// Empty text is rejected before anything is sent, even when items are attached.
	/// </summary>
	public void SendPressed()
	{
		if (message.text == string.Empty) {
			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_message_required"), 
				LocalizationManager.Instance.GetText("tid_message_required_desc"));
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			return;
		}

		// Plain-text path. The loading blocker comes from the ranking panel, else from the ranking
		// screen's controller chain, else from the alliance screen; the callbacks use the same
		// choice.
		if (!addItems) {
			if (rankingController != null) {
				if (rankingController.rankingPanel != null) {
					rankingController.rankingPanel.blocker.gameObject.SetActive(true);
					rankingController.rankingPanel.blocker.Init("tid_loading");
				} else {
					rankingController.controller.controller.blocker.gameObject.SetActive(true);
					rankingController.controller.controller.blocker.Init("tid_loading");
				}
			} else {
				controller.controller.blocker.gameObject.SetActive(true);
				controller.controller.blocker.Init("tid_loading");
			}
			ObmelorDictionary<string, string> parameters = Utils.CreateCommonDictionary("-1");
			parameters.Add("head", "p2p");
			parameters.Add("to", player.playerId);
			parameters.Add("body", "text");
			parameters.Add("text", WWW.UnEscapeURL(message.text));
			PVPCommunicationManager.Instance.StartCallService("message",
				"POST",
				parameters,
				SuccessSendingMsg,
				CouldntSendMsg);

		} else {
			(PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.ALLIANCE) as AlliancesBuilding).itemMessageTS = Utils.GetTimestamp() + GameDataManager.Instance.allianceData.sendResources.time;
			// With items attached, the cooldown starts before the send. The items are then removed
			// from local data right after the command is queued, and no reply is awaited on this
			// path.
			btnAdd.interactable = false;
			progressTimer.gameObject.SetActive(true);
			CommandManager.Instance.SendPlayerMessageAlliance(player.playerId, message.text, pieces, artifacts, t, u);
			// Must run before addItems is cleared, because it reads the stored pieces, artifacts,
			// t and u.
			RemoveAddedItemsFromPlayer();
			addItems = false;
			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_message_sent_title"), 
			LocalizationManager.Instance.GetText("tid_message_sent_desc"));
			CancelPressed();
		}
	}

	/// <summary>
	/// Success callback for the plain-text request. It reports the reply on the blocker chosen in
	/// SendPressed, calls CancelPressed, then shows the sent popup.
	/// </summary>
	public void SuccessSendingMsg(JSONClass json)
	{
		Debug.Log(json.ToString());
		if (rankingController != null) {
			if (rankingController.rankingPanel != null) {
				rankingController.rankingPanel.blocker.ShowMsg(json.ToString(), 0);
			} else {
				rankingController.controller.controller.blocker.ShowMsg(json.ToString(), 0);
			}
		} else {
			controller.controller.blocker.ShowMsg(json.ToString(), 0);
		}
		CancelPressed();
		PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_message_sent_title"), 
			LocalizationManager.Instance.GetText("tid_message_sent_desc"));
	}

	/// <summary>
	/// Failure callback. It plays the error click and reports on the same blocker but, unlike the
	/// success path, does not call CancelPressed.
	/// </summary>
	public void CouldntSendMsg(string msg)
	{
		Debug.Log(msg);
		SoundManager.instance.PlayClick(ButtonClicks.ERROR);
		if (rankingController != null) {
			if (rankingController.rankingPanel != null) {
				rankingController.rankingPanel.blocker.ShowMsg(msg, 0);
			} else {
				rankingController.controller.controller.blocker.ShowMsg(msg, 0);
			}
		} else {
			controller.controller.blocker.ShowMsg(msg, 0);
		}
		PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_message_not_sent_title"), 
			LocalizationManager.Instance.GetText("tid_message_not_sent_desc"));
	}

	/// <summary>
	/// Deducts the sent items from local player data. Titan parts are removed by key. Each artifact
	/// entry subtracts one from its count, so an artifact listed twice loses two; an entry is
	/// dropped once its count reaches 0 or less, and names the player no longer holds are skipped.
	/// The two amounts then go through RemoveResources, the top bar is refreshed and the data is
	/// saved.
	/// </summary>
	private void RemoveAddedItemsFromPlayer() {
		foreach(KeyValuePair<string, PlayerTitanPart> pair in pieces) {
			PlayerManager.Instance.player.RemoveTitanPart(pair.Key);
		}
		
		foreach(Artifact a in artifacts) {
			if(PlayerManager.Instance.player.artifacts.ContainsKey(a.name)) {
				PlayerManager.Instance.player.artifacts[a.name] = PlayerManager.Instance.player.artifacts[a.name] - 1;
				if(PlayerManager.Instance.player.artifacts[a.name] <= 0) {
					PlayerManager.Instance.player.artifacts.Remove(a.name);
				}
			}
		}
		
		PlayerManager.Instance.player.RemoveResources(t, u, 0, "message", "alliance", false);
		MegaManager.Instance.UpdateTopBar();
		PlayerManager.Instance.player.SaveData();
	}

	/// <summary>
	/// Opens the resources module with this panel as its hook, then refreshes the lowest building
	/// level.
	/// </summary>
	public void AddItemsPressed() {
		PopupManager.Instance.ShowResourcesModule(this);
		UpdateLowestBuilding();
	}

	/// <summary>
	/// Discards the selection. Fresh empty lists replace the old ones, so later code that iterates
	/// them finds nothing attached.
	/// </summary>
	public void CancelResourcesPressed() {
		addItems = false;
		if (messageObj != null) {
			messageObj.SetActive(true);
		}
		addedItems.gameObject.SetActive(false);
		t = 0;
		u = 0;
		artifacts = new List<Artifact>();
		pieces = new List<KeyValuePair<string, PlayerTitanPart>>();
	}
}
