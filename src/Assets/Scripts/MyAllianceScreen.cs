/*
 * Shows the player's own alliance: name, level, wonders count, 3D flag, total member power and one
 * member slot per player, plus a trailing invite slot. Init reads the shared alliance JSON and
 * calls UpdateScreen, which rebuilds a rank-sorted (playerId, rank) list, clones member slots from
 * a template, and then reapplies edit mode and rank permissions. The playersRanks, slots and
 * inEditMode state is shared, so rank changes go through RefreshPlayersSlots and keep the current
 * edit mode. Buttons switch between the member grid, an alliance-wide message panel and a
 * per-player message panel, open the alliance edit flow, or leave the alliance through a server
 * call.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine.UI;


public class MyAllianceScreen : MonoBehaviour
{
    public Text lblAllianceName;

    public Text lblLevel;

    public Text lblFlags;

    public Text lblRelics;

    public Button btnEditAlliance;

    public Button btnLeaveAlliance;

    public Button btnWriteMessage;

    public Button btnEdit;

    public UILocalization btnEditUILocalization;

    public FlagConstructor3D flag3D;

    public GameObject playersGrid;

    public AllianceSendMessagePanel allianceMessage;

    public GameObject myPanelHeader;

    public AlliancePlayerSendMessagePanel alliancePlayerMessage;

    public GameObject memberSlot;

    public AllianceTooltipHangarDefense tooltipHangarDefense;

    private AlliancePlayer player;

    [HideInInspector]
    public MyAlliancePanel controller;

    private JSONClass allianceInfo;

    private FlagAlliance flagObject;

    /// <summary>
    /// Pairs of (playerId, rank number) sorted so rank 1 comes first; PopulateMembers builds the
    /// slots in this order.
    /// </summary>
    private List<KeyValuePair<string, int>> playersRanks;

    /// <summary>
    /// Cloned member slots followed by the invite slot, rebuilt whenever the member list is
    /// repopulated.
    /// </summary>
    private List<AllianceMemberSlot> slots;

    /// <summary>
    /// Raw JSON id arrays for rank_1 to rank_4, kept from the last MakePlayersList call.
    /// </summary>
    private JSONArray arr1;

    private JSONArray arr2;

    private JSONArray arr3;

    private JSONArray arr4;

    /// <summary>
    /// Toggled by EditPressed and kept across rebuilds, so UpdateScreen and RefreshPlayersSlots
    /// restore the same mode on the new slots.
    /// </summary>
    private bool inEditMode;


    /// <summary>
    /// Drops the scene and data references held by this screen, and passes the list and button
    /// fields to CleanUpUtils.
    /// </summary>
    private void OnDestroy()
    {
        this.lblAllianceName = null;
        this.lblLevel = null;
        this.lblFlags = null;
        this.lblRelics = null;
        this.btnEditUILocalization = null;
        this.flag3D = null;
        this.playersGrid = null;
        this.allianceMessage = null;
        this.myPanelHeader = null;
        this.alliancePlayerMessage = null;
        this.memberSlot = null;
        this.tooltipHangarDefense = null;
        this.player = null;
        this.controller = null;
        this.allianceInfo = null;
        this.flagObject = null;
        this.arr1 = null;
        this.arr2 = null;
        this.arr3 = null;
        this.arr4 = null;
        CleanUpUtils.CleanUpSimple(ref this.playersRanks);
        CleanUpUtils.CleanUp(ref this.btnEditAlliance);
        CleanUpUtils.CleanUp(ref this.btnLeaveAlliance);
        CleanUpUtils.CleanUp(ref this.btnWriteMessage);
        CleanUpUtils.CleanUp(ref this.btnEdit);
        CleanUpUtils.CleanUp(ref this.slots);
    }


    /// <summary>
    /// Slots from an earlier Init are destroyed before the new data is read. The flag stays hidden
    /// until UpdateScreen initialises it again. The view ends with the member grid and header
    /// showing and both message panels hidden.
    /// </summary>
    public void Init(AlliancePlayer aPlayer, MyAlliancePanel aController)
    {
        this.btnEditAlliance.gameObject.SetActive(false);
        this.CleanSlots();
        this.controller = aController;
        this.allianceInfo = MegaManagerAlliance.Instance.controller.allianceInfoShared;
        this.player = aPlayer;
        this.flag3D.gameObject.SetActive(false);
        this.UpdateScreen();
        this.playersGrid.SetActive(true);
        this.allianceMessage.gameObject.SetActive(false);
        this.myPanelHeader.SetActive(true);
        this.alliancePlayerMessage.gameObject.SetActive(false);
    }


    public int GetCurrentAlliance()
    {
        return this.player.allianceId;
    }


    /// <summary>
    /// Counts the entries in playersRanks that hold the given rank; any rank outside 1 to 4 returns
    /// 0.
    /// </summary>
    public int GetPlayersNumberInRank(int rank)
    {
        switch (rank)
        {
            case 1:
                return this.playersRanks.FindAll(p => p.Value == 1).Count;
            case 2:
                return this.playersRanks.FindAll(p => p.Value == 2).Count;
            case 3:
                return this.playersRanks.FindAll(p => p.Value == 3).Count;
            case 4:
                return this.playersRanks.FindAll(p => p.Value == 4).Count;
            default:
                return 0;
        }
    }


    /// <summary>
    /// Destroys the GameObjects of the current slots, including the invite slot; if no slots were
    /// built yet, it does nothing.
    /// </summary>
    public void CleanSlots()
    {
        if (this.slots == null)
        {
            return;
        }
        foreach (AllianceMemberSlot current in this.slots)
        {
            UnityEngine.Object.Destroy(current.gameObject);
        }
    }


    /// <summary>
    /// Orders by rank number in ascending order, so rank 1 sorts before rank 4. List.Sort is not
    /// stable, so players of equal rank can change their relative order.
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
    /// Updates only the local playersRanks list and does not re-read allianceInfo. With remove, the
    /// first entry with the player's id is dropped. Otherwise, only the entry that matches both the
    /// id and oldRank gets aPlayer.rank, and if no entry matches, nothing changes. The list is then
    /// re-sorted and every slot is rebuilt.
    /// </summary>
    public void RefreshPlayersSlots(AlliancePlayer aPlayer, int oldRank, bool remove = false)
    {
        if (remove)
        {
            for (int i = 0; i < this.playersRanks.Count; i++)
            {
                if (this.playersRanks[i].Key == aPlayer.playerId)
                {
                    this.playersRanks.RemoveAt(i);
                    break;
                }
            }
        }
        else
        {
            for (int i = 0; i < this.playersRanks.Count; i++)
            {
                if (this.playersRanks[i].Key == aPlayer.playerId && this.playersRanks[i].Value == oldRank)
                {
                    this.playersRanks[i] = new KeyValuePair<string, int>(aPlayer.playerId, aPlayer.rank);
                    break;
                }
            }
        }
        this.playersRanks.Sort(new Comparison<KeyValuePair<string, int>>(this.CompareRanks));
        // This destroys the invite slot as well, because PopulateMembers creates a new one.
        foreach (AllianceMemberSlot current in this.slots)
        {
            UnityEngine.Object.Destroy(current.gameObject);
        }
        this.PopulateMembers();
        // The new slots start outside edit mode, so the current mode has to be applied to them
        // again.
        if (this.inEditMode)
        {
            this.StartEditMode();
        }
        else
        {
            this.EndEditMode();
        }
        this.UpdatePermissions();
    }


    /// <summary>
    /// Reads the permissions of the viewing player's own rank. With the name or alliance
    /// permission, the edit toggle shows and the edit-alliance button shows only in edit mode.
    /// Without those, the edit-alliance button is hidden, and the edit toggle is hidden unless the
    /// rank has the ranks permission, in which case it keeps its current state. StartEditMode calls
    /// this after showing the edit-alliance button, so a rank without permission hides the button
    /// again.
    /// </summary>
    private void UpdatePermissions()
    {
        AllianceRanksData allianceRanksData = GameDataManager.Instance.allianceData.ranks[this.player.rank];
        if (allianceRanksData.name || allianceRanksData.alliance)
        {
            if (this.inEditMode)
            {
                this.btnEditAlliance.gameObject.SetActive(true);
            }
            else
            {
                this.btnEditAlliance.gameObject.SetActive(false);
            }
            this.btnEdit.gameObject.SetActive(true);
        }
        else
        {
            this.btnEditAlliance.gameObject.SetActive(false);
            if (!allianceRanksData.ranks)
            {
                this.btnEdit.gameObject.SetActive(false);
            }
        }
    }


    /// <summary>
    /// Order matters here. MakePlayersList sets player.rank, which UpdatePermissions needs.
    /// PopulateMembers must build slots before the edit-mode calls and UpdatePower go through them.
    /// </summary>
    public void UpdateScreen()
    {
        this.MakePlayersList();
        this.PopulateMembers();
        if (this.inEditMode)
        {
            this.StartEditMode();
        }
        else
        {
            this.EndEditMode();
        }
        this.UpdatePermissions();
        this.lblAllianceName.text = this.allianceInfo["alliance"].AsObject["name"].Value;
        this.lblLevel.text = this.allianceInfo["alliance"].AsObject["level"].Value;
        this.lblRelics.text = this.allianceInfo["alliance"].AsObject["wonders"].Value;
        // The flag is rebuilt from the alliance's "flag" string and then shown.
        this.flagObject = new FlagAlliance(this.allianceInfo["alliance"].AsObject["flag"].Value);
        this.flag3D.gameObject.SetActive(true);
        this.flag3D.Init(this.flagObject);
        this.UpdatePower();
    }


    /// <summary>
    /// Adds up GetPower over every slot, including the invite slot, and writes the total into
    /// lblFlags.
    /// </summary>
    private void UpdatePower()
    {
        int num = 0;
        foreach (AllianceMemberSlot current in this.slots)
        {
            num += current.GetPower();
        }
        this.lblFlags.text = num.ToString();
    }


    /// <summary>
    /// Builds playersRanks in rank_1 to rank_4 order, then finds the current user's rank. It checks
    /// the arrays in that order and uses the first one that contains ConnectionManager.userID.
    /// </summary>
    private void MakePlayersList()
    {
        this.playersRanks = new List<KeyValuePair<string, int>>();
        this.arr1 = this.allianceInfo["alliance"].AsObject["rank_1"].AsArray;
        this.arr2 = this.allianceInfo["alliance"].AsObject["rank_2"].AsArray;
        this.arr3 = this.allianceInfo["alliance"].AsObject["rank_3"].AsArray;
        this.arr4 = this.allianceInfo["alliance"].AsObject["rank_4"].AsArray;
        foreach (JSONNode jSONNode in this.arr1)
        {
            this.playersRanks.Add(new KeyValuePair<string, int>(jSONNode.Value, 1));
        }
        foreach (JSONNode jSONNode2 in this.arr2)
        {
            this.playersRanks.Add(new KeyValuePair<string, int>(jSONNode2.Value, 2));
        }
        foreach (JSONNode jSONNode3 in this.arr3)
        {
            this.playersRanks.Add(new KeyValuePair<string, int>(jSONNode3.Value, 3));
        }
        foreach (JSONNode jSONNode4 in this.arr4)
        {
            this.playersRanks.Add(new KeyValuePair<string, int>(jSONNode4.Value, 4));
        }
        if (this.allianceInfo["alliance"].AsObject["rank_1"].AsArray.Contains(ConnectionManager.userID))
        {
            this.player.rank = 1;
        }
        else if (this.allianceInfo["alliance"].AsObject["rank_2"].AsArray.Contains(ConnectionManager.userID))
        {
            this.player.rank = 2;
        }
        else if (this.allianceInfo["alliance"].AsObject["rank_3"].AsArray.Contains(ConnectionManager.userID))
        {
            this.player.rank = 3;
        }
        else if (this.allianceInfo["alliance"].AsObject["rank_4"].AsArray.Contains(ConnectionManager.userID))
        {
            this.player.rank = 4;
        }
        else
        {
            this.UserPlayerNoLongerInThisAlliance();
        }
        this.playersRanks.Sort(new Comparison<KeyValuePair<string, int>>(this.CompareRanks));
    }


    private void UserPlayerNoLongerInThisAlliance()
    {
        this.controller.blocker.gameObject.SetActive(true);
        this.controller.blocker.Init("tid_loading");
        MegaManagerAlliance.Instance.Init();
    }


    /// <summary>
    /// Clones the memberSlot template once per playersRanks entry, under the same parent and with
    /// the same local transform. It fills each AlliancePlayer from allianceInfo["players"] keyed by
    /// player id.
    /// </summary>
    private void PopulateMembers()
    {
        this.slots = new List<AllianceMemberSlot>();
        int num = 0;
        foreach (KeyValuePair<string, int> current in this.playersRanks)
        {
            GameObject gameObject = this.memberSlot;
            gameObject = ObjectsInstantiator.LoadObject(memberSlot);
            gameObject.transform.SetParent(this.memberSlot.transform.parent);
            gameObject.transform.localScale = this.memberSlot.transform.localScale;
            gameObject.transform.localRotation = this.memberSlot.transform.localRotation;
            gameObject.transform.localPosition = this.memberSlot.transform.localPosition;
            gameObject.SetActive(true);
            AlliancePlayer player = new AlliancePlayer();
            player.allianceId = this.allianceInfo["players"].AsObject[current.Key].AsObject["alliance"].AsInt;
            player.playerId = current.Key;
            player.mapHash = this.allianceInfo["players"].AsObject[current.Key].AsObject["map"].Value;
            player.dataHash = this.allianceInfo["players"].AsObject[current.Key].AsObject["data"].Value;
            player.icon = this.allianceInfo["players"].AsObject[current.Key].AsObject["icon"].AsInt;
            player.playerName = this.allianceInfo["players"].AsObject[current.Key].AsObject["name"].Value;
            player.power = this.allianceInfo["players"].AsObject[current.Key].AsObject["power"].AsInt;
            player.state = this.allianceInfo["players"].AsObject[current.Key].AsObject["state"].Value;
            player.rank = current.Value;
            // True for the final entry, or when the next entry has a higher rank number. For ranks
            // [1, 2, 2, 3], the indices give true, false, true, true.
            bool lastInRank = num >= this.playersRanks.Count - 1 || (num < this.playersRanks.Count - 1 && this.playersRanks[num + 1].Value > current.Value);
            AllianceMemberSlot component = gameObject.GetComponent<AllianceMemberSlot>();
            component.Init(player, this.player, lastInRank, this, false);
            this.slots.Add(component);
            num++;
        }
        this.CreateInviteSlot();
    }


    /// <summary>
    /// Adds one more template clone, initialised with no player and the final flag set. It goes
    /// after all member slots, so it ends the slots list.
    /// </summary>
    private void CreateInviteSlot()
    {
        GameObject gameObject = this.memberSlot;
        gameObject = ObjectsInstantiator.LoadObject(memberSlot);
        gameObject.transform.SetParent(this.memberSlot.transform.parent);
        gameObject.transform.localScale = this.memberSlot.transform.localScale;
        gameObject.transform.localRotation = this.memberSlot.transform.localRotation;
        gameObject.transform.localPosition = this.memberSlot.transform.localPosition;
        gameObject.SetActive(true);
        AllianceMemberSlot component = gameObject.GetComponent<AllianceMemberSlot>();
        component.Init(null, null, false, this, true);
        this.slots.Add(component);
    }


    /// <summary>
    /// Toggles between the alliance message panel and the member grid. The panel is initialised
    /// only when it is being opened.
    /// </summary>
    public void WriteAllianceMessagePressed()
    {
        if (this.allianceMessage.gameObject.activeSelf)
        {
            this.allianceMessage.gameObject.SetActive(false);
            this.playersGrid.SetActive(true);
        }
        else
        {
            this.allianceMessage.gameObject.SetActive(true);
            this.playersGrid.SetActive(false);
            this.allianceMessage.Init(this);
        }
    }


    /// <summary>
    /// Fills an AllianceCreateData for a PUT from the alliance JSON and hands it to the create/find
    /// screen. applyToJoin is the inverse of "open", parsed with bool.Parse, which throws unless
    /// the text is "true" or "false" in any case. changeName comes from the viewer's rank name
    /// permission.
    /// </summary>
    public void EditAlliancePressed()
    {
        AllianceCreateData allianceCreateData = new AllianceCreateData();
        allianceCreateData.id = this.allianceInfo["alliance"].AsObject["alliance"].Value;
        allianceCreateData.allianceName = this.allianceInfo["alliance"].AsObject["name"].Value;
        allianceCreateData.motto = this.allianceInfo["alliance"].AsObject["motto"].Value;
        allianceCreateData.flag = new FlagAlliance(this.allianceInfo["alliance"].AsObject["flag"].Value);
        allianceCreateData.method = "PUT";
        allianceCreateData.applyToJoin = !bool.Parse(this.allianceInfo["alliance"].AsObject["open"].Value);
        allianceCreateData.changeName = GameDataManager.Instance.allianceData.ranks[this.player.rank].name;
        allianceCreateData.language = this.allianceInfo["alliance"].AsObject["lang"].AsInt;
        MegaManagerAlliance.Instance.controller.GoToCreateFindFromMyAlliance(allianceCreateData);
    }


    public void LeavePressed()
    {
        PopupManager.Instance.ShowYesNoPopup(LocalizationManager.Instance.GetText("tid_sure_to_leave_alliance"), LocalizationManager.Instance.GetText("tid_sure_to_leave_alliance_desc"), new Action<bool>(this.ConfirmedLeaveAlliance), 0f);
    }


    /// <summary>
    /// Only a "yes" answer acts. It shows the loading blocker and sends a PUT to /alliance/leave
    /// with this player's alliance id, and the outcome arrives in LeavedDone or DidntLeaved.
    /// </summary>
    public void ConfirmedLeaveAlliance(bool yes)
    {
        if (yes)
        {
            this.controller.blocker.gameObject.SetActive(true);
            this.controller.blocker.Init("tid_loading");
            ObmelorDictionary<string, string> obmelorDictionary = Utils.CreateCommonDictionary("-1");
            obmelorDictionary.Add("alliance", this.player.allianceId.ToString());
            PVPCommunicationManager.Instance.StartCallService("/alliance/leave", "PUT", obmelorDictionary, new Action<JSONClass>(this.LeavedDone), new Action<string>(this.DidntLeaved));
        }
    }


    /// <summary>
    /// After a successful leave, it clears the local alliance info, restarts chat and goes to the
    /// create/find screen.
    /// </summary>
    public void LeavedDone(JSONClass json)
    {
        Debug.Log(json);
        this.controller.blocker.ShowMsg(json.ToString(), 0f);
        PlayerManager.Instance.player.ClearAllianceInfo();
        ChatManager.Instance.Init();
        MegaManagerAlliance.Instance.controller.GoToCreateFind();
    }


    public void DidntLeaved(string msg)
    {
        Debug.Log(msg);
        this.controller.blocker.ShowMsg(msg, 0f);
    }


    /// <summary>
    /// Hides the grid, the alliance message panel and the header, then opens the message panel for
    /// aPlayer. CancelSendPressed restores the default layout.
    /// </summary>
    public void SendPressed(AlliancePlayer aPlayer)
    {
        this.playersGrid.gameObject.SetActive(false);
        this.allianceMessage.gameObject.SetActive(false);
        this.myPanelHeader.SetActive(false);
        this.alliancePlayerMessage.gameObject.SetActive(true);
        this.alliancePlayerMessage.Init(aPlayer, this, null);
    }


    public void CancelSendPressed()
    {
        this.playersGrid.gameObject.SetActive(true);
        this.allianceMessage.gameObject.SetActive(false);
        this.myPanelHeader.SetActive(true);
        this.alliancePlayerMessage.gameObject.SetActive(false);
    }


    public void EditPressed()
    {
        this.inEditMode = !this.inEditMode;
        if (!this.inEditMode)
        {
            this.EndEditMode();
        }
        else
        {
            this.StartEditMode();
        }
    }


    /// <summary>
    /// Only slots whose canEdit is set enter editing, and the toggle label switches to its finish
    /// text.
    /// </summary>
    private void StartEditMode()
    {
        this.btnEditAlliance.gameObject.SetActive(true);
        foreach (AllianceMemberSlot current in this.slots)
        {
            if (current.canEdit)
            {
                current.EditStart();
            }
        }
        this.btnEditUILocalization.SetNewTid("tid_finish_editing");
        this.UpdatePermissions();
    }


    /// <summary>
    /// Every slot gets EditEnd, including those that never started editing.
    /// </summary>
    private void EndEditMode()
    {
        this.btnEditAlliance.gameObject.SetActive(false);
        foreach (AllianceMemberSlot current in this.slots)
        {
            current.EditEnd();
        }
        this.btnEditUILocalization.SetNewTid("tid_start_editing");
    }
}
