/*
 * Manages the game's popups through one singleton kept across scenes. A Show method may first
 * close the tracked popups and set a backdrop. It then loads the popup object with CreatePopup
 * through GenericSingleton<CachingLoader> and gives its component a close lambda. That lambda
 * calls DestroyPopup, which removes the popup from _currentPopup, releases it through the loader
 * and nulls the matching field, then runs any caller callback. CheckCurrentPopup drains the shared
 * _currentPopup list through ClosePopup, and AnyActivePopup and ShowAllianceStateMessage read it.
 * Awake must run before any Show call, since it publishes Instance and hides the canvas and
 * backdrops.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using SimpleJSON;
using System;

public class PopupManager : MonoBehaviour
{
    public static PopupManager Instance { get; private set; }
    /// <summary>
    /// True only when the first tracked popup is active in the hierarchy; later entries in
    /// _currentPopup are not checked, and an empty list gives false.
    /// </summary>
    public bool AnyActivePopup { get { return (_currentPopup.Count > 0 && _currentPopup[0].gameObject.activeInHierarchy); } }
    /// <summary>
    /// These properties read the stored field, which DestroyPopup sets to null, so a released popup
    /// reads as inactive and the null check short-circuits before its GameObject is touched.
    /// </summary>
    public bool IsUnlockedPopupActive { get { return (_popupUnlocked != null && _popupUnlocked.gameObject.activeSelf); } }
    public bool IsLevelUpRewardsPopupActive { get { return (_popupLevelUpRewards != null && _popupLevelUpRewards.gameObject.activeSelf); } }

    public Canvas canvas;
    public BlockerMessager Blocker;

    /// <summary>
    /// Two backdrops switched on by the Show methods and turned off by their close lambdas;
    /// ClosePopup hides both.
    /// </summary>
    public GameObject back;
    public GameObject backSmall;
    public RectTransform popupDifferentAccounts;

    /// <summary>
    /// Each public GameObjectHolder is the key passed to the loader, and the private RectTransform
    /// after it holds the live instance; CreatePopup's result is stored there and DestroyPopup
    /// nulls it.
    /// </summary>
    public GameObjectHolder PopupShowOffRef;
    private RectTransform _popupShowOff;

    public GameObjectHolder PopupSendMessageRef;
    private RectTransform _popupSendMessage;

    public GameObjectHolder PopupResourcesRef;
    private RectTransform _popupResources;

    public GameObjectHolder PopupItemsShowRef;
    private RectTransform _popupItemsShow;

    public GameObjectHolder PopupSpeedUpRef;
    private RectTransform _popupSpeedUp;

    public GameObjectHolder PopupNoResourcesRef;
    private RectTransform _popupNoResources;

    public GameObjectHolder PopupYesNoRef;
    private RectTransform _popupYesNo;

    public GameObjectHolder PopupAlertRef;
    private RectTransform _popupAlert;

    public GameObjectHolder PopupStoreRef;
    private RectTransform _popupStore;

    public GameObjectHolder PopupChoiceRef;
    private RectTransform _popupChoice;

    public GameObjectHolder PopupUnlockedRef;
    private RectTransform _popupUnlocked;

    public GameObjectHolder PopupCreateProfileRef;
    private RectTransform _popupCreateProfile;

    public GameObjectHolder PopupAllianceCreatedRef;
    private RectTransform _popupAllianceCreated;

    public GameObjectHolder PopupInvitePlayerRef;
    private RectTransform _popupInvitePlayer;

    public GameObjectHolder PopupPlayerPromotedRef;
    private RectTransform _popupPlayerPromoted;

    public GameObjectHolder PopupAllianceWarsTipsRef;
    private RectTransform _popupAllianceWarsTips;

    public GameObjectHolder PopupProfileRef;
    private RectTransform _popupProfile;

    public GameObjectHolder PopupLevelUpRewardsRef;
    private RectTransform _popupLevelUpRewards;

    public GameObjectHolder PopupPlayerKickedRef;
    private RectTransform _popupPlayerKicked;

    public GameObjectHolder PopupPieceCelebrationRef;
    private RectTransform _popupPieceCelebration;

    public GameObjectHolder PopupPilotCelebrationRef;
    private RectTransform _popupPilotCelebration;

    public GameObjectHolder PopupArtifactCelebrationRef;
    private RectTransform _popupArtifactCelebration;

    public GameObjectHolder PopupRateRef;
    private RectTransform _popupRate;

    public GameObjectHolder PopupOfferRef;
    private RectTransform _popupOffer;

    public GameObjectHolder PopupAllianceWarsRewardRef;
    private RectTransform _popupAllianceWarsReward;

    public GameObjectHolder PopupVideoAdsBoosterRef;
    private RectTransform _popupVideoAdsBooster;

    /// <summary>
    /// Popups that CreatePopup parented to the canvas, plus popupDifferentAccounts when shown;
    /// index 0 is what AnyActivePopup tests and what CheckCurrentPopup closes first.
    /// </summary>
    private List<RectTransform> _currentPopup = new List<RectTransform>();

    /// <summary>
    /// Clears the static Instance only if it still points here, so a manager that has since set
    /// itself in Awake is kept, then releases each of the popup fields through DestroyPopup.
    /// </summary>
    void OnDestroy() {
        if( Instance == this )
            Instance = null;

        canvas = null;
        back = null;
        backSmall = null;
        popupDifferentAccounts = null;

        DestroyPopup (ref _popupShowOff, PopupShowOffRef);
        DestroyPopup (ref _popupSendMessage, PopupSendMessageRef);
        DestroyPopup (ref _popupResources, PopupResourcesRef);
        DestroyPopup (ref _popupItemsShow, PopupItemsShowRef);
        DestroyPopup (ref _popupSpeedUp, PopupSpeedUpRef);
        DestroyPopup (ref _popupNoResources, PopupNoResourcesRef);
        DestroyPopup (ref _popupYesNo, PopupYesNoRef);
        DestroyPopup (ref _popupAlert, PopupAlertRef);
        DestroyPopup (ref _popupStore, PopupStoreRef);
        DestroyPopup (ref _popupChoice, PopupChoiceRef);
        DestroyPopup (ref _popupUnlocked, PopupUnlockedRef);
        DestroyPopup (ref _popupCreateProfile, PopupCreateProfileRef);
        DestroyPopup (ref _popupAllianceCreated, PopupAllianceCreatedRef);
        DestroyPopup (ref _popupInvitePlayer, PopupInvitePlayerRef);
        DestroyPopup (ref _popupPlayerPromoted, PopupPlayerPromotedRef);
        DestroyPopup (ref _popupAllianceWarsTips, PopupAllianceWarsTipsRef);
        DestroyPopup (ref _popupProfile, PopupProfileRef);
        DestroyPopup (ref _popupLevelUpRewards, PopupLevelUpRewardsRef);
        DestroyPopup (ref _popupPlayerKicked, PopupPlayerKickedRef);
        DestroyPopup (ref _popupPieceCelebration, PopupPieceCelebrationRef);
        DestroyPopup (ref _popupPilotCelebration, PopupPilotCelebrationRef);
        DestroyPopup (ref _popupArtifactCelebration, PopupArtifactCelebrationRef);
        DestroyPopup (ref _popupRate, PopupRateRef);
        DestroyPopup (ref _popupOffer, PopupOfferRef);
        DestroyPopup (ref _popupAllianceWarsReward, PopupAllianceWarsRewardRef);
        DestroyPopup (ref _popupVideoAdsBooster, PopupVideoAdsBoosterRef);

        CleanUpUtils.CleanUp(ref _currentPopup);
    }


    /// <summary>
    /// Publishes the singleton and keeps this object across scene loads, then starts with the
    /// canvas, blocker, both backdrops and the different-accounts panel hidden; CreatePopup turns
    /// the canvas back on when needed.
    /// </summary>
    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(this);
        canvas.gameObject.SetActive(false);
        HideBlocker();
        back.SetActive(false);
        backSmall.SetActive(false);
        popupDifferentAccounts.gameObject.SetActive(false);

    }

    /// <summary>
    /// Does nothing when no store is open; otherwise refreshes the top bar of the open store.
    /// </summary>
    public void UpdateStoreTopBar()
    {
        if (this._popupStore != null)
        {
            this._popupStore.GetComponent<PopupStore>().topBar.UpdateTopBar();
        }
    }

    public void ShowBlocker(string tid)
    {
        Blocker.gameObject.SetActive(false);
        Blocker.Init(tid);
    }
    public void HideBlocker()
    {
        Blocker.gameObject.SetActive(false);
    }

    public void ShowPopupOffer(OfferTypes offerType, string key, JSONClass data, int startTs, object additinalData)
    {
        // Closes the tracked popups first, so the offer opens with none of them still listed.
        CheckCurrentPopup();
        _popupOffer = CreatePopup(PopupOfferRef, true);

        _popupOffer.GetComponent<OfferPopup>().Init(offerType, key, data, startTs, additinalData, () =>
            {
                DestroyPopup(ref _popupOffer, PopupOfferRef);
            });
    }

    public void ShowVideoAdsBooster(Action callback)
    {
        CheckCurrentPopup();
        _popupVideoAdsBooster = CreatePopup(PopupVideoAdsBoosterRef, true);
        // The lambda releases the popup before invoking callback, so callback can open another
        // popup; callback is invoked without a null check.
        _popupVideoAdsBooster.GetComponent<VideoAdsBoosterPopup>().Init(()=> {
            DestroyPopup(ref _popupVideoAdsBooster, PopupVideoAdsBoosterRef);
            callback();
        });

    }

    /// <summary>
    /// Null or untracked popups are ignored, so DestroyPopup can run on a field that was never
    /// shown.
    /// </summary>
    private void CleanCurrentPopUp(RectTransform toRemove)
    {
        if (_currentPopup.Contains(toRemove))
            _currentPopup.Remove(toRemove);
    }


    /// <summary>
    /// The rate, level-up, speed-up, items, resources and yes/no popups skip CheckCurrentPopup, so
    /// they open over whatever is already showing.
    /// </summary>
    public void ShowRatePopup()
    {
        _popupRate = CreatePopup(PopupRateRef, false);
        _popupRate.GetComponent<RatePopup>().Init(() =>
        {
            DestroyPopup(ref _popupRate, PopupRateRef);
        });
    }

    public void ShowLevelUpReward(int level, int much, Action callback)
    {
        _popupLevelUpRewards = CreatePopup(PopupLevelUpRewardsRef, true);
        // callback runs only after the popup has been released, and it is invoked without a null
        // check.
        _popupLevelUpRewards.GetComponent<PopupLevelUpRewards>().Init(level, much, () =>
        {
            DestroyPopup(ref _popupLevelUpRewards, PopupLevelUpRewardsRef);
            callback();
        });
    }

    public void ShowSpeedUp(SpeedUpType type, System.Action callback, int ts, int totalTime, Action unConditionalCallback = null)
    {
        _popupSpeedUp = CreatePopup(PopupSpeedUpRef, true);
        // callback and unConditionalCallback go to the component as they are; the manager adds
        // only the lambda that releases the popup.
        _popupSpeedUp.GetComponent<PopupSpeedUpItems>().Init(type, callback, ts, totalTime, unConditionalCallback, () =>
        {
            DestroyPopup(ref _popupSpeedUp, PopupSpeedUpRef);
        });
    }

    public void ShowItemsShow(PVPResultData data, RewardType rewardType, Dictionary<int, int> forgesReward, List<PlayerTitanPart> pieces, List<Artifact> artifacts, Dictionary<int, int> speedups, List<KeyValuePair<string, int>> pilots, int[] resources, string hash, bool claimed)
    {
        _popupItemsShow = CreatePopup(PopupItemsShowRef, true);

        _popupItemsShow.GetComponent<PopupItemsShow>().Init(data, rewardType, forgesReward, pieces, artifacts, speedups, pilots, resources, hash, claimed, () =>
            {
                DestroyPopup(ref _popupItemsShow, PopupItemsShowRef);
            });
    }

    public void ShowResourcesModule(IResourcesModuleHooked hooked)
    {
        _popupResources = CreatePopup(PopupResourcesRef, true);
        _popupResources.GetComponent<PopupResourcesModule>().Init(hooked, () =>
        {
            DestroyPopup(ref _popupResources, PopupResourcesRef);
        });
    }

    public void ShowSendMessage(JSONClass player, JSONClass alliance = null)
    {
        //Cleaning Alerts & Choice
        DestroyPopup(ref _popupChoice, PopupChoiceRef);
        DestroyPopup(ref _popupAlert, PopupAlertRef);

        _popupSendMessage = CreatePopup(PopupSendMessageRef, true);
        _popupSendMessage.GetComponent<PopupSendMessage>().Init(player, alliance, () =>
        {
            DestroyPopup(ref _popupSendMessage, PopupSendMessageRef);
        });
    }

    public void ShowOffTooltip(int player, int playerIcon)
    {
        //Cleaning Alerts & Choice
        DestroyPopup(ref _popupChoice, PopupChoiceRef);
        DestroyPopup(ref _popupAlert, PopupAlertRef);

        _popupShowOff = CreatePopup(PopupShowOffRef, true);
        _popupShowOff.GetComponent<ShowOfTooltip>().Init(player, playerIcon,() =>
        {
            DestroyPopup(ref _popupShowOff, PopupShowOffRef);
        });
    }

    public void ShowPopupAllianceWarsRewards(int warId, int allianceId)
    {
        CheckCurrentPopup();
        // The full backdrop stays up while the rewards show and is hidden by the close lambda
        // after the release.
        back.SetActive(true);
        _popupAllianceWarsReward = CreatePopup(PopupAllianceWarsRewardRef, true);
        _popupAllianceWarsReward.GetComponent<PopupAllianceWarsRewards>().Init(warId, allianceId, () =>
        {
            DestroyPopup(ref _popupAllianceWarsReward, PopupAllianceWarsRewardRef);
            back.SetActive(false);
        });
    }

    public void ShowPopupAllianceWarsTips()
    {
        CheckCurrentPopup();
        back.SetActive(true);
        _popupAllianceWarsTips = CreatePopup(PopupAllianceWarsTipsRef, true);
        _popupAllianceWarsTips.GetComponent<PopupAllianceWarsTips>().Init(()=> {
            DestroyPopup(ref _popupAllianceWarsTips, PopupAllianceWarsTipsRef);
            back.SetActive(false);
        });
    }

    public void ShowPopupPlayerPromoted(string name, int icon, int rank)
    {
        CheckCurrentPopup();
        backSmall.SetActive(true);
        _popupPlayerPromoted = CreatePopup(PopupPlayerPromotedRef, false);
        _popupPlayerPromoted.GetComponent<PopupPlayerPromoted>().Init(name, icon, rank, () =>
        {
            DestroyPopup(ref _popupPlayerPromoted, PopupPlayerPromotedRef);
            backSmall.SetActive(false);
        });
    }

    public void ShowPopupPlayerKicked(string name, int icon)
    {
        CheckCurrentPopup();
        backSmall.SetActive(true);
        _popupPlayerKicked = CreatePopup(PopupPlayerKickedRef, false);
        _popupPlayerKicked.GetComponent<PopupPlayerKicked>().Init(name, icon, () =>
        {
            DestroyPopup(ref _popupPlayerKicked, PopupPlayerKickedRef);
            backSmall.SetActive(false);
        });
    }

    public void ShowPopupInvitePlayer(string playerName = "")
    {
        CheckCurrentPopup();
        backSmall.SetActive(true);
        _popupInvitePlayer = CreatePopup(PopupInvitePlayerRef, false);
        _popupInvitePlayer.GetComponent<PopupInvitePlayer>().Init(playerName, () =>
        {
            DestroyPopup(ref _popupInvitePlayer, PopupInvitePlayerRef);
            backSmall.SetActive(false);
        });

    }

    public void ShowPopupAllianceCreated(AllianceCreateData acd, Action callback)
    {
        CheckCurrentPopup();
        back.SetActive(true);
        _popupAllianceCreated = CreatePopup(PopupAllianceCreatedRef, true);
        // callback goes to the component for its own use; the close lambda only releases the popup
        // and hides back.
        _popupAllianceCreated.GetComponent<PopupAllianceCreated>().Init(acd, callback, () =>
        {
            DestroyPopup(ref _popupAllianceCreated, PopupAllianceCreatedRef);
            back.SetActive(false);
        });
    }

    public void ShowPopupCreateProfile(Action<bool> callback)
    {
        CheckCurrentPopup();
        back.SetActive(true);
        _popupCreateProfile = CreatePopup(PopupCreateProfileRef, true);
        // The bool result reaches callback after the release and after back is hidden; a null
        // callback is allowed.
        _popupCreateProfile.GetComponent<PopupCreateProfile>().Init((b) =>
        {
            DestroyPopup(ref _popupCreateProfile, PopupCreateProfileRef);
            back.SetActive(false);
            if (callback != null)
                callback(b);
        });
    }

    public void ShowPopupNoResources(int t, int u, Action callback, Action callbackOnClose = null)
    {
        CheckCurrentPopup();
        back.SetActive(false);
        backSmall.SetActive(true);
        _popupNoResources = CreatePopup(PopupNoResourcesRef, false);
        // callback goes to the component, while callbackOnClose runs only from the close lambda,
        // after the release, and may be null.
        _popupNoResources.GetComponent<PopupNoResources>().Init(t, u, callback, () =>
        {
            DestroyPopup(ref _popupNoResources, PopupNoResourcesRef);
            backSmall.SetActive(false);
            if (callbackOnClose != null)
                callbackOnClose();
        });
    }

    /// <summary>
    /// Loads the popup and sets its place in the sibling order: big popups take backSmall's current
    /// sibling index and others take Blocker's. A newly loaded object with no parent goes under the
    /// canvas, keeping its local layout, and is added to _currentPopup. An object that already has
    /// a parent is not added again and gets one index lower. With Blocker at index 5, a new small
    /// popup is set to 5, and one that already had a parent is set to 4.
    /// </summary>
    private RectTransform CreatePopup(GameObjectHolder goHolder, bool isBig)
    {
        // Awake or ClosePopup may have hidden the canvas, so it is turned on before any popup is
        // placed.
        canvas.gameObject.SetActive(true);
        GameObject go = GenericSingleton<CachingLoader>.Instance.Load(goHolder);
        go.SetActive(true);

        RectTransform rectPopup = go.transform as RectTransform;
        int index = isBig ? backSmall.transform.GetSiblingIndex() : Blocker.transform.GetSiblingIndex() ;
        if (rectPopup.parent == null) {
            rectPopup.SetParent(canvas.transform, false);
            _currentPopup.Add(rectPopup);
        } else {
            index--;
        }
        rectPopup.SetSiblingIndex (index);

        return rectPopup;
    }

    /// <summary>
    /// The field is passed by ref, so nulling it here clears the stored popup; the null checks in
    /// UpdateStoreTopBar, ShowPopupStore and the active-popup properties rely on this. The loader
    /// call is skipped when GenericSingleton&lt;CachingLoader&gt;.Instance is null, yet the list
    /// entry and field are still cleared.
    /// </summary>
    private void DestroyPopup(ref RectTransform popupRect, GameObjectHolder goHolder)
    {
        CleanCurrentPopUp(popupRect);
        if (GenericSingleton<CachingLoader>.Instance != null)
            GenericSingleton<CachingLoader>.Instance.Destroy(goHolder);
        popupRect = null;
    }

    /**
     * Popup to confirm an action to be done in one of the buttons.
     */
    public void ShowYesNoPopup(string title, string description, System.Action<bool> callback, float timeOut = 0)
    {
        // The tracked popups are not closed first, so the confirmation opens over them; timeOut
        // goes to PopupYesNo, and callback gets the answer after the release.
        back.SetActive(false);
        backSmall.SetActive(true);
        _popupYesNo = CreatePopup(PopupYesNoRef, false);
        _popupYesNo.GetComponent<PopupYesNo>().Init(title, description, (b) =>
        {
            DestroyPopup(ref _popupYesNo, PopupYesNoRef);
            backSmall.SetActive(false);
            callback(b);
        }, timeOut);
    }

    /// <summary>
    /// Uses the panel already in the scene instead of loading one. After closing the tracked popups
    /// it enables the panel and adds it to _currentPopup itself, so a later ClosePopup or
    /// CheckCurrentPopup hides it like any other entry. callback goes to the panel unwrapped, so
    /// the manager takes no step of its own when the panel finishes.
    /// </summary>
    public void ShowDifferentAccounts(int level, int icon, string playerName, System.Action<bool> callback)
    {
        CheckCurrentPopup();
        popupDifferentAccounts.gameObject.SetActive (true);
        popupDifferentAccounts.GetComponent<PopupDifferentAccounts>().Init(level, icon, playerName, callback);
        _currentPopup.Add (popupDifferentAccounts);
    }

    public void ShowAlertPopup(string title, string description, System.Action callback = null, bool closable = true, bool inBattle = false)
    {
        CheckCurrentPopup();
        back.SetActive(false);
        backSmall.SetActive(true);
        _popupAlert = CreatePopup(PopupAlertRef, false);
        _popupAlert.GetComponent<PopupAlert>().Init(title, description, () =>
        {
            // With closable false the popup and small backdrop stay up and only callback runs, so
            // the alert remains until something such as CheckCurrentPopup or ClosePopup removes
            // it.
            if (closable)
            {
                DestroyPopup(ref _popupAlert, PopupAlertRef);
                backSmall.SetActive(false);
            }

            if (callback != null)
                callback();

        }, inBattle);
    }

    /// <summary>
    /// Shorthand for an alert its button cannot close, with inBattle set to true.
    /// </summary>
    public void ShowAlertPopupNoCloseButton(string title, string description, System.Action callback)
    {
        ShowAlertPopup(title, description, callback, false, true);
    }

    public void ShowPopupStore(int c, System.Action callbackOnClose = null)
    {
        // The cast picks the Action<bool> overload for the null argument, so no purchase callback
        // is passed.
        ShowPopupStore((System.Action<bool>)null, callbackOnClose);
    }

    public void ShowPopupStore(Action<bool> callback, Action callbackOnClose = null)
    {
        // If a store is already open the call returns at once, and the open store keeps the
        // callbacks it was first given.
        if (this._popupStore != null)
        {
            return;
        }

        CheckCurrentPopup();
        back.SetActive(true);
        _popupStore = CreatePopup(PopupStoreRef, false);
        _popupStore.GetComponent<PopupStore>().Init(callback, () =>
        {
            DestroyPopup(ref _popupStore, PopupStoreRef);
            back.SetActive(false);
            if (callbackOnClose != null)
                callbackOnClose();
        });
    }

    public void ShowPopupChoice(string title, string description, string c1, string c2, System.Action<bool> callback)
    {
        CheckCurrentPopup();
        back.SetActive(false);
        backSmall.SetActive(true);
        _popupChoice = CreatePopup(PopupChoiceRef, false);
        // The bool from PopupChoice reaches callback after the release, and callback is invoked
        // without a null check.
        _popupChoice.GetComponent<PopupChoice>().Init(title, description, c1, c2, (b) =>
        {
            DestroyPopup(ref _popupChoice, PopupChoiceRef);
            backSmall.SetActive(false);
            callback(b);
        });
    }

    public void ShowPopupUnlocked(string title, string description)
    {
        CheckCurrentPopup();
        back.SetActive(false);
        backSmall.SetActive(true);
        _popupUnlocked = CreatePopup(PopupUnlockedRef, false);
        // IsUnlockedPopupActive reports on this popup until the close lambda nulls the field.
        _popupUnlocked.GetComponent<PopupUnlocked>().Init(title, description, () =>
        {
            DestroyPopup(ref _popupUnlocked, PopupUnlockedRef);
            backSmall.SetActive(false);
        });
    }

    public void ShowPopupProfile() {
        CheckCurrentPopup();
        back.SetActive(false);
        backSmall.SetActive(true);
        _popupProfile = CreatePopup(PopupProfileRef, false);
        _popupProfile.GetComponent<PopupProfile>().Init(() => {
            DestroyPopup(ref _popupProfile, PopupProfileRef);
            backSmall.SetActive(false);
        });
    }

    /// <summary>
    /// Celebration popups hide both backdrops and run closeCallback after the release; the pilot
    /// and artifact versions follow the same steps with their own components.
    /// </summary>
    public void ShowCelebrationPopup(PieceCelebrationData celebration, GameObject piece, System.Action closeCallback) {
        CheckCurrentPopup();
        back.SetActive(false);
        backSmall.SetActive(false);
        _popupPieceCelebration = CreatePopup(PopupPieceCelebrationRef, false);
        _popupPieceCelebration.GetComponent<Celebration>().Init(celebration, piece, () => {
            DestroyPopup(ref _popupPieceCelebration, PopupPieceCelebrationRef);
            closeCallback();
        });
    }

    public void ShowPilotCelebrationPopup(PilotCelebrationData celebration, GameObject card, System.Action closeCallback) {
        CheckCurrentPopup();
        back.SetActive(false);
        backSmall.SetActive(false);
        _popupPilotCelebration = CreatePopup(PopupPilotCelebrationRef, false);
        _popupPilotCelebration.GetComponent<PilotCelebration>().Init(celebration, card, () =>
            {
                DestroyPopup(ref _popupPilotCelebration, PopupPilotCelebrationRef);
                closeCallback();
            });
    }

    public void ShowArtifactCelebrationPopup(ArtifactCelebrationData celebration, GameObject card, System.Action closeCallback) {
        CheckCurrentPopup();
        back.SetActive(false);
        backSmall.SetActive(false);
        _popupArtifactCelebration = CreatePopup(PopupArtifactCelebrationRef, false);
        _popupArtifactCelebration.GetComponent<ArtifactCelebration>().Init(celebration, card, () =>
            {
                DestroyPopup(ref _popupArtifactCelebration, PopupArtifactCelebrationRef);
                closeCallback();
            });
    }

    /// <summary>
    /// Each ClosePopup call removes the popup it was given, so the loop advances. It also releases
    /// any choice and alert popups, which takes them off the list too, so three tracked entries can
    /// need fewer than three calls. fromCheck suppresses the main-menu particles, while callClose
    /// still notifies callerPanel once per call.
    /// </summary>
    public void CheckCurrentPopup()
    {
        while (_currentPopup.Count > 0)
        {
            ClosePopup(_currentPopup[0], true, true);
        }
    }

    /// <summary>
    /// Notifies MegaManager's callerPanel when one is set and callClose is true, then hides the
    /// popup. The choice and alert popups are released whichever popup was passed, and the store is
    /// released only when it is the one being closed. The default closeCanvas turns the canvas off;
    /// passing false leaves it on.
    /// </summary>
    public void ClosePopup(RectTransform popup, bool callClose = true, bool fromCheck = false, bool closeCanvas = true)
    {
        if(MegaManager.Instance.callerPanel != null && callClose)
            MegaManager.Instance.callerPanel.PopupClosed();

        popup.gameObject.SetActive(false);

        DestroyPopup(ref _popupChoice, PopupChoiceRef);
        DestroyPopup(ref _popupAlert, PopupAlertRef);
        if (popup == _popupStore)
            DestroyPopup(ref _popupStore, PopupStoreRef);
        canvas.gameObject.SetActive(!closeCanvas);
        back.SetActive(false);
        backSmall.SetActive(false);

        // Particles restart only on a direct close, not from CheckCurrentPopup. They also need the
        // main menu showing with ranking and options hidden and the PVP/event manager test
        // passing.
        if (!fromCheck && (MainMenuStaticVariables.inMainMenu && MainMenuController.Instance != null
            && !MainMenuController.Instance.IsRankingActive && !MainMenuController.Instance.IsOptionsActive
            && (MainMenuController.Instance.PVPManager == null || !MainMenuController.Instance.PVPManager.gameObject.activeSelf
            || MainMenuController.Instance.EventManager == null || MainMenuController.Instance.EventManager.gameObject.activeSelf)))
        {
            StartCoroutine(MainMenuController.Instance.ShowParticles(0.1f));
        }

        // This removal lets CheckCurrentPopup's loop advance, and it is the only place
        // popupDifferentAccounts leaves the list, since that panel is never passed to
        // DestroyPopup.
        CleanCurrentPopUp(popup);
    }

    /// <summary>
    /// Shows msg in an alert titled with the localized alliance-change text only when no popup is
    /// tracked or force is set, then clears GlobalVariables.Map.MESSAGE_TO_SHOW and returns true.
    /// Otherwise it returns false and leaves the stored message untouched.
    /// </summary>
    public bool ShowAllianceStateMessage(string msg, System.Action callback, bool force = false)
    {
        if (_currentPopup.Count == 0 || force)
        {
            ShowAlertPopup(LocalizationManager.Instance.GetText("tid_alliances_change_title"), msg, callback);
            GlobalVariables.Map.MESSAGE_TO_SHOW = null;
            return true;
        }
        return false;

    }

}
