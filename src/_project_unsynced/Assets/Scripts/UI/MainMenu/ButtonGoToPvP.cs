/*
 * Drives the PvP button. Init locks the button, with a disabled material on its graphics, until
 * the DEFENSE building has a level above zero. When it is unlocked, Init shows a loading progress
 * bar and requests the pvp ranking from the game service. A successful reply sets the tournament
 * end timestamp, and the start is derived by subtracting the configured tournament duration. From
 * then on Update fills the bar and countdown, and hides both once the end time passes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ButtonGoToPvP : MonoBehaviour
{
    private const string RankingUrlFormat = "/pvp/ranking";

    public Image[] onOffGraphics;
    public Slider progressBar;
    public Text lblProgressDesc;
    public Text lblProgress;
    public Button btnGo;
    public GameObject lockObj;
    public Text lblLock;

    private int _endTs, _startTs;

    void OnDestroy()
    {
        lockObj = null;
        lblLock = null;
        progressBar = null;
        lblProgressDesc = null;
        lblProgress = null;

        CleanUpUtils.CleanUp(ref btnGo);
        CleanUpUtils.CleanUp(ref onOffGraphics);
    }

    public void Init()
    {
        // The building that gates PvP is looked up by BuildingType.DEFENSE.
        PlayerBuilding academyBuilding = PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.DEFENSE);
        btnGo.interactable = academyBuilding.currentLevel > 0;
        lockObj.SetActive(academyBuilding.currentLevel == 0);
        lblLock.text = LocalizationManager.Instance.GetText("tid_pvp_locked");

        if (academyBuilding.currentLevel > 0)
        {
            progressBar.gameObject.SetActive(true);
            lblProgress.text = LocalizationManager.Instance.GetText("tid_loading");
            lblProgressDesc.gameObject.SetActive(true);
            // 0.12 matches the floor used by the timed progress formula in Update.
            progressBar.value = 0.12f;
        }
        else
        {
            progressBar.gameObject.SetActive(false);
            lblProgressDesc.gameObject.SetActive(false);
        }

        foreach (var extImg in onOffGraphics)
        {
            extImg.material = academyBuilding.currentLevel > 0 ? null : SharedImagesManagerEx.Instance.disabledUI;
        }

        if (academyBuilding.currentLevel > 0)
        {
            StartCoroutine(GetRanking("pvp"));
        }
    }

    /// <summary>
    /// No extra form fields are added for this GET request.
    /// </summary>
    private static void OnHTTPInit(IFormWrapper form, OnPvPRankingData data)
    {
    }

    private struct OnPvPRankingData
    {
        public string ranking;
    }

    /// <summary>
    /// The null check relies on Unity's overloaded equality, which treats a destroyed component as
    /// null. Replies that fail or do not report "success" leave the timestamps at zero, so the bar
    /// stays on its loading text.
    /// </summary>
    private void OnHTTPResult(string error, string text, OnPvPRankingData data)
    {
        //If the button is already destroyed when the response came => don't do anything
        if (this == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(error))
        {
            var result = SimpleJSON.JSON.Parse(text).AsObject;
            if (result != null && result["status"].Value == "success")
            {
                _endTs = result["data"].AsObject["end"].AsInt;
                lblProgressDesc.text = LocalizationManager.Instance.GetText("tid_next_turnament_ends");
                // TOURNAMENT_DURATION is read as seconds, because it is subtracted directly from
                // the end timestamp.
                _startTs = _endTs - GameDataManager.Instance.GetGlobal(GLOBAL.TOURNAMENT_DURATION).AsInt;
            }
        }
    }

    /// <summary>
    /// The request is started through HTTPWrapper, which receives this component's StartCoroutine.
    /// The coroutine itself only yields one frame; the reply arrives later in OnHTTPResult.
    /// </summary>
    public IEnumerator GetRanking(string ranking)
    {
        string url = "https://" + ConnectionManager.Instance.GetUrl(ConnectionManager.SERVICE.GAME);
        string endpoint = RankingUrlFormat;
        string query = string.Format("?ranking={0}{1}", ranking, ConnectionManager.Instance.GetCommonParams());
        var httpW = new HTTPWrapper<OnPvPRankingData>(Constants.ServicesSignature, url, endpoint, query, StartCoroutine, OnHTTPInit, OnHTTPResult, EHTTPMethod.Get);
        httpW.Send(new OnPvPRankingData { ranking = ranking });
        yield return null;
    }

    private void Update()
    {
        // _startTs stays zero until a successful reply, so the countdown does not run before that.
        if (_startTs == 0)
        {
            return;
        }

        int curTime = Utils.GetTimestamp();
        // After the end time passes, the bar and description are hidden and _endTs is set to 0, so
        // neither branch runs again.
        if (_endTs > 0 && _endTs <= curTime)
        {
            progressBar.gameObject.SetActive(false);
            lblProgressDesc.gameObject.SetActive(false);
            _endTs = 0;
        }
        else if (_endTs > 0)
        {
            // With start 1000, end 2000 and now 1500, the value is 0.12 + (1 - 500/1000) = 0.62.
            progressBar.value = 0.12f + (1f - ((_endTs - curTime) / (float)(_endTs - _startTs)));
            lblProgress.text = Utils.SecondsToDHMS(_endTs - curTime);
        }
    }
}
