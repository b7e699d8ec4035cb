/*
 * Drives the form for creating a new alliance or editing an existing one: name, motto, language,
 * join policy, and a flag built from a symbol, a background pattern and three colour indices. Init
 * picks the record to edit, snapshots it and resets the sub-panels. The flag and language buttons
 * change that record in place and redraw both flag previews. CreatePressed validates the text,
 * then either POSTs every field to /alliance/state or PUTs only the fields that differ from the
 * snapshot. The success callbacks recheck and deduct the edit cost and save the player, and every
 * reply path treats data.unique false as a taken name.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class AllianceCreatePanel : MonoBehaviour
{
    /// <summary>
    /// The record the form edits. The flag and language buttons change it directly, and it is kept
    /// between Init calls unless the screen supplies a new record.
    /// </summary>
    public AllianceCreateData allianceCreateData;
    /// <summary>
    /// Copy taken at the end of Init. WhenNameIsUniqueForModify compares against it so that a PUT
    /// carries only the changed fields.
    /// </summary>
    AllianceCreateData allianceCreateDataPrevious;

    public PayResourcesButton createButton;
    public GameObject mainPanel;
    public GameObject flagPanel;
    public GameObject flagPanelMain;
    public GameObject flagPanelColor;
    public AllianceLanguageChooser languagePanelController;
    public AllianceFlagColorPicker colorPicker;
    public Image languageImage;
    public Image flagSymbol;
    public Image flagBackgroundSymbol;
    public Image flagColorButton;
    public Image flagSymbolButton;
    public Image flagBackgroundSymbolButton;
    public InputField nameInput;
    public InputField mottoInput;
    public FlagConstructor flagMain;
    public FlagConstructor flagFlag;
    public Toggle applyToJoinYes;
    public Toggle applyToJoinNo;
    public Text createButtonText;
    /// <summary>
    /// Graphics tinted gray when the alliance name cannot be changed and white when it can,
    /// matching the name field's interactable state.
    /// </summary>
    public Graphic[] disabledName;

    /// <summary>
    /// Screen that opened the panel; it supplies currentAcd to Init and the loading blocker used
    /// around every server call.
    /// </summary>
    AllianceCreateFindScreen controller;

    /// <summary>
    /// Drops the panel's references on destroy; the image fields and disabledName are handed to
    /// CleanUpUtils.CleanUp instead of being nulled here.
    /// </summary>
    void OnDestroy ()
    {
        allianceCreateData = null;
        allianceCreateDataPrevious = null;
        createButton = null;
        mainPanel = null;
        flagPanel = null;
        flagPanelMain = null;
        flagPanelColor = null;
        languagePanelController = null;
        colorPicker = null;
        nameInput = null;
        mottoInput = null;
        flagMain = null;
        flagFlag = null;
        applyToJoinYes = null;
        applyToJoinNo = null;
        createButtonText = null;
        controller = null;
        CleanUpUtils.CleanUp(ref disabledName);
        
        CleanUpUtils.CleanUp(ref languageImage);
        CleanUpUtils.CleanUp(ref flagSymbol);
        CleanUpUtils.CleanUp(ref flagBackgroundSymbol);
        CleanUpUtils.CleanUp(ref flagColorButton);
        CleanUpUtils.CleanUp(ref flagSymbolButton);
        CleanUpUtils.CleanUp(ref flagBackgroundSymbolButton);
    }
    /// <summary>
    /// A record waiting in aC.currentAcd always wins and switches the button label to modify, and
    /// it is then cleared so it is used only once. With none waiting, a panel holding no record
    /// starts a blank one with a new flag, while a panel that already holds one keeps it and only
    /// resets the label to create.
    /// </summary>
    public void Init (AllianceCreateFindScreen aC)
    {
        if (allianceCreateData == null)
        {
            if (aC.currentAcd != null)
            {
                createButtonText.GetComponent<UILocalization>().SetNewTid("tid_alliance_modify");
                allianceCreateData = aC.currentAcd;
                FillAllianceInfo(aC.currentAcd);
                aC.currentAcd = null;
            }
            else
            {
                createButtonText.GetComponent<UILocalization>().SetNewTid("tid_alliance_create");
                allianceCreateData = new AllianceCreateData();
                allianceCreateData.flag = new FlagAlliance();
            }
        }
        else
        {
            if (aC.currentAcd != null)
            {
                createButtonText.GetComponent<UILocalization>().SetNewTid("tid_alliance_modify");
                allianceCreateData = aC.currentAcd;
                FillAllianceInfo(aC.currentAcd);
                aC.currentAcd = null;
            }
            else
            {
                createButtonText.GetComponent<UILocalization>().SetNewTid("tid_alliance_create");
            }
        }
        // The snapshot must come after the record is chosen, or the PUT diff would compare against
        // the wrong data.
        allianceCreateDataPrevious = allianceCreateData.Clone();
        flagPanel.SetActive(false);
        languagePanelController.gameObject.SetActive(false);
        mainPanel.SetActive(true);
        flagMain.Init(allianceCreateData.flag);
        controller = aC;
        // Shows editAllianceCost entries 0 and 1, the same pair that is later checked and deducted
        // as gold and black.
        createButton.SetValues(GameDataManager.Instance.allianceData.editAllianceCost[0], GameDataManager.Instance.allianceData.editAllianceCost[1], true);
    }
    /// <summary>
    /// Copies a stored record into the widgets. Languages are numbered from one while the sprite
    /// lookup gets language minus one, so language 3 shows sprite 2.
    /// </summary>
    void FillAllianceInfo(AllianceCreateData acd)
    {
        nameInput.text = acd.allianceName;
        mottoInput.text = acd.motto;
        nameInput.interactable = acd.changeName;
        languageImage.sprite = SharedImagesManagerEx.Instance.GetLanguageSprite(acd.language - 1);
        if (acd.changeName)
        {
            foreach (var g in disabledName)
                g.color = Color.white;
        }
        else
        {
            foreach (var g in disabledName)
                g.color = Color.gray;
        }
        // Both toggles are set explicitly and the active one is selected, so the pair never keeps
        // a mixed state from an earlier opening.
        if (acd.applyToJoin)
        {
            applyToJoinYes.isOn = true;
            applyToJoinNo.isOn = false;
            applyToJoinYes.Select();
        }
        else
        {
            applyToJoinYes.isOn = false;
            applyToJoinNo.isOn = true;
            applyToJoinNo.Select();
        }
    }
    /// <summary>
    /// Swaps the main panel for the flag editor's main subpanel. It then refreshes the preview, the
    /// symbol sprites and the three colour buttons, whose tints index
    /// SharedImagesManagerEx.flagColors by the flag's colour fields.
    /// </summary>
    public void ChangeFlagPressed ()
    {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        flagPanel.SetActive(true);
        mainPanel.SetActive(false);
        flagPanelMain.SetActive(true);
        flagPanelColor.SetActive(false);
        flagFlag.Init(allianceCreateData.flag);
        flagSymbol.sprite = SharedImagesManagerEx.Instance.GetFlagSymbol(allianceCreateData.flag.frontSymbol);
        flagBackgroundSymbol.sprite = SharedImagesManagerEx.Instance.GetFlagBackgroundSymbol(allianceCreateData.flag.backPatern);
        flagColorButton.color = SharedImagesManagerEx.Instance.flagColors[allianceCreateData.flag.color];
        flagSymbolButton.color = SharedImagesManagerEx.Instance.flagColors[allianceCreateData.flag.frontSymbolColor];
        flagBackgroundSymbolButton.color = SharedImagesManagerEx.Instance.flagColors[allianceCreateData.flag.backPaternColor];
    }
    /// <summary>
    /// Randomises the flag in place and redraws both previews, since flagFlag sits in the flag
    /// editor and flagMain on the main panel.
    /// </summary>
    public void RandomPressed ()
    {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        allianceCreateData.flag.Randomize();
        flagFlag.Init(allianceCreateData.flag);
        flagMain.Init(allianceCreateData.flag);
        flagSymbol.sprite = SharedImagesManagerEx.Instance.GetFlagSymbol(allianceCreateData.flag.frontSymbol);
        flagBackgroundSymbol.sprite = SharedImagesManagerEx.Instance.GetFlagBackgroundSymbol(allianceCreateData.flag.backPatern);
        flagColorButton.color = SharedImagesManagerEx.Instance.flagColors[allianceCreateData.flag.color];
        flagSymbolButton.color = SharedImagesManagerEx.Instance.flagColors[allianceCreateData.flag.frontSymbolColor];
        flagBackgroundSymbolButton.color = SharedImagesManagerEx.Instance.flagColors[allianceCreateData.flag.backPaternColor];
    }
    /// <summary>
    /// Opens the colour picker for one flag part. Id 1 edits the background pattern button, id 2
    /// the main flag colour button, and any other id the symbol button. The picker receives the
    /// flag itself, the chosen button image and the id.
    /// </summary>
    public void ChangeColorPressed (int id)
    {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        flagPanelMain.SetActive(false);
        flagPanelColor.SetActive(true);
        Image i = id == 1 ? flagBackgroundSymbolButton : id == 2 ? flagColorButton : flagSymbolButton;
        colorPicker.Init(allianceCreateData.flag, i, id);
    }
    /// <summary>
    /// Steps to the previous symbol and wraps below zero to the last one; with 10 symbols, index 0
    /// becomes 9.
    /// </summary>
    public void FlagSymbolPreviousPressed ()
    {
        SoundManager.instance.PlayClick(ButtonClicks.BACK);
        allianceCreateData.flag.frontSymbol--;
        if (allianceCreateData.flag.frontSymbol < 0)
        {
            allianceCreateData.flag.frontSymbol = SharedImagesManagerEx.Instance.flagSymbols.Length - 1;
        }
        flagSymbol.sprite = SharedImagesManagerEx.Instance.GetFlagSymbol(allianceCreateData.flag.frontSymbol);
        flagFlag.Init(allianceCreateData.flag);
        flagMain.Init(allianceCreateData.flag);
    }
    /// <summary>
    /// Steps to the next symbol and wraps at the end; with 10 symbols, index 9 becomes 10, fails
    /// the bound and resets to 0.
    /// </summary>
    public void FlagSymbolNextPressed ()
    {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        allianceCreateData.flag.frontSymbol++;
        if (allianceCreateData.flag.frontSymbol >= SharedImagesManagerEx.Instance.flagSymbols.Length)
        {
            allianceCreateData.flag.frontSymbol = 0;
        }
        flagSymbol.sprite = SharedImagesManagerEx.Instance.GetFlagSymbol(allianceCreateData.flag.frontSymbol);
        flagFlag.Init(allianceCreateData.flag);
        flagMain.Init(allianceCreateData.flag);
    }
    /// <summary>
    /// Same wrap-around as the symbol buttons, but over flagBackgroundSymbols; index 0 goes to the
    /// last pattern.
    /// </summary>
    public void FlagBackgroundSymbolPreviousPressed ()
    {
        SoundManager.instance.PlayClick(ButtonClicks.BACK);
        allianceCreateData.flag.backPatern--;
        if (allianceCreateData.flag.backPatern < 0)
        {
            allianceCreateData.flag.backPatern = SharedImagesManagerEx.Instance.flagBackgroundSymbols.Length - 1;
        }
        flagBackgroundSymbol.sprite = SharedImagesManagerEx.Instance.GetFlagBackgroundSymbol(allianceCreateData.flag.backPatern);
        flagFlag.Init(allianceCreateData.flag);
        flagMain.Init(allianceCreateData.flag);
    }
    /// <summary>
    /// Forward step over the background patterns, wrapping past the last pattern back to 0.
    /// </summary>
    public void FlagBackgroundSymbolNextPressed ()
    {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        allianceCreateData.flag.backPatern++;
        if (allianceCreateData.flag.backPatern >= SharedImagesManagerEx.Instance.flagBackgroundSymbols.Length)
        {
            allianceCreateData.flag.backPatern = 0;
        }
        flagBackgroundSymbol.sprite = SharedImagesManagerEx.Instance.GetFlagBackgroundSymbol(allianceCreateData.flag.backPatern);
        flagFlag.Init(allianceCreateData.flag);
        flagMain.Init(allianceCreateData.flag);
    }
    /// <summary>
    /// Hides both panels and opens the language chooser with the current language. The chooser gets
    /// this panel so it can call SetLanguagePressed back.
    /// </summary>
    public void ChangeLanguagePressed ()
    {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        flagPanel.SetActive(false);
        mainPanel.SetActive(false);
        languagePanelController.gameObject.SetActive(true);
        languagePanelController.Init(allianceCreateData.language, this);
    }
    /// <summary>
    /// Leaves the flag editor. The flag was already changed in place, so this only redraws the
    /// previews and restores the main panel.
    /// </summary>
    public void SetFlagPressed ()
    {
        SoundManager.instance.PlayClick(ButtonClicks.CONFIRM);
        flagPanel.SetActive(false);
        mainPanel.SetActive(true);
        languagePanelController.gameObject.SetActive(false);
        flagFlag.Init(allianceCreateData.flag);
        flagMain.Init(allianceCreateData.flag);
    }
    /// <summary>
    /// Returns from the colour picker to the flag editor's main subpanel without touching the flag
    /// data.
    /// </summary>
    public void SetFlagColorPressed()
    {
        SoundManager.instance.PlayClick(ButtonClicks.CONFIRM);
        flagPanelMain.SetActive(true);
        flagPanelColor.SetActive(false);
        languagePanelController.gameObject.SetActive(false);
    }
    /// <summary>
    /// Stores the chosen language as given, numbered from one, and shows sprite lang minus one,
    /// matching FillAllianceInfo.
    /// </summary>
    public void SetLanguagePressed (int lang)
    {
        SoundManager.instance.PlayClick(ButtonClicks.CONFIRM);
        flagPanel.SetActive(false);
        mainPanel.SetActive(true);
        languagePanelController.gameObject.SetActive(false);
        allianceCreateData.language = lang;
        languageImage.sprite = SharedImagesManagerEx.Instance.GetLanguageSprite(lang - 1);
    }
    /// <summary>
    /// Handler of the create/modify button and also the retry callback of every no-resources popup
    /// here. The trimmed text is written back to the fields so that the stored values and the
    /// display match.
    /// </summary>
    public void CreatePressed ()
    {
        nameInput.text = nameInput.text.Trim();
        mottoInput.text = mottoInput.text.Trim();
        if (String.IsNullOrEmpty(nameInput.text) || String.IsNullOrEmpty(mottoInput.text))
        {
            PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_all_fields_required"), LocalizationManager.Instance.GetText("tid_all_fields_required_desc"), null, true, false);
            SoundManager.instance.PlayClick(ButtonClicks.ERROR);
            return;
        }
        // A name equal to "null" in any letter case, such as "NULL", is refused with the
        // name-taken popup before any request is sent.
        if (nameInput.text.ToLower() == "null")
        {
            PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_alliance_name_owned"), LocalizationManager.Instance.GetText("tid_alliance_name_owned_desc"), null, true, false);
            SoundManager.instance.PlayClick(ButtonClicks.ERROR);
            return;
        }
        allianceCreateData.allianceName = nameInput.text;
        allianceCreateData.motto = mottoInput.text;
        allianceCreateData.applyToJoin = applyToJoinYes.isOn;
        // A method of PUT marks an existing alliance being modified; any other method takes the
        // create path.
        if (allianceCreateData.method == "PUT")
        {
            SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
            // The blocker is shown here only when the name changed, because
            // WhenNameIsUniqueForModify shows it itself in either case.
            if (allianceCreateData.allianceName != allianceCreateDataPrevious.allianceName)
            {
                controller.blocker.gameObject.SetActive(true);
                controller.blocker.Init("tid_loading");
                // Goes straight on to the modify request with an empty JSON object; uniqueness is
                // judged later from the server's data.unique.
                NameIsUniqueModify(new JSONClass());
            }
            else
            {
                WhenNameIsUniqueForModify();
            }
        }
        else
        {
            controller.blocker.gameObject.SetActive(true);
            controller.blocker.Init("tid_loading");
            SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
            // The create path also skips a separate check and lets NameIsUnique post the request
            // at once.
            NameIsUnique(new JSONClass());
        }
    }
    /// <summary>
    /// Builds and sends the modify request. A failed resource check shows the no-resources popup
    /// with CreatePressed as the retry, hides the blocker and stops. Only the alliance id is always
    /// sent. Name, motto, lang, flag and open are added only when they differ from the Init
    /// snapshot, and the flag is compared through IsSame.
    /// </summary>
    void WhenNameIsUniqueForModify ()
    {
        // contar los recursos
        int gold;
        int black;
        int special;
        if (!PlayerManager.Instance.player.ResourcesAvailable(GameDataManager.Instance.allianceData.editAllianceCost[0], GameDataManager.Instance.allianceData.editAllianceCost[1], 0, out gold, out black, out special))
        {
            PopupManager.Instance.ShowPopupNoResources(gold, black, CreatePressed);
            SoundManager.instance.PlayClick(ButtonClicks.ERROR);
            controller.blocker.gameObject.SetActive(false);
            return;
        }
        controller.blocker.gameObject.SetActive(true);
        controller.blocker.Init("tid_loading");
        Debug.Log(allianceCreateData.allianceName + " | " + allianceCreateDataPrevious.allianceName + " | " + (allianceCreateData.allianceName != allianceCreateDataPrevious.allianceName));
        ObmelorDictionary<string, string> data = Utils.CreateCommonDictionary("-1");
        data.Add("alliance", allianceCreateData.id);
        if (allianceCreateData.allianceName != allianceCreateDataPrevious.allianceName)
        {
            data.Add("name", allianceCreateData.allianceName);
        }
        if (allianceCreateData.motto != allianceCreateDataPrevious.motto)
        {
            data.Add("motto", allianceCreateData.motto);
        }
        if (allianceCreateData.language != allianceCreateDataPrevious.language)
        {
            data.Add("lang", allianceCreateData.language.ToString());
        }
        if (!allianceCreateData.flag.IsSame(allianceCreateDataPrevious.flag))
        {
            data.Add("flag", allianceCreateData.flag.ToString());
        }
        if (allianceCreateData.applyToJoin != allianceCreateDataPrevious.applyToJoin)
        {
            // The open value is the inverse of applyToJoin, lowercased: applyToJoin true sends
            // "false", which AllianceFindGridBar reads back to show Apply instead of Join.
            data.Add("open", (!allianceCreateData.applyToJoin).ToString().ToLower());
        }
        PVPCommunicationManager.Instance.StartCallService("/alliance/state", "PUT", data, SuccessModifyAlliance, CouldntModifyAlliance);
    }
    /// <summary>
    /// Callback-shaped wrapper that only logs its JSON and then continues with the modify request.
    /// </summary>
    public void NameIsUniqueModify (JSONClass json)
    {
        Debug.Log(json.ToString());
        WhenNameIsUniqueForModify();
    }
    /// <summary>
    /// Shows the server text on the blocker, then the name-taken popup.
    /// </summary>
    public void NameIsntUniqueModify (string msg)
    {
        Debug.Log(msg);
        SoundManager.instance.PlayClick(ButtonClicks.ERROR);
        controller.blocker.ShowMsg(msg);
        PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_alliance_name_owned"), LocalizationManager.Instance.GetText("tid_alliance_name_owned_desc"), null, true, false);
    }
    /// <summary>
    /// A successful reply can still report data.unique false, which goes to the name-taken
    /// handling. Otherwise resources are checked again, since they may have changed during the
    /// request. Only then is the edit cost removed under the alliance_mod tag, the top bar
    /// refreshed when no battle manager exists, the player saved and the edit command sent. Both
    /// the shortfall path and the success path reinitialise the alliance controller with an empty
    /// string.
    /// </summary>
    public void SuccessModifyAlliance (JSONClass json)
    {
        if (json["data"].AsObject.ContainsKey("unique") && json["data"].AsObject["unique"].AsBool == false)
        {
            NameIsntUniqueModify(json.ToString());
            return;
        }
        int gold;
        int black;
        int special;
        if (!PlayerManager.Instance.player.ResourcesAvailable(GameDataManager.Instance.allianceData.editAllianceCost[0], GameDataManager.Instance.allianceData.editAllianceCost[1], 0, out gold, out black, out special))
        {
            PopupManager.Instance.ShowPopupNoResources(gold, black, CreatePressed);
            SoundManager.instance.PlayClick(ButtonClicks.ERROR);
            controller.blocker.ShowMsg(json.ToString());
            MegaManagerAlliance.Instance.controller.Init(String.Empty);
            return;
        }
        int editAllianceGold = GameDataManager.Instance.allianceData.editAllianceCost[0];
        int editAllianceBlack = GameDataManager.Instance.allianceData.editAllianceCost[1];
        PlayerManager.Instance.player.RemoveResources(editAllianceGold, editAllianceBlack, 0, "alliance_mod", "alliance");
        if (MegaManagerBattle.instance == null)
        {
            MegaManager.Instance.UpdateTopBarInfo();
        }
        PlayerManager.Instance.player.SaveData();
        Debug.Log(json.ToString());
        controller.blocker.ShowMsg(json.ToString());
        CommandManager.Instance.SendAllianceEditCommand();
        MegaManagerAlliance.Instance.controller.Init(String.Empty);
    }
    /// <summary>
    /// The error text may itself be a JSON body. When it parses to an object with data.unique
    /// false, the failure is reported as a taken name. Empty or other messages end with the error
    /// sound, the raw text on the blocker and a reinitialised alliance screen.
    /// </summary>
    public void CouldntModifyAlliance (string msg)
    {
        Debug.Log(msg);
        if (!String.IsNullOrEmpty(msg))
        {
            var js = JSON.Parse(msg);
            var j = js != null ? js.AsObject : null;
            if (j != null && j.ContainsKey("data"))
            {
                if (j["data"].AsObject.ContainsKey("unique") && j["data"].AsObject["unique"].AsBool == false)
                {
                    NameIsntUniqueModify(j.ToString());
                    return;
                }
            }
        }
        SoundManager.instance.PlayClick(ButtonClicks.ERROR);
        controller.blocker.ShowMsg(msg);
        MegaManagerAlliance.Instance.controller.Init(String.Empty);
    }
    /// <summary>
    /// Create request: after the same resource check against editAllianceCost, every field is sent
    /// by POST, with open again the inverse of applyToJoin. On a shortfall only the popup is shown,
    /// with CreatePressed as the retry, and no request is sent.
    /// </summary>
    public void NameIsUnique (JSONClass json)
    {
        int gold;
        int black;
        int special;
        if (!PlayerManager.Instance.player.ResourcesAvailable(GameDataManager.Instance.allianceData.editAllianceCost[0], GameDataManager.Instance.allianceData.editAllianceCost[1], 0, out gold, out black, out special))
        {
            PopupManager.Instance.ShowPopupNoResources(gold, black, CreatePressed);
            SoundManager.instance.PlayClick(ButtonClicks.ERROR);
            controller.blocker.ShowMsg(json.ToString());
            return;
        }
        Debug.Log(json.ToString());
        ObmelorDictionary<string,string> data = Utils.CreateCommonDictionary("-1");
        data.Add("name", allianceCreateData.allianceName);
        data.Add("motto", allianceCreateData.motto);
        data.Add("lang", allianceCreateData.language.ToString());
        data.Add("flag", allianceCreateData.flag.ToString());
        data.Add("open", (!allianceCreateData.applyToJoin).ToString().ToLower());
        PVPCommunicationManager.Instance.StartCallService("/alliance/state", "POST", data, SuccessCreatingAlliance, CouldntCreateAlliance);
    }
    public void NameIsntUnique (string msg)
    {
        Debug.Log(msg);
        controller.blocker.ShowMsg(msg);
        PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_alliance_name_owned"), LocalizationManager.Instance.GetText("tid_alliance_name_owned_desc"), null, true, false);
    }
    /// <summary>
    /// Mirrors SuccessModifyAlliance but uses the alliance_add tag. It then reads the new alliance
    /// id from data.alliance before the created popup, whose AllianceCreated callback reloads the
    /// alliance manager. The player's alliance info is set last, from the record that now holds
    /// that id.
    /// </summary>
    public void SuccessCreatingAlliance (JSONClass json)
    {
        if (json["data"].AsObject.ContainsKey("unique") && json["data"].AsObject["unique"].AsBool == false)
        {
            NameIsntUnique(json.ToString());
            return;
        }
        int gold;
        int black;
        int special;
        if (!PlayerManager.Instance.player.ResourcesAvailable(GameDataManager.Instance.allianceData.editAllianceCost[0], GameDataManager.Instance.allianceData.editAllianceCost[1], 0, out gold, out black, out special))
        {
            PopupManager.Instance.ShowPopupNoResources(gold, black, CreatePressed);
            SoundManager.instance.PlayClick(ButtonClicks.ERROR);
            controller.blocker.ShowMsg(json.ToString());
            return;
        }
        int editAllianceGold = GameDataManager.Instance.allianceData.editAllianceCost[0];
        int editAllianceBlack = GameDataManager.Instance.allianceData.editAllianceCost[1];
        PlayerManager.Instance.player.RemoveResources(editAllianceGold, editAllianceBlack, 0, "alliance_add", "alliance");
        if (MegaManagerBattle.instance == null)
        {
            MegaManager.Instance.UpdateTopBarInfo();
        }
        PlayerManager.Instance.player.SaveData();
        Debug.Log(json.ToString());
        controller.blocker.ShowMsg(json.ToString());
        allianceCreateData.id = json["data"].AsObject["alliance"].Value;
        PopupManager.Instance.ShowPopupAllianceCreated(allianceCreateData, AllianceCreated);
        CommandManager.Instance.SendAllianceEditCommand();
        MegaManagerAlliance.Instance.controller.Init(String.Empty);
        PlayerManager.Instance.player.SetAllianceInfo(allianceCreateData);
    }
    /// <summary>
    /// Uses the same JSON check as CouldntModifyAlliance. A plain failure only reports the message
    /// and does not reinitialise the alliance screen, so the form keeps its input.
    /// </summary>
    void CouldntCreateAlliance (string msg)
    {
        if (!String.IsNullOrEmpty(msg))
        {
            JSONNode js;
            if ((js = JSON.Parse(msg)) != null)
            {
                var j = js.AsObject;
                if (j.ContainsKey("data"))
                {
                    if (j["data"].AsObject.ContainsKey("unique") && j["data"].AsObject["unique"].AsBool == false)
                    {
                        NameIsntUnique(j.ToString());
                        return;
                    }
                }
            }
        }
        Debug.Log(msg);
        SoundManager.instance.PlayClick(ButtonClicks.ERROR);
        controller.blocker.ShowMsg(msg);
    }
    public void AllianceCreated ()
    {
        MegaManagerAlliance.Instance.Init();
    }
}
