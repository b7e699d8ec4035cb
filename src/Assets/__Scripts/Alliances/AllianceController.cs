/*
 * Init picks the screen. An alliance id of 0 goes straight to create/find. Otherwise it shows the
 * loading blocker and requests /alliance/state. On success the response's data object goes into
 * allianceInfoShared and the my-alliance panel opens with the target given to Init. On failure an
 * alert leads back to the main menu.
 */
using SimpleJSON;
using UnityEngine;

// The alliance scene's screens: create or find an alliance while the player has none, else the player's alliance, once its state is loaded and shared with the panels.
public class AllianceController : MonoBehaviour
{
    public AllianceCreateFindScreen createFindScreen;
    public MyAlliancePanel myAlliancePanel;
    public AllianceWarAttackPopup attackPopup;
    public BlockerMessager blocker;

    [HideInInspector]
    public JSONClass allianceInfoShared;

    /// <summary>
    /// Held from Init until the state request answers.
    /// </summary>
    string _target;

    public void Init(string target)
    {
        _target = target;
        int alliance = PlayerManager.Instance.player.allianceData.allianceId;
        if (alliance == 0)
        {
            GoToCreateFind();
            return;
        }
        blocker.gameObject.SetActive(true);
        blocker.Init("tid_loading");
        ObmelorDictionary<string, string> dict = Utils.CreateCommonDictionary("-1");
        dict.Add("alliance", alliance.ToString());
        PVPCommunicationManager.Instance.StartCallService("/alliance/state", "GET", dict, GotAlliance, DidntGetAlliance);
    }

    void GotAlliance(JSONClass json)
    {
        // The blocker stays active showing the raw response. Only GoToCreateFindFromMyAlliance
        // hides it.
        blocker.ShowMsg(json.ToString());
        // Stored before myAlliancePanel.Init runs.
        allianceInfoShared = json["data"].AsObject;
        createFindScreen.gameObject.SetActive(false);
        myAlliancePanel.gameObject.SetActive(true);
        myAlliancePanel.Init(PlayerManager.Instance.player.allianceData, _target);
    }

    void DidntGetAlliance(string msg)
    {
        blocker.ShowMsg(msg);
        // The alert's OK callback leaves the scene for the main menu.
        PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_error"), msg, GoToMainMenuPressed);
    }

    public void GoToCreateFind()
    {
        // null means there is no create data to prefill.
        GoToCreateFindFromMyAlliance(null);
    }

    public void GoToCreateFindFromMyAlliance(AllianceCreateData acd)
    {
        blocker.gameObject.SetActive(false);
        myAlliancePanel.gameObject.SetActive(false);
        createFindScreen.Init(acd);
    }

    public void GoToMainMenuPressed()
    {
        // The top bar is cleared and sound prepared before the main menu scene loads.
        MegaManager.Instance.topBar.DeactivateBuildingInfo();
        SoundManager.instance.CallBeforeLoadLevel();
        ConnectionManager.Instance.LoadLevelWithIndicator("MainMenuSceneAndroid");
    }
}
