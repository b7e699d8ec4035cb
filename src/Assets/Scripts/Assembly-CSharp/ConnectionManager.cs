using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BestHTTP;
using BestHTTP.WebSocket;
using SimpleJSON;
using System.Text.RegularExpressions;
using static CalvenoAnalytics;
using UnityEngine.SceneManagement;

public class ConnectionManager : MonoBehaviour, IForegroundController, IRemoteDataSubscriber, IOnSceneLoadedObserver {

	public ConnectionManager(){
		_instance = this;
	}

	public string sessionID;
	public TextAsset[] defaultJSONS;
	public JSONClass objData;
	public bool showPopupConnectionLost {
		get{ return _showPopupConnectionLost;}
		set{ _showPopupConnectionLost = value;}
	}
	public static string userID { get; private set; }

	public GameObject errorPanel;
	public GameObject commandErrorPanel;
	public GameObject yesNoPanel;

	public enum SERVICE {
		LOGIN,
		COMMANDS,
		STATS,
		PVP,
		GAME,
		PAYMENTS,
		PLAYER_STATES,
	}

	public const string PveEventsUrl = "https://tw-pve-event-maps.game-backend.example";

	private const string Https = "https://";
	private const string ErrorKey = "error";

	private const string EventKey = "event";
	private const string FunnelKey = "funnel";

	private const string PlayerKey = "player";
	private const string UUIDKey = "uuid";
	private const string TimeStampKey = "ts";
	private const string ReleaseKey = "release";
	private const string DeviceKey = "device";
	private const string PlatformKey = "platform";
	private const string OSKey = "os";
	private const string GroupKey = "group";
	private const string CTSKey = "cts";

	private const string MessageKey = "message";
	private const string TraceKey = "trace";
	private const string SceneKey = "scene";

	private const string MemoryKey = "memory";

	private const string StepKey = "step";

	private const string SignatureKey = "sign";

	private const string DumpKey = "trace";

	public const string PlatformValue = "android";

	public const string WsUrl = "wss://{0}/{1}?platform={2}&release={3}&version={4}";
	private const bool ShouldReconnect = true;
	private const float DefaultTimeout = 30f;
	private const int DefaultAttempts = 3;

	public bool online;
	public bool backToMainmenu;
	public bool showPopupCommandError;
	public bool errorIsInvalidtimestamp;
	public GameObject loadingPanelForTutorial;

	private SendingStats _errorStats;
	private SendingStats _eventStats;
	private SendingStats _funnelStats;
	private GameDataManager _gameDataMngr;
	private bool _showPopupConnectionLost;
	private bool _sendCrash;
	private int _jsonVersion = -1;
	private List<string> JSONSToDownload = new List<string>();
	private bool _firstLogin = true;
	private IConnectionManagerHelper _connectionManagerHelper;
	private BaseServerNotificationsHandler _baseNotificationHandler;
	public ObmelorDictionary<string, ObmelorDictionary<SERVICE, string>> dicEnvironments;
	public string ENV;
	public Action<string> actionCallback;
	public bool register;
	private static string _deviceIdentifier;
	private static string _deviceModel;

	public int JSONVersion
	{
		get
		{
			if (_jsonVersion == -1 && PlayerPrefs.HasKey("JSONVersion"))
			{
				_jsonVersion = PlayerPrefs.GetInt("JSONVersion");
			}

			return _jsonVersion;
		}
		set
		{
			_jsonVersion = value;
			PlayerPrefs.SetInt("JSONVersion", value);
		}
	}

	public static string DeviceIdentifier
	{
		get
		{
			if (string.IsNullOrEmpty (_deviceIdentifier))
			{
				_deviceIdentifier = Utils.GetUUID ();
			}

			return _deviceIdentifier;
		}
	}

	public static string DeviceModel
	{
		get
		{
			if (string.IsNullOrEmpty (_deviceModel))
			{
				_deviceModel = SystemInfo.deviceModel;
			}

			return _deviceModel;
		}
	}

	public static string OSName { get; private set; }

	public static string ConstantSessionID;
	public static int sessionStart;
	public static string StoredPlayer;
	public static string ConstantRandomSessionId;

	public string configExtension;
	public int configVersion;
	public Slider loadingBar;

	AsyncOperation loadingLevel;
	public static bool reloading = false;

	public bool crashedLastTime;
	public bool first;

	public Kong kong;
	string _storeUrl;
	JSONArray _twitterUrls;
	JSONArray _facebookUrls;
	[Tooltip("The app will try to open the app, but if fails because we haven't installed it on our device, will launch the browser after this delay")] public float SocialNetworkDelay = 0.5f;
	Coroutine _socialNetworkCoroutine;
	public JSONClass offers;
	private PvPResults _pvpResutls = new PvPResults();

	public bool dontShowCommandErrors = false;

	#region OVERRIDES

	public class SendingStats
	{
		int _module;
		int _range;
		bool _initialized;
		bool _canSendStats;
		bool _hasSentStats;
		bool _isFunnel;
		JSONArray _ignoredStats;
		string _userId = string.Empty;

		public SendingStats(bool isFunnel)
		{
			_initialized = false;
			_canSendStats = true;
			_hasSentStats = false;
			_isFunnel = isFunnel;
		}

		public void SetGlobals(int module, int range, JSONNode ignoredStats)
		{
			_initialized = true;
			_module = module;
			_range = range;
			_canSendStats = ((_module != 0) && (_range != 0)) || (_isFunnel && _hasSentStats);
			_ignoredStats = ignoredStats.AsArray;

			if(!string.IsNullOrEmpty(_userId))
			{
				SetUserId(_userId);
			}
		}

		public void SetUserId(string idStr)
		{
			_userId = idStr;

			if((_initialized == false) || (_module == 0) || (_range == 0))
			{
				return;
			}

			uint id = xxHash.CalculateHash(Encoding.UTF8.GetBytes(_userId), -1, 0);
			_canSendStats = ((id % _module) < _range);
		}

		public bool CanSendStatWithTracker(string tracker)
		{
			if((_ignoredStats != null) && _ignoredStats.Contains(tracker))
			{
				return false;
			}

			if(_canSendStats)
			{
				_hasSentStats = true;
			}

			return _canSendStats;
		}
	}

