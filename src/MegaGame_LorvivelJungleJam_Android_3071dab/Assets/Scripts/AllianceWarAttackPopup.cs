/*
 * Loads an alliance's state from the server and lists its members in rank order. Init destroys the
 * previous rows, keeps the controller and shows a loading blocker while it requests
 * "/alliance/state" for the alliance id. On success, the response data is stored and also shared
 * with the alliance manager. Member ids are then collected from the rank_1 to rank_4 arrays and
 * sorted by rank, and one row is cloned from the memberSlot template for each member. On failure,
 * the message is shown and the popup hides itself.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class AllianceWarAttackPopup : MonoBehaviour
{
    #region References
    public ScoutsPanel scoutPointsPanel;
    public BlockerMessager blocker;

    public GameObject memberSlot;
    #endregion

    #region Private Vars
    /// <summary>
    /// Each entry pairs a player id with a rank number from 1 to 4. MakePlayersList fills it and
    /// sorts it in ascending rank order.
    /// </summary>
    private List<KeyValuePair<string, int>> playersRanks;
    private List<AllianceWarMemberSlot> slots;

    private JSONArray arr1;
    private JSONArray arr2;
    private JSONArray arr3;
    private JSONArray arr4;

    private JSONClass data;
    private JSONClass allianceInfo;

    #endregion

    #region Unity Methods
    void OnDestroy()
    {
        scoutPointsPanel = null;
        blocker = null;

        memberSlot = null;

        arr1 = null;
        arr2 = null;
        arr3 = null;
        arr4 = null;

        data = null;
        allianceInfo = null;

        controller = null;

        CleanUpUtils.CleanUpSimple<KeyValuePair<string, int>>(ref playersRanks);

        CleanUpUtils.CleanUp<AllianceWarMemberSlot>(ref slots);
    }

    #region AllianceWarMember variables
    [HideInInspector]
    public AllianceWarMapManager controller;
    #endregion
    // Use this for initialization
    public void Init(JSONClass aData, AllianceWarMapManager aController)
    {
        CleanSlots();
        controller = aController;

        // The alliance id comes from the map entry's JSON. Until the response arrives, the popup
        // shows only the blocker.
        GetAllianceInfo(aData["alliance"].AsInt);
    }

    private void GetAllianceInfo(int alliance)
    {
        blocker.gameObject.SetActive(true);
        blocker.Init("tid_loading");

        ObmelorDictionary<string, string> columns = Utils.CreateCommonDictionary("-1");
        columns.Add("alliance", alliance.ToString());

        PVPCommunicationManager.Instance.StartCallService("/alliance/state", "GET", columns, GotAlliance, DidntGetAlliance);
    }

    public void GotAlliance(JSONClass json)
    {
        Debug.Log(json);

        blocker.ShowMsg(json.ToString(), 0);

        allianceInfo = json["data"].AsObject;
        // Shared through the alliance manager's controller so other code can read the same
        // alliance state without asking the server again.
        MegaManagerAlliance.Instance.controller.allianceInfoShared = allianceInfo;

        MakePlayersList();
        PopulateMembers();
    }

    public void DidntGetAlliance(string msg)
    {
        Debug.Log(msg);

        blocker.ShowMsg(msg, 0);

        Close();
    }

    /// <summary>
    /// Destroys the earlier row objects so a reopened popup does not stack old rows under the new
    /// ones.
    /// </summary>
    private void CleanSlots()
    {
        if (slots == null)
            return;

        foreach (AllianceWarMemberSlot item in slots)
        {
            Destroy(item.gameObject);
        }
    }

    /// <summary>
    /// Sorts by rank value in ascending order, so rank 1 members come first. List.Sort is not
    /// stable, so members of equal rank may not keep the order of their source array.
    /// </summary>
    private int CompareRanks(KeyValuePair<string, int> a, KeyValuePair<string, int> b)
    {
        if (a.Value > b.Value)
        {
            return 1;
        }
        else if (a.Value < b.Value)
        {
            return -1;
        }
        else
        {
            return 0;
        }
    }

    private void MakePlayersList()
    {
        playersRanks = new List<KeyValuePair<string, int>>();

        // Every rank array is read from the "alliance" object. Each member id there is also
        // expected as a key under "players", which PopulateMembers uses.
        arr1 = allianceInfo["alliance"].AsObject["rank_1"].AsArray;
        arr2 = allianceInfo["alliance"].AsObject["rank_2"].AsArray;
        arr3 = allianceInfo["alliance"].AsObject["rank_3"].AsArray;
        arr4 = allianceInfo["alliance"].AsObject["rank_4"].AsArray;

        foreach (JSONNode node in arr1)
        {
            playersRanks.Add(new KeyValuePair<string, int>(node.Value, 1));
        }

        foreach (JSONNode node in arr2)
        {
            playersRanks.Add(new KeyValuePair<string, int>(node.Value, 2));
        }

        foreach (JSONNode node in arr3)
        {
            playersRanks.Add(new KeyValuePair<string, int>(node.Value, 3));
        }

        foreach (JSONNode node in arr4)
        {
            playersRanks.Add(new KeyValuePair<string, int>(node.Value, 4));
        }

        playersRanks.Sort(CompareRanks);

    }

    private void PopulateMembers()
    {
        slots = new List<AllianceWarMemberSlot>();

        int i = 0;
        foreach (KeyValuePair<string, int> item in playersRanks)
        {
            // memberSlot is a template. Each row is a copy placed under the same parent with the
            // template's local scale, rotation and position, then activated.
            GameObject go = memberSlot;
            go = ObjectsInstantiator.LoadObject(memberSlot);
            go.transform.SetParent(memberSlot.transform.parent);
            go.transform.localScale = memberSlot.transform.localScale;
            go.transform.localRotation = memberSlot.transform.localRotation;
            go.transform.localPosition = memberSlot.transform.localPosition;
            go.SetActive(true);

            AlliancePlayer newPlayer = new AlliancePlayer();

            // Player details are looked up by id in the "players" object of the same response.
            newPlayer.allianceId = allianceInfo["players"].AsObject[item.Key].AsObject["alliance"].AsInt;
            newPlayer.playerId = item.Key;
            newPlayer.mapHash = allianceInfo["players"].AsObject[item.Key].AsObject["map"].Value;
  
            newPlayer.dataHash = allianceInfo["players"].AsObject[item.Key].AsObject["data"].Value;

            newPlayer.icon = allianceInfo["players"].AsObject[item.Key].AsObject["icon"].AsInt;
            newPlayer.playerName = allianceInfo["players"].AsObject[item.Key].AsObject["name"].Value;
            newPlayer.power = allianceInfo["players"].AsObject[item.Key].AsObject["power"].AsInt;

            newPlayer.rank = item.Value;

            // last marks the final member of each rank group. For ranks [1,2,2,3]: at i=0 the next
            // rank is 2 > 1, so true; at i=1 the next is 2, so false; at i=2 the next is 3, so
            // true; at i=3 the list ends, so true.
            bool last = (i >= (playersRanks.Count) - 1) || ((i < playersRanks.Count - 1) && (playersRanks[i + 1].Value > item.Value));

            AllianceWarMemberSlot newSlot = go.GetComponent<AllianceWarMemberSlot>();
            newSlot.Init(newPlayer, 5, last, this);
            slots.Add(newSlot);
            i++;
        }
    }


    #endregion

    #region Actions
    public void Close()
    {
        gameObject.SetActive(false);
    }


    #endregion

    #region Button Methods


    #endregion
}
