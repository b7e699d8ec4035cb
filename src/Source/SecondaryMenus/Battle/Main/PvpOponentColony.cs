/*
 * Shows one PvP opponent card built from the opponent's player JSON and map JSON. It works out the
 * titanium and uranium loot, the trophies at stake and any forge reward, and caches them in
 * private fields. When the player scouts or attacks, GoToBattleOhYeahh copies those fields into
 * the static GlobalVariables.PvP and starts the battle scene load behind the loading panel. Init
 * must run before ScoutPressed or AttackPressed, because those only read what Init cached.
 * Scouting first spends a point, and the point count comes from the local player's own defense
 * building.
 */
using UnityEngine;
using UnityEngine.UI;

using SimpleJSON;

public class PVPOponentColony : MonoBehaviour 
{
	public Text ForgeRewardTypeTxt;
	public Text lblName;
	public Text lblTrofiesz;

	public JSONClass playerData;
	public JSONClass mapData;
	
	public Text lblTitanium;
	public Text lblUranium;
	public Text lblWin;
	public Text lblLose;

	public Image imgPlayerIcon;

	/// <summary>
	/// Holds either "&lt;player id&gt;/&lt;map&gt;" from the map JSON or one of three default map
	/// globals.
	/// </summary>
	string _mapName;
	int _level;
	EnemyPlayer enemyPlayer;
	string ranking;
	string rankingMode;
	int _artifactsNum;
	int _piecesNum;
	int _t;
	int _u;
	int _trofiez;
	TrophiesData _trofiez_bet;
	int _enemyId;

    #region GameLoop
    void OnDestroy()
    {
        _trofiez_bet = null;
        enemyPlayer = null;
        ForgeRewardTypeTxt = null;
        lblName = null;
        playerData = null;
        mapData = null;
        lblTitanium = null;
        lblUranium = null;
        lblWin = null;
        lblLose = null;
    }
    #endregion

	public void Init (JSONClass objP, JSONClass objMap,  string aRanking, int myTrophies) 
	{	
		playerData = objP;
		mapData = objMap;
		ranking = aRanking;

		imgPlayerIcon.sprite = SharedImagesManagerEx.Instance.GetPlayerIcon(objP["settings"].AsObject["icon"].AsInt);
		
		if(mapData.ContainsKey("map") && !string.IsNullOrEmpty(mapData["map"].Value)) 
        {
			_mapName = mapData["player"].AsInt + "/" + mapData["map"].Value;
		} 
        else 
        {
			// With no map given, the default map is picked by opponent id modulo 3; for example,
			// player 7 gives 7 % 3 = 1, so PVP_DEFAULT_MAP_1.
			switch(mapData["player"].AsInt % 3) 
            {
				case 0: _mapName = GameDataManager.Instance.GetGlobal(GLOBAL.PVP_DEFAULT_MAP_0).Value; break;
				case 1: _mapName = GameDataManager.Instance.GetGlobal(GLOBAL.PVP_DEFAULT_MAP_1).Value; break;
				case 2: _mapName = GameDataManager.Instance.GetGlobal(GLOBAL.PVP_DEFAULT_MAP_2).Value; break;
			}
        }
		_enemyId = mapData["player"].AsInt;

		// LEVEL
		_level = Mathf.Max (1, int.Parse(objP["buildings"].AsObject["defense"].AsObject["level"].Value));
		
		// RESOURCES
        float tFactor = objP["resources"].AsObject["t"].AsFloat;
        float uFactor = objP["resources"].AsObject["u"].AsFloat;

		int mainBaseLevel = PlayerManager.Instance.player.GetBuildingLevelByBuildingType(BuildingType.MAIN_BASE);

		// _level is the opponent's defense level, clamped to at least 1, and indexes pvpEndData.
		// Each stored resource is multiplied by that row's factor, rounded, and the row's base is
		// added. For example, t 1000 × 0.1 = 100, plus t_base 50 gives _t = 150.
		PVPEndData pvpEndData = GameDataManager.Instance.pvpEndData[_level];

		tFactor *= pvpEndData.t;
		uFactor *= pvpEndData.u;
		
		_t = Mathf.RoundToInt (tFactor) + pvpEndData.t_base;
		_u = Mathf.RoundToInt (uFactor) + pvpEndData.u_base;
		
		// ARTIFACTS & PIECES
		
		_artifactsNum = pvpEndData.artifacts;
        _piecesNum = pvpEndData.pieces;
		
		// "n0" prints with group separators and no decimals.
		lblUranium.text = _u.ToString("n0");
		lblTitanium.text = _t.ToString("n0");
		
		// TROFIEZ
		lblTrofiesz.text = (_trofiez = Mathf.RoundToInt(mapData["trophies"].AsFloat)).ToString ("n0");
		
		// trofiez to win / lose
		_trofiez_bet = GameDataManager.Instance.GetTrophies (myTrophies, _trofiez);
		
		lblWin.text = _trofiez_bet.win.ToString("n0");
		// The lose stake is shown with its sign flipped.
		lblLose.text = (-1 * _trofiez_bet.lose).ToString("n0");

		// ENEMY PLAYER
		enemyPlayer = new EnemyPlayer (objP);
		// The enemy UID comes from the map's player id, not from the player JSON.
		enemyPlayer.UID = mapData["player"].Value;

		// Name
		string n = objP["settings"].AsObject["name"].Value;
		if (string.IsNullOrEmpty(n)) 
		{
			// Opponents with no name are labeled with their player id instead.
			n = "Player " + mapData["player"].Value;
		}

		// The stored name is URL-escaped, so it is decoded for both the label and enemyPlayer.
		lblName.text = WWW.UnEscapeURL(n);
		enemyPlayer.pvpName = WWW.UnEscapeURL(n);

		// Forge
		var ri = PlayerManager.Instance.player.GetPvpForgeRewards(PlayerManager.Instance.player.trophies + _trofiez_bet.win);
		// Forge rewards are looked up for the trophy total the local player would reach by
		// winning. The label is shown only if that lookup returns at least one entry.
		bool hasForgeReward = ri != null && ri.Count > 0;
		ForgeRewardTypeTxt.gameObject.SetActive(hasForgeReward);
		
		if(hasForgeReward) {
			// Only the first entry's key names the reward; the loop breaks after it.
			foreach(var res in ri) {
				ForgeRewardTypeTxt.text = LocalizationManager.Instance.GetText("tid_forge_" + res.Key + "_title");
				break;
			}
		}
	}