	static ConnectionManager _instance = null;

	public static ConnectionManager Instance
	{
		get
		{
			return _instance;
		}
	}

	public class PvPResults
	{
		public bool assigned = false;
		public bool retreat = false;
		public bool win = false;
		public string oponent;
		public string ranking;
		public int ts = 0;
		public int enemyLevel = 0;
		public int pilotsXp = 0;
		public List<PlayerPilot> alivePilots = null;
		public PVPResultData pvpResultsData = null;
		public JSONArray titansArray = null;
		public JSONClass titansJson = null;
		public JSONClass statsJson = null;
		public int damaged = 0;
		public int destroyed = 0;
		public string pvpName;

		public PvPResults(){}

		public void Set(bool inWin, string inOponent, List<GameObject> inTitans, string inRanking, int inTs, int inEnemyLevel)
		{
			this.win = inWin;
			this.oponent = inOponent;
			this.titansArray = ConnectionManagerHelperBestHTTP.CreateTitansArray (inTitans);
			this.pvpResultsData = EndSequenceManager.CreatePVPResultData (inTitans, this.win);
			this.pilotsXp = EndSequenceManager.CalculatePilotsXP (inTitans, out this.alivePilots);
			this.titansJson = Utils.Titans.GetTitansJson (inTitans);
			this.statsJson = Utils.Titans.GetTitansStats (inTitans);
			AnalyticsManager.CalculateDamagedDestroyedTitans (inTitans, out this.damaged, out this.destroyed);
			this.ranking = inRanking;
			this.ts = inTs;
			this.enemyLevel = inEnemyLevel;
			this.pvpName = MegaManagerBattle.instance.pvpName;
			this.assigned = true;
		}

		public void Clear()
		{
			this.titansArray = null;
			this.pvpResultsData = null;

			if( this.alivePilots != null ) this.alivePilots.Clear();
			this.alivePilots = null;

			this.assigned = false;
			this.titansJson = null;
			this.statsJson = null;
		}
	}
	#endregion
	void OnDestroy()
	{
		WebsocketsManager.ResetCallbacks ();
		commandErrorPanel = null;
		errorPanel = null;
		loadingBar = null;
		actionCallback = null;
		objData = null;
		loadingLevel = null;
		_connectionManagerHelper = null;
		_baseNotificationHandler.CleanUp();
		_baseNotificationHandler = null;
		CleanUpUtils.CleanUp(ref JSONSToDownload);
		CleanUpUtils.CleanUp(ref dicEnvironments);
		CleanUpUtils.CleanUp(ref defaultJSONS);

		if (_instance == this)
		{
			_instance = null;
		}
	}

	private void Awake()
	{
		OnSceneLoadedManager.Subscribe(this);
		InitSettings();

		//Check for crjes
		if(PlayerPrefs.HasKey("crashTest"))
		{
			if (!reloading)
				_sendCrash = true;
		}
		else
		{
			PlayerPrefs.SetString("crashTest", "1");
		}

		OSName = SystemInfo.operatingSystem;
		var firstIndex = OSName.IndexOf('(') - 1;
		if(firstIndex >= 0)
		{
			OSName = OSName.Remove(firstIndex, OSName.Length - firstIndex);
		}

		Screen.sleepTimeout = (int)SleepTimeout.NeverSleep;
		HTTPManager.UseAlternateSSLDefaultValue = true;
		WebsocketsManager.CleanUp();
		_baseNotificationHandler = new BaseServerNotificationsHandler();
		var timeoutObj = GameDataManager.Instance.GetGlobal(GLOBAL.WS_TIMEOUT);
		var attemptsObj = GameDataManager.Instance.GetGlobal(GLOBAL.WS_RECONNECT_ATTEMPTS);
		WebsocketsManager.Init(StartCoroutine, StopCoroutine, ShouldReconnect, timeoutObj != null? timeoutObj.AsFloat : DefaultTimeout, attemptsObj != null ? attemptsObj.AsInt : DefaultAttempts);
		WebsocketsManager.AddOnWSOpenedCallback (OnWSOpenedSubscribeCallback);

		_connectionManagerHelper = new ConnectionManagerHelperBestHTTP(this.GetUrl, this.StartCoroutine, this.JSONDownloaded);

		_gameDataMngr = GameDataManager.Instance;

		_errorStats = new SendingStats(false);
		_eventStats = new SendingStats(false);
		_funnelStats = new SendingStats(true);
	}

	void Start()
	{
		dontShowCommandErrors = false;
		AtlasResolver.SetErrorSender (SendError);
		ApplicationPauseManager.Instance.Register (this);
		InitEnvironments ();
		_instance = this;
		DontDestroyOnLoad(this);
		loadingBar.maxValue = 1.12f;
		Init();
		StoredPlayer = PlayerPrefs.GetString("storedPlayer", string.Empty);

		if (!reloading)
		{
			crashedLastTime = false;
			if (_sendCrash)
			{
				crashedLastTime = true;
				_sendCrash = false;
				StartCoroutine (SendCrash());
			}
		}
		reloading = false;
		InitAdjust();
	}

	bool OnReturn()
	{
		ShowYesNoPanel(LocalizationManager.Instance.GetText("LEAVE FORGE"), LocalizationManager.Instance.GetText("LEAVE FORGE. ARE YOU SURE?"), OnQuit);
		return true;
	}

	void OnQuit(bool quit)
	{
		if(quit)
		{
			ReturnHandlersManager.UnRegisterHandler(OnReturn);
			Application.Quit();
		}
		else
		{
			ReturnHandlersManager.RegisterHandler(OnReturn, false);
		}

		CloseYesNoPanel();
	}

	void InitSettings()
	{
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = 30;
	}

	void OnWSOpenedSubscribeCallback(string openedWsUrl)
	{
		DebugUtils.Log("ConnectionManager::OnWSOpenedSubscribeCallback", Color.magenta);

		var wsUrl = GetCommandsWebSocketUrl();

		if(wsUrl == openedWsUrl)
		{
			WebsocketsManager.Subscribe(wsUrl, _baseNotificationHandler);
			WebsocketsManager.Subscribe(wsUrl, this);
		}
	}



