using UnityEngine;
using SimpleJSON;
using System;
using UnityEngine.UI;

/// <summary>
/// Player profile popup. Init asks the "player/info" service for a player's summary and shows a
/// loader until GotShowOf fills in the labels, alliance panel, rank colours and button states. A
/// failed request closes the popup through Hide. The button handlers reuse the state GotShowOf
/// stored (data, state, name, map hash), so they depend on that response having arrived. The hangar
/// and defense buttons fetch the full player record. The hangar path places a hangar prefab beside
/// this popup. The defense path writes GlobalVariables.PvP and loads the BattleEditor scene.
/// </summary>
public class ShowOfTooltip : MonoBehaviour
{
    public GameObjectHolder hangarPrefab;

    public GameObject allPanel;
    public Text lblPlayerName;
    public Text lblPower;
    public Text lblDefenseLevel;
    public Text lblTrophies;
    public Text lblCollections;
    public Text lblAllianceName;
    public Text lblAllianceLevel;
    public Text lblRank;
    public GameObject alliancePanel;
    public GameObject bigLoading;
    public GameObject noAlliancePanel;

    public Button btnDefense;
    public Button btnInvite;
    public Button btnMessage;

    public FlagConstructor flag;
    public Image playerIcon;

    /// <summary>
    /// Set only in GotShowOf; ContactPressed reads the alliance id from it.
    /// </summary>
    JSONClass data;
    /// <summary>
    /// Reset to "0" in DefensePressed and copied into GlobalVariables.PvP.RANKING.
    /// </summary>
    string ranking = "0";
    private int playerId;
    /// <summary>
    /// Assigned in Awake, so it points at whichever instance woke most recently.
    /// </summary>
    public static ShowOfTooltip instance;
    int iconId;
    /// <summary>
    /// Player state from the info response, passed on to GetPlayerInfo and put into the contact
    /// payload.
    /// </summary>
    string state = string.Empty;
    string playerMapHash;
    /// <summary>
    /// Holds the player id as a string and becomes the UID of the EnemyPlayer built for the hangar.
    /// </summary>
    string playerDataHash;
    string playerName;
    string mapName;
    int level;
    /// <summary>
    /// -777 marks "not computed yet"; the first hangar opening caches a sibling index here and
    /// later openings reuse it.
    /// </summary>
    int sisbilinginging = -777;
    private Action _closeCallback;

    void Awake()
    {
        instance = this;
    }

    public void Init(int aPlayerId, int iconId, Action closeCallback)
    {
        this.iconId = iconId;
        _closeCallback = closeCallback;
        // The message button is disabled when the viewed id equals the local user's id, i.e. on
        // one's own profile.
        btnMessage.interactable = aPlayerId.ToString() != ConnectionManager.userID;
        // The loader stays visible and the content hidden until GotShowOf or DidntGetShowOf runs.
        bigLoading.SetActive(true);
        allPanel.SetActive(false);
        playerId = aPlayerId;
        playerDataHash = playerId.ToString();
        ObmelorDictionary<string, string> dict = Utils.CreateCommonDictionary("-1");
        dict.Add("info", playerId.ToString());
        PVPCommunicationManager.Instance.StartCallService("player/info", "GET", dict, GotShowOf, DidntGetShowOf);

        // The icon comes from the caller's iconId, not from the server response, so it shows
        // before the request returns.
        playerIcon.sprite = SharedImagesManagerEx.Instance.GetPlayerIcon(iconId);

    }

