/*
 * Popup listing the rewards for a war id and alliance level. It looks up the reward entry in
 * GameDataManager and passes them to the reward panel.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;


public class PopupAllianceWarsRewards : BasePopUp
{
    public AllianceWarRewardPanel rewardPanel;


    protected override void OnDestroyInternal()
    {
        this.rewardPanel = null;
    }


    /// <summary>
    /// Shows at most the first piece and the first pilot of the reward entry, each resolved through
    /// its definition table, together with the coin amount c. The last two panel values are passed
    /// as 0.
    /// </summary>
    public void Init(int warId, int allianceLevel, Action onDestroy)
    {
        SetOnDestroy(onDestroy);
        List<JSONClass> list = new List<JSONClass>();
        List<KeyValuePair<string, int>> list2 = new List<KeyValuePair<string, int>>();
        if (GameDataManager.Instance.allianceData.warRewards[warId][allianceLevel].pieces.Count > 0)
        {
            list.Add(GameDataManager.Instance.warPiecesDefinition[GameDataManager.Instance.allianceData.warRewards[warId][allianceLevel].pieces[0].AsInt]);
        }
        if (GameDataManager.Instance.allianceData.warRewards[warId][allianceLevel].pilots.Count > 0)
        {
            list2.Add(GameDataManager.Instance.warPilotsDefinition[GameDataManager.Instance.allianceData.warRewards[warId][allianceLevel].pilots[0].AsInt]);
        }
        int coins = GameDataManager.Instance.allianceData.warRewards[warId][allianceLevel].c;
        this.rewardPanel.Init(list, list2, coins, 0, 0);
    }


    protected override void OnCloseInternal()
    {
    }


    public override bool ClosePressedHandler()
    {
        this.Close();
        return true;
    }
}