	#region Adjust

	public void InitAdjust()
	{
	}

	#endregion

	#region Facebook
	public void OnFacebookInitiated()
	{
	}
	#endregion

	void Update()
	{
		if(backToMainmenu)
		{
			backToMainmenu = false;
			BackToMenu();
		}

		if(showPopupCommandError)
		{
			showPopupCommandError = false;
			ShowCommandErrorPanel();
		}

		if(showPopupConnectionLost)
		{
			showPopupConnectionLost = false;
			ConnectionLost();
		}

		if (actionCallback != null)
		{
			actionCallback(string.Empty);
			actionCallback = null;
		}

		if (loadingLevel != null) 
		{
			if(!loadingLevel.isDone)
			{
				if (!loadingBar.gameObject.activeSelf) 
				{
					loadingBar.gameObject.SetActive(true);
				}
				float initValue = register ? 0.8181818f : 0.8f;

				loadingBar.value = 0.12f + Mathf.Lerp(initValue, 1f, loadingLevel.progress);
			}
			else
			{
				loadingLevel = null;
				loadingBar.gameObject.SetActive(false);

				if (register)
				{
					RegisterEvent(REGISTER_EVENT.SCENE_LOADED);
				}
				else
				{
					LoginEvent(LOGIN_EVENT.SCENE_LOADED);
				}

				register = false;

			}
		}
	}

	void InitEnvironments()
	{
		dicEnvironments = new ObmelorDictionary<string, ObmelorDictionary<SERVICE, string>> ();
		ObmelorDictionary<SERVICE, string> dicInt = new ObmelorDictionary<SERVICE, string> ();
		dicInt.Add (SERVICE.LOGIN, "int-login.game-backend.example/tw");
		dicInt.Add (SERVICE.COMMANDS, "int-tw-server.game-backend.example");
		dicInt.Add (SERVICE.PVP, "int-tw-player-maps.game-backend.example");
		dicInt.Add (SERVICE.GAME, "int-tw-services.game-backend.example");
		dicInt.Add (SERVICE.STATS, "int-stats.game-backend.example/tw");
		dicInt.Add (SERVICE.PAYMENTS, "int-payments.game-backend.example/tw");
		dicInt.Add (SERVICE.PLAYER_STATES, "int-tw-player-states.game-backend.example");
		dicEnvironments.Add ("INT", dicInt);

		ObmelorDictionary<SERVICE, string> dicQa = new ObmelorDictionary<SERVICE, string> ();
		dicQa.Add (SERVICE.LOGIN, "qa-login.game-backend.example/tw");
		dicQa.Add (SERVICE.COMMANDS, "qa-tw-server.game-backend.example");
		dicQa.Add (SERVICE.PVP, "qa-tw-player-maps.game-backend.example");
		dicQa.Add (SERVICE.GAME, "qa-tw-services.game-backend.example");
		dicQa.Add (SERVICE.STATS, "qa-stats.game-backend.example/tw");
		dicQa.Add (SERVICE.PAYMENTS, "qa-payments.game-backend.example/tw");
		dicQa.Add (SERVICE.PLAYER_STATES, "qa-tw-player-states.game-backend.example");
		dicEnvironments.Add ("QA", dicQa);

		ObmelorDictionary<SERVICE, string> dicPre = new ObmelorDictionary<SERVICE, string> ();
		dicPre.Add (SERVICE.LOGIN, "pre-login.game-backend.example/tw");
		dicPre.Add (SERVICE.COMMANDS, "pre-tw-server.game-backend.example");
		dicPre.Add (SERVICE.PVP, "pre-tw-player-maps.game-backend.example");
		dicPre.Add (SERVICE.GAME, "pre-tw-services.game-backend.example");
		dicPre.Add (SERVICE.STATS, "pre-stats.game-backend.example/tw");
		dicPre.Add (SERVICE.PAYMENTS, "pre-payments.game-backend.example/tw");
		dicPre.Add (SERVICE.PLAYER_STATES, "pre-tw-player-states.game-backend.example");
		dicEnvironments.Add ("PRE", dicPre);

		ObmelorDictionary<SERVICE, string> dicProd = new ObmelorDictionary<SERVICE, string> ();
		dicProd.Add (SERVICE.LOGIN, "login.game-backend.example/tw");
		dicProd.Add (SERVICE.COMMANDS, "tw-server.game-backend.example");
		dicProd.Add (SERVICE.PVP, "tw-player-maps.game-backend.example");
		dicProd.Add (SERVICE.GAME, "tw-services.game-backend.example");
		dicProd.Add (SERVICE.STATS, "stats.game-backend.example/tw");
		dicProd.Add (SERVICE.PAYMENTS, "payments.game-backend.example/tw");
		dicProd.Add (SERVICE.PLAYER_STATES, "tw-player-states.game-backend.example");
		dicEnvironments.Add ("PROD", dicProd);

		if (PlayerPrefs.HasKey ("ENV")) {
			ENV = PlayerPrefs.GetString ("ENV");
		} else {
			ENV = "INT";
			PlayerPrefs.SetString ("ENV", ENV);
		}
	}

	public void SetEnvironment(string aEnv)
	{
		ENV = aEnv;
		PlayerPrefs.SetString ("ENV", ENV);
	}

	public string GetUrl(SERVICE service)
	{
		if (dicEnvironments == null) {
			InitEnvironments ();
		}
		return dicEnvironments["PROD"] [service];
	}

	public string GetUrl(SERVICE service, string aEnvironment)
	{
		if (dicEnvironments == null) {
			InitEnvironments ();
		}
		return dicEnvironments[aEnvironment] [service];
	}

	void InternetAvailable()
	{
		if (register)
		{
			PlayerPrefs.SetString("player_state_version", Constants.Release);
			StartLogin(LoggedFirstSession, NotLoggedFirstSession);
		}
		else
		{
			CommandManager.Instance.Init(WSConnected, WSNotConnected);
		}
	}

