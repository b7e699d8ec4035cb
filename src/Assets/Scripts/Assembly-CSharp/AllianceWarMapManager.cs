/*
 * Drives the alliance war map screen. Init stores the war, the alliance list and the player,
 * computes the two stage deadlines and shows the widgets for the current step (2 or 3).
 * UpdateCountries then fills the wonder view and up to six other country views from the alliance
 * list. During step 3, Update polls the server every updateTime seconds for the alliance state and
 * the wonder lock, and the replies replace alliancesData, wonderOwner and the lock fields that
 * UpdateCountries reads. Attacking the wonder puts the lock first; on success it loads the battle
 * scene when another alliance holds the wonder, or the defense editor when the player's own
 * alliance holds it. The player's attack count and reload timestamp live on PlayerManager's player
 * and are saved after each change.
 */
using System;
using UnityEngine;
using SimpleJSON;

public class AllianceWarMapManager : MonoBehaviour {

	[Header("All")]
	public GameObject all;

	[Header("Popups")]
	public PopupWonderOccupied wonderOccupiedPopup;

	[Header("Colors")]
	public Color homeColor;
	public Color ownerColor;
	public Color attackingColor;
	public Color reparingColor;

	[Header("Counters and Timers")]
	public GameObject attacksCounterRootObj;
	public UnityEngine.UI.Text lblAttacks;
	public UnityEngine.UI.Slider sliderTimerStages;
	public UnityEngine.UI.Text lblTimerStages;
	public UnityEngine.UI.Text lblStage01;
	public UnityEngine.UI.Text lblStage02;
	public GameObject nextAttacksTimerRootObj;
	public UnityEngine.UI.Slider sliderTimerNextAttacks;
	public UnityEngine.UI.Text lblTimerNextAttacks;

	[Header("Countires")]
	public AllianceCountry[] countires;
	public WonderCountry wonderCountry;

	private AllianceWarsPanel controller;
	private JSONArray alliancesData;
	private AlliancePlayer player;
	private AllianceWar warData;

	/// <summary>
	/// Absolute Unix-second deadlines for the end of stage one and for the end of the war, set by
	/// SetTimes. Update zeroes each one once it fires, so its handler runs only once.
	/// </summary>
	private int ts01;
	private int ts02;

	/// <summary>
	/// Full length in seconds from Init to each deadline, kept as the denominator for the stage
	/// progress slider.
	/// </summary>
	private int secondsToNextStep01;
	private int secondsToNextStep02;

	/// <summary>
	/// Alliance id currently holding the wonder, taken from the matching entry of alliancesData and
	/// compared against both player.allianceId and allianceWithActionOnWonder.
	/// </summary>
	[HideInInspector]
	public int wonderOwner;

	/// <summary>
	/// Seconds left until the next server poll in step 3; Update counts it down and refills it from
	/// updateTime.
	/// </summary>
	private float countTimeToNextUpdate;

	/// <summary>
	/// Alliance that holds the wonder lock, and the Unix second at which its action window ends. A
	/// wonderActionTS of zero means no active action, and Update resets it to zero once that time
	/// has passed.
	/// </summary>
	private int allianceWithActionOnWonder;
	private int wonderActionTS;

	[HideInInspector]
	public bool PlayerIsWonderOwner {
		get {
			return wonderOwner == player.allianceId;
		}
	}

	void OnDestroy () {
		
		all = null;

		wonderOccupiedPopup = null;

		attacksCounterRootObj = null;
		lblAttacks = null;
		sliderTimerStages = null;
		lblTimerStages = null;
		lblStage01 = null;
		lblStage02 = null;
		nextAttacksTimerRootObj = null;
		sliderTimerNextAttacks = null;
		lblTimerNextAttacks = null;

		countires = null;
		wonderCountry = null;

		controller = null;
		alliancesData = null;
		player = null;
		warData = null;
	}
	
