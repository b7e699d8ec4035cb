/*
 * One row in the war attack popup, showing an enemy alliance member's name, rank label and
 * colours, icon and the flags won for beating them. Pressing scout or attack sets the scout flag
 * and requests the member's player info with the popup's blocker shown. GotData then works out the
 * map name, the defense level and an EnemyPlayer, and runs the chosen action. Both actions first
 * call AttackOrScoutExecuted on the popup's controller, then fill GlobalVariables.PvP before the
 * loading panel loads BattleEditor.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class AllianceWarMemberSlot : MonoBehaviour {

    public LayoutElement layout;

    public Image imgPower;

    public Text lblFlags;

    public Text lblRank;
    public Text lblName;

    public Image imgIcon;

    public Button btnScout;
    public Button btnAttack;

    private AlliancePlayer player;

    private AllianceWarAttackPopup controller;

    private string _mapName;
    private int _level;
    private EnemyPlayer enemyPlayer;
    private string ranking;
    private string rankingMode;
    private TrophiesData trofiezBet;
    private int _trofiez;

    private JSONClass playerData;

    private bool scout;

    void OnDestroy() {

        layout = null;
        lblFlags = null;
        lblRank = null;
        lblName = null;

        player = null;
        controller = null;

        enemyPlayer = null;
        trofiezBet = null;

        playerData = null;
    }

    public void Init(AlliancePlayer aPlayer, int flags, bool last, AllianceWarAttackPopup aController) {

        player = aPlayer;

        controller = aController;

        // The flag count is passed as both constructor arguments of the trophies bet.
        trofiezBet = new TrophiesData(flags, flags);


        lblName.text = player.playerName;
        lblFlags.text = "+" + flags.ToString();

        UpdateRank();

        imgIcon.sprite = SharedImagesManagerEx.Instance.GetPlayerIcon(player.icon);

        // Only the last row gets a preferred height of 95.
        if (last) {

			layout.preferredHeight = 95;

		}

    }

    private void UpdateRank() {

        // The rank number is cast to PlayerTidRanks, and its lower-case name serves as the
        // localization key. The four named ranks also get their gradient colours; any other value
        // keeps the current ones.
        lblRank.text = LocalizationManager.Instance.GetText(((PlayerTidRanks)player.rank).ToString().ToLower());

		switch((PlayerTidRanks)player.rank) {

		case PlayerTidRanks.TID_RANK_1:

                lblRank.GetComponent<Gradient>().topColor = SharedImagesManagerEx.Instance.colorsRank1[0];
				lblRank.GetComponent<Gradient>().bottomColor = SharedImagesManagerEx.Instance.colorsRank1[1];

              break;

        case PlayerTidRanks.TID_RANK_2:

				lblRank.GetComponent<Gradient>().topColor = SharedImagesManagerEx.Instance.colorsRank2[0];
				lblRank.GetComponent<Gradient>().bottomColor = SharedImagesManagerEx.Instance.colorsRank2[1];

              break;

        case PlayerTidRanks.TID_RANK_3:

				lblRank.GetComponent<Gradient>().topColor = SharedImagesManagerEx.Instance.colorsRank3[0];
				lblRank.GetComponent<Gradient>().bottomColor = SharedImagesManagerEx.Instance.colorsRank3[1];

              break;
            case PlayerTidRanks.TID_RANK_4:

				lblRank.GetComponent<Gradient>().topColor = SharedImagesManagerEx.Instance.colorsRank4[0];
				lblRank.GetComponent<Gradient>().bottomColor = SharedImagesManagerEx.Instance.colorsRank4[1];

              break;

        }

	}


    public void ScoutPressed() {

        // This flag is the only thing that tells GotData which action to run, so it is set before
        // the request starts.
        scout = true;

        controller.blocker.gameObject.SetActive(true);
        controller.blocker.Init("tid_loading");


        PVPCommunicationManager.Instance.GetPlayerInfo(player.playerId, player.state, GotData, DidntGetData);

    }

    public void AttackPressed() {

        scout = false;

        controller.blocker.gameObject.SetActive(true);
        controller.blocker.Init("tid_loading");


        PVPCommunicationManager.Instance.GetPlayerInfo(player.playerId, player.state, GotData, DidntGetData);

    }



    public void GotData(JSONClass json) {

        Debug.Log(json.Value);


        controller.blocker.ShowMsg(json.Value, 0f);


        playerData = json;


		// A member with a saved map hash is fought on their own map, named playerId/mapHash.
		// Otherwise one of three default maps is picked by playerId modulo 3; for example, id 10
		// gives 1 and so PVP_DEFAULT_MAP_1.
		if (!string.IsNullOrEmpty(player.mapHash))
		{

			_mapName = player.playerId + "/" + player.mapHash;

		}

		else
		{

			switch (int.Parse(player.playerId) % 3)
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
				default:

					break;
			}

		}

        // The battle level is the member's defense building level from the fetched info.
        _level = int.Parse(json["buildings"].AsObject["defense"].AsObject["level"].Value);


		float _t = json["resources"].AsObject["t"].AsFloat;
		float _u = json["resources"].AsObject["u"].AsFloat;

		int baseLevel = json["buildings"].AsObject["main_base"].AsObject["level"].AsInt;

		int playerBaseLevel = PlayerManager.Instance.player.GetBuildingLevelByBuildingType(BuildingType.MAIN_BASE);


        enemyPlayer = new EnemyPlayer(json);
        enemyPlayer.UID = player.dataHash;
        enemyPlayer.pvpName = player.playerName;



        _trofiez = enemyPlayer.trophies;




        if (scout)
        {
            ExecuteScout();
        }
        else
        {

            ExecuteAttack();
        }
    }

    public void DidntGetData(string msg) {

        Debug.Log(msg);


        controller.blocker.ShowMsg(msg, 0f);

    }




    public void ExecuteScout() {

        controller.controller.AttackOrScoutExecuted();

int time = Utils.GetTimestamp();

		DefenseBuilding db = PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.DEFENSE) as DefenseBuilding;
		
		// Scout points build up at one per time2point seconds since the defense building's
		// startTs, capped at maxPoints; for example, 250 seconds at a time2point of 100 gives 2.
		// With no points, an alert is shown and no battle starts.
		int points = Mathf.FloorToInt((float)(time - db.startTs) / (float)GameDataManager.Instance.scoutsPointData.time2point);

		points = Mathf.Min(points, GameDataManager.Instance.scoutsPointData.maxPoints);

        if (points == 0) {

			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_pvp_no_points_title"), LocalizationManager.Instance.GetText("tid_pvp_no_points_desc"));

            return;

		}



		// A used scout is recorded on the defense building, the scout command is sent and the data
		// is saved before the scene changes.
		db.ScoutUsed();
		
		CommandManager.Instance.SendScoutCommand();
		
		PlayerManager.Instance.player.SaveData();
			
			GoToBattleOhYeahh(true);
	}
	
	public void ExecuteAttack() {

		controller.controller.AttackOrScoutExecuted();
		
		GoToBattleOhYeahh(false);
		
		PlayerManager.Instance.player.goals.PVP_Attack();
		
		GoalsManager.instance.RefreshGoals();

	}

	/// <summary>
	/// Fills the shared PvP state read by the battle scene. T, U, ARTIFACTS and PIECES are zeroed,
	/// trophies come from the enemy player, and the exit target leads back to the alliance screen.
	/// </summary>
	private void GoToBattleOhYeahh(bool scout){

		GlobalVariables.PvP.MAP_NAME = _mapName;

		GlobalVariables.PvP.IS_ALLIANCE_WARS = true;

		GlobalVariables.PvP.LEVEL = _level;
		GlobalVariables.PvP.ENEMY_PLAYER = enemyPlayer;
		GlobalVariables.PvP.RANKING = ranking;
		GlobalVariables.PvP.PVP_MODE = scout ? PvPMode.SCOUT_BATTLE : PvPMode.ATTACK_BATTLE;
		GlobalVariables.PvP.T = 0;
		GlobalVariables.PvP.U = 0;
		GlobalVariables.PvP.TROFIEZ = _trofiez;
        GlobalVariables.PvP.TROFIEZ_BET = trofiezBet;
		GlobalVariables.PvP.ARTIFACTS = 0;
		GlobalVariables.PvP.PIECES = 0;
		GlobalVariables.PvP.EXIT_TARGET = PvPExitTarget.ALLIANCE;


        GlobalVariables.Defense.GO_TO_ALLIANCES = true;
		
		UILoadingPanelControl.SHOW_ON_LOAD = true;

		UILoadingPanelControl.DO_NOT_HIDE_ON_LOAD = true;
		UILoadingPanelControl.instance.callback = GoToMap;
		UILoadingPanelControl.instance.showHide(true);
	}

	/// <summary>
	/// Loading-panel callback: prepares sound, then loads BattleEditor through the connection
	/// manager's indicator.
	/// </summary>
	public void GoToMap(){
		SoundManager.instance.CallBeforeLoadLevel();
		ConnectionManager.Instance.LoadLevelWithIndicator("BattleEditor");
	}

}