	void InternetNotAvailable()
	{
		if (register)
		{
			NotLoggedFirstSession(string.Empty);
		}
		else
		{
			WSNotConnected(string.Empty);
		}
	}

	void Init()
	{
		yesNoPanel.SetActive (false);
		errorPanel.SetActive (false);
		commandErrorPanel.SetActive(false);
		SetUserId(PlayerPrefs.GetString("userId"));

		if (TutorialManager.AFTER_LOGIN_GO_TO_MAP) {
			loadingPanelForTutorial.SetActive (true);
		}

		if (string.IsNullOrEmpty(userID))
		{
			register = true;
			sessionID = xxHash.CalculateHash(Encoding.UTF8.GetBytes(Utils.GenerateUID()), -1, 0).ToString();
			PlayerPrefs.SetString("session_id", sessionID);
			ObmelorRandomManager.Instance.seed = sessionID;
			PlayerPrefs.SetString("seed", sessionID);
			PlayerPrefs.DeleteKey("forceUpgrade");
		}
		else
		{
			register = false;
			sessionID = PlayerPrefs.GetString("session_id");
			ObmelorRandomManager.Instance.seed = PlayerPrefs.GetString("seed");
		}

		InternetAvailable();
	}

	public void LoggedFirstSession(string response)
	{
		JSONClass dat = JSON.Parse(response).AsObject;
		string st = dat["status"].Value;
		Debug.Log(dat);

		if (st == "success")
		{
			JSONClass data = JSON.Parse(response).AsObject["data"].AsObject;
			SetUserId(data[PlayerKey].Value);
			PlayerPrefs.DeleteKey("forceUpgrade");
			int group = 0;

			if (data.ContainsKey(GroupKey) &&
			    data[GroupKey].Value != null &&
			    data[GroupKey].Value != "0" &&
			    data[GroupKey].Value.Length == 1 &&
			    Regex.IsMatch(data[GroupKey].Value, "[a-z]"))
			{
				char groupChar = data[GroupKey].Value.ToLower().ToCharArray()[0];
				char aChar = 'a';

				group = (groupChar - aChar) + 1;
			}

			JSONVersion = data["version"].AsInt;
			PlayerPrefs.SetInt(GroupKey, group);

			AnalyticsManager.Instance.SetAge(group + 17);

			SetUserId(userID);

			RegisterEvent(REGISTER_EVENT.REGISTERED);
		}

		LoggedIn(response);
	}

	public void NotLoggedFirstSession(string response)
	{
		LoginError(response);
		//First Session ERROR
	}

	public void WSConnected(string response)
	{
		StartLogin(LoggedIn, LoginError);
	}

	public void WSNotConnected(string response)
	{
		Debug.Log("<color=cyan>WS Not Connected</color>");
		showPopupConnectionLost = true;
	}

	public void SetEventData(JSONClass data)
	{
		data[ReleaseKey] = Constants.Release;
		data[PlatformKey] = PlatformValue;
		data[PlayerKey] = userID;
		data[DeviceKey] = DeviceModel;
		data[UUIDKey] = DeviceIdentifier;
		data[OSKey] = OSName;
	}

	void SetLoginData(JSONClass data)
	{
		data[TimeStampKey] = new JSONData(Utils.GetTimestamp());
		data[ReleaseKey] = Constants.Release;
		data[PlatformKey] = PlatformValue;
		data[PlayerKey] = userID;
		data[DeviceKey] = DeviceModel;
		data[UUIDKey] = Utils.GenerateUID();
		data[SignatureKey] = GenerateSignature();
		data[OSKey] = OSName;
	}

	private void FillStatsData(JSONClass data)
	{
		SetEventData(data);
		data[GroupKey] = new JSONData(PlayerPrefs.GetInt(GroupKey));
		data[CTSKey] = new JSONData(Utils.GetTimestamp());
	}

	public void StartLogin(Action<string> loggedCallback, Action<string> loggedErrorCallback)
	{
		if (register)
		{
			RegisterEvent(REGISTER_EVENT.TRY_REGISTER);
			_firstLogin = false;
		}
		else
		{
			LoginEvent(LOGIN_EVENT.TRY_LOGIN);
		}

		string endPoint = string.Format("/{0}", register ? string.Empty : userID);

		JSONClass data = new JSONClass ();
		SetLoginData (data);
		data ["lang"] = PlayerPrefs.HasKey ("options") ? JSON.Parse(PlayerPrefs.GetString ("options")).AsObject["lang"].Value : Utils.GetDefaultLanguage();
		data = Utils.EscapeJSON (data);

		_connectionManagerHelper.HTTPRequest(Constants.LoginSignature, Https + GetUrl(SERVICE.LOGIN), endPoint, data, null, loggedCallback, loggedErrorCallback, false);
	}

	public void SendPurchaseRequest(JSONClass json, Action<string> onSuccess, Action<string> onFail)
	{
		SetEventData (json);
		_connectionManagerHelper.HTTPPostRequest(Constants.PaymentsSignature, Https + GetUrl(SERVICE.PAYMENTS), "/validate", null, json, false, onSuccess, onFail);
	}

	public enum eErrorType
	{
		error,
		crash,
		purchase_error,
		memory_warning,
		memory_stats,
	}

	private void SendError(eErrorType errorType, JSONClass data = null)
	{
		SendError(errorType, string.Empty, string.Empty, data);
	}

	private void SendError(eErrorType errorType, string errorMsg, string stacktrace, JSONClass data = null)
	{
		string errorTypeStr = errorType.ToString();

		if((_errorStats != null) && !_errorStats.CanSendStatWithTracker(errorTypeStr))
		{
			return;
		}

		if (data == null)
		{
			data = new JSONClass();
		}

		data.Add(ErrorKey, errorTypeStr);
		FillStatsData(data);
		
		if (!string.IsNullOrEmpty(errorMsg))
		{
			data.Add(MessageKey, errorMsg);
		}
		
		if (!string.IsNullOrEmpty(stacktrace))
		{
			data.Add(TraceKey, stacktrace);
		}
		
		data.Add(SceneKey, SceneManager.GetActiveScene().name);
		
		if(_connectionManagerHelper != null)
		{
			_connectionManagerHelper.HTTPPostRequest(Constants.StatsSignature, Https + GetUrl(SERVICE.STATS), "/client/error/log", null, data, true, null, null);
		}
		else
		{
			Debug.LogError("Tried to send an Error when ConnectionManager is dead...");
		}
	}