	/// <summary>
	/// Update reads warData and player, so Init has to run first. Step 2 shows the stage one
	/// countdown. Step 3 also fetches the wonder lock with the blocker and shows the occupied popup
	/// for the current holder. Any other step value gets only the pre-stage layout.
	/// </summary>
	public void Init(AllianceWarsPanel aController, AllianceWar aWarData, JSONArray aAlliancesData, AlliancePlayer aPlayer) {

		countTimeToNextUpdate = GameDataManager.Instance.allianceData.updateTime;

		all.SetActive(true);

		warData = aWarData;

		controller = aController;

		alliancesData = aAlliancesData;

		player = aPlayer;

		SetTimes();

		SetAttacksDefends();

		InitPreStage();

		switch(warData.step) {

		case 2:

			InitStage01();

			UpdateCountries();

			break;

		case 3:


			// The lock request is asynchronous; GotLock later fills the lock fields and redraws,
			// so the UpdateCountries call below first draws with whatever lock state is already
			// held.
			GetLock(true, GotLock, NotGetLock);


			InitStage02();

			JSONClass best = GetBestAllianceWithMostyFlagas();

            ShowWonderOccupiedPopup(best);

			wonderOwner = best["alliance"].AsInt;

			UpdateCountries();

			break;

		}

	}


    private void UpdateWonderCountry()
    {

        // Example: with the lock held by alliance 7 and an open window, an owner of 7 gives "edit"
        // and an owner of 4 gives "attack"; a wonderActionTS of 0 gives an empty action. The first
        // argument tells the view whether the war is still in stage one (step 2).
        string action = wonderActionTS > 0 && wonderOwner != allianceWithActionOnWonder ? "attack" : (wonderActionTS > 0 && wonderOwner == allianceWithActionOnWonder ? "edit" : string.Empty);

        wonderCountry.Init(warData.step == 2, this, action);
    }

	public void UpdateCountries() {

        UpdateWonderCountry();

        // Slot 0 is kept for the player's own alliance. The other alliances fill slots 1 to 6 in
        // list order, and the loop stops once six have been placed.
        int index = 1;

		foreach(JSONNode node in alliancesData) {

			if(index > 6) {

				break;

			}


            // Same rule as for the wonder, then narrowed to the alliance holding the lock, so only
            // the locking alliance's view gets a non-empty action.
            string action = wonderActionTS > 0 && wonderOwner != allianceWithActionOnWonder ? "attack" : (wonderActionTS > 0 && wonderOwner == allianceWithActionOnWonder ? "edit" : string.Empty);

            if (node.AsObject["alliance"].AsInt != allianceWithActionOnWonder)
            {

                action = string.Empty;

            }


            if (node.AsObject["alliance"].AsInt == player.allianceId) {

                countires[0].Init(warData.step == 2, node.AsObject, this, true, action);

                continue;

			}

			countires[index].Init(warData.step == 2, node.AsObject, this, false, action);

			index++;

		}


		// Hides every slot left unused after placement, so a shorter list leaves no country from
		// an earlier call visible.
		for(; index < countires.Length; index++) {

			countires[index].gameObject.SetActive(false);

		}

	}





    // ---------------------------------
    // --- GET LOCK
    // ---------------------------------

    private void GetLock(bool withBlocker, System.Action<JSONClass> callback, System.Action<string> errorCollback) {


        // The blocker is shown only for the first fetch from Init. The periodic poll in UpdateMap
        // passes false and uses the Update callbacks, which never touch the blocker.
        if (withBlocker)
        {

            controller.controller.blocker.gameObject.SetActive(true);
            controller.controller.blocker.Init("tid_loading");

        }


        ObmelorDictionary<string, string> parameters = Utils.CreateCommonDictionary("-1");


        PVPCommunicationManager.Instance.StartCallService("/alliance/lock", "GET", parameters, callback, errorCollback);

    }

    private void GotLock(JSONClass json)
    {

        Debug.Log("GET LOCK: " + json.ToString());

        controller.controller.blocker.ShowMsg(json.ToString(), 0f);

        // The action window ends at the lock's server ts plus attackingTime plus warsMarginTime.
        // For example, ts 1000, attackingTime 300 and margin 60 give 1360; after that second,
        // Update clears it and redraws.
        allianceWithActionOnWonder = json["data"].AsObject["alliance"].AsInt;
        wonderActionTS = json["data"].AsObject["ts"].AsInt + GameDataManager.Instance.allianceData.attackingTime + GameDataManager.Instance.allianceData.warsMarginTime;

        UpdateCountries();

    }

