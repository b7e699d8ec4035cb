/*
 * Shows a tooltip beside an alliance member's slot with two actions: fetch that player's info
 * (hangar), or load their defense map into the BattleEditor scene. Init stores the player, the
 * slot and a blackout callback, turns the blackout on and places the tooltip. Update then keeps
 * the tooltip on the slot every frame and closes it when a touch ends. For the defense action,
 * DefensePressed picks the map name and the request starts only when the loading panel calls back.
 * CallWhenSuccess then writes the static PvP globals and loads the scene. Both requests fail
 * through CallWhenFail, which hides the loading panel and the blocker.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using SimpleJSON;
using System;

public class AllianceTooltipHangarDefense : MonoBehaviour
{
    public MyAlliancePanel myAlliance;
    public BlockerMessager blocker;
    public RectTransform myTransform;
    public Button btnHangar;
    public Button btnDefense;
    private AlliancePlayer player;
    private Transform slot;
    /// <summary>
    /// When true, Update skips one tap check, so the touch that opened the tooltip cannot also
    /// close it.
    /// </summary>
    private bool ommitNextTap = false;
    private Action<bool> callBlackOut;
    private string mapName;
    private int level;
    private string ranking = "0";


    #region CLEANUP
    void OnDestroy()
    {
        CleanUpUtils.CleanUp(ref btnDefense);
        CleanUpUtils.CleanUp(ref btnHangar);

        callBlackOut = null;

        myAlliance = null;
        blocker = null;
        myTransform = null;
        player = null;
        slot = null;
    }

    #endregion


    public void Init(AlliancePlayer aPlayer, Transform aSlot, Action<bool> aCallBlackOut)
    {
        // A different callback from an earlier Init is told to switch off first, so the previous
        // caller's blackout does not stay on.
        if (callBlackOut != null && callBlackOut != aCallBlackOut)
        {
            callBlackOut(false);
        }
        callBlackOut = aCallBlackOut;
        player = aPlayer;
        slot = aSlot;
        ommitNextTap = true;
        // Runs after the callback is stored, because WaitToFrameEnd later calls the same callback
        // with false.
        callBlackOut(true);
        UpdatePosition();
    }

    public void HangarPressed()
    {
        blocker.gameObject.SetActive(true);
        blocker.Init("tid_loading");
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        ContinueGettingHanagr();
    }

    public void DefensePressed()
    {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);

        // A player with a stored map hash is loaded by "playerId/mapHash". Otherwise one of three
        // default maps is chosen by the player id modulo 3. For example, id "7" gives 7 % 3 = 1
        // and so PVP_DEFAULT_MAP_1. The id must parse as an integer.
        if (!string.IsNullOrEmpty(player.mapHash))
        {
            mapName = player.playerId + "/" + player.mapHash;
        }
        else
        {
            switch (int.Parse(player.playerId) % 3)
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

        // The ranking is reset to "0" on every defense press, and GoToBattleOhYeahh passes it on
        // as the PvP ranking.
        ranking = "0";

        UILoadingPanelControl.instance.showHide(true);
        // The player-info request is deferred to the loading panel's callback, so it starts only
        // when that panel invokes ContinueGettingMap.
        UILoadingPanelControl.instance.callback = ContinueGettingMap;
    }

    private void ContinueGettingMap()
    {
        PVPCommunicationManager.Instance.GetPlayerInfo(player.playerId, player.state, CallWhenSuccess, CallWhenFail);
    }

    private void ContinueGettingHanagr()
    {
        PVPCommunicationManager.Instance.GetPlayerInfo(player.playerId, player.state, CallWhenSuccessHangar, CallWhenFail);
    }


    public void CallWhenSuccessHangar(JSONClass json)
    {
        var enemyPlayer = new EnemyPlayer(json);
        // The enemy's UID comes from the member's data hash, not from the JSON reply.
        enemyPlayer.UID = player.dataHash;
        myAlliance.gameObject.SetActive(false);
        blocker.gameObject.SetActive(false);
    }


    public void CallWhenSuccess(JSONClass json)
    {
        EnemyPlayer enemyPlayer = new EnemyPlayer(json);
        enemyPlayer.UID = player.dataHash;
        // Reads buildings.defense.level from the reply as a string and parses it, so the reply
        // must contain that path with an integer value.
        level = int.Parse(json["buildings"].AsObject["defense"].AsObject["level"].Value);
        GoToBattleOhYeahh(level, enemyPlayer);
    }

    public void CallWhenFail(string data)
    {
        Debug.Log("Fail: " + data);
        UILoadingPanelControl.instance.showHide(false);
        blocker.gameObject.SetActive(false);
    }

    void GoToBattleOhYeahh(int level, EnemyPlayer enemyPlayer)
    {
        // The battle setup is passed on only through these static globals, which are all written
        // before goToMap loads the scene.
        GlobalVariables.PvP.MAP_NAME = mapName;
        GlobalVariables.PvP.IS_ALLIANCE_WARS = false;
        GlobalVariables.PvP.LEVEL = level;
        GlobalVariables.PvP.ENEMY_PLAYER = enemyPlayer;
        GlobalVariables.PvP.PVP_MODE = PvPMode.CHECK_DEFENSES_ALLIANCE;
        GlobalVariables.PvP.RANKING = ranking;
        UILoadingPanelControl.SHOW_ON_LOAD = true;
        UILoadingPanelControl.DO_NOT_HIDE_ON_LOAD = true;
        goToMap();
    }

    void goToMap()
    {
        SoundManager.instance.CallBeforeLoadLevel();
        ConnectionManager.Instance.LoadLevelWithIndicator("BattleEditor");
    }

    /// <summary>
    /// Deferred to the end of the frame in which the touch ended. It then turns the blackout off
    /// and deactivates the tooltip, which also stops Update.
    /// </summary>
    IEnumerator WaitToFrameEnd()
    {
        yield return new WaitForEndOfFrame();
        callBlackOut(false);
        gameObject.SetActive(false);
    }

    private void UpdatePosition()
    {

        // Returns early once OnDestroy has cleared the transform.
        if (myTransform == null)
        {
            return;
        }
        // Places the tooltip at the slot's screen position, shifted down by 50 and left by 10
        // units scaled by Constants.ScreenWidth / Screen.width. For example, 1280 / 640 gives a
        // left shift of 20.
        myTransform.anchoredPosition3D = Tools.GetScreenPositionFromWorldPosition(slot.position) + Vector3.left * (Constants.ScreenWidth / Screen.width) * 10 + Vector3.down * 50;
    }

    void Update()
    {
        UpdatePosition();
        if (!ommitNextTap)
        {
            // Any single touch that ends closes the tooltip, including a tap on its own buttons.
            // The close happens at the end of that frame.
            if (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                StartCoroutine(WaitToFrameEnd());
            }
        }
        else
        {
            ommitNextTap = false;
        }
    }
}
