/*
 * Shows one alliance's name, level, relics, flag, total power and members, with members sorted by
 * rank. Init destroys old slots, hides the flag and requests the alliance data. GotAlliance stores
 * the reply and shares it with MegaManagerAlliance. UpdateScreen then builds playersRanks, creates
 * one slot per member from the memberSlot template and fills in the labels and flag.
 * RefreshPlayersSlots edits or removes one member, re-sorts and rebuilds every slot. SendPressed
 * and CancelSendPressed swap the member grid and header with the message panel.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using System.Collections.Generic;

public class MyAllianceRankingScreen : MonoBehaviour
{
    public Text lblAllianceName;
    public Text lblLevel;
    public Text lblFlags;
    public Text lblRelics;
    public FlagConstructor3D flag3D;
    public GameObject playersGrid;
    public GameObject myPanelHeader;
    public AlliancePlayerSendMessagePanel alliancePlayerMessage;
    public GameObject memberSlot;
    public AllianceTooltipHangarDefense tooltipHangarDefense;

    [HideInInspector]
    public AllianceRankingsPanel controller;
    public RankingPanel rankingPanel;

    /// <summary>
    /// Holds the "data" object of the last successful reply. UpdateScreen and PopulateMembers read
    /// all member and alliance fields from it.
    /// </summary>
    private JSONClass allianceInfo;
    private FlagAlliance flagObject;
    private List<AllianceRankingMemberSlot> slots;
    private int alliance;
    /// <summary>
    /// Pairs of player id and rank, kept sorted by ascending rank. This list decides the order in
    /// which slots are created.
    /// </summary>
    private List<KeyValuePair<string, int>> playersRanks;
    private JSONArray arr1;
    private JSONArray arr2;
    private JSONArray arr3;
    private JSONArray arr4;

    #region CLEANUP
    void OnDestroy()
    {
        lblAllianceName = null;
        lblLevel = null;
        lblFlags = null;
        lblRelics = null;
        flag3D = null;
        playersGrid = null;
        myPanelHeader = null;
        alliancePlayerMessage = null;
        memberSlot = null;
        tooltipHangarDefense = null;
        controller = null;

        allianceInfo = null;
        flagObject = null;
        arr1 = null;
        arr2 = null;
        arr3 = null;
        arr4 = null;
        CleanUpUtils.CleanUpSimple<KeyValuePair<string, int>>(ref playersRanks);
        CleanUpUtils.CleanUp<AllianceRankingMemberSlot>(ref slots);
    }

    #endregion

    public void Init(int aAlliance, AllianceRankingsPanel aController, RankingPanel rankingPanel = null)
    {
        // Destroys the previous alliance's slot objects before the new request. The list itself is
        // replaced later by PopulateMembers.
        CleanSlots();
        alliance = aAlliance;
        controller = aController;
        this.rankingPanel = rankingPanel;
        flag3D.gameObject.SetActive(false);
        GetAllianceInfo(alliance);
        playersGrid.SetActive(true);
        myPanelHeader.SetActive(true);
        alliancePlayerMessage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Rank values 1 to 4 map to arr1..arr4, and any other rank returns 0.
    /// </summary>
    public int GetPlayersNumberInRank(int rank)
    {
        switch (rank)
        {
            case 1:
                return arr1.Count;
            case 2:
                return arr2.Count;
            case 3:
                return arr3.Count;
            case 4:
                return arr4.Count;
        }
        return 0;
    }

    public void CleanSlots()
    {
        if (slots == null)
        {
            return;
        }
        foreach (AllianceRankingMemberSlot aRankingMemberSlot in slots)
        {
            Destroy(aRankingMemberSlot.gameObject);
        }
    }

    /// <summary>
    /// Orders by ascending rank value. List.Sort is not stable, so members who share a rank may
    /// change order between sorts.
    /// </summary>
    private int CompareRanks(KeyValuePair<string, int> a, KeyValuePair<string, int> b)
    {
        if (a.Value > b.Value)
        {
            return 1;
        }
        if (a.Value < b.Value)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Needs playersRanks and slots from an earlier UpdateScreen. When removing, the first entry
    /// with the player's id is dropped. Otherwise that entry's rank is replaced only if its stored
    /// rank equals oldRank. In both cases the list is re-sorted and every slot is rebuilt.
    /// </summary>
    public void RefreshPlayersSlots(AlliancePlayer aPlayer, int oldRank, bool remove = false)
    {
        if (remove)
        {
            for (int i = 0; i < playersRanks.Count; i++)
            {
                if (playersRanks[i].Key == aPlayer.playerId)
                {
                    playersRanks.RemoveAt(i);
                    break;
                }
                
            }
        }
        else
        {
            for (int i = 0; i < playersRanks.Count; i++)
            {
                if (playersRanks[i].Key == aPlayer.playerId)
                {
                    if (playersRanks[i].Value == oldRank)
                    {
                        playersRanks[i] = new KeyValuePair<string, int>(aPlayer.playerId, aPlayer.rank);
                        break;
                    }
                }
            }
        }
        playersRanks.Sort(CompareRanks);
        foreach (AllianceRankingMemberSlot aRankingMemberSlot in slots)
        {
            Destroy(aRankingMemberSlot.gameObject);
        }
        PopulateMembers();
    }

    public void UpdateScreen()
    {
        MakePlayersList();
        PopulateMembers();
        // Reads name, level and wonders from data.alliance. The relics label shows the "wonders"
        // value.
        lblAllianceName.text = allianceInfo["alliance"].AsObject["name"].Value;
        lblLevel.text = allianceInfo["alliance"].AsObject["level"].Value;
        lblRelics.text = allianceInfo["alliance"].AsObject["wonders"].Value;
        // The flag string must follow the FlagAlliance format, or parsing fails before the flag is
        // shown.
        flagObject = new FlagAlliance(allianceInfo["alliance"].AsObject["flag"].Value);
        flag3D.gameObject.SetActive(true);
        flag3D.Init(flagObject);

        // Runs after PopulateMembers, because power is summed over the new slots.
        UpdatePower();
    }

    private void UpdatePower()
    {
        int power = 0;
        foreach (AllianceRankingMemberSlot aRankingMemberSlot in slots)
        {
            power += aRankingMemberSlot.GetPower();
        }
        // The lblFlags label shows the summed member power.
        lblFlags.text = power.ToString();
    }

    private void MakePlayersList()
    {
        playersRanks = new List<KeyValuePair<string, int>>();
        // "players" is keyed by player id, and each entry's rank is read as an integer.
        foreach (KeyValuePair<string, JSONNode> player in allianceInfo["players"].AsObject)
        {
            playersRanks.Add(new KeyValuePair<string, int>(player.Key, player.Value.AsObject["rank"].AsInt));
        }
        playersRanks.Sort(CompareRanks);
    }

    /// <summary>
    /// Shows the loading blocker and re-runs MegaManagerAlliance's Init.
    /// </summary>
    private void UserPlayerNoLongerInThisAlliance()
    {
        if (controller != null)
        {
            controller.controller.blocker.gameObject.SetActive(true);
        }
        if (controller != null)
        {
            controller.controller.blocker.Init("tid_loading");
        }
        if (MegaManagerAlliance.Instance != null)
        {
            MegaManagerAlliance.Instance.Init();
        }
    }

    private void PopulateMembers()
    {
        slots = new List<AllianceRankingMemberSlot>();

        int i = 0;
        foreach (KeyValuePair<string, int> pair in playersRanks)
        {
            GameObject g = memberSlot;
            // Each clone of the template is placed under the template's parent with the template's
            // local scale, rotation and position, then activated.
            g = ObjectsInstantiator.LoadObject(memberSlot);
            g.transform.SetParent(memberSlot.transform.parent);
            g.transform.localScale = memberSlot.transform.localScale;
            g.transform.localRotation = memberSlot.transform.localRotation;
            g.transform.localPosition = memberSlot.transform.localPosition;
            g.SetActive(true);

            var p = new AlliancePlayer();
            // Every field comes from players[id] in the stored reply, except rank, which comes
            // from the sorted pair.
            p.allianceId = allianceInfo["players"].AsObject[pair.Key].AsObject["alliance"].AsInt;
            p.playerId = pair.Key;
            p.mapHash = allianceInfo["players"].AsObject[pair.Key].AsObject["map"].Value;
            p.dataHash = allianceInfo["players"].AsObject[pair.Key].AsObject["data"].Value;
            p.icon = allianceInfo["players"].AsObject[pair.Key].AsObject["icon"].AsInt;
            p.playerName = allianceInfo["players"].AsObject[pair.Key].AsObject["name"].Value;
            p.power = allianceInfo["players"].AsObject[pair.Key].AsObject["power"].AsInt;
            p.state = allianceInfo["players"].AsObject[pair.Key].AsObject["state"].Value;
            p.rank = pair.Value;
            bool big = false;
            // A slot is big when it is last, or when the next member's rank is higher, which marks
            // the last member of each rank group. For example, ranks [1, 1, 2] give false, true,
            // true.
            if (i >= playersRanks.Count - 1 || (i < playersRanks.Count - 1 && playersRanks[i + 1].Value > pair.Value))
            {
                big = true;
            }
            
            var slot = g.GetComponent<AllianceRankingMemberSlot>();
            slot.Init(p, big, this);
            slots.Add(slot);
            i++;
        }

        // Needs at least one member, since it indexes the last slot.
        slots[slots.Count - 1].MakeBig();

        // The ranking panel's blocker is hidden only once the slots are built.
        if (rankingPanel != null)
        {
            rankingPanel.blocker.gameObject.SetActive(false);
        }
    }

    private void GetAllianceInfo(int alliance)
    {
        if (controller != null)
        {
            controller.controller.blocker.gameObject.SetActive(true);
        }
        if (controller != null)
        {
            controller.controller.blocker.Init("tid_loading");
        }

        var dict = Utils.CreateCommonDictionary("-1");
        dict.Add("alliance", alliance.ToString());
        // The player's own alliance is loaded through "alliance/state", and any other through
        // "alliance/info". Both use the same handlers.
        if (PlayerManager.Instance.player.allianceData.allianceId != alliance)
        {
            PVPCommunicationManager.Instance.StartCallService("alliance/info", "GET", dict, GotAlliance, DidntGetAlliance);
        }
        else
        {
            PVPCommunicationManager.Instance.StartCallService("alliance/state", "GET", dict, GotAlliance, DidntGetAlliance);
        }
    }

    public void GotAlliance(JSONClass json)
    {
        Debug.Log(json);
        if (controller != null)
        {
            // A delay of 0 makes ShowMsg hide the blocker at once, so the JSON text is never
            // displayed.
            controller.controller.blocker.ShowMsg(json.ToString(), 0);
        }
        allianceInfo = json["data"].AsObject;

        if (MegaManagerAlliance.Instance != null)
        {
            // The same data object is shared with MegaManagerAlliance's controller.
            MegaManagerAlliance.Instance.controller.allianceInfoShared = allianceInfo;
        }
        UpdateScreen();
    }

    public void DidntGetAlliance(string msg)
    {
        Debug.Log(msg);
        if (controller != null)
        {
            // With delay 0 the blocker is only hidden, and the error text is not shown.
            controller.controller.blocker.ShowMsg(msg, 0);
        }
    }

    public void SendPressed(AlliancePlayer aPlayer)
    {
        playersGrid.gameObject.SetActive(false);
        myPanelHeader.SetActive(false);
        alliancePlayerMessage.gameObject.SetActive(true);
        alliancePlayerMessage.Init(aPlayer, null, this);
    }
    public void CancelSendPressed()
    {
        playersGrid.gameObject.SetActive(true);
        myPanelHeader.SetActive(true);
        alliancePlayerMessage.gameObject.SetActive(false);
    }
    /// <summary>
    /// Goes back through the rankings controller when one was given. Otherwise it uses
    /// rankingPanel, so one of the two must be set.
    /// </summary>
    public void BackPressed()
    {
        if (controller != null)
        {
            controller.BackPressed();
        }
        else
        {
            rankingPanel.BackFromAlliance();
        }
        
    }

}
