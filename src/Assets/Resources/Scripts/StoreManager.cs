/*
 * Buys in-app products through Unity IAP and sends each completed store transaction to the game
 * backend for validation before granting it. InitializePurchasing registers every entry of
 * GameDataManager.storeIds as a product and waits for OnInitialized to store the controller in
 * static fields. BuyProductID records the offer flag, offer UI and success callback in instance
 * fields. ProcessPurchase then passes the product to OnMarketPurchase, which copies those fields
 * into an OnMarketPurchaseData so the server reply is routed to BackendValidated. BackendValidated
 * grants the purchase or reports the rejection, then confirms the pending transaction with the
 * store.
 */
using UnityEngine;
using NativeToolbox;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using SimpleJSON;
using System;

public class StoreManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Static, so they stay set after this component is destroyed and are seen by a later
    /// StoreManager. Only OnInitialized assigns them, and IsInitialized needs both to be non-null.
    /// </summary>
    public static IStoreController m_StoreController;
    public static IExtensionProvider m_StoreExtensionProvider;

    [HideInInspector]
    public bool result;
    /// <summary>
    /// Run by BackendValidated only when validation returns no error. BuyProductID overwrites it on
    /// every call, so only the latest purchase's callback is kept.
    /// </summary>
    public Action onBackendValidatedCallback;
    /// <summary>
    /// Called on every failure path in this class: initialization failure, unavailable product,
    /// exception, store failure, missing or unparseable receipt, and backend rejection. It runs
    /// before the error popup and is null-checked each time.
    /// </summary>
    public Action onErrorCallback;

    /// <summary>
    /// Set by InitializePurchasing and run either at once, when the store is already initialized,
    /// or later from OnInitialized. It is not run when initialization fails.
    /// </summary>
    private Action _initializedCallback;
    /// <summary>
    /// These two fields are captured by BuyProductID and read in OnMarketPurchase. A second
    /// BuyProductID call made before the first purchase reaches ProcessPurchase replaces them.
    /// </summary>
    private bool _isOffer;
    private IOfferUI _offerUI;

    private static StoreManager _instance;
    public static StoreManager Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// The last component to wake becomes the shared instance. A duplicate logs an error but still
    /// replaces the earlier one.
    /// </summary>
    private void Awake()
    {
        DebugUtils.Log("StoreManager::Awake", Color.green);

        if(_instance != null)
        {
            Debug.LogError("StoreManager::Awake - initialized twice");
        }

        _instance = this;
    }

    /// <summary>
    /// Only the instance reference is cleared. The static store controller and extensions stay set,
    /// so IsInitialized remains true for a later StoreManager.
    /// </summary>
    private void OnDestroy()
    {
        DebugUtils.Log("StoreManager::OnDestroy", Color.cyan);

        _instance = null;
    }

    public bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// When the store is already initialized, the callback runs synchronously and no products are
    /// registered again.
    /// </summary>
    public void InitializePurchasing( Action aCallback)
    {
        _initializedCallback = aCallback;

        if(IsInitialized())
        {
            if(_initializedCallback != null)
            {
                _initializedCallback();
            }
            return;
        }

        // The lowercased identifier is used only as the key into each storeIds entry, while the
        // original-case identifier prefixes the product id. For example, bundle "My.App" with an
        // entry whose "my.app" value is "gold1" registers "My.App.gold1".
        string bundle = BundleVersionBindings.BundleIdentifier.ToLower();

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        foreach(KeyValuePair<string, JSONClass> entry in GameDataManager.Instance.storeIds)
        {
            string productId = BundleVersionBindings.BundleIdentifier + "." + entry.Value[bundle].Value;
            // Every product is registered as consumable, with the same id for both stores.
            builder.AddProduct(productId, ProductType.Consumable, new IDs()
            {
                {productId, "AppleAppStore"},
                {productId, "GooglePlay"},
            });
        }

        // Initialization is asynchronous. Its result arrives in OnInitialized or
        // OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// productId is only the suffix; it is prefixed with the bundle identifier and a dot to match
    /// the ids InitializePurchasing registered. When the store is not initialized, the product is
    /// missing or unavailable, or an exception is thrown, the error callback runs and the shop
    /// error popup is shown. Otherwise the outcome arrives later in ProcessPurchase or
    /// OnPurchaseFailed.
    /// </summary>
    public void BuyProductID(string productId, bool aIsOffer, Action aBackendValidatedCallback, IOfferUI offerUI = null)
    {
        onBackendValidatedCallback = aBackendValidatedCallback;
        _isOffer = aIsOffer;
        _offerUI = offerUI;

        Debug.Log("!!!!BuyProductID::isOffer " + _isOffer + " " + _offerUI );

        try
        {
            if(IsInitialized())
            {
                AnalyticsManager.Instance.PurchaseFunnel(PURCHASE_FUNNEL.OnMarketPurchaseStarted);

                Product product = m_StoreController.products.WithID(BundleVersionBindings.BundleIdentifier + "." + productId);

                if(product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    m_StoreController.InitiatePurchase(product);
                    AnalyticsManager.Instance.StartPurchase(product);
                }
                else
                {
                    if(onErrorCallback != null)
                    {
                        onErrorCallback();
                    }

                    PopupManager.Instance.ShowAlertPopup(
                        LocalizationManager.Instance.GetText("tid_error_shop_title"),
                        LocalizationManager.Instance.GetText("tid_error_shop_desc"));
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            else
            {
                if(onErrorCallback != null)
                {
                    onErrorCallback();
                }

                PopupManager.Instance.ShowAlertPopup(
                    LocalizationManager.Instance.GetText("tid_error_shop_title"),
                    LocalizationManager.Instance.GetText("tid_error_shop_desc"));
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }
        }
        catch(Exception e)
        {
            if(onErrorCallback != null)
            {
                onErrorCallback();
            }

            PopupManager.Instance.ShowAlertPopup(
                LocalizationManager.Instance.GetText("tid_error_shop_title"),
                LocalizationManager.Instance.GetText("tid_error_shop_desc"));
            Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
        }
    }

    //  
    // --- IStoreListener
    //
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        DebugUtils.Log("OnInitialized: PASS", Color.green);

        // Assigning both fields makes IsInitialized true before the pending callback runs, so the
        // callback can call BuyProductID straight away.
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

        if(_initializedCallback != null)
        {
            _initializedCallback();
        }
    }

    public void OnInitializeFailed( InitializationFailureReason error )
    {
        DebugUtils.Log("OnInitializeFailed InitializationFailureReason:" + error, Color.red);

        // On failure the callback stored by InitializePurchasing is not run. Callers learn of the
        // failure only through onErrorCallback and the popup.
        Handheld.StopActivityIndicator();

        if(onErrorCallback != null)
        {
            onErrorCallback();
        }

        PopupManager.Instance.ShowAlertPopup(
            LocalizationManager.Instance.GetText("tid_error_shop_title"),
            LocalizationManager.Instance.GetText("tid_error_shop_desc"));
    }

    /// <summary>
    /// Returning Pending leaves the transaction unconfirmed in Unity IAP until BackendValidated
    /// calls ConfirmPendingPurchase after the server reply. Until then the store can deliver the
    /// transaction again.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        OnMarketPurchase(args.purchasedProduct);

        return PurchaseProcessingResult.Pending;
    }

    /// <summary>
    /// Every failure is reported to the server and to analytics. A user cancellation also counts as
    /// a finished funnel step and shows no popup, while any other reason shows the shop error
    /// popup.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        DebugUtils.Log("Purchase Failed: " + failureReason, Color.red);
        Handheld.StopActivityIndicator();

        ConnectionManager.Instance.SendPurchaseError("Purchase Failed " + failureReason);

        if( failureReason == PurchaseFailureReason.UserCancelled)
        {
            AnalyticsManager.Instance.PurchaseFunnel( PURCHASE_FUNNEL.PurchaseFinished );
        }

        Debug.Log("OnErrorCallback: " + (onErrorCallback!=null));

        if(onErrorCallback != null)
        {
            onErrorCallback();
        }

        if( failureReason != PurchaseFailureReason.UserCancelled )
        {
            PopupManager.Instance.ShowAlertPopup(
                LocalizationManager.Instance.GetText("tid_error_shop_title"),
                LocalizationManager.Instance.GetText("tid_error_shop_desc"));
        }

        AnalyticsManager.Instance.PurchaseFailed( product, failureReason );


        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }

    /// <summary>
    /// Also reached for transactions restored by RestorePurchases. A missing or unparseable receipt
    /// ends here with the error path, before any server request is made.
    /// </summary>
    public void OnMarketPurchase(Product product)
    {
        Debug.Log("!!!!OnMarketPurchase::isOffer " + _isOffer);

        AnalyticsManager.Instance.PurchaseFunnel( PURCHASE_FUNNEL.OnMarketPurchase );

        if(!product.hasReceipt)
        {
            Handheld.StopActivityIndicator();
            ConnectionManager.Instance.SendPurchaseError("No receipt");

            if(onErrorCallback != null)
            {
                onErrorCallback();
            }

            PopupManager.Instance.ShowAlertPopup(
                LocalizationManager.Instance.GetText("tid_error_shop_title"),
                LocalizationManager.Instance.GetText("tid_error_shop_desc"));

            return;
        }

        // The receipt is parsed as a JSON object, and only its Payload field is sent to the
        // server.
        JSONClass obj = JSON.Parse(product.receipt).AsObject;

        if(obj == null)
        {
            Handheld.StopActivityIndicator();
            ConnectionManager.Instance.SendPurchaseError("Invalid receipt JSON " + product.receipt);

            if(onErrorCallback != null)
            {
                onErrorCallback();
            }

            PopupManager.Instance.ShowAlertPopup(
                LocalizationManager.Instance.GetText("tid_error_shop_title"),
                LocalizationManager.Instance.GetText("tid_error_shop_desc"));

            return;
        }

        // This is read before the ContainsKey check below, which decides whether this value or the
        // "payloadempty" placeholder is sent as the receipt.
        string storeSpecificIdAndPayload = obj["Payload"].Value;
        Debug.Log("obj " + (string)obj);
        Debug.Log("OnMarketPurchase " + storeSpecificIdAndPayload);

        AnalyticsManager.Instance.PurchaseFunnel( PURCHASE_FUNNEL.OnHTTPInit );

        Debug.Log("!!!!OnMarketPurchase::isOffer 2" + _isOffer);

        // Snapshots the offer state that is current when the receipt arrives. The server reply
        // therefore uses these values even if BuyProductID runs again while the request is in
        // flight.
        var data = new OnMarketPurchaseData
        {
            product = product,
            callback = BackendValidated,
            isOfferCaught = _isOffer,
            offerUI = _offerUI
        };

        // The request body has the shape {"purchase": {itemId, price, currency, receipt, token}}.
        // The price is the store's localized decimal price converted to float, and token is the
        // store transaction id.
        JSONClass purchaseData = new JSONClass();
        var payloadJson = "payloadempty";
        if(obj.ContainsKey("Payload"))
        {
            payloadJson = storeSpecificIdAndPayload;
        }

        purchaseData.Add("itemId", new JSONData(product.definition.id));
        purchaseData.Add("price", new JSONData(Convert.ToSingle(product.metadata.localizedPrice)));
        purchaseData.Add("currency", new JSONData(product.metadata.isoCurrencyCode));
        purchaseData.Add("receipt", new JSONData(payloadJson));
        purchaseData.Add("token", new JSONData(product.transactionID));

        JSONClass param = new JSONClass();
        param.Add("purchase", purchaseData);

        // Both outcomes end in data.callback, which is BackendValidated. A transport failure
        // arrives as an error string instead of a parsed reply.
        ConnectionManager.Instance.SendPurchaseRequest(param, (string jsonStr) => 
        {
            OnServiceValidated(jsonStr, data);
        }, 
        (string errorStr) =>
        {
            OnServiceNotValidated(errorStr, data);
        });
    }

    /// <summary>
    /// Maps the server reply to an error string that is empty only for status "success". A reply
    /// that does not parse gives "No response". For example,
    /// {"status":"fail","data":{"message":"Invalid purchase"}} gives "Status: fail, Message:
    /// Invalid purchase" and also marks the funnel as finished.
    /// </summary>
    private void OnServiceValidated( string jsonStr, OnMarketPurchaseData data )
    {
        Debug.Log("StoreManager.OnServiceValidated " + jsonStr);
        AnalyticsManager.Instance.PurchaseFunnel( PURCHASE_FUNNEL.OnHTTPResult );

        JSONNode rootNode = JSON.Parse(jsonStr);

        if(rootNode == null)
        {
            data.callback("No response", data.product, data.isOfferCaught, data.offerUI);
        }
        else
        {
            string status = rootNode["status"].Value;

            if(status == "success")
            {
                data.callback(string.Empty, data.product, data.isOfferCaught, data.offerUI);
            }
            else if(status == "fail")
            {
                string message = rootNode["data"].AsObject["message"].Value;
                data.callback("Status: fail, Message: " + message, data.product, data.isOfferCaught, data.offerUI);

                if( message == "Invalid purchase" )
                {
                    AnalyticsManager.Instance.PurchaseFunnel( PURCHASE_FUNNEL.PurchaseFinished );
                }
            }
            else if(status == "error")
            {
                data.callback("Status: error, Message: " + rootNode["message"].Value, data.product, data.isOfferCaught, data.offerUI);
            }
            else
            {
                data.callback("Status: " + status + ", Message: backend unknown error", data.product, data.isOfferCaught, data.offerUI);
            }
        }
    }

    /// <summary>
    /// The "Native error: " prefix keeps the string non-empty, so BackendValidated treats a
    /// transport failure as a rejection.
    /// </summary>
    private void OnServiceNotValidated( string errorStr, OnMarketPurchaseData data )
    {
        Debug.Log("StoreManager.OnServiceNotValidated " + errorStr);
        AnalyticsManager.Instance.PurchaseFunnel(PURCHASE_FUNNEL.OnHTTPResult);

        data.callback("Native error: " + errorStr, data.product, data.isOfferCaught, data.offerUI);
    }

    /// <summary>
    /// A non-empty error counts as a rejection: it is logged to analytics, runs the error callback,
    /// shows a popup whose close sets the main-menu flag, and is reported to the server. An empty
    /// error grants the purchase. In both cases the transaction is then confirmed with the store,
    /// but only success runs onBackendValidatedCallback.
    /// </summary>
    private void BackendValidated(string error, Product product, bool isOfferEx, IOfferUI offerUI)
    {
        AnalyticsManager.Instance.PurchaseFunnel( PURCHASE_FUNNEL.BackendValidating);

        if( !string.IsNullOrEmpty( error ) )
        {
            AnalyticsManager.Instance.PurchaseVerificationFailed( product );

            if( onErrorCallback != null )
            {
                onErrorCallback();
            }
            PopupManager.Instance.ShowAlertPopup(
                LocalizationManager.Instance.GetText("tid_error_shop_title"),
                LocalizationManager.Instance.GetText("tid_error_shop_desc"),
                ()=>
                    {
                        MainMenuStaticVariables.inMainMenu = true;
                    }
            );

            ConnectionManager.Instance.SendPurchaseError("Backend Validation. " + error);
        }
        else
        {
            AnalyticsManager.Instance.PurchaseFunnel( PURCHASE_FUNNEL.PurchaseFinished );

            // check amount - gold or special currency - even if we compute it on server,
            // the client must know how much the new amount added will be
            int amount = 0;

            // if it is an offer
            if(isOfferEx)
            {
                // get the products from backend
                if(offerUI != null)
                {
                    offerUI.GiveProducts();
                }
                else
                {
                    Debug.LogError("UI Offer is null");
                }
            }
            else
            {
                // The last dot-separated segment of the product id is the package key. For
                // example, "My.App.gold1" gives "gold1", which is looked up in the package table
                // built for the lowercased bundle to find the currency amount.
                string bundle = BundleVersionBindings.BundleIdentifier.ToLower();
                ObmelorDictionary<string, StoreElementData> store = GameDataManager.Instance.OldStorePackageBuilder( bundle );
                string[] items = product.definition.id.Split( '.' );
                StoreElementData ed = store[ items[ ListUtils.Count( items ) - 1 ] ];

                amount = ed.amount;

                // Send the purchase to the server 
                CommandManager.Instance.SendOfferPurchaseCommand(product.definition.id, null);

                // Adding 0 is a bit weird, but we use it to trigger the force save and local player SC update
                PlayerManager.Instance.player.AddResources( 0, 0, amount, false, "purchase", "purchase", false );
            }

            // Runs for both offers and store packages, after the resources have been granted.
            PlayerManager.Instance.player.SaveData();
            MegaManager.Instance.UpdateTopBar();

            // Offer analytics receive the offer UI's data, or an empty object when no offer UI was
            // captured.
            if( isOfferEx )
            {
                AnalyticsManager.Instance.Purchase( product, amount, offerUI != null ? offerUI.GetData() : new JSONClass(), "offer");
            }
            else
            {
                AnalyticsManager.Instance.Purchase( product, amount, new JSONClass(), "store");
            }
        }

        // Confirm the pending purchase.
        m_StoreController.ConfirmPendingPurchase(product);

        // The activity indicator is stopped after confirmation on both the success and the
        // rejection paths.
        Handheld.StopActivityIndicator();

        if(string.IsNullOrEmpty(error))
        {
            if(onBackendValidatedCallback != null)
            {
                onBackendValidatedCallback();
            }
        }
    }

    /// Restore purchases previously made
    public void RestorePurchases()
    {
        // Restored transactions come back through ProcessPurchase and the same backend validation.
        // They use the offer fields as the last BuyProductID call left them.
        if(!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if(Application.platform == RuntimePlatform.IPhonePlayer ||
           Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    /// <summary>
    /// Pairs a purchased product with the offer state captured when its receipt arrived, and with
    /// the continuation that receives the validation error text (empty on success).
    /// </summary>
    private struct OnMarketPurchaseData
    {
        public Product product;
        public Action<string, Product, bool, IOfferUI> callback;
        public bool isOfferCaught;
        public IOfferUI offerUI;
    }
}
