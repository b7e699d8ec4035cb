/*
 * Loads the player's PvP battle log and shows it as filterable slots. Init resets the layout and
 * starts GetBattleLog, which requests the game service's pvp/log endpoint and keeps the waiting
 * label up until the response arrives. A successful response goes to FillData, which rebuilds all
 * slots; a network or parsing failure opens a two-choice popup whose answer either restarts Init
 * or stops loading. The attack and defence toggles decide which slots are visible, and
 * ShowBattleReport opens a stored result for a log entry.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using SimpleJSON;

public class BattleLogPanel : MonoBehaviour
{
    public Transform root;
    public Text lblWaiting;
    public Transform loaded;
    public GameObject BattleLogSlotPrefab;

    bool loading;
    Coroutine coroutine;

    public Toggle toggleAttack;
    public Toggle toggleDefense;
    public ScrollRect scrollRect;

    public List<BattleLogSlot> slots;

    public BattleReportPanel reportPanel;

    void OnDestroy()
    {
        root = null;
        lblWaiting = null;
        loaded = null;
        BattleLogSlotPrefab = null;
        coroutine = null;
        toggleAttack = null;
        toggleDefense = null;
        scrollRect = null;
        reportPanel = null;
        CleanUpUtils.CleanUp(ref slots);
    }

    public void Init()
    {
		loaded.gameObject.SetActive (false);
		lblWaiting.gameObject.SetActive (true);
		// Keeps the loaded area 10 units in from the bottom and top edges while leaving its
		// horizontal offsets as they are.
		loaded.GetComponent<RectTransform> ().offsetMin = new Vector2(loaded.GetComponent<RectTransform> ().offsetMin.x, 10);
		loaded.GetComponent<RectTransform> ().offsetMax = new Vector2(loaded.GetComponent<RectTransform> ().offsetMax.x, -10);
        
        coroutine = StartCoroutine(GetBattleLog());
        reportPanel.gameObject.SetActive(false);
    }

    void FillData(JSONClass objResponse)
    {
        // Destroy is applied at the end of the frame, but the slots list is replaced right away,
        // so only the new slots are tracked.
        foreach (Transform child in root)
        {
            Destroy(child.gameObject);
        }

        slots = new List<BattleLogSlot>();

        string battleLogs = PlayerPrefs.GetString("Revenges");
        // Stored ids come from the Revenges preference as a JSON array; an absent or empty value
        // gives an empty array, so every slot gets revenge enabled.
        JSONArray storedLogs = (string.IsNullOrEmpty(battleLogs) ? new JSONArray() : JSON.Parse(battleLogs).AsArray);

        for (int i = 0; i < objResponse["data"].AsObject["log"].AsArray.Count; i++)
        {
            JSONClass log = objResponse["data"].AsObject["log"].AsArray[i].AsObject;
            // The list holds only attacks by others; the slot's attacker flag, computed the same
            // way, is therefore false for each slot built here.
            if (log["attacker"].AsObject["id"].Value == ConnectionManager.userID)
            {
                continue;
            }

            int trophies = objResponse["data"].AsObject["trophies"].AsInt;
            string ranking = objResponse["data"].AsObject["ranking"].Value;

            // The id is attackerId_ts; revenge stays enabled for a slot unless this id is in the
            // stored array.
            string id = log["attacker"].AsObject["id"].Value + "_" + log["ts"].Value;
            GameObject auxGo = ObjectsInstantiator.LoadObject(BattleLogSlotPrefab);

            // Position uses the raw index, so skipped entries leave gaps: if entry 0 is skipped,
            // the first slot is numbered 2.
            auxGo.GetComponent<BattleLogSlot>().Init(i + 1, log, null, trophies, ranking, !storedLogs.Contains(id));
            auxGo.transform.SetParent(root);
            auxGo.transform.localScale = Vector3.one;
            auxGo.transform.localPosition = Vector3.zero;
            auxGo.transform.localRotation = Quaternion.identity;

            BattleLogSlot bls = auxGo.GetComponent<BattleLogSlot>();
            slots.Add(bls);

            bls.gameObject.SetActive((toggleAttack.isOn && bls.attacker) || (toggleDefense.isOn && !bls.attacker));
        }

        // Scrolls back to the top after a rebuild.
        scrollRect.verticalNormalizedPosition = 1;


    }
    public IEnumerator GetBattleLog()
    {
        loading = true;
        lblWaiting.gameObject.SetActive(true);
        loaded.gameObject.SetActive(false);

        string url = "https://" + ConnectionManager.Instance.GetUrl (ConnectionManager.SERVICE.GAME) + "/pvp/log?" + ConnectionManager.Instance.GetCommonParams ();

        WWW www = new WWW(url);

        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            HandleError("battlelog_error_connecting");
        }
        else
        {
            JSONClass json = JSON.Parse(www.text).AsObject;
            // A body that doesn't parse to an object, or lacks status success, is handled as a
            // parsing error.
            if (json != null && json["status"].Value == "success")
            {
                FillData(json);
                loaded.gameObject.SetActive(true);
                lblWaiting.gameObject.SetActive(false);
            }
            else
            {
                HandleError("battlelog_parsing_data");
            }

           
        }

        loading = false;
    }

    public void HandleError(string error)
    {
        string title = LocalizationManager.Instance.GetText("tid_battle_log_error_searching_title");
        string message = LocalizationManager.Instance.GetText("tid_battle_log_error_searching_desc");
        string opt1 = LocalizationManager.Instance.GetText("tid_battle_log_error_searching_c1");
        string opt2 = LocalizationManager.Instance.GetText("tid_battle_log_error_searching_c2");

        PopupManager.Instance.ShowPopupChoice(title, message, opt1, opt2, ErrorHandled);
    }

    public void ErrorHandled(bool res)
    {
        if (res)
        {
            Init();
        }
        else
        {
            ClosePressed();
        }
    }

    public void ClosePressed()
    {
        // The coroutine is stopped only while a request is pending; a finished load is left as is.
        if (loading)
        {
            StopCoroutine(coroutine);
            loading = false;
        }
    }

    public void ToggleChanged()
    {
        foreach (BattleLogSlot bls in slots)
        {
            bls.gameObject.SetActive((toggleAttack.isOn && bls.attacker) || (toggleDefense.isOn && !bls.attacker));
        }
    }

    public void ShowBattleReport(JSONClass data)
    {
        Debug.Log(data);
        // The key is attackerId_userId_s, e.g. attacker 12, user 34 and s 5 give 12_34_5;
        // BattleLogSlot.BattleReportPressed builds the same key.
        string id = string.Format("{0}_{1}_{2}", data["attacker"].AsObject["id"].Value, ConnectionManager.userID, data["data"].AsObject["s"].AsInt);

        if (PlayerManager.Instance.player.battleResults.ContainsKey(id))
        {
            PVPResultData result = PlayerManager.Instance.player.battleResults[id];

            reportPanel.gameObject.SetActive(true);
            reportPanel.Init(result);
        }
        else
        {
            PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_battle_report_no_data_title"), LocalizationManager.Instance.GetText("tid_battle_report_no_data_desc"), null);
        }
    }

    public void ReportClosePressed()
    {
        reportPanel.gameObject.SetActive(false);
    }

}