	public void ScoutPressed () 
	{
		// Acts only while activeContextTutorial equals COUNT; any other value makes the button do
		// nothing.
		if (TutorialManager.instance.activeContextTutorial != ContextTutorials.COUNT) 
			return;

		int currentTimestamp = Utils.GetTimestamp ();
		DefenseBuilding defenseBuilding = (DefenseBuilding)PlayerManager.Instance.player.GetBuildingByBuildingType (BuildingType.DEFENSE);

		// Points are the time since the defense building's startTs divided by time2point, floored
		// and then capped at maxPoints. For example, 250 elapsed over time2point 100 gives 2.
		int maxPoints = Mathf.FloorToInt((float)(currentTimestamp - defenseBuilding.startTs) / (float)GameDataManager.Instance.scoutsPointData.time2point);
		maxPoints = Mathf.Min (maxPoints, GameDataManager.Instance.scoutsPointData.maxPoints);

		if (maxPoints == 0)
		{
			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_pvp_no_points_title"), LocalizationManager.Instance.GetText("tid_pvp_no_points_desc"), null, true, false);
			return;
		}

		// The point is used, the command is sent and the player is saved before the battle load
		// starts.
		defenseBuilding.ScoutUsed ();

		CommandManager.Instance.SendScoutCommand ();
		PlayerManager.Instance.player.SaveData ();

		GoToBattleOhYeahh (true);
    }
    
	public void AttackPressed () 
	{
		if (TutorialManager.instance.activeContextTutorial != ContextTutorials.COUNT)
			return;

		GoToBattleOhYeahh (false);
		PlayerManager.Instance.player.goals.PVP_Attack ();
		GoalsManager.instance.RefreshGoals ();

    }
    
	/// <summary>
	/// The state goes into static fields, so it outlives this card once the scene changes.
	/// </summary>
	void GoToBattleOhYeahh(bool scout) 
	{
		GlobalVariables.PvP.MAP_NAME = _mapName;
		GlobalVariables.PvP.IS_ALLIANCE_WARS = false;
		GlobalVariables.PvP.LEVEL = _level;
		GlobalVariables.PvP.ENEMY_PLAYER = enemyPlayer;
		GlobalVariables.PvP.ENEMY_PLAYER_NAME = lblName.text;
        GlobalVariables.PvP.ENEMY_USER_ID = _enemyId.ToString();
		GlobalVariables.PvP.RANKING = ranking;
		GlobalVariables.PvP.PVP_MODE = scout ? PvPMode.SCOUT_BATTLE : PvPMode.ATTACK_BATTLE;
		GlobalVariables.PvP.T = _t;
		GlobalVariables.PvP.U = _u;
		GlobalVariables.PvP.TROFIEZ = _trofiez;
		GlobalVariables.PvP.TROFIEZ_BET = _trofiez_bet;
		GlobalVariables.PvP.ARTIFACTS = _artifactsNum;
		GlobalVariables.PvP.PIECES = _piecesNum;

		// The loading panel is shown and kept visible, and goToMap is registered as its callback
		// instead of loading the level directly.
		UILoadingPanelControl.SHOW_ON_LOAD				= true;
		UILoadingPanelControl.DO_NOT_HIDE_ON_LOAD		= true;
		UILoadingPanelControl.instance.callback 		= new UILoadingPanelControl.CallBack(goToMap);
		UILoadingPanelControl.instance.showHide (true);
	}

	public void goToMap()
	{
		SoundManager.instance.CallBeforeLoadLevel ();
		ConnectionManager.Instance.LoadLevelWithIndicator ("BattleEditor");
	}
}
