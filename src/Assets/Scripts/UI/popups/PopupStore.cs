/*
 * Runs the in-game store popup. Init logs the funnel step, shows a loading panel and the activity
 * indicator, sets up the top bar and clears the main-menu flag. InternetReachable then waits for
 * StoreManager to be initialised. Initialized fills the StoreElement slots with sorted package
 * data for the current bundle identifier and scrolls the list. ElementPressed starts a purchase
 * and PurchaseProcessed hides the loading panel; PurchaseFailed also closes the popup, which runs
 * the callbacks and restores the saved main-menu flag.
 */
using System;
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class PopupStore : MonoBehaviour
{
	public ScrollRect Scroll;
    public StoreElement[] elements;
    private Action<Boolean> callback;
    private Action callbackOnClose = null;
    [HideInInspector]
    public Boolean result = false;
    private bool _wasInMainMenu = false;

    public GameObject loadingPanel;

    public TopBarController topBar;

    public OfferInStore offer;

    public void Init(Action<Boolean> aCallback, Action callbackOnClose = null)
    {
        AnalyticsManager.Instance.PurchaseFunnel(PURCHASE_FUNNEL.OnMarketPopupOpened);
        loadingPanel.gameObject.SetActive(true);

        // Purchase errors from StoreManager go to PurchaseFailed while this popup is the
        // registered handler.
        StoreManager.Instance.onErrorCallback = PurchaseFailed;

        //Abrir dialogo de loading
        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.DontShow);
        Handheld.StartActivityIndicator();
        this.callback = aCallback;
        this.callbackOnClose = callbackOnClose;

        topBar.ShowSimpleInfo(LocalizationManager.Instance.GetText("tid_popup_store_title"));
        topBar.ShowResources();
        topBar.UpdateTopBar();
        topBar.primeryBackButtonAction = Close;

        // Saved so Close can restore it, since the flag is false while the store is open.
        _wasInMainMenu = MainMenuStaticVariables.inMainMenu;

        MainMenuStaticVariables.inMainMenu = false;

        InternetReachable();

    }

    public void InternetReachable() { 
        // If StoreManager is already initialised the slots are filled at once; otherwise
        // Initialized runs as the InitializePurchasing callback.
        if (StoreManager.Instance.IsInitialized())
            Initialized();
        else
            StoreManager.Instance.InitializePurchasing(Initialized);
    }

    public void Initialized() { 
        // Cerrar dialogo de loading
        loadingPanel.gameObject.SetActive(false);
        Handheld.StopActivityIndicator();

        List<StoreElementData> storeElements = new List<StoreElementData>();
        String currentStore = BundleVersionBindings.BundleIdentifier.ToLower();
        ObmelorDictionary<String, StoreElementData> dict = GameDataManager.Instance.OldStorePackageBuilder(currentStore);
        foreach (var iter in dict.Values)
        {
            storeElements.Add(iter);
        }
        // Slots take the sorted entries by index, so the dictionary must hold at least
        // elements.Length packages.
        storeElements.Sort(StoreElementData.Compare);
        for (int index = 0; index < elements.Length; index++)
        {
            elements[index].Init(storeElements[index].id, this);
        }

        AnalyticsManager.Instance.PurchaseFunnel(PURCHASE_FUNNEL.OnMarketInitialized);

        // Sacamos la oferta
        object[] data = PlayerManager.Instance.player.GetCurrentOffer();
        offer.gameObject.SetActive(false);

        // Tweens the horizontal scroll position from 1 to 0 over one second with a cubic ease.
        LeanTween.value(
            Scroll.gameObject,
            (v) => {
                Scroll.horizontalNormalizedPosition = v;
            }, 
            1f, 
            0f, 
            1f
        ).setEase(LeanTweenType.easeInOutCubic);
    }

    private void Close()
    {
        Debug.Log("PopupStore.Close");
        SoundManager.instance.PlayClick(ButtonClicks.BACK);
        if (callback != null)
            callback(result);
        if (callbackOnClose != null)
            callbackOnClose();

        MainMenuStaticVariables.inMainMenu = _wasInMainMenu;

        Handheld.StopActivityIndicator();

    }

    public void ElementPressed(String id)
    {
        loadingPanel.SetActive(true);

        //Abrir dialogo de loading
        Handheld.StartActivityIndicator();
        StoreManager.Instance.BuyProductID(id, false, PurchaseProcessed);
    }

    private void PurchaseFailed(){
        Debug.Log("PopupStore.PurchaseFailed");
        // Hides the loading panel and refreshes the top bar before closing.
        PurchaseProcessed();
        Close();
    }

    private void PurchaseProcessed()
    {
        Debug.Log("PopupStore.PurchaseProcessed");

        loadingPanel.gameObject.SetActive(false);
		topBar.UpdateTopBar();
    }
}