	public void SendError(string error)
	{
		JSONClass data = new JSONClass();
		SendError(eErrorType.error, error, Environment.StackTrace, data);
	}

	public void SendError(string error, string stacktrace)
	{
		JSONClass data = new JSONClass();
		SendError(eErrorType.error, error, stacktrace, data);
	}

	public void SendPurchaseError(string error)
	{
		SendError(eErrorType.purchase_error, error, string.Empty);
	}

	public IEnumerator SendCrash()
	{
		yield return new WaitForSeconds(0.5f);

		SendError(eErrorType.crash);
	}

	void RequestOffers ()
	{
		JSONClass request = new JSONClass();
		
		request["channel"] = "settings";
		request["type"] = "login";
		JSONClass pushData = new JSONClass ();
		var pnToken = NotificationManager.Instance.GetTokenString();
		if (!string.IsNullOrEmpty (pnToken)) {
			pushData ["token"] = pnToken;
		}
		request["data"] = pushData;
		
		WebsocketsManager.Send(ConnectionManager.Instance.GetCommandsWebSocketUrl(), request.ToString());
	}

	public void LoggedIn(string response)
	{
		if (register)
		{
			RegisterEvent(REGISTER_EVENT.LOGGED);
		}
		else
		{
			LoginEvent(LOGIN_EVENT.LOGGED);
		}

		JSONClass dat = JSON.Parse(response).AsObject;
		string st = dat["status"].Value;
		if (st == "success" || st == "update")
		{
			PlayerPrefs.DeleteKey("forceUpgrade");
			objData = dat["data"].AsObject;
			var urls = objData["urls"].AsObject;
			_storeUrl = urls["store"].Value;
			_twitterUrls = urls["twitter"].AsArray;
			_facebookUrls = urls["facebook"].AsArray;

			int time = Utils.GetTimestamp();

			GlobalVariables.SHOW_UPDATE_GAME = (st == "update");
			CustomTime.serverTime = System.Convert.ToDouble(objData[TimeStampKey].AsInt);

			configExtension = objData["extension"].Value;

			sessionID = objData["session"].Value;
			sessionStart = Utils.GetTimestamp();
			ConstantRandomSessionId = Utils.GenerateRandomSessionId();
			ConstantSessionID = sessionID;

			configVersion = objData["version"].AsInt;
			int group = 0;

			if (objData.ContainsKey(GroupKey) &&
			    objData[GroupKey].Value != null &&
			    objData[GroupKey].Value != "0" &&
			    objData[GroupKey].Value.Length == 1 &&
			    Regex.IsMatch(objData[GroupKey].Value, "[a-z]"))
			{
				char groupChar = objData[GroupKey].Value.ToLower().ToCharArray()[0];
				char aChar = 'a';

				group = (groupChar - aChar) + 1;
			}

			JSONVersion = objData["version"].AsInt;
			PlayerPrefs.SetInt(GroupKey, group);
			AnalyticsManager.Instance.SetAge(group + 17);

			if (string.IsNullOrEmpty(sessionID))
				sessionID = "165761765";

			ObmelorRandomManager.Instance.seed = sessionID;
			PlayerPrefs.SetString("session_id", sessionID);

			string newUserId = objData[PlayerKey].Value;

			if (string.IsNullOrEmpty(userID))
			{
				SetUserId(newUserId);
			}

			if (!string.IsNullOrEmpty(userID) && (userID != newUserId))
			{
				SetUserId(newUserId);
			}

			online = true;

			CommandManager.Instance.Init(null, null);

			DownloadJSONS();
		}
		else if (st == "upgrade")
		{
			_storeUrl = dat["data"].AsObject["url"].Value;
			PlayerPrefs.SetInt("forceUpgrade", 1);
			PopupManager.Instance.ShowAlertPopupNoCloseButton("UPGRADE REQUIRED", "We have released a new version of the game. Please install it from the Store to enjoy all the new features we've added in!", GoToStore);
		}
		else
		{
			LoginError(response);
		}
	}

	public void GoToStore()
	{
		if (string.IsNullOrEmpty(_storeUrl))
		{
			_storeUrl = string.Format("market://details?id={0}", Application.bundleIdentifier);
		}

		Application.OpenURL(_storeUrl);
	}

	public void RateUs()
	{
		if(!string.IsNullOrEmpty(_storeUrl))
		{
			Application.OpenURL(_storeUrl);
		}
	}

	public void OpenTwitter()
	{
		if(_twitterUrls != null && _twitterUrls.Count == 2)
		{
			_socialNetworkCoroutine = StartCoroutine(OpenSocialNetwork(_twitterUrls));
		}
	}

	public void OpenFacebook()
	{
		if(_facebookUrls != null && _facebookUrls.Count == 2)
		{
			_socialNetworkCoroutine = StartCoroutine(OpenSocialNetwork(_facebookUrls));
		}
	}

	IEnumerator OpenSocialNetwork(JSONArray urls)
	{
		CancelSocialNetworkCoroutine();
		Application.OpenURL(urls[0].Value);
		yield return new WaitForSeconds(SocialNetworkDelay);
		Application.OpenURL(urls[1].Value);
	}

	void CancelSocialNetworkCoroutine()
	{
		if(_socialNetworkCoroutine != null)
		{
			StopCoroutine(_socialNetworkCoroutine);
		}

		_socialNetworkCoroutine = null;
	}

	public void LoginError(string response)
	{
		if (PlayerPrefs.HasKey("forceUpgrade"))
		{
			PopupManager.Instance.ShowAlertPopup("UPGRADE REQUIRED", "We have released a new version of the game. Please install it from the Store to enjoy all the new features we've added in!", GoToStore, false, false);
			return;
		}

		DebugUtils.Log (response, Color.red);

		ConstantSessionID = UnityEngine.Random.Range(0, 10000000).ToString();
		sessionStart = Utils.GetTimestamp();
		online = false;
		ConnectionLost ();
	}