    private void NotGetLock(string msg)
    {

        Debug.Log("GET LOCK: " + msg);

        controller.controller.blocker.ShowMsg(msg, 0f);

    }

    /// <summary>
    /// Poll counterpart of GotLock. It sets the same lock fields and redraws, but shows no blocker
    /// message.
    /// </summary>
    private void GotLockUpdate(JSONClass json) {

        Debug.Log("GET LOCK: " + json.ToString());

        allianceWithActionOnWonder = json["data"].AsObject["alliance"].AsInt;
        wonderActionTS = json["data"].AsObject["ts"].AsInt + GameDataManager.Instance.allianceData.attackingTime + GameDataManager.Instance.allianceData.warsMarginTime;

        UpdateCountries();

    }

    /// <summary>
    /// A failed poll is only logged, and the previous lock state stays until the next poll.
    /// </summary>
    private void NotGetLockUpdate(string msg)
    {

        Debug.Log("GET LOCK: " + msg);

    }



    // ---------------------------------
    // --- PUT LOCK
    // ---------------------------------


    public void AttackWonder() {

        PutLock();

    }

    /// <summary>
    /// Requests the wonder lock with the blocker shown. The reply goes to PutLockSuccess and errors
    /// go to PutLockNOTSuccess.
    /// </summary>
    private void PutLock() {


        controller.controller.blocker.gameObject.SetActive(true);
        controller.controller.blocker.Init("tid_loading");


        ObmelorDictionary<string, string> parameters = Utils.CreateCommonDictionary("-1");

        PVPCommunicationManager.Instance.StartCallService("/alliance/lock", "PUT", parameters, PutLockSuccess, PutLockNOTSuccess);

    }

    private void PutLockSuccess(JSONClass json)
    {
        // A reply whose acquired flag is not true is treated exactly like a request error, so no
        // lock field changes and no scene is loaded.
        if (!json["data"].AsObject["acquired"].AsBool)
        {
            PutLockNOTSuccess(json.ToString());
            return;
        }


        Debug.Log("PUT LOCK: " + json.ToString());

        controller.controller.blocker.ShowMsg(json.ToString(), 0f);

        allianceWithActionOnWonder = player.allianceId;

        // The player's alliance attacks when it does not hold the wonder and edits its defense
        // when it does. The window length is attackingTime or editingTime to match, plus
        // warsMarginTime, counted from the server ts.
        bool ATTACKING = player.allianceId != wonderOwner;

        int tmer = !ATTACKING ? GameDataManager.Instance.allianceData.editingTime : GameDataManager.Instance.allianceData.attackingTime;

        wonderActionTS = json["data"].AsObject["ts"].AsInt + tmer + GameDataManager.Instance.allianceData.warsMarginTime;

        UpdateCountries();

        // The lock's start time is kept in a global so that the scene loaded next can read it.
        GlobalVariables.PvP.TS_START_LOCK = json["data"].AsObject["ts"].AsInt;

        if(ATTACKING) {

            GotToBattle();

		}

		else {

			GoToDefense();

		}
    }

    private void PutLockNOTSuccess(string msg)
    {

        Debug.Log("PUT LOCK: " + msg);

        controller.controller.blocker.ShowMsg(msg, 0f);

    }


	private void GotToBattle() {

        // The battle target is the current wonder holder's entry, and its level field becomes the
        // battle level.
        MegaManagerAllianceDefense.allianceInfo = GetBestAllianceWithMostyFlagas();

		GlobalVariables.PvP.MAP_NAME = "getTheWonderMap";
		GlobalVariables.PvP.LEVEL = MegaManagerAllianceDefense.allianceInfo["level"].AsInt;
		GlobalVariables.PvP.ALLIANCE_WAR_BATTLE = true;

		UILoadingPanelControl.SHOW_ON_LOAD = true;

		// The time scale is reset to 1 before the loading panel is shown with goToBattleScene as
		// its callback.
		Time.timeScale = 1;
		SoundManager.instance.CallBeforeLoadLevel();
		UILoadingPanelControl.DO_NOT_HIDE_ON_LOAD = true;
		UILoadingPanelControl.instance.callback = goToBattleScene;
		UILoadingPanelControl.instance.showHide(true);
	}


