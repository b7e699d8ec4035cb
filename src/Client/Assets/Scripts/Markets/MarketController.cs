/*
 * Builds and runs the market screen. Init hides the buy popup, sets the top bar title and calls
 * UpdateShop to fill tableRoot with one UIMarketElement per offer, sorted by order. It then
 * scrolls the list from its right end to its left over one second and forces an immediate timer
 * refresh. After that, Update refreshes the countdown label and progress bar every 30 seconds,
 * using the weekly window that UpdateShop stores. Offers call ShowBuyPopup; ClosePressed closes
 * the popup if it is open and the market otherwise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class MarketController : MonoBehaviour
{

    MarketShopType currentShop;
    public Transform tableRoot;
    public GameObject marketElementPrefab;

    MarketShop current;

    public Text lblTimer;
    public MarketBuyPopup marketBuyPopup;

    public ScrollRect scrollRect;
    public Slider progressBarTime;
    public Button btnConvert;

    private const double kSecondsInDay = 86400;
    private const double kSecondsInWeek = 604800;
    private const double kFourDaysSeconds = 345600; // 4 day
    private const float TimerUpdateDelay = 30f;

    private float _lastTimerUpdate;

    /// <summary>
    /// Window bounds in seconds since the start of the week, set by UpdateShop.
    /// </summary>
    private double _startTs;
    private double _endTs;

    // markets will use next vars when they will be swopable
    public int[] nElements;

    void OnDestroy()
    {
        tableRoot = null;
        marketElementPrefab = null;
        current = null;
        lblTimer = null;
        marketBuyPopup = null;
        scrollRect = null;
        progressBarTime = null;
        btnConvert = null;
    }

    public void Init()
    {
        marketBuyPopup.gameObject.SetActive(false);
        btnConvert.gameObject.SetActive(false);
		

		MegaManager.Instance.topBar.ShowSimpleInfo (LocalizationManager.Instance.GetText ("tid_building_market"));
		UpdateShop();


        LeanTween.value(scrollRect.gameObject, (float v) =>
        {
            scrollRect.horizontalNormalizedPosition = v;
        }, 1f, 0f, 1f).setEase(LeanTweenType.easeInOutCubic);

        
        // Backdates the last update by the full delay so that the first Update refreshes the timer
        // at once.
        _lastTimerUpdate = Time.time - TimerUpdateDelay;
    }

    int CompareMarketElementOrder(MarketElementData a, MarketElementData b)
    {
        return a.order.CompareTo(b.order);
    }

    void UpdateShop()
    {
        // Destroy is deferred to the end of the frame, so the old rows are still under tableRoot
        // while the new ones are added.
        foreach (Transform child in tableRoot)
        {
            Destroy(child.gameObject);
        }

        nElements = new int[1];

        // The loop runs exactly once, for shop type 0.
        for (int i = 0; i <= (int)0; i++)
        {
            currentShop = (MarketShopType)i;
            current = GameDataManager.Instance.marketData[currentShop];

            //sort
            List<MarketElementData> listMarketElementData = new List<MarketElementData>();
            foreach (MarketElementData elementData in current.data.Values)
            {
                listMarketElementData.Add(elementData);
            }
            listMarketElementData.Sort(CompareMarketElementOrder);

            nElements[i] = listMarketElementData.Count;
            // Offers are locked when the player's main base level is below the shop's mainBase
            // requirement.
            bool hasMainBaseLevel = current.mainBase <= PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.MAIN_BASE).currentLevel;

            foreach (MarketElementData element in listMarketElementData)
            {
                GameObject go = ObjectsInstantiator.LoadObject(marketElementPrefab);
                go.transform.SetParent(tableRoot);
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;
                go.transform.localRotation = Quaternion.identity;
                //UIMarketElement.Init makes the go active if it is not mainbase-blocked
                go.GetComponent<UIMarketElement>().Init(element, hasMainBaseLevel, this, current.mainBase);
            }
        }

        _startTs = GetTimeForWeekDay(1);
        // _endTs is day (time + 1) in seconds; for example, a time of 4 gives 5 * 86400 = 432000.
        _endTs = GetTimeForWeekDay((int)current.time + 1);
    }


    public void ClosePressed()
    {
        if (marketBuyPopup.gameObject.activeSelf)
        {
            marketBuyPopup.ClosePressed();
        }
        else
        {
            MainMenuController.Instance.CloseMarket();
        }
    }

    private void Update()
    {
        var now = Time.time;
        if (now - _lastTimerUpdate >= TimerUpdateDelay)
        {
            _lastTimerUpdate = now;
            var cur = GetTimeSinceWeekStarted();
            // curMins holds the seconds left until _endTs; for example, 432000 - 216000 = 216000.
            var curMins = (int)(_endTs - cur);
            lblTimer.text = Utils.SecondsToTimer(curMins);
            // The bar value is 0.12 plus the elapsed fraction of _endTs. With 216000 of 432000
            // seconds left, it is 0.12 + 0.5 = 0.62.
            progressBarTime.value = 0.12f + (1f - curMins / (float)_endTs);
        }
    }

    public void ShowBuyPopup(MarketElementData element)
    {
        marketBuyPopup.gameObject.SetActive(true);
        marketBuyPopup.Init(element, this);
    }

    public void GetBlackCoinsPressded()
    {
        // Closes the popup if it is open, otherwise the market, and then opens the goals popup.
        ClosePressed();
        GoalsManager.instance.popupAllGoals.gameObject.SetActive(true);
        GoalsManager.instance.popupAllGoals.Init();
    }

    private double GetTimeForWeekDay(int day)
    {
        return day * kSecondsInDay;
    }

    /// <summary>
    /// Returns the seconds since the start of Sunday for the timestamp counted from the Unix epoch.
    /// DayOfWeek counts Sunday as 0, so Tuesday 06:00 gives 2 * 86400 + 21600 = 194400.
    /// </summary>
    private double GetTimeSinceWeekStarted()
    {
        double ts = Utils.GetTimestampDouble();
        var userDate = new DateTime(1970, 1, 1).AddSeconds(ts);
        int dayOfWeek = (int)userDate.DayOfWeek;
        return userDate.TimeOfDay.TotalSeconds + dayOfWeek * kSecondsInDay;
    }
}