	public void ShowErrorPopup(string message)
	{
		errorPanel.GetComponent<PopupAlert>().Init(LocalizationManager.Instance.GetText("NO CONNECTION"), LocalizationManager.Instance.GetText("PLEASE CHECK  CONNECTION OR SELECT PLAY OFFLINE."), PopupErrorClosedNoOffline, false, false, null);
		errorPanel.SetActive(true);
	}
	
	public void ShowExistingAccountPopup(string sTitle, string sDesc, Action<bool> callback)
	{
		ShowYesNoPanel(sTitle, sDesc, callback);
	}

	public void ShowYesNoPanel(string sTitle, string sDesc, Action<bool> callback)
	{
		yesNoPanel.GetComponent<PopupYesNo>().Init(sTitle, sDesc, callback, 0f, CloseYesNoPanel);
		yesNoPanel.SetActive(true);
	}

	public void CloseYesNoPanel()
	{
		yesNoPanel.SetActive(false);
	}

	public void ShowCommandErrorPanel()
	{
		if (dontShowCommandErrors) {
			return;
		}
		
		TutorialManager.AFTER_LOGIN_GO_TO_MAP = false;
		commandErrorPanel.SetActive(true);
		string title = errorIsInvalidtimestamp ? LocalizationManager.Instance.GetText("LOST IN TIME") : LocalizationManager.Instance.GetText("AN ERROR HAS OCCURRED");
		string desc = errorIsInvalidtimestamp ? LocalizationManager.Instance.GetText("We've detected the current time zone defined in your device does not match the actual time of your country. Please check your device options and choose \"Set Automatically\" from \"Settings > General > Data & Time\" to solve the issue.") : LocalizationManager.Instance.GetText("Please reload the game and try again. Apologies for the inconvenience.");
		errorIsInvalidtimestamp = false;
		commandErrorPanel.GetComponent<PopupAlert>().Init(title, desc, CommandErrorPanelClosed, true, true, null);
	}

	public void CommandErrorPanelClosed()
	{
		BackToMenu();
	}

	public void PopupErrorClosedNoOffline()
	{
		Init();
	}

	public void PopupErrorClosed(bool res)
	{
		int group = 0;
		if (PlayerPrefs.HasKey(GroupKey))
		{
			group = PlayerPrefs.GetInt(GroupKey);
		}
		AnalyticsManager.Instance.SetAge(group + 17);

		if (res)
		{
			Init();
		}
		else
		{
			CopyDefaultJSONs();

		}
	}

	string GenerateURLForHTTPGet(string url, JSONClass objGet, bool skipLoginUrl = false)
	{
		string tmpURL = skipLoginUrl ? string.Empty : (Https + this.GetUrl(SERVICE.LOGIN));

		if (!string.IsNullOrEmpty(url))
		{
			tmpURL += url;
		}

		if (objGet != null)
		{
			tmpURL += "?";
			foreach(KeyValuePair<string, JSONNode> kvp in objGet)
			{
				tmpURL += string.Format("{0}={1}&", kvp.Key, kvp.Value.Value);
			}
		}
		return tmpURL;
	}

	public IEnumerator CallService(string salt, string endpoint, string method, ObmelorDictionary<string, string> param, Action<JSONClass> callback, Action<string> errorCallback, SERVICE service = SERVICE.GAME)
	{
		yield return _connectionManagerHelper.CallService(salt, endpoint, method, param, callback, errorCallback, service);
	}

	void DownloadJSONS()
	{
		if (register)
		{
			RegisterEvent(REGISTER_EVENT.DOWNLOAD_JSONS);
		}
		else
		{
			LoginEvent(LOGIN_EVENT.DOWNLOAD_JSONS);
		}

		foreach (KeyValuePair<string, JSONNode> kvp in objData["config"].AsObject)
		{
			if (!PlayerPrefs.HasKey(kvp.Key) || PlayerPrefs.GetString(kvp.Key) != kvp.Value.Value)
			{
				JSONSToDownload.Add(kvp.Key);
				_connectionManagerHelper.DownloadJSON(kvp.Key, (string)(kvp.Value), configExtension);
			}
		}

		if (JSONSToDownload.Count == 0)
		{
			AllJSONSDownloaded();
		}
	}

	void CopyDefaultJSONs()
	{
		foreach (TextAsset defaultJSON in defaultJSONS)
		{
			string text = defaultJSON.text;
			ConnectionManagerUtils.SaveJSON(defaultJSON.name, text, false);
		}
		
		AllJSONSDownloaded();
	}
	
	public void CopyDefaultTexts()
	{
		foreach (TextAsset defaultJSON in this.defaultJSONS)
		{
			if (defaultJSON.name == "texts")
			{
				string text = defaultJSON.text;
				ConnectionManagerUtils.SaveJSON(defaultJSON.name, text, false);
			}
		}
	}

	void JSONDownloaded(string json)
	{
		JSONSToDownload.Remove (json);
		if (JSONSToDownload.Count == 0)
		{
			AllJSONSDownloaded();
		}
	}

