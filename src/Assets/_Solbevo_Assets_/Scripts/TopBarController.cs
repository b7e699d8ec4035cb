/*
 * Drives the top bar. The left side switches among player info, building info, a plain text
 * message and a PvP panel; the right side shows credits, titanium and uranium with fill sliders.
 * Storage-full warnings show the maximum in red and revert after MaxResourcesDelay through a
 * coroutine, whose handle also blocks repeat warnings. AnimateXP sets a target that Update moves
 * the new-XP bar toward, ending in a glow fade on level-up, while Update also polls the trophy
 * count. BackPressed first runs a one-shot primeryBackButtonAction that every scene load clears,
 * and end-battle messages toggle the blocker.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TopBarController : MonoBehaviour, IOnSceneLoadedObserver, IObserverWK {
    public GameObject playerInfo;
    public BuildingInfo buildingInfo;
    public GameObject simpleObject;

    /// <summary>
    /// When non-null, UpdateTopBar rebuilds building info from currenetPlayerBuilding;
    /// ShowSimpleInfo and DeactivateBuildingInfo clear it.
    /// </summary>
    public BuildingData currentBuilding;
    public PlayerBuilding currenetPlayerBuilding;

    public GameObject rankingbutton;
    public Text lblTrophies;

    public GameObject resourcesObject;
    public GameObject pvpObject;

    public Text lblPlayerName;
    public Text lblPower;
    public Image icoPlayer;

    public Text lblUranium;
    public Text lblTitanium;
    public Text lblCredits;

    // The images to update in case of lack of space
    public Image UraniumImg;
    public Image TitaniumImg;

    public Text lblSimpleInfo;
    public Button btnBackPvP;

    public Text pvpPlayerName;
    public Text lblpvpTrophies;
    public Text lblPvpUranium;
    public Text lblPvpTitanium;

    public Slider uraniumSlider;
    public Slider titaniumSlider;

    public Text lblPlayerlevel;
    public Image playerLevelBar;

    public Image newXPBar;

    public Image glow;

    public GameObject rootKongButton;
    public GameObject blocker;
    public Transform GlowBackButton;

    /// <summary>
    /// Non-null while a storage-full warning is pending; UpdateUranium and UpdateTitanium stop the
    /// coroutine and clear the handle.
    /// </summary>
    Coroutine _maxUraniumCoroutine;
    Coroutine _maxTitaniumCoroutine;

    /// <summary>
    /// Trophy count last written by Update; because it starts at 0, Update writes nothing while the
    /// player's count is also 0.
    /// </summary>
    private int _lastTrophies;

    /// <summary>
    /// animating, levelUp and targetXP are set by AnimateXP and consumed by Update.
    /// </summary>
    private bool animating;
    private bool levelUp;
    private float targetXP;

	/// <summary>
	/// Seconds a storage-full warning stays before the real amounts return.
	/// </summary>
	public float MaxResourcesDelay = 4.0f;

	/// <summary>
	/// BackPressed checks this first and clears it before running it; OnLevelWasLoadedEx also
	/// clears it on every scene load.
	/// </summary>
	public System.Action primeryBackButtonAction;

    /// <summary>
    /// Observer removal uses the same blocker check Awake used to register.
    /// </summary>
    void OnDestroy(){
        if(blocker!=null)
            CleanObserver();
        OnSceneLoadedManager.UnSubscribe(this);
        
        pvpPlayerName = null;
        lblpvpTrophies = null;
        lblPvpUranium = null;
        lblPvpTitanium = null;
        lblUranium = null;
        lblTitanium = null;
        lblCredits = null;
        UraniumImg = null;
        TitaniumImg = null;
        lblSimpleInfo = null;
        playerInfo = null;
        buildingInfo = null;
        simpleObject = null;
        currentBuilding = null;
        currenetPlayerBuilding = null;
        rankingbutton = null;
        lblTrophies = null;
        resourcesObject = null;
        pvpObject = null;
        lblPlayerName = null;
        lblPower = null;
        blocker = null;
        GlowBackButton = null;
        CleanUpUtils.CleanUp(ref btnBackPvP);
        CleanUpUtils.CleanUp(ref icoPlayer);
        CleanUpUtils.CleanUp(ref playerLevelBar);
        CleanUpUtils.CleanUp(ref newXPBar);
        CleanUpUtils.CleanUp(ref glow);
    }
    // Use this for initialization
    void Awake() {
        // Registration is only needed when there is a blocker for Notify to toggle.
        if(blocker!=null)
            SetUpObserver();
        OnSceneLoadedManager.Subscribe(this);
        if(GlowBackButton!=null)
            GlowBackButton.gameObject.SetActive ( false );
    }

    #region IOnSceneLoadedObserver implementation
    public void OnLevelWasLoadedEx (string loadedLevelName)
    {
        primeryBackButtonAction=null;
        // rootKongButton gets width 110 in MainMenuSceneAndroid and width 0 in every other scene.
        if (loadedLevelName == "MainMenuSceneAndroid") {
            var rootKongRect = rootKongButton.GetComponent<RectTransform> ();
            var vec = rootKongRect.sizeDelta;
            vec.x = 110.0f;
            rootKongRect.sizeDelta = vec;
        } else {
            var rootKongRect = rootKongButton.GetComponent<RectTransform> ();
            var vec = rootKongRect.sizeDelta;
            vec.x = 0.0f;
            rootKongRect.sizeDelta = vec;
        }

    }
    #endregion
    /// <summary>
    /// Ignored while a warning is pending, so repeated calls do not restart the delay; setting both
    /// value and maxValue to 1.23 shows the slider full.
    /// </summary>
    public void ShowMaxUranium ()
    {
        if(_maxUraniumCoroutine!=null)
            return;
        lblUranium.text = PlayerManager.Instance.player.GetMaximumUraniumStorage().ToString("n0");
        UraniumImg.color = Color.red;
        if (uraniumSlider!=null)
            uraniumSlider.maxValue = uraniumSlider.value = 1.23f;

        this._maxUraniumCoroutine = StartCoroutine(DelayedShowResources(UpdateUranium));
    }

    public void ShowMaxTitanium ()
    {
        if(_maxTitaniumCoroutine!=null)
            return;
        lblTitanium.text = PlayerManager.Instance.player.GetMaximumTitaniumStorage().ToString("n0");
        TitaniumImg.color = Color.red;
        if (titaniumSlider!=null)
            titaniumSlider.maxValue = titaniumSlider.value = 1.23f;
        this._maxTitaniumCoroutine = StartCoroutine(DelayedShowResources(UpdateTitanium));
    }

	/// <summary>
	/// Waits MaxResourcesDelay seconds, then calls the update method, which itself clears the
	/// stored handle.
	/// </summary>
	IEnumerator DelayedShowResources(System.Action callback) {
		yield return new WaitForSeconds (MaxResourcesDelay);
		callback();
	}

    public void ShowPVP() {
        pvpObject.gameObject.SetActive(true);
    }

    public void HidePVP() {
        pvpObject.gameObject.SetActive(false);
    }

    public void ShowPlayerInfo(bool showButtons = true) {
        playerInfo.gameObject.SetActive(true);
        // The ranking button needs both showButtons and no active battle tutorial.
        rankingbutton.SetActive(showButtons && TutorialManager.instance.activeBattleTutorial == 0);
    }

    public void HidePlayerInfo() {
        playerInfo.gameObject.SetActive(false);
    }

    public void ShowBuildingInfo() {
        buildingInfo.gameObject.SetActive(true);
    }

    public void HideBuildingInfo() {
        buildingInfo.gameObject.SetActive(false);
    }

    /// <summary>
    /// Clearing currentBuilding keeps UpdateTopBar from bringing building info back.
    /// </summary>
    public void ShowSimpleInfo(string simpleInfo) {
        this.lblSimpleInfo.text = simpleInfo;
        currentBuilding = null;
        simpleObject.gameObject.SetActive(true);
    }

    public void HideSimpleInfo() {
        simpleObject.gameObject.SetActive(false);
    }

    public void HideLeftInfo() {
        HidePlayerInfo();
        HideBuildingInfo();
        HideSimpleInfo();
        HidePVP();
    }

    public void ShowResources() {
        SetPlayerInfo();
        resourcesObject.gameObject.SetActive(true);
    }

    public void HideResources() {
        resourcesObject.gameObject.SetActive(false);
    }

    public void HideRightInfo() {
        HideResources();
    }

    public void SetPVPInfo(string playerName, int trophies, int uranium, int titanium) {
		pvpPlayerName.text = playerName;
		lblPvpUranium.text = uranium.ToString("n0");
		lblPvpTitanium.text = titanium.ToString("n0");
		lblpvpTrophies.text = trophies.ToString ("n0");
    }

    public void SetPlayerResources () {
        lblCredits.text = PlayerManager.Instance.player.GetCredits().ToString("n0");
        UpdateTitanium();
        UpdateUranium();
    }

    /// <summary>
    /// Also reached from SetPlayerResources, so a refresh cancels a pending warning and restores
    /// the white icon and the real amount.
    /// </summary>
    void UpdateTitanium() {
        if(_maxTitaniumCoroutine!=null)
            StopCoroutine(_maxTitaniumCoroutine);
        _maxTitaniumCoroutine = null;
        if(TitaniumImg!=null)
            TitaniumImg.color = Color.white;
        lblTitanium.text = PlayerManager.Instance.player.GetTitanium().ToString("n0");
        if (titaniumSlider!=null) {
            // The 0.23 offset keeps a stub visible at zero. With 500 of 1000 titanium the value is
            // 0.73 of 1.23, about 59% filled, and a full store reaches 1.23.
            titaniumSlider.maxValue = 1.23f;
            titaniumSlider.value = 0.23f + (float)PlayerManager.Instance.player.GetTitanium() / (float)PlayerManager.Instance.player.GetMaximumTitaniumStorage();
        }
    }

    void UpdateUranium() {
        if(_maxUraniumCoroutine!=null)
            StopCoroutine(_maxUraniumCoroutine);
        _maxUraniumCoroutine = null;
        if(UraniumImg!=null)
            UraniumImg.color = Color.white;        
        lblUranium.text = PlayerManager.Instance.player.GetUranium().ToString("n0");
        if (uraniumSlider!=null) {
            uraniumSlider.maxValue = 1.23f;
            uraniumSlider.value = 0.23f + (float)PlayerManager.Instance.player.GetUranium() / (float)PlayerManager.Instance.player.GetMaximumUraniumStorage();
        }
    }

    /// <summary>
    /// Changes only the labels; the sliders keep their values, and the next UpdateTitanium or
    /// UpdateUranium overwrites the text.
    /// </summary>
    public void OverridePlayerResources(int t, int u) {
        lblUranium.text = u.ToString("n0");
        lblTitanium.text = t.ToString("n0");
    }

    public void OverrideTrophies(int trophies) {
        lblpvpTrophies.text = trophies.ToString ("n0");
    }

    public void UpdatePlayerIcon (){
        // A null icon leaves the current sprite in place.
        Sprite icon = SharedImagesManagerEx.Instance.GetPlayerIcon (PlayerManager.Instance.player.allianceData.icon);
        if (icon != null)
            icoPlayer.sprite = icon;
    }

    public void SetPlayerInfo() {
        lblPlayerName.text = PlayerManager.Instance.GetPlayerName() ;
        UpdatePlayerIcon ();
        lblPower.text = PlayerManager.Instance.player.totalPower.ToString("n0");
        // A level below 1 is shown and looked up as level 1.
        int level = PlayerManager.Instance.player.Level;
        if (level < 1) level = 1;
        lblPlayerlevel.text = "Lvl " + level;
        // Fill is progress within the current level. With previous-level XP 100, threshold 300 and
        // xp 200, the fill is (200 - 100) / (300 - 100) = 0.5.
        float total = GameDataManager.Instance.playerXp[level].xp - PlayerManager.Instance.player.PreviousLevelXP;
        float current = PlayerManager.Instance.player.xp - PlayerManager.Instance.player.PreviousLevelXP;
        playerLevelBar.fillAmount = current / total;
        // Any overlay bar or glow left by AnimateXP is hidden again.
        glow.gameObject.SetActive(false);
        newXPBar.gameObject.SetActive(false);
        SetPlayerResources();
    }

    /// <summary>
    /// Previews a gain of value XP without storing it. The label shows the resulting level at once,
    /// and the overlay starts at the current fill. On a level-up the target is a full bar;
    /// otherwise it is the fraction through the resulting level, worked out as in SetPlayerInfo
    /// with value added.
    /// </summary>
    public void AnimateXP(int value) {
        int newLevel = PlayerManager.Instance.player.GetLevelWithhAddValue(value);
        lblPlayerlevel.text = "Lvl " + newLevel;
        levelUp = PlayerManager.Instance.player.Level < newLevel;
        newXPBar.fillAmount = playerLevelBar.fillAmount;
        newXPBar.gameObject.SetActive(true);
        if (levelUp) {
            targetXP = 1.0f;
        } else {
            float total = GameDataManager.Instance.playerXp[newLevel].xp - PlayerManager.Instance.player.GetPreviousLevelXPWithAddValue(value);
            float current = PlayerManager.Instance.player.xp + value - PlayerManager.Instance.player.GetPreviousLevelXPWithAddValue(value);
            targetXP = current / total;
        }
        animating = true;

    }

    public void SetBuildingInfo(BuildingData building, PlayerBuilding playerBuilding) {
        Debug.Log("Set Building Info "+playerBuilding);
        this.currentBuilding = building;
        this.currenetPlayerBuilding = playerBuilding;
        // A null building skips SetInfo, but the building panel is still activated.
        if (building != null)
            buildingInfo.SetInfo(building, playerBuilding);
        ActivateBuildingInfo();
    }

    public void ActivateBuildingInfo() {
        Debug.Log("Activate");
        HidePlayerInfo();
        ShowBuildingInfo();
        this.gameObject.SetActive(true);
    }

    public void ShowShop() {
        SoundManager.instance.playSound(Sounds.SID_REPAIR);
        PopupManager.Instance.ShowPopupStore(null,null);
    }

    public void TurnOnOffBuildingInfo(bool isOn) {
        buildingInfo.gameObject.SetActive(isOn);
    }

    public void DeactivateBuildingInfo() {
        this.currentBuilding = null;
        this.buildingInfo.Empty();
        HideBuildingInfo();
    }

    public void UpdateTopBar() {
        if (currentBuilding != null) {
            // Rebuilds from the stored player building's own buildingData rather than from
            // currentBuilding.
            this.SetBuildingInfo(currenetPlayerBuilding.buildingData, currenetPlayerBuilding);
        }
        this.SetPlayerResources();
        SetPlayerInfo();
    }

    public void UpdateTrophies(bool show) {
        lblTrophies.text = PlayerManager.Instance.player.trophies.ToString("n0");
        var defense = PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.DEFENSE);
        rankingbutton.gameObject.SetActive(show && TutorialManager.instance.activeBattleTutorial == 0);
    }

    public void BackPressedForUI() {
        BackPressed();
    }

    public bool BackPressed() {   
        // The after-login map flag is cleared on every back press, including those the one-shot
        // action handles.
        TutorialManager.AFTER_LOGIN_GO_TO_MAP = false;   	
		if (primeryBackButtonAction != null) {
			// The field is cleared before the call, so an action that installs a new back action
			// keeps it for the next press.
			var backAction = primeryBackButtonAction;
			primeryBackButtonAction = null;
			backAction();
			SoundManager.instance.PlayClick (ButtonClicks.BACK);
			return true;
		}
		
        // Fallback order is MegaManagerAlliance's controller, then the caller panel when no main
        // menu exists, then the main menu, then the current popup; false means none of these is
        // present.
        if (MegaManagerAlliance.Instance != null) {
            MegaManagerAlliance.Instance.controller.GoToMainMenuPressed();
        } else if (MegaManager.Instance.callerPanel != null && MainMenuController.Instance == null) {
            MegaManager.Instance.callerPanel.HomePressed();
        } else if (MainMenuController.Instance != null) {
            MainMenuController.Instance.HomePressed();
        } else if (PopupManager.Instance != null) {
            PopupManager.Instance.CheckCurrentPopup();
        } else {
            return false;
        }
        return true;
    }

    public void PVPBackPressed() {
        MegaManagerBattle.instance.PvPBackButtonPressed();
    }

    public void PilotPressed() {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        PopupManager.Instance.ShowPopupProfile();
    }

    public void GoToRankings() {
        MainMenuController.Instance.GoToRankings();
    }

    void Update() {
        if (animating) {
            // MoveTowards advances by at most Time.deltaTime per frame, so a full bar takes one
            // second. It returns exactly the target once within reach, which lets the equality
            // check end the animation.
            newXPBar.fillAmount = Mathf.MoveTowards(newXPBar.fillAmount, targetXP, Time.deltaTime);
            if (newXPBar.fillAmount == targetXP) {
                animating = false;
                newXPBar.gameObject.SetActive(true);
                if (levelUp) {
                    glow.gameObject.SetActive(true);
                    // On level-up the glow fades through its CanvasGroupFader, and GlowFaded hides
                    // it at the end.
                    StartCoroutine(glow.GetComponent<CanvasGroupFader>().StartFade(1.0f, 0.0f, 1.0f, 0.0f, GlowFaded));
                }
            }
        }
        // The label is rewritten only when the polled count changes.
        if (PlayerManager.Instance != null && PlayerManager.Instance.player != null) {
            int t = PlayerManager.Instance.player.trophies;
            if (_lastTrophies != t) {
                lblTrophies.text = t.ToString("n0");
                _lastTrophies = t;
            }
        }
    }

    public void GlowFaded() {
        glow.gameObject.SetActive(false);
    }

    /// <summary>
    /// Does nothing while a tutorial is active.
    /// </summary>
    public void KongPressed() {
        Debug.Log("Kong Pressed: "+TutorialManager.instance.active);
        if (!TutorialManager.instance.active) {
            Debug.Log("Kong Pressed Inside");
            KongregateAPI api = KongregateAPI.GetAPI();
            api.Mobile.OpenKongregateWindow();
        }
    }

    public void Show() {
        this.gameObject.SetActive(true);
    }

    public void Hide() {
        this.gameObject.SetActive(false);
    }

    public void ShowGlow(){
        if (GlowBackButton != null)
            GlowBackButton.gameObject.SetActive(true);
    }
    public void HideGlow(){
        if (GlowBackButton != null)
            GlowBackButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Both messages are unregistered and then registered; these are the same pair CleanObserver
    /// removes.
    /// </summary>
    void SetUpObserver(){
        GlobalObservableWK.UnRegister(EObserverMessageWK.EndBattleScreenEnds, this);
        GlobalObservableWK.UnRegister(EObserverMessageWK.EndBattleScreenBegins, this);
        GlobalObservableWK.Register(EObserverMessageWK.EndBattleScreenEnds, this);
        GlobalObservableWK.Register(EObserverMessageWK.EndBattleScreenBegins, this);
    }
    void CleanObserver() {
        GlobalObservableWK.UnRegister(EObserverMessageWK.EndBattleScreenEnds, this);
        GlobalObservableWK.UnRegister(EObserverMessageWK.EndBattleScreenBegins, this);
    }
    /// <summary>
    /// The blocker stays active from the start of the end-battle screen until its end.
    /// </summary>
    public void Notify(EObserverMessageWK message, object sender, object data)
    {
        if(message == EObserverMessageWK.EndBattleScreenBegins){
            blocker.SetActive(true);
        }
        else if(message == EObserverMessageWK.EndBattleScreenEnds){
            blocker.SetActive(false);
        }
    }
}
