/*
 * Popup for setting the player's alliance profile name and icon. CreatePressed checks the trimmed
 * name and shows a loading blocker, then CreateAlliancePlayer picks the icon and sends the
 * settings to the game service. SuccessCreating stores the name and icon locally, saves the data
 * and sets the ProfileCreated preference. The outcome goes to the Action<bool> callback: true on
 * success, false on close or failure.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;


public class PopupCreateProfile : BaseClosablePopup
{
    public BlockerMessager blocker;

    public Toggle[] pictureToggles;

    public InputField nameField;

    private Action<bool> callback;

    /// <summary>
    /// Index of the chosen icon toggle, set in CreateAlliancePlayer and sent with the request.
    /// </summary>
    private int i;


    /// <summary>
    /// Toggle j gets player icon j, then the toggle at the stored icon index is switched on. That
    /// stored index must be below pictureToggles.Length.
    /// </summary>
    public void Init(Action<bool> aCallback)
    {
        this.blocker.gameObject.SetActive(false);
        this.callback = aCallback;
        this.nameField.text = PlayerManager.Instance.GetPlayerName();
        int num = 0;
        Toggle[] array = this.pictureToggles;
        for (int j = 0; j < array.Length; j++)
        {
            Toggle toggle = array[j];
            toggle.transform.Find("Background").GetComponent<Image>().sprite = SharedImagesManagerEx.Instance.GetPlayerIcon(num);
            num++;
        }
        this.pictureToggles[PlayerManager.Instance.player.allianceData.icon].isOn = true;
    }


    public override bool ClosePressedHandler()
    {
        this.Close();
        return true;
    }


    public void Close()
    {
        if (this.callback != null)
        {
            this.callback(false);
        }
    }


    /// <summary>
    /// The field is trimmed in place, so the later requests and comparisons use the trimmed name.
    /// Empty names are rejected, and "null" in any case, such as "NULL", is rejected as an owned
    /// name.
    /// </summary>
    public void CreatePressed()
    {
        this.nameField.text = this.nameField.text.Trim();
        if (string.IsNullOrEmpty(this.nameField.text))
        {
            PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_no_name"), LocalizationManager.Instance.GetText("tid_no_name_desc"), null, true, false);
            SoundManager.instance.PlayClick(ButtonClicks.ERROR);
            return;
        }
        if (this.nameField.text.ToLower() == "null")
        {
            PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_player_name_owned"), LocalizationManager.Instance.GetText("tid_player_name_owned_desc"), null, true, false);
            SoundManager.instance.PlayClick(ButtonClicks.ERROR);
            return;
        }
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        this.blocker.gameObject.SetActive(true);
        this.blocker.Init("tid_loading");
        this.CreateAlliancePlayer();
    }


    /// <summary>
    /// i becomes the index of the first toggle that is on. If none is on, it ends at
    /// pictureToggles.Length.
    /// </summary>
    public void CreateAlliancePlayer()
    {
        this.i = 0;
        foreach (Toggle current in this.pictureToggles)
        {
            if (current.isOn)
            {
                break;
            }
            this.i++;
        }
        // Once ProfileCreated is stored and the name is unchanged, no name request is needed.
        // Instead a local reply is built with the current user's id and passed to NameUnique,
        // which then sends only the icon.
        if (PlayerPrefs.HasKey("ProfileCreated"))
        {
            if (this.nameField.text == PlayerManager.Instance.GetPlayerName())
            {
                JSONClass jSONClass = new JSONClass();
                jSONClass["data"].AsObject["unique"] = new JSONData(false);
                jSONClass["data"].AsObject["id"] = new JSONData(ConnectionManager.userID);
                this.NameUnique(jSONClass);
            }
            else
            {
                string method = "POST";
                ObmelorDictionary<string, string> obmelorDictionary = Utils.CreateCommonDictionary("-1");
                obmelorDictionary.Add("name", this.nameField.text);
                obmelorDictionary.Add("icon", this.i.ToString());
                base.StartCoroutine(ConnectionManager.Instance.CallService(Constants.ServicesSignature, "player/settings", method, obmelorDictionary, new Action<JSONClass>(this.SuccessCreating), new Action<string>(this.CouldntCreate),
                    ConnectionManager.SERVICE.GAME));
            }
        }
        else
        {
            string method2 = "POST";
            ObmelorDictionary<string, string> obmelorDictionary2 = Utils.CreateCommonDictionary("-1");
            obmelorDictionary2.Add("name", this.nameField.text);
            obmelorDictionary2.Add("icon", this.i.ToString());
            base.StartCoroutine(ConnectionManager.Instance.CallService(Constants.ServicesSignature, "player/settings", method2, obmelorDictionary2, new Action<JSONClass>(this.SuccessCreating), new Action<string>(this.CouldntCreate), ConnectionManager.SERVICE.GAME));
        }
    }


    /// <summary>
    /// A reply counts as taken only when it is not unique and its id belongs to another user. When
    /// the id is the current user's, the name is left out and only the icon is sent with PUT.
    /// </summary>
    public void NameUnique(JSONClass json)
    {
        if (!json["data"].AsObject["unique"].AsBool && json["data"].AsObject["id"].Value != ConnectionManager.userID)
        {
            this.NameNotUniqe(json.ToString());
            PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_player_name_owned"), LocalizationManager.Instance.GetText("tid_player_name_owned_desc"), null, true, false);
            return;
        }
        Debug.Log(json.ToString());
        ObmelorDictionary<string, string> obmelorDictionary = Utils.CreateCommonDictionary("-1");
        if (json["data"].AsObject["id"].Value != ConnectionManager.userID)
        {
            obmelorDictionary.Add("name", this.nameField.text);
        }
        obmelorDictionary.Add("icon", this.i.ToString());
        base.StartCoroutine(ConnectionManager.Instance.CallService(Constants.ServicesSignature, "player/settings", "PUT", obmelorDictionary, new Action<JSONClass>(this.SuccessCreating), new Action<string>(this.CouldntCreate),
            ConnectionManager.SERVICE.GAME));
    }


    public void NameNotUniqe(string msg)
    {
        Debug.Log(msg);
        this.blocker.ShowMsg(msg, 0f);
        if (this.callback != null)
        {
            this.callback(false);
        }
    }


    /// <summary>
    /// Repeats the uniqueness check from NameUnique on the server reply, then stores the name and
    /// icon. It also refreshes the top bar, restarts chat and sets ProfileCreated, which lets later
    /// edits use the unchanged-name path.
    /// </summary>
    public void SuccessCreating(JSONClass json)
    {
        if (!json["data"].AsObject["unique"].AsBool && json["data"].AsObject["id"].Value != ConnectionManager.userID)
        {
            this.NameNotUniqe(json.ToString());
            PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_player_name_owned"), LocalizationManager.Instance.GetText("tid_player_name_owned_desc"), null, true, false);
            return;
        }
        Debug.Log(json.ToString());
        this.blocker.ShowMsg(json.ToString(), 0f);
        PlayerManager.Instance.player.allianceData.playerName = this.nameField.text;
        PlayerManager.Instance.player.allianceData.icon = this.i;
        PlayerManager.Instance.player.SaveData();
        MegaManager.Instance.UpdateTopBarInfo();
        ChatManager.Instance.Init();
        PlayerPrefs.SetString("ProfileCreated", "1");
        PlayerPrefs.Save();
        if (this.callback != null)
        {
            this.callback(true);
        }
    }


    public void CouldntCreate(string msg)
    {
        Debug.Log(msg);
        this.blocker.ShowMsg(msg, 0f);
        if (this.callback != null)
        {
            this.callback(false);
        }
    }
}