	/// <summary>
	/// Static loading-panel callback. It sets the alliance screen as the exit target, selects the
	/// player's alliance building as the current building and loads AllianceBattleEditor.
	/// </summary>
	private static void goToBattleScene(){
		
		GlobalVariables.PvP.EXIT_TARGET = PvPExitTarget.ALLIANCE;
		
		MegaManager.Instance.currentPlayerBuilding = PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.ALLIANCE) as PlayerBuilding;

		SceneLoaderHelper.LoadScene("AllianceBattleEditor");

		Handheld.StartActivityIndicator();
	}
	


    /// <summary>
    /// Defense path. It copies the player's rank and the shared alliance info into
    /// MegaManagerAllianceDefense with INITIAL_EDITING off, then loads AllianceDefenseEditor
    /// through the loading panel in the same way as GotToBattle.
    /// </summary>
    private void GoToDefense() {

        GlobalVariables.Defense.GO_TO_ALLIANCES = true;

        MegaManagerAllianceDefense.myRank = player.rank;
        MegaManagerAllianceDefense.INITIAL_EDITING = false;
        MegaManagerAllianceDefense.allianceInfo = MegaManagerAlliance.Instance.controller.allianceInfoShared;

		UILoadingPanelControl.SHOW_ON_LOAD = true;
		
		Time.timeScale = 1;
        SoundManager.instance.CallBeforeLoadLevel();
        UILoadingPanelControl.DO_NOT_HIDE_ON_LOAD = true;
        UILoadingPanelControl.instance.callback = goToEditorScene;
        UILoadingPanelControl.instance.showHide(true);
    }
    private void goToEditorScene()
    {

        GlobalVariables.Defense.GO_TO_ALLIANCES = true;

        MegaManager.Instance.currentPlayerBuilding = PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.ALLIANCE) as PlayerBuilding;
        SceneLoaderHelper.LoadScene("AllianceDefenseEditor");

        Handheld.StartActivityIndicator();
    }








    // ---------------------------------
    // --- GET ALLIANCE
    // ---------------------------------


    private void GetAllianceInfo(int alliance, bool withBlocker, System.Action<JSONClass> callback, System.Action<string> errorCollback) {


        if (withBlocker)
        {

            controller.controller.blocker.gameObject.SetActive(true);
            controller.controller.blocker.Init("tid_loading");

        }


        ObmelorDictionary<string, string> parameters = Utils.CreateCommonDictionary("-1");
        // Requests /alliance/state for the given alliance id. The callbacks decide whether the
        // reply is the stage change (GotAlliance) or a poll (GotAllianceUpdate).
        parameters.Add("alliance", alliance.ToString());

        PVPCommunicationManager.Instance.StartCallService("/alliance/state", "GET", parameters, callback, errorCollback);

    }

    private void GotAlliance(JSONClass json)
    {


        Debug.Log(json);


        controller.controller.blocker.ShowMsg(json.ToString(), 0f);

        JSONClass alliance = json["data"].AsObject;


        // The shared alliance info is refreshed first because GetBestAllianceWithMostyFlagas reads
        // its wonder field.
        MegaManagerAlliance.Instance.controller.allianceInfoShared = alliance;

        // The war_map array becomes the new country list for UpdateCountries and for the wonder
        // holder lookup.
        alliancesData = alliance["alliance"].AsObject["war_map"].AsArray;

        JSONClass worldBest = GetBestAllianceWithMostyFlagas();

        ShowWonderOccupiedPopup(worldBest);

        wonderOwner = worldBest["alliance"].AsInt;

        // Local switch to step 3. From here on, Update polls every updateTime and counts down to
        // ts02 instead of ts01.
        warData.step = 3;

        InitStage02();

        UpdateCountries();

        SetAttacksDefends();


    }

    private void GotAllianceUpdate(JSONClass json)
    {


        Debug.Log(json);


        JSONClass alliance = json["data"].AsObject;

        MegaManagerAlliance.Instance.controller.allianceInfoShared = alliance;

        alliancesData = alliance["alliance"].AsObject["war_map"].AsArray;

        JSONClass worldBest = GetBestAllianceWithMostyFlagas();

        // The occupied popup reappears only when the wonder has changed hands since the last poll.
        if (wonderOwner != worldBest["alliance"].AsInt) {

			ShowWonderOccupiedPopup(worldBest);

        }

        wonderOwner = worldBest["alliance"].AsInt;

        UpdateCountries();

    }




    /// <summary>
    /// Despite its name, it does no counting. It returns the first alliancesData entry whose
    /// alliance id equals the shared info's wonder field, or a fresh empty JSONClass when none
    /// matches.
    /// </summary>
    private JSONClass GetBestAllianceWithMostyFlagas()
    {

        JSONClass res = new JSONClass();


        int best = MegaManagerAlliance.Instance.controller.allianceInfoShared["wonder"].AsInt;

        foreach(JSONNode node in alliancesData) {

            if(node["alliance"].AsInt == best) {

                res = node.AsObject;

                break;

			}

		}

        return res;

    }

    /// <summary>
    /// Both failure handlers log and show the message, then re-initialise the alliance controller
    /// with an empty string. They differ only in which request failed.
    /// </summary>
    private void DidntGetAlliance(string msg)
    {

        Debug.Log(msg);


        controller.controller.blocker.ShowMsg(msg, 0f);

        MegaManagerAlliance.Instance.controller.Init(string.Empty);

    }

    private void DidntGetAllianceUpdate(string msg)
    {

        Debug.Log(msg);


        controller.controller.blocker.ShowMsg(msg, 0f);

        MegaManagerAlliance.Instance.controller.Init(string.Empty);

    }


    /// <summary>
    /// There are three cases from the saved counters. When attacks, defends and reload time are all
    /// zero, ResetAttacks grants a fresh allowance. With a count left but no reload time, only the
    /// counter shows. With a pending reload time, both roots are turned on and Update then draws
    /// the countdown.
    /// </summary>
    private void SetAttacksDefends() {

        if (PlayerManager.Instance.player.allianceWarAttacks == 0 && PlayerManager.Instance.player.allianceWarDefends == 0 && PlayerManager.Instance.player.allianceWarActionsTS == 0)
        {


            ResetAttacks();


        }
        else if (PlayerManager.Instance.player.allianceWarActionsTS == 0)
        {

            attacksCounterRootObj.SetActive(true);
            nextAttacksTimerRootObj.SetActive(false);

            lblAttacks.text = PlayerManager.Instance.player.allianceWarAttacks.ToString();


        }
        else
        {

            attacksCounterRootObj.SetActive(true);
            nextAttacksTimerRootObj.SetActive(true);

        }



    }

    /// <summary>
    /// The allowance is looked up by player rank and alliance building level, with level 0 treated
    /// as 1; for example, rank 2 with no alliance building reads attacksDefends[2][1]. The reload
    /// time is cleared and the player data saved.
    /// </summary>
    private void ResetAttacks() {


        int playerAllianceLevel = PlayerManager.Instance.player.GetBuildingLevelByBuildingType(BuildingType.ALLIANCE);

        if (playerAllianceLevel == 0) {
            playerAllianceLevel = 1;
		}


        PlayerManager.Instance.player.allianceWarAttacks = GameDataManager.Instance.allianceData.attacksDefends[player.rank][playerAllianceLevel].attacks;
        PlayerManager.Instance.player.allianceWarDefends = GameDataManager.Instance.allianceData.attacksDefends[player.rank][playerAllianceLevel].defends;

        PlayerManager.Instance.player.allianceWarActionsTS = 0;
        PlayerManager.Instance.player.SaveData();

        attacksCounterRootObj.SetActive(true);
        nextAttacksTimerRootObj.SetActive(false);

        lblAttacks.text = PlayerManager.Instance.player.allianceWarAttacks.ToString();

    }

    /// <summary>
    /// Both deadlines are counted from the next UTC midnight. Stage one ends step01+step02 days
    /// after the war's current day, and the war ends step01+step02+step03 days after it. For
    /// example, step01 1, step02 2 and day 1 give 2 days, so ts01 becomes next midnight plus 172800
    /// seconds.
    /// </summary>
    private void SetTimes() {

        int days = GameDataManager.Instance.allianceData.warsSteps[warData.war].step02 + GameDataManager.Instance.allianceData.warsSteps[warData.war].step01 - warData.day;


        int seconds = (int)TimeSpan.FromDays(days).TotalSeconds;


        DateTime targetTime = DateTime.UtcNow;

        // Truncates the time to today's UTC midnight; the next line moves it to the following
        // midnight.
        targetTime = new DateTime(targetTime.Year, targetTime.Month, targetTime.Day, 0, 0, 0);

        targetTime = targetTime.AddDays(1);


        // The difference between next UTC midnight as a Unix second and Utils.GetTimestamp(),
        // added to both stage lengths.
        int basePatchTimeSpan = (int)(targetTime - new DateTime(1970, 1, 1)).TotalSeconds - Utils.GetTimestamp();


        secondsToNextStep01 = seconds + basePatchTimeSpan;

        ts01 = Utils.GetTimestamp() + secondsToNextStep01;




        days = GameDataManager.Instance.allianceData.warsSteps[warData.war].step03 + GameDataManager.Instance.allianceData.warsSteps[warData.war].step02 + GameDataManager.Instance.allianceData.warsSteps[warData.war].step01 - warData.day;


        seconds = (int)TimeSpan.FromDays(days).TotalSeconds;



        secondsToNextStep02 = seconds + basePatchTimeSpan;

        ts02 = Utils.GetTimestamp() + secondsToNextStep02;





    }

    /// <summary>
    /// Hides every stage widget and gives both sliders a maximum of 1.12. Update writes 0.12 plus
    /// the elapsed fraction, so the bars run from 0.12 to 1.12 and never appear fully empty.
    /// </summary>
    private void InitPreStage() {

        attacksCounterRootObj.SetActive(false);
        lblStage02.gameObject.SetActive(false);
        lblStage01.gameObject.SetActive(false);
        nextAttacksTimerRootObj.SetActive(false);

        sliderTimerStages.maxValue = 1.12f;
        sliderTimerNextAttacks.maxValue = 1.12f;

    }

    private void InitStage01() {

        attacksCounterRootObj.SetActive(true);
        lblStage02.gameObject.SetActive(false);
        lblStage01.gameObject.SetActive(true);
        nextAttacksTimerRootObj.SetActive(false);

    }

    private void InitStage02() {

        attacksCounterRootObj.SetActive(true);
        lblStage02.gameObject.SetActive(true);
        lblStage01.gameObject.SetActive(false);
        nextAttacksTimerRootObj.SetActive(false);


    }




    // ------------------ STAGE 2 ------------------


    public void AttackPressed(JSONClass allianceInfo)
    {

        MegaManagerAlliance.Instance.controller.attackPopup.gameObject.SetActive(true);
        MegaManagerAlliance.Instance.controller.attackPopup.Init(allianceInfo, this);

    }


    /// <summary>
    /// The poll pair: fresh alliance state and the wonder lock, both fetched without the blocker.
    /// </summary>
    private void UpdateMap() {

        GetAllianceInfo(player.allianceId, false, GotAllianceUpdate, DidntGetAllianceUpdate);
        GetLock(false, GotLockUpdate, NotGetLockUpdate);


    }

    /// <summary>
    /// Runs every frame. In step 3 it counts down to the next poll. It then updates the stage
    /// countdown for step 2 or 3, the player's attack reload timer and the wonder lock expiry.
    /// </summary>
    void Update () {


        switch(warData.step) {

		case 3:

                countTimeToNextUpdate -= Time.deltaTime;

                if(countTimeToNextUpdate <= 0) {

                    countTimeToNextUpdate = GameDataManager.Instance.allianceData.updateTime;

					UpdateMap();

				}

              break;

        }




        int ts = Utils.GetTimestamp();


        switch(warData.step) {

        case 2:

                // Once the stage one deadline passes, the alliance state is fetched a single time,
                // because ts01 is zeroed, and GotAlliance moves the screen to step 3.
                if (ts01 > 0 && ts01 <= ts)
                {

                    GetAllianceInfo(player.allianceId, true, GotAlliance, DidntGetAlliance);

                    ts01 = 0;


                }
                else if (ts01 > 0)
                {

                    // Example: with secondsToNextStep01 at 100000 and 25000 left, the value is
                    // 0.12 + 0.75 = 0.87.
                    sliderTimerStages.value = 0.12f + (1f - ((float)(ts01 - ts) / (float)secondsToNextStep01));

                    lblTimerStages.text = Utils.SecondsToDHMS(ts01 - ts);


                }


               // ------------------ STAGE 3 ------------------

              break;

        case 3:


                // Once the war deadline passes, the whole map is hidden a single time and ts02 is
                // zeroed.
                if (ts02 > 0 && ts02 <= ts)
                {

                    // endwars

                    EndWars();

                    ts02 = 0;

				}
				else if (ts02 > 0)
				{

					sliderTimerStages.value = 0.12f + (1f - ((float)(ts02 - ts) / (float)secondsToNextStep02));

					lblTimerStages.text = Utils.SecondsToDHMS(ts02 - ts);


                }


              break;

        }



        // A reload time in the past restores the allowance through ResetAttacks. A future one
        // swaps the counter for the reload countdown, whose fraction uses attacksReloadTime as the
        // full span.
        if (PlayerManager.Instance.player.allianceWarActionsTS > 0 && PlayerManager.Instance.player.allianceWarActionsTS <= ts)
        {

            ResetAttacks();

        }
        else if (PlayerManager.Instance.player.allianceWarActionsTS > 0)
        {


            nextAttacksTimerRootObj.SetActive(true);
            attacksCounterRootObj.SetActive(false);

            sliderTimerNextAttacks.value = 0.12f + (1f - ((float)(PlayerManager.Instance.player.allianceWarActionsTS - ts) / (float)GameDataManager.Instance.allianceData.attacksReloadTime));

            lblTimerNextAttacks.text = Utils.SecondsToDHMS(PlayerManager.Instance.player.allianceWarActionsTS - ts);

        }






        // When the lock window ends, zeroing wonderActionTS makes UpdateCountries draw the wonder
        // and every country with an empty action.
        if (wonderActionTS > 0 && wonderActionTS <= ts) {

			wonderActionTS = 0;

			UpdateCountries();

		}




	}

	private void EndWars() {



        all.SetActive(false);

    }




    // ---------------- POPUPS ---------------------

    public void HideWonderOccupiedPopup() {

		wonderOccupiedPopup.gameObject.SetActive(false);
		all.SetActive(true);

	}

	public void ShowWonderOccupiedPopup(JSONClass data) {

		// The popup and the map alternate: showing the popup hides all, and
		// HideWonderOccupiedPopup shows it again.
		wonderOccupiedPopup.gameObject.SetActive(true);
		wonderOccupiedPopup.Init(data, this);
		all.SetActive(false);

    }




    /// <summary>
    /// Spends one attack for either an attack or a scout. When the count reaches zero or below, the
    /// reload deadline is set attacksReloadTime seconds ahead; Update counts it down and
    /// ResetAttacks then refills the count.
    /// </summary>
    public void AttackOrScoutExecuted() {

        PlayerManager.Instance.player.allianceWarAttacks--;

        if (PlayerManager.Instance.player.allianceWarAttacks <= 0)
        {

            PlayerManager.Instance.player.allianceWarActionsTS = Utils.GetTimestamp() + GameDataManager.Instance.allianceData.attacksReloadTime;

        }

        PlayerManager.Instance.player.SaveData();

    }



}
