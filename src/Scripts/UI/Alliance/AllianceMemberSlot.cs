/*
 * Shows one alliance member row or, in invite mode, a row that only offers the invite button. For
 * a member it fills in name, power, rank and icon and offers promote, demote, kick, info and send
 * actions. Promote, demote and kick send a PUT request through PVPCommunicationManager and show
 * the blocker owned by the MyAllianceScreen's controller while waiting. The local rank changes
 * only in the success callbacks, which then ask the MyAllianceScreen to refresh its slots. Rank 1
 * is the top of the ladder: promoting lowers the number and demoting raises it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AllianceMemberSlot: MonoBehaviour
{
	public GameObject all;
	public LayoutElement layout;
	public Image imgPower;
	public Text lblFlags;
	public Text lblRank;
	public Text lblName;
	public Image imgIcon;
	public GameObject btnsLevel0;
	public GameObject btnsLevel1;
	public GameObject btnsLevel2;
	public Button btnInfo;
	public Button btnSend;
	public Button btnUp;
	public Button btnDown;
	public Button btnKick;
	[HideInInspector]
	public bool canEdit;

	private AlliancePlayer player;
	private MyAllianceScreen controller;
	private AlliancePlayer userPlayer;
	private Graphic[] allUIElements;
	/// <summary>
	/// Set only for invite slots. In that mode player is never assigned, so GetPower returns 0 and
	/// the edit methods do nothing.
	/// </summary>
	private bool invite;

	public void Init (AlliancePlayer aPlayer, AlliancePlayer aUserPlayer, bool last, MyAllianceScreen aController, bool inviteSlot = false) {
		// For an invite slot, the member content is hidden and the level-0 buttons are shown. The
		// method returns before any player, controller or cached graphics are stored.
		if (inviteSlot) {
			invite = inviteSlot;
			all.SetActive(false);
			btnsLevel0.SetActive(true);
			btnsLevel1.SetActive(false);
			btnsLevel2.SetActive(false);
			layout.preferredHeight = 300f;
			return;
		}
		// Cached for BlackOut, which therefore needs a member-mode Init first.
		allUIElements = base.gameObject.GetComponentsInChildren<Graphic>();
		userPlayer = aUserPlayer;
		player = aPlayer;
		controller = aController;
		all.SetActive(true);
		btnsLevel1.SetActive(true);
		lblName.text = player.playerName;
		lblFlags.text = player.power.ToString("n0");
		UpdateRank();
		imgIcon.sprite = SharedImagesManagerEx.Instance.GetPlayerIcon(player.icon);
		ManageButtons();
		if (last) {
			layout.preferredHeight = 35f;
		}
		UpdatePermissions();
	}

	public int GetPower() {
		if (invite) {
			return 0;
		}
		return player.power;
	}

	private void UpdatePermissions () {
		// The viewer may edit a row when the entry at their own rank index in allianceData.ranks
		// has its ranks flag set, but never their own row. The send button is likewise hidden on
		// their own row.
		canEdit = GameDataManager.Instance.allianceData.ranks[userPlayer.rank].ranks && userPlayer.playerId != player.playerId;
		btnSend.gameObject.SetActive(userPlayer.playerId != player.playerId);
	}

	private void UpdateRank () {
		// The text is the localized lower-case name of the PlayerTidRanks value. Ranks outside 1
		// to 4 keep whatever gradient colours the label already had.
		lblRank.text = LocalizationManager.Instance.GetText(((PlayerTidRanks)player.rank).ToString().ToLower());
		switch(player.rank) {
		case 1:
			lblRank.GetComponent<Gradient>().topColor = SharedImagesManagerEx.Instance.colorsRank1[0];
			lblRank.GetComponent<Gradient>().bottomColor = SharedImagesManagerEx.Instance.colorsRank1[1];
			break;
		case 2:
			lblRank.GetComponent<Gradient>().topColor = SharedImagesManagerEx.Instance.colorsRank2[0];
			lblRank.GetComponent<Gradient>().bottomColor = SharedImagesManagerEx.Instance.colorsRank2[1];
			break;
		case 3:
			lblRank.GetComponent<Gradient>().topColor = SharedImagesManagerEx.Instance.colorsRank3[0];
			lblRank.GetComponent<Gradient>().bottomColor = SharedImagesManagerEx.Instance.colorsRank3[1];
			break;
		case 4:
			lblRank.GetComponent<Gradient>().topColor = SharedImagesManagerEx.Instance.colorsRank4[0];
			lblRank.GetComponent<Gradient>().bottomColor = SharedImagesManagerEx.Instance.colorsRank4[1];
			break;
		}
	}

	private void ManageButtons () {
		// Rank 1 cannot be promoted and rank 4 cannot be demoted; every other rank allows both
		// directions.
		if (player.rank == 1) {
			btnUp.interactable = false;
			btnDown.interactable = true;
		} else if (player.rank == 4) {
			btnUp.interactable = true;
			btnDown.interactable = false;
		} else {
			btnUp.interactable = true;
			btnDown.interactable = true;
		}
	}

	public void BlackOut (bool isOn) {
		for (int i = 0; i < allUIElements.Length; i++) {
			// Keeps each graphic's RGB and sets only alpha: 0.5 dims the row and 1 restores it.
			Color baseColor = new Color(allUIElements[i].color.r, allUIElements[i].color.g, allUIElements[i].color.b, isOn ? 0.5f : 1f);
			allUIElements[i].color = baseColor;
		}
	}

	public void InvitePressed () {
		PopupManager.Instance.ShowPopupInvitePlayer(string.Empty);
	}

	public void InfoPressed () {
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		// int.Parse throws a FormatException if playerId is not an integer string.
		PopupManager.Instance.ShowOffTooltip(int.Parse(player.playerId), player.icon);
	}

	public void SendPressed () {
		controller.SendPressed(player);
	}

	public void EditStart () {
		if (invite) {
			return;
		}
		imgPower.gameObject.SetActive(false);
		btnsLevel1.SetActive(false);
		btnsLevel2.SetActive(true);
	}

	public void EditEnd () {
		if (invite) {
			return;
		}
		imgPower.gameObject.SetActive(true);
		btnsLevel1.SetActive(true);
		btnsLevel2.SetActive(false);
	}

	public void KickPressed () {
		PopupManager.Instance.ShowYesNoPopup(LocalizationManager.Instance.GetText("tid_sure_to_kick"), LocalizationManager.Instance.GetText("tid_sure_to_kick_desc"), ConfirmedKick);
	}

	public void ConfirmedKick (bool yes) {
		if (yes) {
			controller.controller.blocker.gameObject.SetActive(true);
			ObmelorDictionary<string, string> session = Utils.CreateCommonDictionary("-1");
			session.Add("member", player.playerId);
			PVPCommunicationManager.Instance.StartCallService("/alliance/kick", "PUT", session, KickDone, NotDone);
		}
	}

	public void KickDone (SimpleJSON.JSONClass json) {
		Debug.Log(json);
		controller.RefreshPlayersSlots(player, player.rank, true);
		controller.controller.blocker.ShowMsg(json.ToString());
		PopupManager.Instance.ShowPopupPlayerKicked(player.playerName, player.icon);
	}

	public void UpPressed () {
		// Checks capacity of the target rank. For a rank 3 member this compares
		// ranks[2].maxPlayers against the number of members the controller counts in rank 2, and
		// stops with an alert if that rank is full.
		if (GameDataManager.Instance.allianceData.ranks[player.rank - 1].maxPlayers <= controller.GetPlayersNumberInRank(player.rank - 1)) {
			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_max_players_title"), LocalizationManager.Instance.GetText("tid_max_players_desc"));
			return;
		}
		controller.controller.blocker.gameObject.SetActive(true);
		controller.controller.blocker.Init("tid_loading");
		ObmelorDictionary<string, string> session = Utils.CreateCommonDictionary("-1");
		session.Add("member", player.playerId);
		session.Add("rank", (player.rank - 1).ToString());
		PVPCommunicationManager.Instance.StartCallService("/alliance/rank", "PUT", session, RankUpDone, NotDone);
	}

	public void DownPressed () {
		if (GameDataManager.Instance.allianceData.ranks[player.rank + 1].maxPlayers <= controller.GetPlayersNumberInRank(player.rank + 1)) {
			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_max_players_title"), LocalizationManager.Instance.GetText("tid_max_players_desc"));
			return;
		}
		controller.controller.blocker.gameObject.SetActive(true);
		controller.controller.blocker.Init("tid_loading");
		ObmelorDictionary<string, string> session = Utils.CreateCommonDictionary("-1");
		session.Add("member", player.playerId);
		session.Add("rank", (player.rank + 1).ToString());
		PVPCommunicationManager.Instance.StartCallService("/alliance/rank", "PUT", session, RankDownDone, NotDone);
	}

	public void RankUpDone (SimpleJSON.JSONClass json) {
		Debug.Log(json);
		// The rank changes locally only after the server accepts. For a rank 3 member the request
		// asked for rank 2, so player.rank becomes 2 and RefreshPlayersSlots receives the previous
		// rank 3.
		player.rank--;
		ManageButtons();
		UpdateRank();
		controller.RefreshPlayersSlots(player, player.rank + 1);
		controller.controller.blocker.ShowMsg(json.ToString());
		PopupManager.Instance.ShowPopupPlayerPromoted(player.playerName, player.icon, player.rank);
	}

	public void RankDownDone (SimpleJSON.JSONClass json) {
		Debug.Log(json);
		// Mirrors RankUpDone: rank 2 becomes 3, and the previous rank 2 is passed to
		// RefreshPlayersSlots.
		player.rank++;
		ManageButtons();
		UpdateRank();
		controller.RefreshPlayersSlots(player, player.rank - 1);
		controller.controller.blocker.ShowMsg(json.ToString());
		PopupManager.Instance.ShowPopupPlayerPromoted(player.playerName, player.icon, player.rank);
	}

	public void NotDone (string msg) {
		// A failed rank change or kick leaves player.rank untouched and shows the error text on
		// the blocker.
		Debug.Log(msg);
		controller.controller.blocker.ShowMsg(msg);
	}
}