	IEnumerator Increible()
	{
		RequestOffers();

		Debug.Log ("MainMenuStaticVariables.DONT_LOAD_CHECKPOINT = false;");
		MainMenuStaticVariables.DONT_LOAD_CHECKPOINT = false;
		AnalyticsManager.Instance.SetUserId (userID);
		MegaManager.Instance.Init();
		ReturnHandlersManager.RegisterHandler(OnReturn, true);
		ReturnHandlersManager.SetInited(true);

		var timeoutObj = _gameDataMngr.GetGlobal(GLOBAL.WS_TIMEOUT);
		var attemptsObj = _gameDataMngr.GetGlobal(GLOBAL.WS_RECONNECT_ATTEMPTS);
		float timeOut = Mathf.Min(timeoutObj != null? timeoutObj.AsFloat : DefaultTimeout, DefaultTimeout);
		int attempts = Mathf.Min(attemptsObj != null ? attemptsObj.AsInt : DefaultAttempts, DefaultAttempts);
		WebsocketsManager.SetReconnectData(ShouldReconnect, timeoutObj != null? timeoutObj.AsFloat : DefaultTimeout, attemptsObj != null ? attemptsObj.AsInt : DefaultAttempts);

		AnalyticsManager.Instance.SessionStart (ConstantRandomSessionId, sessionStart, true);
		
		AccountsManager.Instance.SilentSignIn();

		UILoadingPanelControl.SHOW_ON_LOAD = true;

		if (register)
		{
			RegisterEvent(REGISTER_EVENT.TRY_LOAD_SCENE);
		}
		else
		{
			LoginEvent(LOGIN_EVENT.TRY_LOAD_SCENE);
		}

		if(TutorialManager.instance.TestIfRunTutorial() == true)
		{
			TutorialManager.instance.FinishCinematic();

			PlayerManager.Instance.SetInitPlayer();
		}

		var sceneName = TutorialManager.instance.checkPointsManager.CheckCheckPoint(true);
		
		if(string.IsNullOrEmpty(sceneName))
		{
			sceneName = "MainMenuSceneAndroid";
		}

		if(sceneName == "MainMenuSceneAndroid" && !TutorialManager.instance.active)
		{
			UILoadingPanelText.instance.ShowHide(true);
		}

		loadingLevel = SceneLoaderHelper.LoadSceneAsync(sceneName);

		MainMenuController.fromLogin = true;

		yield return new WaitForSeconds(0f);
	}

	void AllJSONSDownloaded()
	{
		#if UNITY_ANDROID
		Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
		#endif
		StartCoroutine(Increible());
	}

	public void BackToMenu()
	{
		reloading = true;
		SceneLoaderHelper.LoadScene("ReloadingScene");
	}

	public void OnLevelWasLoadedEx(string loadedLevelName)
	{
		if (loadedLevelName == "ReloadingScene")
		{
			ReloadingSceneLoaded();
		}
	}

	public void ReloadingSceneLoaded()
	{
		if(PopupManager.Instance != null)
		{
			Destroy(PopupManager.Instance.gameObject);
		}

		DestroyImmediate(gameObject);
		SceneLoaderHelper.LoadScene(0);
	}

	public void LoadLevelWithIndicator(string levelName)
	{
		Resources.UnloadUnusedAssets();
		#if UNITY_ANDROID
		Handheld.StartActivityIndicator();
		#endif
		StartCoroutine(LoadNoseQuePoneDeNombre(levelName));
	}

	IEnumerator LoadNoseQuePoneDeNombre(string levelName)
	{
		SceneLoaderHelper.LoadScene(levelName);
		yield return new WaitForSeconds(0f);
		#if UNITY_ANDROID
		Handheld.StopActivityIndicator();
		#endif
	}

	public string GenerateSignature()
	{
		string rnd = UnityEngine.Random.Range(100, 999).ToString();
		string ext = Constants.LoginSignature;

		ext += Constants.Release;
		ext += register ? "0" : userID;
		ext += Utils.GenerateUID();
		ext += rnd;

		ext = rnd + xxHash.CalculateHash (Encoding.UTF8.GetBytes (ext), -1, 0).ToString ();

		return ext;
	}


	public bool SendEvent(string tracker, CalvenoAnalyticsPacket packet, Action<string> okCallback, Action<string> errorCallback)
	{
		if((_eventStats != null) && !_eventStats.CanSendStatWithTracker(tracker))
		{
			return false;
		}

		JSONClass data = (JSONClass)JSON.Parse(packet.packet);
		data.Add(EventKey, tracker);
		FillStatsData(data);

		if(_connectionManagerHelper != null)
		{
			_connectionManagerHelper.HTTPPostRequest(Constants.StatsSignature, Https + GetUrl(SERVICE.STATS), "/client/event/log", null, data, false, okCallback, errorCallback);
		}
		else
		{
			Debug.LogError("Tried to send an Event when ConnectionManager is dead...");
		}

		return true;
	}

	public bool SendFunnel(string tracker, CalvenoAnalyticsPacket packet, Action<string> okCallback, Action<string> errorCallback)
	{
		if((_funnelStats != null) && !_funnelStats.CanSendStatWithTracker(tracker))
		{
			return false;
		}

		JSONClass data = (JSONClass)JSON.Parse(packet.packet);
		data.Add(FunnelKey, tracker);
		FillStatsData(data);

		if(_connectionManagerHelper != null)
		{
			_connectionManagerHelper.HTTPPostRequest(Constants.StatsSignature, Https + GetUrl(SERVICE.STATS), "/client/funnel/log", null, data, false, okCallback, errorCallback);
		}
		else
		{
			Debug.LogError("Tried to send a Funnel when ConnectionManager is dead...");
		}

		return true;
	}

	public void SendMemoryWarning(string memory)
	{
		JSONClass data = new JSONClass();

		data.Add(MemoryKey, memory);
		SendError(eErrorType.memory_warning, data);
	}

	public void SendMemoryStats(JSONClass traceData)
	{
		if (string.IsNullOrEmpty (userID)) {
			return;
		}

		JSONClass data = new JSONClass ();
		data [TraceKey] = traceData.Value;
		data [StepKey] = string.IsNullOrEmpty (ConstantRandomSessionId) ? "0" : (long.Parse (ConstantRandomSessionId) % 32767).ToString ();

		SendError(eErrorType.memory_stats, data);
	}

	public void SendCrashDumps()
	{
		string[] pushKeyValues = {
			UUIDKey, DeviceIdentifier,
			DeviceKey, DeviceModel, 
			PlayerKey, userID, 
			PlatformKey, PlatformValue, 
			ReleaseKey, Constants.Release, 
			SceneKey, "Javito" };

		WKCrashRepoterMethods.iOSTransferCrashLogs (Https + GetUrl(SERVICE.STATS) + "/client/error/log", DumpKey, pushKeyValues, pushKeyValues.Length >> 1);
	}

	public PvPResults GetPvPResults()
	{
		return _pvpResutls;
	}

	public bool ArePvPResultsStored()
	{
		return _pvpResutls.assigned;
	}

	public void SetPvPResultsStored(bool stored)
	{
		_pvpResutls.assigned = stored;
	}

