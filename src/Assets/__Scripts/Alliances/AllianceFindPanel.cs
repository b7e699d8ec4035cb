/*
 * Fetches the alliance list with GET /alliances behind a loading blocker. It builds one row per
 * entry by cloning a template bar, and the template itself becomes the header row. Join sends PUT
 * /alliance/join and holds the target's id, name and flag until success copies them into the
 * player. Apply posts a message instead. A failed list load sends the screen to the create view,
 * and a failed join reloads the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class AllianceFindPanel : MonoBehaviour
{

    public AllianceFindGridBar barAlliancePrefab;

    AllianceCreateFindScreen controller;
    /// <summary>
    /// Rows cloned for the current list, kept so that a later Init can destroy them.
    /// </summary>
    List<GameObject> bars;
    void OnDestroy ()
    {
        barAlliancePrefab = null;
        controller = null;
        CleanUpUtils.CleanUp(ref bars);
    }
    public void Init (AllianceCreateFindScreen aC)
    {
        // Destroys rows from an earlier load so that reopening or a failed join does not duplicate
        // them, and hides the template until the list arrives.
        if (bars != null)
        {
            foreach (var b in bars)
            {
                Destroy(b);
            }
        }
        barAlliancePrefab.gameObject.SetActive(false);
        bars = new List<GameObject>();
        controller = aC;
        ObmelorDictionary<string,string> dict = Utils.CreateCommonDictionary("-1");
        controller.blocker.gameObject.SetActive(true);
        controller.blocker.Init("tid_loading");
        PVPCommunicationManager.Instance.StartCallService("/alliances", "GET", dict, GotAllAliances, ErrorGettingAliances);
    }
    /// <summary>
    /// The template bar becomes the header row. Each alliance in data gets a clone placed under the
    /// same parent, with the template's scale, rotation and position.
    /// </summary>
    void PopulateAllianceBars (JSONClass json)
    {
        barAlliancePrefab.gameObject.SetActive(true);
        barAlliancePrefab.Init(null, this, "tid_alliances");
        foreach (JSONNode a in json["data"].AsArray)
        {
            GameObject bar;
            bar = barAlliancePrefab.gameObject;
            bar = ObjectsInstantiator.LoadObject(barAlliancePrefab.gameObject);
            bar.transform.SetParent(barAlliancePrefab.transform.parent);
            bar.transform.localScale = barAlliancePrefab.transform.localScale;
            bar.transform.localRotation = barAlliancePrefab.transform.localRotation;
            bar.transform.localPosition = barAlliancePrefab.transform.localPosition;
            bar.SetActive(true);
            bars.Add(bar);
            bar.GetComponent<AllianceFindGridBar>().Init(a.AsObject, this);
        }
    }
    public void GotAllAliances (JSONClass json)
    {
        Debug.Log(json.ToString());
        PopulateAllianceBars(json);
        controller.blocker.ShowMsg(json.ToString());
        // Starts the alliances context tutorial when the player's list does not hold the lowercase
        // enum name.
        if (!PlayerManager.Instance.player.contextTutorials.Contains(ContextTutorials.ALLIANCES.ToString().ToLower()))
        {
            TutorialManager.instance.StartContextTutorial(ContextTutorials.ALLIANCES);
        }
    }
    public void ErrorGettingAliances (string msg)
    {
        Debug.Log(msg);
        controller.blocker.ShowMsg(msg);
        // With no list loaded, the screen falls back to the create view.
        controller.CreatePressed();
    }
    /// <summary>
    /// Join details kept by JoinPressed, because Joined receives only the server reply; Joined
    /// copies these into the player.
    /// </summary>
    int allianceIdToJoin;
    string allianceNameToJoin;
    string allianceFlagtoJoin;
    public void JoinPressed (JSONClass json)
    {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        controller.blocker.gameObject.SetActive(true);
        controller.blocker.Init("tid_loading");
        allianceIdToJoin = json["alliance"].AsInt;
        allianceNameToJoin = json["name"].Value;
        allianceFlagtoJoin = json["flag"].Value;
        ObmelorDictionary<string,string> dict = Utils.CreateCommonDictionary("-1");
        dict.Add("alliance", json["alliance"].Value);
        PVPCommunicationManager.Instance.StartCallService("/alliance/join", "PUT", dict, Joined, NotJoined);
    }
    public void ApplyPressed (JSONClass json)
    {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        controller.blocker.gameObject.SetActive(true);
        controller.blocker.Init("tid_loading");
        ObmelorDictionary<string,string> dict = Utils.CreateCommonDictionary("-1");
        // Applying sends a message rather than a join request: head p2a, addressed to the alliance
        // id, with body apply.
        dict.Add("head", "p2a");
        dict.Add("to", json["alliance"].Value);
        dict.Add("body", "apply");
        PVPCommunicationManager.Instance.StartCallService("/message", "POST", dict, SuccessSendingMsg, CouldntSendMsg);
    }
    public void SuccessSendingMsg (JSONClass json)
    {
        Debug.Log(json.ToString());
        controller.blocker.ShowMsg(json.ToString());
        PopupManager.Instance.ShowAlertPopup(
            LocalizationManager.Instance.GetText("tid_message_apply_sent_title"),
            LocalizationManager.Instance.GetText("tid_message_apply_sent_desc"),
            null, true, false
        );
    }
    public void CouldntSendMsg (string msg)
    {
        Debug.Log(msg);
        controller.blocker.ShowMsg(msg);
        PopupManager.Instance.ShowAlertPopup(
            LocalizationManager.Instance.GetText("tid_message_apply_not_sent_title"),
            LocalizationManager.Instance.GetText("tid_message_apply_not_sent_desc"),
            null, true, false
        );
    }
    public void Joined (JSONClass json)
    {
        PlayerManager.Instance.player.allianceData.allianceName = allianceNameToJoin;
        PlayerManager.Instance.player.allianceFlag = new FlagAlliance(allianceFlagtoJoin);
        PlayerManager.Instance.player.allianceData.allianceId = allianceIdToJoin;
        controller.blocker.ShowMsg(json.ToString());
        MegaManagerAlliance.Instance.controller.Init(String.Empty);
    }
    public void NotJoined (string msg)
    {
        Debug.Log(msg);
        controller.blocker.ShowMsg(msg);
        // A failed join reloads the whole list from scratch.
        Init(controller);
    }
}
