/*
 * Shows one message record as a list row and handles that row's buttons. Init chooses a layout
 * from the record's "head", "body" and "text" fields, or from an alliance flag if one is passed.
 * For non-reward messages it then calls CheckForItems, which sets the action buttons and can
 * destroy the row. The buttons call AcceptPressed, SeeItemsPressed, ReplyPressed and
 * PlayerIconPressed, and the accept path reports back through JoinedAfterAccpet, Joined or
 * NotJoined. Claimed state comes from a JSON array of hashes stored in PlayerPrefs under
 * "MessagesClaimed", and Init must run before any handler because they all read data and
 * controller.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;
using System;
using SimpleJSON;

public class MessageSlot : MonoBehaviour, ILogSlot {

	public Button btnAccept;
	public Button btnSeeItems;
	public Button btnReply;

	public Image playerIcon;
	public Text lblPlayerName;
	public Text lblMessage;
	public Text lblTime;
	public FlagConstructor flag;

	public Image msgTypeImg;
	public Image infoImg;

	public Sprite allianceMessageImage;
	public Sprite rewardOrGiftMessageImage;

	/// <summary>
	/// The record passed to Init, held by reference, so writing "claimed" into it also changes the
	/// caller's record.
	/// </summary>
	public JSONClass data;

	private int ts;
	private MessagesController controller;
	/// <summary>
	/// Sender id from "from". Zero turns PlayerIconPressed into a no-op, and a match with
	/// ConnectionManager.userID disables Reply.
	/// </summary>
	private int playerId;
	public GameObject badgesObj;
	public Image[] badges;
	private bool _isRewardMessage;
	
	private void OnDestroy ()
	{
		lblPlayerName = null;
		lblMessage = null;
		lblTime = null;
		flag = null;
		data = null;
		controller = null;
		CleanUpUtils.CleanUp (ref btnAccept);
		CleanUpUtils.CleanUp (ref btnSeeItems);
		CleanUpUtils.CleanUp (ref playerIcon);
	}

	public void Awake ()
	{
	    // The reward sprite is applied only if the flag is already set when Awake runs, because
	    // Init's reward branch turns msgTypeImg on but never assigns its sprite.
	    if (_isRewardMessage) {
	        msgTypeImg.sprite = rewardOrGiftMessageImage;
	    }
	}
	
	/// <summary>
	/// There are three layouts. With no flag and a "text" field, the row is a text message,
	/// including "w2p" rows. With no flag and no "text", only the sender is shown and "body"
	/// decides the buttons. With a flag, only the flag and text are set. Every path ends by setting
	/// the time.
	/// </summary>
	public void Init(JSONClass json, MessagesController aController, FlagAlliance flagData = null) {
        // Cleared first so a reward flag from an earlier Init on the same row does not carry over.
        _isRewardMessage = false;
		controller = aController;
		data = json;
		playerId = json["from"].AsInt;

        Debug.Log(json.ToString());
		
		if (flagData == null && data.ContainsKey("text")) {
			if (data["head"].Value == "w2p") {
				//loot
				if (data["body"].Value == "reward") {
				    // Marks the record claimed if its "hash" is in the stored list. This check is
				    // needed here because reward rows skip CheckForItems, which holds the same
				    // check.
				    if (PlayerPrefs.HasKey("MessagesClaimed")) {
				        var array = JSON.Parse(PlayerPrefs.GetString("MessagesClaimed")).AsArray;
				        foreach (var node in array) {
				            if (node.Value == data["hash"].Value) {
				                data["claimed"] = new JSONData(true);
				                break;
				            }
				        }
				    }

			        // The badge follows "type": "pvp" shows badge 0, "alliance" shows badge 1, and
			        // any other value shows badge 2. When badgesObj is set, badges must hold at
			        // least three entries.
			        switch (data["type"].Value) {
			            case "pvp" :
			                if (badgesObj != null) {
			                    badgesObj.SetActive(true);
                                badges[0].gameObject.SetActive(true);
                                badges[1].gameObject.SetActive(false);
                                badges[2].gameObject.SetActive(false);
			                }
			            break;
			            case "alliance" :
                            if (badgesObj != null) {
                                badgesObj.SetActive(true);
                                badges[0].gameObject.SetActive(false);
                                badges[1].gameObject.SetActive(true);
                                badges[2].gameObject.SetActive(false);
                            }
                            
			            break;
                        default :
                            if (badgesObj != null) {
                                badgesObj.SetActive(true);
                                badges[0].gameObject.SetActive(false);
                                badges[1].gameObject.SetActive(false);
                                badges[2].gameObject.SetActive(true);
                            }
                        break;
			        }

                    lblPlayerName.text = LocalizationManager.Instance.GetText("tid_obmelor_name");
                    // Reward rows hide the sender icon and leave See Items as the only visible
                    // button.
                    playerIcon.enabled = false;
                    infoImg.gameObject.SetActive(false);
                    msgTypeImg.gameObject.SetActive(true);
                    _isRewardMessage = true;
				    btnSeeItems.gameObject.SetActive(true);
			        btnReply.gameObject.SetActive(false);
				    btnAccept.gameObject.SetActive(false);
				} else {//plain message
				    lblPlayerName.text = LocalizationManager.Instance.GetText("tid_obmelor_name");
					playerIcon.sprite = SharedImagesManagerEx.Instance.GetObmelorPlayerIcon();
					infoImg.gameObject.SetActive(false);
					msgTypeImg.gameObject.SetActive(false);
				}
			} else {
				// Names and texts arrive URL-escaped and are unescaped before display.
				lblPlayerName.text = WWW.UnEscapeURL(data.AsObject["name"].Value);
				playerIcon.sprite = SharedImagesManagerEx.Instance.GetPlayerIcon(data.AsObject["icon"].AsInt);
		        // Only "p2a" shows both corner icons with the alliance sprite. Other heads show
		        // the type image with whatever sprite it already has.
		        if (data["head"].Value == "p2a") {
		            infoImg.gameObject.SetActive(true);
		            msgTypeImg.gameObject.SetActive(true);
					msgTypeImg.sprite = allianceMessageImage;
				} else {
				    infoImg.gameObject.SetActive(false);
                    msgTypeImg.gameObject.SetActive(true);
				}
			}
		    
			lblMessage.text = WWW.UnEscapeURL(data.AsObject["text"].Value);

			// Reward rows are kept out of CheckForItems because "reward" would fall into its last
			// branch and hide the See Items button set above.
			if (data["body"].Value != "reward") {
				CheckForItems ();
			}
		} else if (flagData == null && !data.ContainsKey ("text")) {
			lblPlayerName.text = WWW.UnEscapeURL(data.AsObject["name"].Value);
			playerIcon.sprite = SharedImagesManagerEx.Instance.GetPlayerIcon(data.AsObject["icon"].AsInt);
			CheckForItems ();
		} else if (flagData != null) {
			flag.Init (flagData);
			lblMessage.text = WWW.UnEscapeURL(data.AsObject["text"].Value);
		}

		// All three paths reach this line, so each record is read for a "ts" field.
		ts = data.AsObject["ts"].AsInt;
		lblTime.text = CustomTime.GetFormatedTimestamp(ts);
	}
	
	/// <summary>
	/// Sets the buttons by "body": "invite" and "apply" show Accept, "item" shows See Items, "text"
	/// shows Reply, and any other value hides all three.
	/// </summary>
	public void CheckForItems() {
		//already claimed
		if (PlayerPrefs.HasKey("MessagesClaimed")) {
			JSONArray array = JSON.Parse(PlayerPrefs.GetString("MessagesClaimed")).AsArray;
			foreach (JSONNode node in array) {
				if (node.Value == data["hash"].Value) {
					data["claimed"] = new JSONData(true);
					break;
				}
			}
		}
		
		if (data["body"].Value == "invite") {
			infoImg.gameObject.SetActive(true);
            msgTypeImg.gameObject.SetActive(true);
			msgTypeImg.sprite = allianceMessageImage;
			btnAccept.gameObject.SetActive(true);
			btnSeeItems.gameObject.SetActive(false);
			btnReply.gameObject.SetActive(false);
			lblMessage.text = LocalizationManager.Instance.GetText ("tid_i_invite_u");
		} else if (data["body"].Value == "apply") {
			//if allowed to accept
			if (GameDataManager.Instance.allianceData.ranks[controller.GetMyRank()].accept) {
				infoImg.gameObject.SetActive(true);
                msgTypeImg.gameObject.SetActive(true);
				msgTypeImg.sprite = allianceMessageImage;
				btnAccept.gameObject.SetActive(true);
				btnSeeItems.gameObject.SetActive(false);
				btnReply.gameObject.SetActive(false);
				lblMessage.text = LocalizationManager.Instance.GetText ("tid_i_want_to_join");
			} else {
				// Unity's Destroy is deferred to the end of the frame, so Init still finishes on
				// this row and sets its time label.
				Destroy(gameObject);
			}
		} else if (data["body"].Value == "item") {
			if (data["claimed"].AsBool) {
				btnSeeItems.gameObject.SetActive(true);
			} else {
				btnSeeItems.gameObject.SetActive(true);
			}
			infoImg.gameObject.SetActive(true);
            msgTypeImg.gameObject.SetActive(true);
			msgTypeImg.sprite = rewardOrGiftMessageImage;
			btnAccept.gameObject.SetActive(false);
			btnReply.gameObject.SetActive(false);
		} else if (data["body"].Value == "text") {
			btnAccept.gameObject.SetActive(false);
			btnSeeItems.gameObject.SetActive(false);
			btnReply.gameObject.SetActive(true);
			// Compared as strings. For example, playerId 42 against userID "42" marks the message
			// as the player's own, and Reply is disabled.
			btnReply.interactable = playerId.ToString() != ConnectionManager.userID;
            // Hidden only for "w2p" rows.
            infoImg.gameObject.SetActive(data["head"].Value != "w2p");//icon that appears on bottom right corner
		    msgTypeImg.gameObject.SetActive(data["head"].Value == "p2a");//icon that appears on top right corner
		} else {
			btnAccept.gameObject.SetActive(false);
			btnSeeItems.gameObject.SetActive(false);
			btnReply.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// An invite is joined at once when GetMyAlliance is 0 or less. Otherwise a yes/no popup asks
	/// first, and the answer is passed to ProceedAcceptInvite. An "apply" body goes straight to
	/// accepting the applicant.
	/// </summary>
	public void AcceptPressed() {
		if (data["body"].Value == "invite") {
			if (controller.GetMyAlliance() <= 0) {
				ProceedAcceptInvite(true);
			} else {
				PopupManager.Instance.ShowYesNoPopup(LocalizationManager.Instance.GetText("tid_title_you_will_change_allaince"), LocalizationManager.Instance.GetText("tid_desc_you_will_change_allaince"), ProceedAcceptInvite);
			}
		} else if (data["body"].Value == "apply") {
			ProceedApplyAccept();
		}
	}
	
	/// <summary>
	/// Choosing "no" does nothing. Choosing "yes" shows the controller's blocker with a loading
	/// text and sends PUT "alliance/join". The callbacks then pass their result to blocker.ShowMsg.
	/// </summary>
	private void ProceedAcceptInvite(bool yes) {
		if (yes) {
			controller.blocker.gameObject.SetActive(true);
			controller.blocker.Init("tid_loading");
			
			ObmelorDictionary<string, string> dict = Utils.CreateCommonDictionary();
			// The alliance to join is read from the invite's own "alliance" field.
			dict.Add("alliance", data["alliance"].Value);
			
			StartCoroutine(ConnectionManager.Instance.CallService(Constants.ServicesSignature, "alliance/join", "PUT", dict, JoinedAfterAccpet, NotJoined, 
			                                     ConnectionManager.SERVICE.GAME));
		}
	}
	
	private void ProceedApplyAccept() {
		controller.blocker.gameObject.SetActive(true);
		controller.blocker.Init("tid_loading");
		
		ObmelorDictionary<string, string> dict = Utils.CreateCommonDictionary();
		// The applicant sent with PUT "alliance/accept" is the record's sender, read from "from".
		dict.Add("member", data["from"].Value);
		
		StartCoroutine(ConnectionManager.Instance.CallService(Constants.ServicesSignature, "alliance/accept", "PUT", dict, Joined, NotJoined, 
		                                     ConnectionManager.SERVICE.GAME));
	}
	
	/// <summary>
	/// Saves the returned alliance data on the player, then asks the main menu and the alliance
	/// manager to refresh, each only if its instance exists.
	/// </summary>
	public void JoinedAfterAccpet(JSONClass json) {
		PlayerManager.Instance.player.SetAllianceInfo(json["data"].AsObject);
		
		if (MainMenuController.Instance != null) {
			MainMenuController.Instance.AllianceInfoChanged(null);
		}
		if (MegaManagerAlliance.Instance != null) {
			MegaManagerAlliance.Instance.controller.Init(string.Empty);
		}
		
		controller.blocker.ShowMsg(json.ToString());
		Debug.Log(json);
		PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_you_joined_alliance_title"), LocalizationManager.Instance.GetText("tid_you_joined_alliance_desc"));
	}
	
	public void Joined(JSONClass json) {
		controller.blocker.ShowMsg(json["data"].AsObject);
		Debug.Log(json);
		// The accepted player's name is taken from lblPlayerName, which Init filled from the
		// record.
		PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_player_accepted_title"), string.Format(LocalizationManager.Instance.GetText("tid_player_NAME_accepted_desc"), lblPlayerName.text));
	}
	
	/// <summary>
	/// Both accept requests share this failure handler, and the record's "body" chooses which popup
	/// explains the failure.
	/// </summary>
	public void NotJoined(string msg) {
		Debug.Log(msg);
		controller.blocker.ShowMsg (msg);
		
		if (data["body"].Value == "invite") {
			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_you_not_joined_alliance_title"), LocalizationManager.Instance.GetText("tid_you_not_joined_alliance_desc"));
		} else if (data["body"].Value == "apply") {
			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_player_not_accepted_title"), LocalizationManager.Instance.GetText("tid_player_not_accepted_desc"));
		}
	}

	public void SeeItemsPressed() {
		Debug.Log(data.ToString());
		// A "reward" body opens the popup as SINGLE_PLAYER. Any other body, such as "item", opens
		// it as MULTI_PLAYER.
		RewardType rType = data["body"].Value == "reward" ? RewardType.SINGLE_PLAYER : RewardType.MULTI_PLAYER;
		Dictionary<int, int> forgePackages = new Dictionary<int, int>();
		List<PlayerTitanPart> pieces = new List<PlayerTitanPart>();
		List<Artifact> artifacts = new List<Artifact>();
		List<KeyValuePair<string, int>> pilots = new List<KeyValuePair<string, int>>();
		Dictionary<int, int> packages = new Dictionary<int, int>();
		
		if (data["forge_packages"].AsObject.Count > 0) {
			foreach(KeyValuePair<string, JSONNode> kvp in data["forge_packages"].AsObject) {
				// Forge package and speedup keys are numeric strings turned into int ids, and
				// int.Parse throws on any other key.
				forgePackages.Add(int.Parse(kvp.Key), kvp.Value.AsInt);
			}
		}
		
		if (data["pieces"].AsArray.Count > 0) {
			foreach (JSONNode json in data["pieces"].AsArray) {
                PlayerTitanPart part = new PlayerTitanPart(json.AsObject);
                pieces.Add(part);
			}
		}
		
		if (data["artifacts"].AsObject.Count > 0) {
			foreach(KeyValuePair<string, JSONNode> kvp in data["artifacts"].AsObject) {
				int count = kvp.Value.AsInt;
				// The part before the first underscore, uppercased, is parsed as an
				// ArtifactRarity. For example, key "rare_5" with value 2 parses "RARE" and adds
				// the same Artifact instance twice. Enum.Parse throws when no member matches.
				string[] strArray = kvp.Key.Split("_"[0]);
				Artifact art = new Artifact((ArtifactRarity)Enum.Parse(typeof(ArtifactRarity), strArray[0].ToUpper()));

				for (int i = 0; i < count; i++) {
					artifacts.Add(art);
				}
			}
		}
		
		if (data["pilots"].AsObject.Count > 0) {
			foreach(KeyValuePair<string, JSONNode> kvp in data["pilots"].AsObject) {
				pilots.Add(new KeyValuePair<string, int>(kvp.Key, kvp.Value.AsInt));
			}
		}
		
		if (data["speedups"].AsObject.Count > 0) {
			foreach(KeyValuePair<string, JSONNode> kvp in data["speedups"].AsObject) {
				packages.Add(int.Parse(kvp.Key), kvp.Value.AsInt);
			}
		}
		
		// Resources are passed in the fixed order "u", "t", "c".
		int[] resources = new int[] { data["resources"].AsObject["u"].AsInt, data["resources"].AsObject["t"].AsInt, data["resources"].AsObject["c"].AsInt};
		
		// The hash and claimed flag are passed on so the popup receives this message's claim
		// state.
		PopupManager.Instance.ShowItemsShow(rewardType: rType, data: null, forgesReward: forgePackages, pieces: pieces,
		                                    artifacts: artifacts, speedups: packages, pilots: pilots, resources: resources, hash: data["hash"].Value, claimed: data["claimed"].AsBool);
	}
	
	public void ReplyPressed() {
	    // "w2p" rows reply to a fixed recipient record built here. Other rows copy the sender's
	    // id, name, icon, alliance id and state from the message.
	    if (data["head"].Value == "w2p") {
            JSONClass json = new JSONClass();
            json.Add ("id", new JSONData (-777));
            json.Add ("name", new JSONData (LocalizationManager.Instance.GetText("tid_obmelor_name")));
            json.Add ("icon", new JSONData (0));
            json.Add ("alliance", new JSONData (0));
            PopupManager.Instance.ShowSendMessage (json);
        } else {
            JSONClass json = new JSONClass();
            json.Add ("id", new JSONData (playerId));
            json.Add ("name", new JSONData (data.AsObject["name"].Value));
            json.Add ("icon", new JSONData (data.AsObject["icon"].AsInt));
            json.Add ("alliance", new JSONData (data["alliance"].AsObject["id"].AsInt));
            json.Add("state", new JSONData(data.AsObject["state"].Value));
            PopupManager.Instance.ShowSendMessage (json);
	    }
	}
	
	public void PlayerIconPressed() {
		if (playerId != 0) {
			SoundManager.instance.PlayClick ();
			PopupManager.Instance.ShowOffTooltip(playerId, data.AsObject["icon"].AsInt);
		}
	}
	
	public JSONClass GetData() {
		return data;
	}
	
	public Transform GetTransform() {
		return (this.transform);
	}

	/// <summary>
	/// Returns 2 only for reward rows whose claimed flag was set by the PlayerPrefs check in Init,
	/// and 0 for every other row.
	/// </summary>
	public int GetSortingValue() {
		if (data["body"].Value == "reward" && data["claimed"].AsBool) {
			return 2;
		} else {
			return 0;
		}
	}
}