    void GotShowOf(JSONClass json)
    {
        Debug.Log(json);
        data = json["data"].AsObject;
        bigLoading.SetActive(false);
        allPanel.SetActive(true);
        lblDefenseLevel.text = data["defense"].Value;
        lblTrophies.text = data["trophies"].Value;
        lblPower.text = data["power"].Value;
        lblCollections.text = data["collects"].Value;
        state = data["state"].Value;
        // The server sends the name URL-escaped, so it is unescaped before display and before it
        // goes into the contact payload.
        playerName = WWW.UnEscapeURL(data["name"].Value);
        lblPlayerName.text = playerName;
        // Checking defenses is only possible when the local player's defense building level is
        // nonzero.
        btnDefense.interactable = PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.DEFENSE).currentLevel != 0;
        playerMapHash = data["map"].Value;
        // An alliance id of 0 means the viewed player has no alliance.
        if (data["alliance"].AsObject["id"].AsInt != 0)
        {
            // Invite is enabled only when the local player is in an alliance and it has a
            // different name from the viewed player's alliance.
            if (!string.IsNullOrEmpty(PlayerManager.Instance.player.allianceData.allianceName) && PlayerManager.Instance.player.allianceData.allianceName != data["alliance"].AsObject["name"].Value)
            {
                btnInvite.interactable = true;
            }
            else
            {
                btnInvite.interactable = false;
            }
            alliancePanel.SetActive(true);
            noAlliancePanel.SetActive(false);
            lblAllianceName.text = data["alliance"].AsObject["name"].Value;
            lblAllianceLevel.text = data["alliance"].AsObject["level"].Value;
            flag.Init(new FlagAlliance(data["alliance"].AsObject["flag"].Value));



            UpdateRank(data["alliance"].AsObject["rank"].AsInt);
        }
        else
        {
            // The viewed player has no alliance, so invite depends only on the local player having
            // one.
            if (!string.IsNullOrEmpty(PlayerManager.Instance.player.allianceData.allianceName))
            {
                btnInvite.interactable = true;
            }
            else
            {
                btnInvite.interactable = false;
            }
            alliancePanel.SetActive(false);
            noAlliancePanel.SetActive(true);

        }
    }

    /// <summary>
    /// The rank number is cast to PlayerTidRanks, and the enum name in lower case is used as the
    /// localization key. The four known ranks then get the top and bottom colours of the matching
    /// SharedImagesManagerEx colour pair. Any other value keeps the label's current gradient.
    /// </summary>
    private void UpdateRank(int rank)
    {
        lblRank.text = LocalizationManager.Instance.GetText(((PlayerTidRanks)rank).ToString().ToLower());
        switch (rank)
        {
            case (int)PlayerTidRanks.RECRUIT:
                lblRank.GetComponent<Gradient>().topColor = SharedImagesManagerEx.Instance.colorsRank1[0];
                lblRank.GetComponent<Gradient>().bottomColor = SharedImagesManagerEx.Instance.colorsRank1[1];
                break;
            case (int)PlayerTidRanks.CORPORAL:
                lblRank.GetComponent<Gradient>().topColor = SharedImagesManagerEx.Instance.colorsRank2[0];
                lblRank.GetComponent<Gradient>().bottomColor = SharedImagesManagerEx.Instance.colorsRank2[1];
                break;
            case (int)PlayerTidRanks.SERGEANT:
                lblRank.GetComponent<Gradient>().topColor = SharedImagesManagerEx.Instance.colorsRank3[0];
                lblRank.GetComponent<Gradient>().bottomColor = SharedImagesManagerEx.Instance.colorsRank3[1];
                break;
            case (int)PlayerTidRanks.GENERAL:
                lblRank.GetComponent<Gradient>().topColor = SharedImagesManagerEx.Instance.colorsRank4[0];
                lblRank.GetComponent<Gradient>().bottomColor = SharedImagesManagerEx.Instance.colorsRank4[1];
                break;
        }
    }

    /// <summary>
    /// A failed info request closes the popup instead of leaving the loader on screen.
    /// </summary>
    void DidntGetShowOf(string msg)
    {
        Debug.Log(msg);
        Hide();
    }

    /// <summary>
    /// Runs the caller's close callback, if any, and then removes the popup manager's blocker.
    /// Closing the popup itself is left to that callback.
    /// </summary>
    void Hide()
    {
        if (_closeCallback != null)
        {
            _closeCallback();
        }
        PopupManager.Instance.HideBlocker();
    }

    #region Buttons
    /// <summary>
    /// The payload uses the fields GotShowOf stored plus the iconId from Init. Opening it before
    /// the info response arrives means data is still null.
    /// </summary>
    public void ContactPressed()
    {
        JSONClass pData = new JSONClass();
        pData.Add("id", new JSONData(playerId));
        pData.Add("name", new JSONData(playerName));
        pData.Add("icon", new JSONData(iconId));
        pData.Add("alliance", new JSONData(data["alliance"].AsObject["id"].AsInt));
        pData.Add("state", new JSONData(state));

        PopupManager.Instance.ShowSendMessage(pData);
    }

    /// <summary>
    /// Sends the invite as a p2p message whose body is "invite", carrying the localized invitation
    /// text; either outcome is reported in an alert popup.
    /// </summary>
    public void InvitePressed()
    {
        ObmelorDictionary<string, string> dict = Utils.CreateCommonDictionary("-1");
        dict.Add("head", "p2p");
        dict.Add("to", playerId.ToString());
        dict.Add("body", "invite");
        dict.Add("text", LocalizationManager.Instance.GetText("tid_i_invite_u_to_my_alliance"));
        PVPCommunicationManager.Instance.StartCallService("message", "POST", dict, InvitationSuccess, InvitationFail);
    }

    void InvitationSuccess(JSONClass json)
    {
        PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_invite_sent_title"), LocalizationManager.Instance.GetText("tid_invite_sent_desc"), null, true,false);
    }

    void InvitationFail(string msg)
    {
        SoundManager.instance.PlayClick(ButtonClicks.ERROR);
        PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_invite_not_sent_title"), LocalizationManager.Instance.GetText("tid_invite_not_sent_desc"), null, true, false);
    }

    public void TodoPressed()
    {
        Hide();
    }

    /// <summary>
    /// The blocker shown here is removed by CallWhenSuccessHangar or CallWhenFail.
    /// </summary>
    public void HangarPressed()
    {
        
        PopupManager.Instance.ShowBlocker("tid_loading");
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        ContinueGettingHanagr();
    }

    public void DefensePressed()
    {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        // Provisional value. For a negative id, playerId % 3 is negative, no case matches, and
        // this value stays.
        mapName = playerId + "/" + playerMapHash;

        // Without a map hash, one of three global default maps is chosen by id. For example, id 10
        // gives 10 % 3 = 1, which selects PVP_DEFAULT_MAP_1.
        if (!string.IsNullOrEmpty(playerMapHash))
        {
            mapName = playerId + "/" + playerMapHash + "";
        }
        else
        {
            switch (playerId % 3)
            {
                case 0:
                    mapName = GameDataManager.Instance.GetGlobal(GLOBAL.PVP_DEFAULT_MAP_0).Value;
                    break;
                case 1:
                    mapName = GameDataManager.Instance.GetGlobal(GLOBAL.PVP_DEFAULT_MAP_1).Value;
                    break;
                case 2:
                    mapName = GameDataManager.Instance.GetGlobal(GLOBAL.PVP_DEFAULT_MAP_2).Value;
                    break;
            }
        }
        ranking = "0";
        UILoadingPanelControl.instance.showHide(true);
        // The player info request is started by the loading panel through this callback, not here.
        UILoadingPanelControl.instance.callback = ContinueGettingMap;
    }

    void ContinueGettingMap()
    {
        PVPCommunicationManager.Instance.GetPlayerInfo(playerId.ToString(), state, CallWhenSuccess, CallWhenFail);
    }

    void ContinueGettingHanagr()
    {
        PVPCommunicationManager.Instance.GetPlayerInfo(playerId.ToString(), state, CallWhenSuccessHangar, CallWhenFail);
    }

    /// <summary>
    /// Builds the enemy from the full record, then loads the hangar prefab into this popup's parent
    /// with the popup's scale, rotation and position. Its anchored position and size offset are
    /// zeroed. The static enemy is assigned before Init is called, and the loading blocker is
    /// removed last.
    /// </summary>
    public void CallWhenSuccessHangar(JSONClass json)
    {
        EnemyPlayer enemyPlayer = new EnemyPlayer(json);
        enemyPlayer.UID = playerDataHash;

        GameObject banner = CachingLoader.Instance.Load(hangarPrefab);
        banner.transform.SetParent(transform.parent);
        banner.transform.localScale = transform.localScale;
        banner.transform.localRotation = transform.localRotation;
        banner.transform.localPosition = transform.localPosition;
        // On the first opening, the hangar goes just after this popup among its siblings. For
        // example, a popup at index 3 puts the hangar at 4, and later openings reuse 4.
        if (sisbilinginging == -777)
        {
            sisbilinginging = transform.GetSiblingIndex() + 1;
        }
        banner.transform.SetSiblingIndex(sisbilinginging);
        banner.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        banner.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        HangarController banner2 = banner.GetComponent<HangarController>();
        banner2.gameObject.SetActive(true);
        HangarController.enemyPlayer = enemyPlayer;
        banner2.Init();
        PopupManager.Instance.HideBlocker();
    }

    public void CallWhenSuccess(JSONClass json)
    {
        EnemyPlayer enemyPlayer = new EnemyPlayer(json);
        // The defense level arrives as text and goes through int.Parse, so a non-numeric value
        // throws here.
        level = int.Parse(json["buildings"].AsObject["defense"].AsObject["level"].Value);
        GoToBattleOhYeahh(level, enemyPlayer);
    }

    /// <summary>
    /// Shared by the hangar and defense flows, so it hides both the loading panel and the blocker,
    /// whichever one is up.
    /// </summary>
    void CallWhenFail(string data)
    {
        Debug.LogError("Fail: " + data);
        UILoadingPanelControl.instance.showHide(false);
        PopupManager.Instance.HideBlocker();
    }

    /// <summary>
    /// The BattleEditor scene is loaded right after this, so the battle setup is passed through the
    /// static GlobalVariables.PvP fields in check-defenses mode. The loading panel is set to show
    /// on load and not hide itself.
    /// </summary>
    void GoToBattleOhYeahh(int level, EnemyPlayer enemyPlayer)
    {
        GlobalVariables.PvP.MAP_NAME = mapName;
        GlobalVariables.PvP.IS_ALLIANCE_WARS = false;
        GlobalVariables.PvP.LEVEL = level;
        GlobalVariables.PvP.ENEMY_PLAYER = enemyPlayer;
        GlobalVariables.PvP.PVP_MODE = PvPMode.CHECK_DEFENSES;
        GlobalVariables.PvP.RANKING = ranking;
        GlobalVariables.PvP.FORCE_GO_TO_MAIN_MENU = true;
        UILoadingPanelControl.SHOW_ON_LOAD = true;
        UILoadingPanelControl.DO_NOT_HIDE_ON_LOAD = true;
        goToMap();
    }

    void goToMap()
    {
        SoundManager.instance.CallBeforeLoadLevel();
        ConnectionManager.Instance.LoadLevelWithIndicator("BattleEditor");

        // An open chat is closed through its main button before the popup closes.
        var chat = ChatManager.Instance.chatController;
        if (chat.opened)
        {
            chat.MainPressed();
        }

        Hide();
    }
    #endregion





}
