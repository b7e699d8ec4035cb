/*
 * Scene-level coordinator reached through a static instance. Awake loads settings and adds the
 * Android notification component. Init prepares game and player data between register or login
 * analytics events. Other methods refresh the top bar, defer one callback, start scene loads
 * through the loading panel, and apply alliance data once the player and the main menu exist.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class MegaManager : MonoBehaviour 
{
	private static MegaManager _instance = null;
	public static MegaManager Instance
	{
		get
		{
			return _instance;
		}
	}

	public MenuPanelController callerPanel;

	public PlayerBuilding currentPlayerBuilding;

	public TopBarController topBar;

	public Canvas topCanvas;

	/// <summary>
	/// A single deferred-call slot: a new DelayedCall replaces any pending callback and its
	/// remaining time.
	/// </summary>
	private float _countTimeToExecute;
	private System.Action _callback;

	void OnDestroy()
	{
		Handheld.StopActivityIndicator();
		callerPanel = null;
		topBar = null;
		topCanvas = null;
		currentPlayerBuilding = null;
		if (_instance == this)
		{
			_instance = null;
		}
	}

    void Awake()
    {
        _instance = this;
        GlobalVariables.Settings.LoadSettings();
        gameObject.AddComponent<AndroidNotificationManager>();
    }
	
	void Update()
	{
		_countTimeToExecute -= Time.deltaTime;
		// Runs on the first frame the countdown reaches zero, then empties the slot so the
		// callback runs only once.
		if (_countTimeToExecute <= 0 && _callback != null)
		{
			_callback.Invoke();
			_callback = null;
		}
	}

	public void UpdateScreenConstants()
	{
		var ratio = (float)Screen.width / (float)Screen.height;
		// Width is derived from the fixed design height and the screen aspect, e.g. height 720 on
		// a 2000x1000 screen gives a width of 1440.
		Constants.ScreenWidth = (int)(Constants.ScreenHeight * ratio);
	}

	public void Init()
	{
		UpdateScreenConstants();
		
        Input.multiTouchEnabled = false;

		// Order here: game data first, then player, then goals.
		GameDataManager.Instance.Init();
		// The register flag picks which analytics funnel records the start and the end of parsing.
		if (ConnectionManager.Instance.register)
		{
			AnalyticsManager.Instance.Register(REGISTER_EVENT.TRY_PARSE_USER_DATA);
		}
		else
		{
			AnalyticsManager.Instance.Login(LOGIN_EVENT.TRY_PARSE_USER_DATA);
		}
		PlayerManager.Instance.Init();
		GoalsManager.instance.Init();

		if (ConnectionManager.Instance.register)
		{
			AnalyticsManager.Instance.Register(REGISTER_EVENT.USER_DATA_PARSED);
		}
		else
		{
			AnalyticsManager.Instance.Login(LOGIN_EVENT.USER_DATA_PARSED);
		}
	}

	public void SwitchConsole()
    {
		GetComponent<SimpleConsole>().Show();
    }
	
    public void UpdateTopBar()
    {
        if (topBar != null)
        {
            topBar.SetPlayerInfo();
        }
    }

	public void UpdateTopBarInfo()
	{
		if (topBar != null)
		{
			topBar.SetPlayerInfo();
		}
	}

	public void DelayedCall(System.Action callBack, float delay) 
	{
		_countTimeToExecute = delay;
		_callback = callBack;
	}

	private string sceneToLoad;
	public void LoadScene(string scene, bool doNotHideOnLoad) 
	{
		sceneToLoad = scene;
		UILoadingPanelControl.SHOW_ON_LOAD = true;
		UILoadingPanelControl.DO_NOT_HIDE_ON_LOAD = doNotHideOnLoad;
		
		// The loading panel calls GoToScene through this callback, so sceneToLoad is stored before
		// the panel is shown.
		UILoadingPanelControl.instance.callback = GoToScene;
		UILoadingPanelControl.instance.showHide(true);
	}

	public void GoToScene() 
	{
		SoundManager.instance.CallBeforeLoadLevel();
		ConnectionManager.Instance.LoadLevelWithIndicator(sceneToLoad);
	}

	public void DelayedAllianceSet(JSONClass obj) {
		StartCoroutine(AllianceSet(obj));
	}

	public IEnumerator AllianceSet(JSONClass obj) {
		bool processed = false;
		// Polls once a second until both the player and the main menu controller exist; the
		// alliance info may be applied to the player on several passes before the menu is
		// notified.
		while (!processed) {
			yield return new WaitForSeconds(1f);
			if (PlayerManager.Instance != null && PlayerManager.Instance.player != null) {
				PlayerManager.Instance.player.SetAllianceInfo (obj);
				if (MainMenuController.Instance != null) {
					MainMenuController.Instance.AllianceInfoChanged(null);
					processed = true;
				}
			}
		}
	}
}