	public void ResendPvPResults()
	{
		_connectionManagerHelper.SendPVPResult (_pvpResutls.win, _pvpResutls.oponent, null, _pvpResutls.ranking, _pvpResutls.ts, _pvpResutls.enemyLevel, _pvpResutls.titansArray);
	}

	public void StorePvPResults(bool win, string oponent, List<GameObject> titans, string ranking, int ts, int enemyLevel)
	{
		_pvpResutls.Set(win, oponent, titans, ranking, ts, enemyLevel);
	}

	public void SendPVPResult(bool win, string oponent, List<GameObject> titans, string ranking, int ts, int enemyLevel)
	{
		_connectionManagerHelper.SendPVPResult (win, oponent, titans, ranking, ts, enemyLevel);
	}

	public bool OnOpen(WebSocket ws) {
		if(ArePvPResultsStored()){
			ResendPvPResults();
		}
		return false;
	}
	public bool OnClosed(WebSocket ws, UInt16 code, string message) {return false;}
	public bool OnMessage(WebSocket ws, string message) {return false;}
	public bool OnMessageNotHandled(WebSocket ws, string message) {return false;}
	public bool OnError(WebSocket ws, Exception ex) {return false;}

	public void SendCalvenoAnalytics(string ev, Dictionary<string, object> dic)
	{
		StartCoroutine(WaitForCalvenoAnalytics(ev, dic));
	}

	private JSONData GetTutorialStep()
	{
		return new JSONData(TutorialManager.instance != null && TutorialManager.instance.active ? TutorialManager.instance.stepId : (short)-1);
	}

	private IEnumerator WaitForCalvenoAnalytics(string ev, Dictionary<string, object> dic)
	{
		while(CalvenoAnalytics.Instance == null)
		{
			yield return null;
		}

		CalvenoAnalytics.Instance.SendEvent(ev, dic);
	}

	public void CheckJSONVersion(string response)
	{
		var json = JSONNode.Parse (response);

		if(json != null && json.AsObject != null && json.AsObject["status"].Value == "success" && json.AsObject["data"].AsObject.ContainsKey("version"))
		{
			var version = json.AsObject["data"].AsObject["version"].AsInt;

			if(version > configVersion)
			{
				BackToMenu();
			}
		}
	}

	public string GetCommonParams()
	{
		string requestBody = string.Format ("&uuid={0}&release={1}&platform={2}&player={3}&device={4}", DeviceIdentifier, Constants.Release, PlatformValue, userID, WWW.EscapeURL(DeviceModel));

		return requestBody;
	}

	#region COMMANDS

	public void CommandsSent (string response)
	{
	}

	#endregion

	#region IForegroundController

	public void OnForeground()
	{
		WebsocketsManager.OnUnPaused ();
		if (CommandManager.Instance != null) {
			CommandManager.Instance.UnPaused ();
		}
	}

	void OnApplicationPause(bool isPaused)
	{
		CancelSocialNetworkCoroutine();
	}

	public void OnApplicationQuit()
	{
		if (PlayerPrefs.HasKey("crashTest"))
		{
			PlayerPrefs.DeleteKey("crashTest");
		}
	}

	public void OnBackground()
	{
		PlayerPrefs.DeleteKey("crashTest");

		if (CommandManager.Instance != null) {
			CommandManager.Instance.Paused ();
		}
		WebsocketsManager.OnPaused ();
	}
	#endregion

	public void RegisterEvent(REGISTER_EVENT ev)
	{
		AnalyticsManager.Instance.Register(ev);
		loadingBar.value = 0.12f + (int)ev / 11f;
	}

	public void LoginEvent(LOGIN_EVENT ev)
	{
		AnalyticsManager.Instance.Login(ev);
		loadingBar.value = 0.12f + (int)ev / 10f;
	}

	public void ConnectionLost()
	{
		TutorialManager.AFTER_LOGIN_GO_TO_MAP = false;
		GlobalVariables.AUTOBATTLE = false;

		if (dontShowCommandErrors) {
			return;
		}

		PopupManager.Instance.ShowAlertPopupNoCloseButton(LocalizationManager.Instance.GetText("CONNECTION ERROR"),
		                                                         LocalizationManager.Instance.GetText("Your internet connection failed.\nPlease reload the game to save your progression."), ConnectionLostClosed);
	}

	public void ConnectionLostClosed()
	{
		backToMainmenu = true;
	}

	#region PUBLIC

	public string GetCommandsWebSocketUrl()
	{
		var url = GetUrl(SERVICE.COMMANDS);
		return string.Format(WsUrl, url, userID, PlatformValue, Constants.Release, JSONVersion);
	}

	public void Relog(string newUserId)
	{
		SetUserId(newUserId);
		backToMainmenu = true;
	}

	private void SetUserId(string id)
	{
		userID = id;
		_errorStats.SetUserId(userID);
		_eventStats.SetUserId(userID);
		_funnelStats.SetUserId(userID);
		PlayerPrefs.SetString("userId", id);
		PlayerPrefs.Save();
		_connectionManagerHelper.SetUserData(id, DeviceIdentifier, DeviceModel);

		if(kong != null)
		{
			kong.SetCommonProps();
		}
	}

	#region IRemoteDataSubscriber
	public void GlobalsParsed()
	{
		_errorStats.SetGlobals(_gameDataMngr.globals["STAT_ERROR_MODULE"].AsInt, _gameDataMngr.globals["STAT_ERROR_RANGE"].AsInt, _gameDataMngr.globals["STAT_ERROR_IGNORE"]);
		_eventStats.SetGlobals(_gameDataMngr.globals["STAT_EVENT_MODULE"].AsInt, _gameDataMngr.globals["STAT_EVENT_RANGE"].AsInt, _gameDataMngr.globals["STAT_EVENT_IGNORE"]);
		_funnelStats.SetGlobals(_gameDataMngr.globals["STAT_FUNNEL_MODULE"].AsInt, _gameDataMngr.globals["STAT_FUNNEL_RANGE"].AsInt, _gameDataMngr.globals["STAT_FUNNEL_IGNORE"]);
	}
	#endregion
	#endregion
}
