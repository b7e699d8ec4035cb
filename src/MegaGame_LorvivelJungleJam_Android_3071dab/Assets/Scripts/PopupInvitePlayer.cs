/*
 * Invites a player to the alliance by name. SendPressed looks the name up with a "player/name"
 * GET; if that returns another player's id, a p2p "invite" message with localized text is posted
 * to that id. The popup switches between two layouts: an input state with the send button, and a
 * result state with the OK button and either the not-found label or the inActive2 panel. OkPressed
 * returns to the input state with an empty field. Close only runs the optional callback given to
 * Init.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class PopupInvitePlayer : MonoBehaviour
{
    #region References

    public InputField nameField;

    public GameObject btnSendObj;
    public GameObject btnOkObj;
    public GameObject lblNotFoundObj;

    public GameObject inActive1;
    public GameObject inActive2;

    #endregion

    #region Private Vars

    private string playerName;

    /// <summary>
    /// Run by Close. It may be null, in which case Close does nothing.
    /// </summary>
    private System.Action _closeCallback;

    #endregion

    #region Unity Methods

    // Use this for initialization
    public void Init(string aPlayerName = "", System.Action closeCallback = null)
    {
        playerName = aPlayerName;
        _closeCallback = closeCallback;

        btnSendObj.SetActive(true);
        btnOkObj.SetActive(false);
        lblNotFoundObj.SetActive(false);

        inActive1.SetActive(true);
        inActive2.SetActive(false);

        nameField.text = playerName;

    }


    #endregion


    #region Actions

    public void Close()
    {
        if (_closeCallback != null)
            _closeCallback();
    }


    #endregion

    #region Button Methods
    public void OkPressed()
    {
        lblNotFoundObj.SetActive(false);
        inActive1.SetActive(true);
        inActive2.SetActive(false);
        btnOkObj.SetActive(false);
        btnSendObj.SetActive(true);
        nameField.text = string.Empty;
    }

    public void SendPressed()
    {
        InvitePlayer();
    }


    #endregion

    #region Services
    public void InvitePlayer()
    {
        PopupManager.Instance.ShowBlocker("tid_loading");
        ObmelorDictionary<string, string> columns = Utils.CreateCommonDictionary("-1");
        columns.Add("name", nameField.text);
        // The blocker shown above stays up until NameUnique or NameNotUniqe hides it.
        StartCoroutine(ConnectionManager.Instance.CallService(Constants.ServicesSignature, "player/name", "GET", columns, NameUnique, NameNotUniqe, ConnectionManager.SERVICE.GAME));
    }

    public void NameUnique(JSONClass json)
    {
        Debug.Log(json.ToString());
        PopupManager.Instance.HideBlocker();

        // An empty id means no player has that name. The player's own id is handled the same way,
        // so a player cannot invite themselves.
        if (!string.IsNullOrEmpty(json["data"].AsObject["id"].Value) && json["data"].AsObject["id"].Value != ConnectionManager.userID)
        {
            SendInviteMsg(json["data"].AsObject["id"].AsInt);
        }
        else
        {
            lblNotFoundObj.SetActive(true);
            inActive1.SetActive(true);
            inActive2.SetActive(false);
            btnOkObj.SetActive(true);
            btnSendObj.SetActive(false);
        }
    }

    public void NameNotUniqe(string msg)
    {
        Debug.Log(msg);
        PopupManager.Instance.HideBlocker();

        lblNotFoundObj.SetActive(true);
        inActive1.SetActive(true);
        inActive2.SetActive(false);
        btnOkObj.SetActive(true);
        btnSendObj.SetActive(false);
    }

    public void SendInviteMsg(int id)
    {
        ObmelorDictionary<string, string> columns = Utils.CreateCommonDictionary("-1");
        // Message fields: a "p2p" head, the target id in "to", "invite" as the body, and the
        // localized invite text.
        columns.Add("head", "p2p");
        columns.Add("to", id.ToString());
        columns.Add("body", "invite");
        columns.Add("text", LocalizationManager.Instance.GetText("tid_i_invite_u_to_my_alliance"));
        PVPCommunicationManager.Instance.StartCallService("message", "POST", columns, SuccessSendingMsg, CouldntSendMsg);
    }

    public void SuccessSendingMsg(JSONClass json)
    {
        Debug.Log(json.ToString());

        lblNotFoundObj.SetActive(false);
        inActive1.SetActive(false);
        inActive2.SetActive(true);
        btnOkObj.SetActive(true);
        btnSendObj.SetActive(false);

        // A non-empty name means Init was given a specific player, so the popup closes after one
        // invite. Otherwise it stays open in the sent state until OkPressed resets it for another
        // name.
        if (playerName != string.Empty)
            Close();

        PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_invite_sent_title"),
            LocalizationManager.Instance.GetText("tid_invite_sent_desc"), null, true, false);
    }

    public void CouldntSendMsg(string msg)
    {
        Debug.Log(msg);

        // On failure, the popup goes back to the input state with the typed name kept, so the user
        // can send again.
        SoundManager.instance.PlayClick(ButtonClicks.ERROR);

        btnSendObj.SetActive(true);
        btnOkObj.SetActive(false);
        lblNotFoundObj.SetActive(false);
        inActive1.SetActive(true);
        inActive2.SetActive(false);

        PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_invite_not_sent_title"),
            LocalizationManager.Instance.GetText("tid_invite_not_sent_desc"), null, true, false);
    }

    #endregion
}
