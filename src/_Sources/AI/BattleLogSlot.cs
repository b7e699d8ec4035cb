/*
 * Shows one battle log entry and runs the revenge attack against its attacker. Init copies the
 * attacker's icon, name, trophies, timestamp and the win or loss result into labels and keeps the
 * ids needed later. RevengePressed stores the entry in GlobalVariables.PvP.REVENGE_PLAYER_DATA and
 * defers GetOponent to the loading panel; the pvp/opponent reply supplies trophies, ranking, state
 * and map, ContinueGettingMap then fetches the enemy player info, and GoToBattleOhYeahh fills the
 * PvP globals and loads the BattleEditor scene. Either request failing hides the loading panel.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class BattleLogSlot : MonoBehaviour, ILogSlot
{
	public Image playerIcon;
	public Text lblTrophies;
	public Text lblName;
    public Text lblResultTrophies;
    public Text lblResult;
    public Button btnRevenge;
    public Text lblTs;

	public MessagesBattleLogPanel controller;

    public JSONClass data;

	void OnDestroy()
	{
		lblTrophies = null;
		lblName = null;
        lblResultTrophies = null;
        lblResult = null;
        lblTs = null;
		controller = null;
		data = null;
        enemyPlayer = null;
        _trofiez_bet = null;

		CleanUpUtils.CleanUp (ref btnRevenge);
		CleanUpUtils.CleanUp (ref playerIcon);
	}

    public bool attacker = false;
    string _mapName;
    int _level;
    EnemyPlayer enemyPlayer;
    string ranking;
    int _artifactsNum;
    int _piecesNum;

    string state = string.Empty;

    int _t;
    int _u;

    int _trofiez;
    TrophiesData _trofiez_bet;
    int _enemyId;

    int _myTrofiez;

    int playerId;
    int iconId;

    public void Init(int aPosition, JSONClass obj, MessagesBattleLogPanel aController, int myTrophies, string aRanking, bool revengeEnabled)
    {
        data = obj;
        controller = aController;
        ranking = aRanking;
        _myTrofiez = myTrophies;


        // attacker is true when the current user made the attack; the panel uses it to filter
        // slots.
        attacker = (obj["attacker"].AsObject["id"].Value == ConnectionManager.userID);
        _enemyId = obj["attacker"].AsObject["id"].AsInt;

        playerIcon.sprite = SharedImagesManagerEx.Instance.GetPlayerIcon(obj["attacker"].AsObject["icon"].AsInt);

        _trofiez = obj["attacker"].AsObject["trophies"].AsInt;
        lblTrophies.text = _trofiez.ToString();
        lblName.text = WWW.UnEscapeURL(obj["name"].Value);

        lblName.text = obj["attacker"].AsObject["name"].Value;
        lblTs.text = CustomTime.GetFormatedTimestamp(obj["ts"].AsInt);
        btnRevenge.gameObject.SetActive(true);
        // The button is always shown; revengeEnabled only decides whether it can be clicked.
        btnRevenge.interactable = revengeEnabled;

        playerId = obj["attacker"].AsObject["id"].AsInt;
        iconId = obj["attacker"].AsObject["icon"].AsInt;

        if (obj["result"].Value == "win")
        {
            lblResult.text = LocalizationManager.Instance.GetText("tid_battle_log_win");
            lblResult.color = Color.green;
        }
        else
        {
            lblResult.text = LocalizationManager.Instance.GetText("tid_battle_log_lose");
            lblResult.color = Color.red;
        }

        // Shows trophies.global when the entry has a trophies object, otherwise 0.
        lblResultTrophies.text = obj.ContainsKey("trophies") && obj["trophies"].AsObject != null ? obj["trophies"].AsObject["global"].AsInt.ToString() : "0";
        // This first bet uses the entry's trophies value; CallWhenSuccessOponent replaces it with
        // one based on the reply.
        _trofiez_bet = GameDataManager.Instance.GetTrophies(_myTrofiez, obj["trophies"].AsInt);

    }

    public void InfoPressed()
    {
        PopupManager.Instance.ShowOffTooltip(playerId, iconId);
    }

    public void RevengePressed()
    {
        GlobalVariables.PvP.REVENGE_PLAYER_DATA = data;

        UILoadingPanelControl.instance.showHide(true);

        // The opponent request starts from the loading panel's callback rather than right away.
        UILoadingPanelControl.instance.callback = GetOponent;
    }

    void GetOponent()
    {
        ObmelorDictionary<string, string> postData = Utils.CreateCommonDictionary ("-1");

        // Common parameters come from Utils.CreateCommonDictionary with -1, and the opponent is
        // the attacker id kept by Init.
        postData.Add ("opponent", playerId.ToString());

        PVPCommunicationManager.Instance.StartCallService("pvp/opponent", "GET", postData, CallWhenSuccessOponent, CallWhenFailOponent);

    }
    
    private void CallWhenSuccessOponent(JSONClass objP)
    {
        Debug.Log(objP.ToString());

        int playerTrophies = objP["data"].AsObject["trophies"].AsInt;

        _trofiez_bet = GameDataManager.Instance.GetTrophies(_myTrofiez, playerTrophies);

        _trofiez = objP["data"].AsObject["opponent"].AsObject["trophies"].AsInt;

        ranking = objP["data"].AsObject["ranking"].Value;

        state = objP["data"].AsObject["opponent"].AsObject["state"].Value;

        if (!string.IsNullOrEmpty(objP["data"].AsObject["opponent"].AsObject["map"].Value))
        {
            // A stored map is addressed as playerId/map, e.g. player 7 with map m gives 7/m.
            _mapName = playerId + "/" + objP["data"].AsObject["opponent"].AsObject["map"].Value;
        }
        else
        {
            // Without a stored map one of three default maps is chosen by id: player 7 gives
            // remainder 1 and PVP_DEFAULT_MAP_1; a negative id gives a negative remainder, matches
            // no case and leaves _mapName unchanged.
            switch (playerId % 3)
            {
                case 0:
                    _mapName = GameDataManager.Instance.GetGlobal(GLOBAL.PVP_DEFAULT_MAP_0).Value;
                    break;
                case 1:
                    _mapName = GameDataManager.Instance.GetGlobal(GLOBAL.PVP_DEFAULT_MAP_1).Value;
                    break;
                case 2:
                    _mapName = GameDataManager.Instance.GetGlobal(GLOBAL.PVP_DEFAULT_MAP_2).Value;
                    break;
            }
        }

        // ContinueGettingMap needs the state set above, so it runs only after this reply is read.
        ContinueGettingMap();
    }

    public void CallWhenFailOponent(string data)
    {
        Debug.Log("Fail: " + data);
        UILoadingPanelControl.instance.showHide(false);
    }

    void ContinueGettingMap()
    {
        PVPCommunicationManager.Instance.GetPlayerInfo(GlobalVariables.PvP.REVENGE_PLAYER_DATA["attacker"].AsObject["id"].Value, state, CallWhenSuccess, CallWhenFail);
    }

    private void CallWhenSuccess(JSONClass json)
    {
        EnemyPlayer ep = new EnemyPlayer(json);
        ep.UID = GlobalVariables.PvP.REVENGE_PLAYER_DATA["attacker"].AsObject["id"].Value;
        // The defense building level is parsed from text with int.Parse, which throws if it isn't
        // a number.
        _level = int.Parse(json["buildings"].AsObject["defense"].AsObject["level"].Value);
        GoToBattleOhYeahh(_level, ep);
    }

    public void CallWhenFail(string data)
    {
        Debug.Log("Fail: " + data);
        UILoadingPanelControl.instance.showHide(false);
    }

    void GoToBattleOhYeahh(int level, EnemyPlayer enemyPlayer)
    {
        float t = enemyPlayer.GetTitanium();
        float u = enemyPlayer.GetUranium();

        int enemyMainBase = enemyPlayer.GetBuildingLevelByBuildingType(BuildingType.MAIN_BASE);
        int myMainBase = PlayerManager.Instance.player.GetBuildingLevelByBuildingType(BuildingType.MAIN_BASE);

        PVPEndData data = GameDataManager.Instance.pvpEndData[enemyMainBase];
        // Loot is the enemy's resources scaled by the factors for the enemy's main base level,
        // e.g. 1000 titanium with factor 0.2 gives 200.
        t = t * data.t;
        u = u * data.u;
        _t = Mathf.RoundToInt(t);
        _u = Mathf.RoundToInt(u);
        _artifactsNum = data.artifacts;
        _piecesNum = data.pieces;

        int playerTrophies = PlayerManager.Instance.player.trophies;
            
            
        int opTrophies;
        int toGain = 0;
        // The revenge battle setup is handed over through these static PvP globals, all written
        // before goToMap starts the load.
        GlobalVariables.PvP.T = _t;
        GlobalVariables.PvP.U = _u;
        GlobalVariables.PvP.TROFIEZ = _trofiez;
        GlobalVariables.PvP.TROFIEZ_BET = _trofiez_bet;
        GlobalVariables.PvP.ARTIFACTS = _artifactsNum;
        GlobalVariables.PvP.PIECES = _piecesNum;
        GlobalVariables.PvP.MAP_NAME = _mapName;
        GlobalVariables.PvP.IS_ALLIANCE_WARS = false;
        GlobalVariables.PvP.LEVEL = level;
        GlobalVariables.PvP.ENEMY_PLAYER = enemyPlayer;
        GlobalVariables.PvP.ENEMY_PLAYER_NAME = WWW.UnEscapeURL(GlobalVariables.PvP.REVENGE_PLAYER_DATA["name"].Value);
        GlobalVariables.PvP.ENEMY_USER_ID = _enemyId.ToString();
        GlobalVariables.PvP.RANKING = ranking;
        GlobalVariables.PvP.PVP_MODE = PvPMode.ATTACK_BATTLE_REVANGE;

        UILoadingPanelControl.SHOW_ON_LOAD = true;
        UILoadingPanelControl.DO_NOT_HIDE_ON_LOAD = true;

        GlobalVariables.PvP.TROFIEZ_BET = _trofiez_bet;

        goToMap();
    }

    void goToMap()
    {
        SoundManager.instance.CallBeforeLoadLevel();
        ConnectionManager.Instance.LoadLevelWithIndicator("BattleEditor");
    }

    public void BattleReportPressed()
    {
        string id = string.Format("{0}_{1}_{2}", data["attacker"].AsObject["id"].Value, ConnectionManager.userID, data["data"].AsObject["s"].AsInt);

        // A result is built from the entry and cached only if none is stored under the key, so the
        // controller's ShowBattleReport can find it.
        if (!PlayerManager.Instance.player.battleResults.ContainsKey(id))
        {
            PlayerManager.Instance.player.battleResults[id] = new PVPResultData(data);
        }
        
        controller.ShowBattleReport(data);
    }

    public JSONClass GetData()
    {
        return data;
    }

    /// <summary>
    /// The ILogSlot members expose the entry, this transform and a fixed sorting value of 1.
    /// </summary>
    public Transform GetTransform()
    {
        return transform;
    }

    public int GetSortingValue()
    {
        return 1;
    }
}
