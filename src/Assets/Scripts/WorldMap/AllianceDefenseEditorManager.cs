/*
 * Runs the alliance defense map editor. It fetches the alliance map from the server, either
 * directly in initial editing or after a status call that supplies the map hash, and falls back to
 * a locally saved map when the server has no layout. It then builds the scenario, adds any missing
 * slots and gives each slot a turret budget in a dictionary keyed by slot object. Tap placement in
 * Update and the slot check methods read and lower those budgets. Titans placed or removed are
 * recorded by id and sent with the serialized map in SaveScenario.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine.UI;

public class AllianceDefenseEditorManager : MonoBehaviour
{
    public GameObject repairTooltipPrefab;
    public GameObject bubblePrefab;
    public GameObject turretsPerSlotPrefab;

	/// <summary>
	/// Titan chosen for placement. The default pair, with null key and value, means none is
	/// pending, and Update compares against that default to decide whether a tap places a titan.
	/// </summary>
	public KeyValuePair<string, Titan> deplyingTitan = new KeyValuePair<string, Titan>();
	/// <summary>
	/// Name of the defense being placed. Update looks up its numeric id through
	/// getDefenseIDBasedOnName and ignores taps while the name is "door".
	/// </summary>
	private string _currentDeployingName = string.Empty;

    /// <summary>
    /// Set by initDeployOfThisDefense; while it is true, Update treats a finished single tap on the
    /// level mesh as a placement attempt.
    /// </summary>
    [HideInInspector]
    public bool deployingDefense = false;
    /// <summary>
    /// Last map XML produced by SaveScenario and sent as its "map" value.
    /// </summary>
    private string _currentScenarioXml = string.Empty;

    /// <summary>
    /// Per-slot values passed to Init. CreateSlots reads them as wave numbers, and BuildScenario
    /// compares their count with the slots already in the level.
    /// </summary>
    public int[] slots;
    /// <summary>
    /// Copy of slots in reverse order, built by Init.
    /// </summary>
    public List<int> slotsReversed;
    /// <summary>
    /// Budget each slot starts with in PrepareSlotsData, and the maximum passed to each UI counter
    /// by UpdateTurretsPerSlotNumber.
    /// </summary>
    public int turretsPerSlot;
    /// <summary>
    /// UI counters; PrepareSlotsData matches one to each slot through its target transform.
    /// </summary>
    public List<UISlotTurretsControl> draftControlsOfUiSlots;
    public NewOptionsDefensePopup newDefensesPopupControl;
    public SelectTeamPopupControl_NEW selectTitanPopup;

    /// <summary>
    /// Maps each slot object to a two-element array: index 0 holds its UISlotTurretsControl, index
    /// 1 a boxed int with the turrets still allowed on that slot. PrepareSlotsData adds the
    /// entries.
    /// </summary>
    private ObmelorDictionary<GameObject, object[]> _eachSlotAndNumberOfTurrets;

	/// <summary>
	/// Set by the last instance to run Awake; OnDestroy clears it only if it still points at that
	/// instance.
	/// </summary>
	public static AllianceDefenseEditorManager instance;

    /// <summary>
    /// Drops references on teardown. The instance check keeps a newer manager that has already run
    /// Awake from being unset.
    /// </summary>
    private void OnDestroy()
    {
        newDefensesPopupControl = null;
        repairTooltipPrefab = null;
        turretsPerSlotPrefab = null;
        bubblePrefab = null;
        selectTitanPopup = null;
        slots = null;
        slotsReversed = null;
        CleanUpUtils.CleanUp(ref draftControlsOfUiSlots);
        CleanUpUtils.CleanUp(ref _eachSlotAndNumberOfTurrets);

        if (instance == this)
            instance = null;
    }

    /// <summary>
    /// Creates the collections used for slot, titan and repair tracking, so those methods work only
    /// after Awake has run.
    /// </summary>
    private void Awake()
	{
		instance = this;
        _eachSlotAndNumberOfTurrets = new ObmelorDictionary<GameObject, object[]>();
        draftControlsOfUiSlots = new List<UISlotTurretsControl>();
        titansAdded = new List<KeyValuePair<int, string>>();
        titansRemoved = new List<int>();
        defensesRepaired = new List<int>();
	}

	/// <summary>
	/// Toggles the titan selection popup. If the titan button is already the active icon, a second
	/// press only cancels it and leaves the popup unchanged. Any other active icon is cancelled
	/// first. Init is called whether the toggle shows or hides the popup.
	/// </summary>
	public void TestTitanPressed()
	{
		if (DefenseIconControl.CURRENT_DEFENSE_ICON != null)
		{
			if (DefenseIconControl.CURRENT_DEFENSE_ICON == DefensesBottomPanel.instance.titanButtonControl)
			{
				DefenseIconControl.CURRENT_DEFENSE_ICON.CancelAction();
				DefenseIconControl.CURRENT_DEFENSE_ICON = null;
				return;
			}
			else
			{
				DefenseIconControl.CURRENT_DEFENSE_ICON.CancelAction();
				DefenseIconControl.CURRENT_DEFENSE_ICON = null;
			}
		}
		selectTitanPopup.gameObject.SetActive(!selectTitanPopup.gameObject.activeSelf);
		selectTitanPopup.Init(null, null);
	}

	/// <summary>
	/// Restores normal time scale and unpauses before loading the "BattleEditor" scene through the
	/// connection manager, with the loading panel set to show on load.
	/// </summary>
	private void onCompletedLoadingScreen()
	{
		UILoadingPanelControl.SHOW_ON_LOAD = true;
		Time.timeScale = 1;
		GlobalVariables.PAUSE = false;
		ConnectionManager.Instance.LoadLevelWithIndicator("BattleEditor");
	}

	/// <summary>
	/// Initializes the available defenses, the slots, the turrets per slot and the maximum titans
	/// </summary>
	/// <param name="defenses"></param>
	/// <param name="slotsValue"></param>
	/// <param name="turretsPerSlotValue"></param>
	/// <param name="maxTitansValue"></param>
    public void Init(ObmelorDictionary<string, int> defenses, int[] slotsValue, int turretsPerSlotValue, int maxTitansValue)
    {
		// Init must run before CreateScenario, because BuildScenario and PrepareSlotsData read
		// slots and turretsPerSlot.
		turretsPerSlot = turretsPerSlotValue;
		slots = slotsValue;
        // For example, slots {1, 2, 3} gives slotsReversed {3, 2, 1}.
        slotsReversed = new List<int>();
		for (int i = slots.Length - 1; i >= 0; i--)
			slotsReversed.Add(slots[i]);

        DefensesBottomPanel.instance.Init(defenses, slotsValue, turretsPerSlotValue, maxTitansValue);
    }

    /// <summary>
    /// In initial editing the map is fetched directly. Otherwise the alliance map status is fetched
    /// first, and its hash selects which map to load.
    /// </summary>
    public void CreateScenario()
    {
        if (MegaManagerAllianceDefense.INITIAL_EDITING)
            GetTheDefenseScenario(GotMap, DidntGetMap);
        else
            GetThePvPAllianceMap();
    }

	void GetThePvPAllianceMap()
	{
		GetTheDefenseScenarioWonderOwnerStatus(GotMapStatus, DidntGetMapStatus);
	}

	/// <summary>
	/// Stores the status payload globally, then requests the map using the "hash" it contains, so
	/// both calls must succeed before anything is built.
	/// </summary>
	void GotMapStatus(JSONClass json)
	{
		Debug.Log(json);
		MegaManagerBattle.ALLIANCE_MAP_STATUS = json["data"].AsObject;
        GetTheDefenseScenario(GotMapWithStatus, DidntGetMap, MegaManagerBattle.ALLIANCE_MAP_STATUS["hash"].Value);
	}

	/// <summary>
	/// On failure the loading panel is shown with no delay, and its callback is set to quit the
	/// alliance defense mode.
	/// </summary>
	void DidntGetMapStatus(string msg)
	{
		Debug.Log(msg);
		UILoadingPanelControl.instance.waitBeforeCallback = 0f;
		UILoadingPanelControl.instance.callback = MegaManagerAllianceDefense.instance.Quit;
		UILoadingPanelControl.instance.showHide(true);
	}

    /// <summary>
    /// Like GotMap, but it also stores the titans list and hides the loading panel before building.
    /// A map without a "grid" key is treated as having no saved layout.
    /// </summary>
    void GotMapWithStatus(JSONClass json)
    {
        Debug.Log(json.ToString());
		MegaManagerAllianceDefense.titansFromMap = json["data"].AsObject["titans"].AsObject;
        UILoadingPanelControl.instance.showHide(false);
        if(!json["data"].AsObject["map"].AsObject.ContainsKey("grid")) 
		CallbackWhenFinishedDownloadingScenario(false, new JSONClass());
        else CallbackWhenFinishedDownloadingScenario(true, json["data"].AsObject);
    }

    /// <summary>
    /// Sends a GET to "alliance/map/edit". An empty mapHash, the default, falls back to the map
    /// value in the alliance info, so allianceInfo must already be loaded in that case.
    /// </summary>
    public static void GetTheDefenseScenario(System.Action<JSONClass> callback, System.Action<string> errorCallback, string mapHash = "")
    {
        ObmelorDictionary<string, string> data = Utils.CreateCommonDictionary("-1");
        data.Add("map", mapHash == string.Empty ? MegaManagerAllianceDefense.allianceInfo["alliance"].AsObject["map"].Value : mapHash);

        PVPCommunicationManager.Instance.StartCallService("alliance/map/edit", "GET", data, callback, errorCallback);
    }

	/// <summary>
	/// Requests the alliance map status using only the common request fields.
	/// </summary>
	public static void GetTheDefenseScenarioWonderOwnerStatus(System.Action<JSONClass> callback, System.Action<string> errorCallback)
	{
		ObmelorDictionary<string, string> data = Utils.CreateCommonDictionary("-1");

		PVPCommunicationManager.Instance.StartCallService("alliance/map", "GET", data, callback, errorCallback);
	}

	/// <summary>
	/// A response whose map has no "grid" key means no layout is stored on the server, so the local
	/// default is used instead.
	/// </summary>
	void GotMap(JSONClass json)
    {
        Debug.Log(json.ToString());
        if (!json["data"].AsObject["map"].AsObject.ContainsKey("grid")) CallbackWhenFinishedDownloadingScenario(false, new JSONClass());
        else CallbackWhenFinishedDownloadingScenario(true, json["data"].AsObject);
    }

    void DidntGetMap(string msg)
    {
        Debug.Log(msg.ToString());
        UILoadingPanelControl.instance.waitBeforeCallback = 0f;
        UILoadingPanelControl.instance.callback = MegaManagerAllianceDefense.instance.Quit;
        UILoadingPanelControl.instance.showHide(true);
    }

    /// <summary>
    /// With a server map, stores its titans and builds from its "map" object. Otherwise it loads
    /// the "ScenariosSaves/alliancemap" save and builds it with a z offset of 280 through the
    /// forced XML path. It then posts the map straight back with SaveScenario, passing no
    /// callbacks, so the server gets a layout.
    /// </summary>
    void CallbackWhenFinishedDownloadingScenario(bool v, JSONClass map)
    {
        if (v)
        {
			MegaManagerAllianceDefense.titansFromMap = map["titans"].AsObject;
            Debug.Log("TITANS OBJ: " + MegaManagerAllianceDefense.titansFromMap.ToString());
            BuildScenario(map["map"].AsObject);
        }
        else
        {
            string data = SaveLoadManager.load("ScenariosSaves/alliancemap");
            map = JSON.Parse(data).AsObject;
            BuildScenario(map, 280, true);
            SaveScenario(null, null);
        }
    }

    /// <summary>
    /// Loads the layout, then counts the missing slots. For example, if slots has 6 entries and the
    /// level holds 4 slot objects, addSlots is 2, and in initial editing CreateSlots appends two.
    /// FinishBuldingScenario runs with its defaults, so PrepareSlotsData walks every slot.
    /// </summary>
    void BuildScenario(JSONClass map, int moveZ = 0, bool forceRedoForAllianceWarMap = false)
    {
        if (forceRedoForAllianceWarMap)
            SaveLoadManager.loadScenarioXmlDefense(map.ToString(), moveZ, true);
        else
            SaveLoadManager.loadAllianceScenarioXmlDefense(map, moveZ);
        addSlots = (slots.Length - ObjectCreationManager.instance.slotsObjects.Count);

        if (MegaManagerAllianceDefense.INITIAL_EDITING)
            CreateSlots(addSlots, slots);

        FinishBuldingScenario();
    }

    /// <summary>
    /// Order matters here: PrepareSlotsData fills the slot dictionary before
    /// UpdateTurretsPerSlotNumber and the bottom panel counters read it, and stats are applied once
    /// all objects exist. The free camera is limited from 3.5 units past the last left slot's mesh
    /// to 4 units short of the last right slot's mesh.
    /// </summary>
    private void FinishBuldingScenario(List<GameObject> newSlots = null, bool initial = true)
    {
        CameraControl.instance.target = Tools.GetLastLeftSlot().Find("mesh");
        CameraControl.instance.setTheCamaeraPositionAndRotation();

        GridControl.instance.turnOnOffUnwakables(false, true);
        GridControl.instance.updateSlotsTextures();
        GridControl.instance.createAdditionalSlotsOnBorders(true);
        CameraControl.instance.setLimitsToFreeCamera(Tools.GetLastLeftSlot().Find("mesh").position.z + 3.5f, Tools.GetLastRightSlot().Find("mesh").position.z - 4);
        //Set the flash prefab
        GridControl.instance.slotFlash = ObjectsInstantiator.LoadObject(EffectsManager.instance.slotFlash, Tools.GetLastLeftSlot().position + Vector3.back * 6f + Vector3.up * 0.01f, EffectsManager.instance.slotFlash.transform.rotation);
        GridControl.instance.slotFlash.SetActive(true);
        EffectsManager.instance.turnOnOffFlashingLastLeftSlot(true);

        PrepareSlotsData(newSlots, initial);

        DefensesBottomPanel.instance.UpdateTurretsNumber(initial);
        DefensesBottomPanel.instance.UpdateTitansNumber(initial);
        UpdateTurretsPerSlotNumber();

        SetStatsManager.instance.initSetStatsToAllObjects();
        if (GlobalVariables.BARRIERS_ON)
        {
            UpdateSlotBarriers();
        }

        // Sets DefenseEditorManager's static flag, which is a separate field from this class's own
        // SCENARIO_INITIATED.
        DefenseEditorManager.SCENARIO_INITIATED = true;

        UILoadingPanelControl.instance.showHide(false);
    }

    /// <summary>
    /// Refreshes every second slot in slotsObjects order (the 2nd, 4th and so on), skipping the
    /// last right and last left slots, and passes false to each refresh.
    /// </summary>
    public void UpdateSlotBarriers()
    {
        Transform lastAlliedSlot = Tools.GetLastRightSlot();
        Transform firstPlayerSlot = Tools.GetLastLeftSlot();

        int index = 1;
        foreach(GameObject g in ObjectCreationManager.instance.slotsObjects)
        {
            if(index % 2 == 0 && g != lastAlliedSlot.gameObject && g != firstPlayerSlot.gameObject)
                g.GetComponent<SlotControl>().testForHavingDefensesAndUpdate(false);

            index++;
        }
    }

    /// <summary>
    /// For each UI counter, UpdateMaxNumber returns how much its maximum changed, or a negative
    /// value when nothing changed. A change is added to the matching slot's remaining count; for
    /// example, 2 remaining plus a change of 1 gives 3. A slot matches when it is the parent of the
    /// control's target.
    /// </summary>
    void UpdateTurretsPerSlotNumber()
    {
        foreach (UISlotTurretsControl c in draftControlsOfUiSlots)
        {
            int value = c.UpdateMaxNumber(turretsPerSlot);
            if (value < 0) continue;//No changes
            foreach (GameObject slot in ObjectCreationManager.instance.slotsObjects)
            {
                if(c != null && c.target != null && c.target.parent.gameObject == slot)
                {
                    int newValue = (int)_eachSlotAndNumberOfTurrets[slot][1];
                    newValue += value;
                    _eachSlotAndNumberOfTurrets[slot][1] = newValue;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Shows the upgrade popup once per alliance level. The current level is compared with the last
    /// level stored in PlayerPrefs, which reads as 0 if never set.
    /// </summary>
    public void InitNewOptionsDefensesPopup()
    {
        int newLevel = MegaManagerAllianceDefense.allianceInfo["alliance"].AsObject["level"].AsInt;
        if (newLevel > PlayerPrefs.GetInt("lastLevelShowedDefenses"))//New upgrade feasible
        {
            string newDefense = null;
            ObmelorDictionary<string, int> defenses = new ObmelorDictionary<string, int>();
            // Level 1 has no previous level, so all of its counts are treated as new.
            ObmelorDictionary<string, int> oldTurrets = newLevel == 1 ? null : GameDataManager.Instance.allianceData.defenseBuildingData[newLevel-1].turrets;
            ObmelorDictionary<string, int> newTurrets = GameDataManager.Instance.allianceData.defenseBuildingData[newLevel].turrets;
            bool hasNew = false;
            foreach (KeyValuePair<string, int> d in newTurrets)
            {
                // For example, a type that goes from 2 to 3 adds 1 to defenses, and a type that
                // goes from 0 to 1 also becomes newDefense. If several types unlock, the last one
                // iterated is kept.
                int value = d.Value;
                if (oldTurrets != null)
                    value = d.Value - oldTurrets[d.Key];
                if (value > 0)
                    defenses.Add(d.Key, value);
                if (value > 0)//Something new
                {
                    if (oldTurrets == null || oldTurrets[d.Key] == 0)//Before it had 0 - something newly UNLOCKED
                        newDefense = d.Key;
                    hasNew = true;
                }
            }
            // Extra turrets per slot: the full points value at level 1, otherwise the difference
            // from the previous level, so 5 minus 4 gives 1.
            int turretsPerSlotNumber = newLevel == 1 ? GameDataManager.Instance.allianceData.defenseBuildingData[newLevel].points : (GameDataManager.Instance.allianceData.defenseBuildingData[newLevel].points - GameDataManager.Instance.allianceData.defenseBuildingData[newLevel - 1].points);
            // addSlots is set in BuildScenario, so this must run after the scenario is built to
            // report added slots. The level is stored only when something is shown, so an upgrade
            // that adds nothing is checked again next time.
            if (hasNew || turretsPerSlotNumber > 0 || addSlots > 0)
            {
                PlayerPrefs.SetInt("lastLevelShowedDefenses", newLevel);
                newDefensesPopupControl.gameObject.SetActive(true);
                newDefensesPopupControl.Init(newDefense, defenses, turretsPerSlotNumber, addSlots);
            }
        }
    }

    /// <summary>
    /// With neither a list nor the initial flag there is nothing to register. Each slot's counter
    /// is the control whose target is the slot's "SlotTurretsTarget" child, and every slot starts
    /// with the full turretsPerSlot budget.
    /// </summary>
    private void PrepareSlotsData(List<GameObject> newSlots = null, bool initial = true)
    {
        if (newSlots == null && !initial)
            return;

        List<GameObject> slotsOnLevel = Tools.GetSortedSlotsFromList(newSlots != null ? newSlots : ObjectCreationManager.instance.slotsObjects);
        foreach (GameObject s in slotsOnLevel)
        {
            UISlotTurretsControl c = null;
            foreach (UISlotTurretsControl t in draftControlsOfUiSlots)
            {
                if (t.target == s.transform.Find("SlotTurretsTarget"))
                {
                    c = t;
                    break;
                }
            }
            int numberOfTurrets = turretsPerSlot;
            c.Init(numberOfTurrets);
            _eachSlotAndNumberOfTurrets.Add(s, new object[] { c, numberOfTurrets });
        }
    }

    /// <summary>
    /// Appends the requested number of slots, each placed 6 units further down z than the current
    /// last left slot, at the same x. The wave of each new slot is read from slotsValue counting
    /// back toward its start. With 5 values and 3 existing slots, the first new slot uses index 1
    /// and the second uses index 0.
    /// </summary>
    List<GameObject> CreateSlots(int number, int[] slotsValue)
    {
        int start = ObjectCreationManager.instance.slotsObjects.Count;
        List<GameObject> newSlots = new List<GameObject>();

        for (int index = 1; index <= number; index++)
        {
            int currentWaveOfThisSlot = slotsValue[slotsValue.Length - start - index]; ;
            List<string> l = SaveLoadManager.getAllSlotsPrefabsNames();
            Transform lastLeftSlot = Tools.GetLastLeftSlot();
            int x = Mathf.RoundToInt(lastLeftSlot.transform.position.x);
            int z = Mathf.RoundToInt(lastLeftSlot.transform.position.z);
            List<string> l2 = new List<string>();
            // Prefab names start with a wave number followed by a space. The "empty" name is
            // skipped, and only names whose first token equals the wave are kept.
            foreach (string s in l)
            {
                if (s == "empty") continue;
                string[] split = s.Split(' ');
                int w = int.Parse(split[0]);
                if (w == currentWaveOfThisSlot)
                    l2.Add(s);//Contains prefab name
            }
            // Random.Range with int bounds excludes the upper bound, so the index is always within
            // the list; the list needs at least one prefab for the wave.
            string slotPrefabName = l2[Random.Range(0, l2.Count)];
            GameObject ooo = SaveLoadManager.loadSlotXml(slotPrefabName, x, z - 6);
            ooo.GetComponent<SlotControl>().registerSlot();
            ooo.GetComponent<SlotControl>().unregisterAllUnwakalblesBeneathAndRegisterOnBordersNewUnwakabless();
            newSlots.Add(ooo);
            // Children named "towersArea(Clone)" are collected first and destroyed afterwards,
            // rather than being destroyed while the transform is being enumerated.
            List<GameObject> l3 = new List<GameObject>();
            foreach (Transform t in ooo.transform)
                if (t.name == "towersArea(Clone)")
                    l3.Add(t.gameObject);
            foreach (GameObject i in l3)
                Destroy(i);
        }
        // Returns null rather than an empty list when no slot was created.
        return newSlots.Count == 0 ? null : newSlots;
    }

    /// <summary>
    /// Number of slots missing from the level when the map was built. BuildScenario sets it and
    /// InitNewOptionsDefensesPopup reports it.
    /// </summary>
    public int addSlots = 0;

    /// <summary>
    /// Serializes the current layout and posts it, along with the titan changes, to
    /// "alliance/map/edit". Player data is saved at once, without waiting for the reply. The
    /// callbacks may be null, as they are in the fallback path.
    /// </summary>
    public void SaveScenario(System.Action<JSONClass> callback, System.Action<string> callbackError)
    {
        MegaManagerAllianceDefense.instance.doNotShowPopup = true;
        _currentScenarioXml = SaveLoadManager.saveAllianceScenarioXml();
        ObmelorDictionary<string, string> data = Utils.CreateCommonDictionary("-1");
        data.Add("map", _currentScenarioXml);
		data.Add("titans", GetTitansForMapArrayString());

        StartCoroutine( ConnectionManager.Instance.CallService( Constants.ServicesSignature, "alliance/map/edit", "POST", data, callback, callbackError, ConnectionManager.SERVICE.GAME ) );
		PlayerManager.Instance.player.SaveData();
    }

    /// <summary>
    /// Ids reported through AddedRepairedDefense.
    /// </summary>
    public List<int> defensesRepaired;
	/// <summary>
	/// Titans placed this session as (unique id, "userID_titanKey") pairs, plus ids of titans taken
	/// off the map. Together they are the titan changes sent with the map.
	/// </summary>
	List<KeyValuePair<int, string>> titansAdded;
	List<int> titansRemoved;

    public void AddedRepairedDefense(int id)
    {
        defensesRepaired.Add(id);
    }

	/// <summary>
	/// Builds a JSON array holding one object with "id" and "ref" for each added titan, followed by
	/// one object with only "id" for each removed titan.
	/// </summary>
	public string GetTitansForMapArrayString()
	{
		JSONArray titans = new JSONArray();
		foreach (KeyValuePair<int, string> k in titansAdded)
		{
			JSONClass titanAdded = new JSONClass();
			titanAdded["id"] = new JSONData(k.Key);
			titanAdded["ref"] = new JSONData(k.Value);
			titans.Add(titanAdded);
		}
		foreach (int k in titansRemoved)
		{
			JSONClass titanRemoved = new JSONClass();
			titanRemoved["id"] = new JSONData(k);
			titans.Add(titanRemoved);
		}
		return titans.ToString();
	}

    /// <summary>
    /// Maps each added titan's ref, using the second part after splitting on '_', to its unique id.
    /// A later entry with the same key overwrites an earlier one.
    /// </summary>
    public JSONClass GetTitansForCommand()
    {
        JSONClass titans = new JSONClass();
        foreach (KeyValuePair<int, string> k in titansAdded)
        {
            titans[k.Value.Split('_')[1]] = new JSONData(k.Key);
        }
        return titans;
    }

	/// <summary>
	/// Finds the titan class of the defense with this unique id, then the player's titan key that
	/// holds that class, and records the pair. The defense loop does not stop early, so the last
	/// match wins. If no player titan matches, the key stays empty and the ref ends with "_".
	/// </summary>
	public void AddedTitan(int id)
	{
		// A titan placed again after being removed cancels its pending removal.
		if (titansRemoved.Contains(id))//Was removed! Now it comes back to life again!
			titansRemoved.Remove(id);

		Titan titanType = null;
		foreach (BattleObject b in ObjectCreationManager.ALL_DEFENSES)
		{
			if (b == null || b.obj == null || b.objectId == null) continue;
			if (b.objectId.uniqueId == id) 
			{
				titanType = b.objectId.titanClass;
			}
		}
		string titanRef = string.Empty;
		foreach (KeyValuePair<string, Titan> t in PlayerManager.Instance.player.titans)
			if (t.Value == titanType)
			{
				titanRef = t.Key;
				break;
			}
		Debug.Log(titanType + " | " + id + " | " + titanRef + " | " + ConnectionManager.userID + "_" + titanRef);
		titansAdded.Add(new KeyValuePair<int, string>(id, ConnectionManager.userID + "_" + titanRef));
	}

	/// <summary>
	/// Resolves the same ref that AddedTitan builds and drops the matching added entry if there is
	/// one. It then always records the id as removed, even when the titan was only added during
	/// this session.
	/// </summary>
	public void RemovedTitan(int id)
	{
		Titan titanType = null;
		foreach (BattleObject b in ObjectCreationManager.ALL_DEFENSES)
		{
			if (b == null || b.obj == null || b.objectId == null) continue;
			if (b.objectId.uniqueId == id) 
			{
				titanType = b.objectId.titanClass;
			}
		}
		string titanRef = string.Empty;
		foreach (KeyValuePair<string, Titan> t in PlayerManager.Instance.player.titans)
			if (t.Value == titanType)
			{
				titanRef = t.Key;
				break;
			}

		if (titansAdded.Contains(new KeyValuePair<int, string>(id, ConnectionManager.userID + "_" + titanRef)))
			titansAdded.Remove(new KeyValuePair<int, string>(id, ConnectionManager.userID + "_" + titanRef));
		titansRemoved.Add(id);
	}

    /// <summary>
    /// Finds the slot whose z span contains z. Each slot covers its rounded z through z+5, so z=17
    /// falls in a slot at 12 but z=18 does not. If that slot still has budget and the bottom panel
    /// accepts removing one defenseName, the slot's count drops by one and true is returned.
    /// </summary>
    public bool CheckIfCanPlaceDefenseOnThisSlotAndManage(int z, string defenseName)
    {
        foreach (GameObject g in ObjectCreationManager.instance.slotsObjects)
        {
            int zZ = Mathf.RoundToInt(g.transform.position.z);
            if (z >= zZ && z <= zZ + 5) //On right slot
            {
                if ((int)_eachSlotAndNumberOfTurrets[g][1] > 0)
                {
                    if (DefensesBottomPanel.instance.RemoveDefense(defenseName))
                    {
                        UpdateSlots(z, -1);
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Adds i, which is negative when a turret is used, to the first slot whose span contains z and
    /// copies the result to that slot's UI counter. Nothing changes if no slot matches.
    /// </summary>
    public void UpdateSlots(int z, int i)
    {
        foreach (GameObject g in ObjectCreationManager.instance.slotsObjects)
        {
            int zZ = Mathf.RoundToInt(g.transform.position.z);
            if (z >= zZ && z <= zZ + 5) //On right slot
            {
                int newValue = (int)_eachSlotAndNumberOfTurrets[g][1];
                newValue += i;
                _eachSlotAndNumberOfTurrets[g][1] = newValue;
                (_eachSlotAndNumberOfTurrets[g][0] as UISlotTurretsControl).currentTurrets = newValue;
                break;
            }
        }
    }

    /// <summary>
    /// Uses the same span test as CheckIfCanPlaceDefenseOnThisSlotAndManage but only reports
    /// whether budget is left, without changing any count.
    /// </summary>
    public bool CheckIfCanPlaceDefenseOnThisSlot(int z, string defenseName)
    {
        foreach (GameObject g in ObjectCreationManager.instance.slotsObjects)
        {
            int zZ = Mathf.RoundToInt(g.transform.position.z);
            if (z >= zZ && z <= zZ + 5) //On right slot
            {
                if ((int)_eachSlotAndNumberOfTurrets[g][1] > 0)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Deploys a new defense to be put in the map.
    /// </summary>
    public void initDeployOfThisDefense(string name)
    {
        _currentDeployingName = name;
        deployingDefense = true;
    }
    /// <summary>
    /// Sets the camera target to the last right slot.
    /// </summary>	
    public void setCameraToRightSlot()
    {
        CameraControl.instance.target = Tools.GetLastRightSlot().Find("mesh");
    }

    /////
    /// Used to detect a touch on the screen during the deplyment of a defense.
    ///
    void Update()
    {
        if (Input.touchCount > 1)
            return;

        //this is code that recovers the doors object used to check if the map's position on grid is valid, since the doors were not being saved.
        if (GridControl.instance.doorObject == null)
        {
            int armorDoors = 0;
            if (GridControl.instance.isDefenseEditor)
            {
                armorDoors = GameDataManager.Instance.allianceData.defenseBuildingData[MegaManagerAllianceDefense.allianceInfo["alliance"].AsObject["level"].AsInt].doorArmor;
            }
            else
            {
                if (MegaManagerBattle.instance.isPvP)
                    armorDoors = GameDataManager.Instance.allianceData.defenseBuildingData[GlobalVariables.PvP.LEVEL].doorArmor;
                else
                    armorDoors = (int)GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][MegaManagerBattle.LEVEL_TYPE].doorArmor;
            }

            GridControl.instance.doorObject = ObjectCreationManager.instance.createObject(ObjectCreationManager.instance.objects[7], 7, GridControl.DOORS_POSITION[0], GridControl.DOORS_POSITION[1], true, true, "-1", armorDoors);
        }
        if (ChatManager.Instance.chatController.opened) return;
        if (GlobalVariables.IGNORE_NEXT_TAP_ON_GRID) return;
        // Titan placement comes first, and Update returns after handling it, so a defense
        // placement is never tried in the same frame.
        if (!deplyingTitan.Equals(new KeyValuePair<string, Titan>()))
        {
            if (Input.touchCount == 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Ended && Mathf.Abs(CameraControl.DELTA_MOVE) <= 22f)
                {
                    Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
                    RaycastHit[] hits = Physics.RaycastAll(ray, 100);
                    foreach (RaycastHit hit in hits)
                    {
                        if (hit.collider.gameObject.layer == 9)//On mesh level!
                        {
                            GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
                            int x = Mathf.RoundToInt(hit.point.x);
                            int z = Mathf.RoundToInt(hit.point.z);
                            // Titans go only on cells whose first grid layer is 0. If the bottom
                            // panel refuses the titan, the object just created is unregistered and
                            // destroyed and a maximum-titans message is shown. In both cases the
                            // pending titan is cleared.
                            if (GridControl.instance.gridIDs[0, x, z] == 0)//Deploy on first level!
                            {
                                GameObject g = GridControl.instance.CreateTitian(deplyingTitan, x, z, false);
                                ObjectID id = g.GetComponent<ObjectID>();
                                if (DefensesBottomPanel.instance.RemoveTitan(deplyingTitan.Value))
                                {
                                    deplyingTitan = new KeyValuePair<string, Titan>();

                                    // The unique id is assigned only after the titan is accepted,
                                    // and AddedTitan then looks that id up.
                                    id.uniqueId = GridControl.instance.GetFirstUniqueId();
                                    id.isMine = true;
                                    AddedTitan(id.uniqueId);

                                    if (DefenseIconControl.CURRENT_DEFENSE_ICON != null)
                                    {
                                        DefenseIconControl.CURRENT_DEFENSE_ICON.CancelAction();
                                        DefenseIconControl.CURRENT_DEFENSE_ICON = null;
                                    }
                                }
                                else
                                {
                                    deplyingTitan = new KeyValuePair<string, Titan>();
                                    GridControl.instance.unregisterMeFromGrid(id.myID, x, z, g.GetComponent<StatsControl>());
                                    ObjectCreationManager.ALL_OBJECTS_ON_GRID.Remove(g);
                                    ObjectCreationManager.ALL_TITANS_ON_GRID.Remove(id.myBattleObject);
                                    Destroy(g);
                                    UIManager.instance.CreateFloatingUIElementInMousePosition(UIManager.instance.invalidDestinationPrefab, "tid_maximum_titans");
                                    if (DefenseIconControl.CURRENT_DEFENSE_ICON != null)
                                    {
                                        DefenseIconControl.CURRENT_DEFENSE_ICON.CancelAction();
                                        DefenseIconControl.CURRENT_DEFENSE_ICON = null;
                                    }
                                    break;
                                }
                                break;
                            }
                            else
                            {
                                UIManager.instance.CreateFloatingUIElementInMousePosition(UIManager.instance.invalidDestinationPrefab, "tid_invalid_destination");
                                deplyingTitan = new KeyValuePair<string, Titan>();
                            }
                        }
                    }
                }
            }
            return;
        }
        if (!deployingDefense)
            return;

        if (_currentDeployingName == "door")
            return;

        if (Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Ended && Mathf.Abs(CameraControl.DELTA_MOVE) <= 22f)
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
                RaycastHit[] hits = Physics.RaycastAll(ray, 100);
                foreach (RaycastHit hit in hits)
                {
                    if (hit.collider.gameObject.layer == 9)//On mesh level!
                    {
                        GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
                        int x = Mathf.RoundToInt(hit.point.x);
                        int z = Mathf.RoundToInt(hit.point.z);
                        GameObject g = ObjectCreationManager.instance.createObject(
                                        GridControl.instance.GetDefensePrefab(getDefenseIDBasedOnName(_currentDeployingName)),
                                        getDefenseIDBasedOnName(_currentDeployingName),
                                        x, z, true, false, "-1", 1);
                        ObjectID id = g.GetComponent<ObjectID>();
                        // The first registerMeOnGrid call, with true, decides whether the cell is
                        // valid. Only after the slot budget is also consumed is a unique id
                        // assigned, stats applied and the object registered again with false. A
                        // rejected object is removed from the object lists and destroyed.
                        if (GridControl.instance.registerMeOnGrid(id.myID, g, x, z, true, g.GetComponent<StatsControl>()))//Deploying first time
                        {
                            if (CheckIfCanPlaceDefenseOnThisSlotAndManage(z, _currentDeployingName))
                            {
                                id.uniqueId = GridControl.instance.GetFirstUniqueId();
                                SetStatsManager.instance.SetStatstoThisDefense(id.myID, g, false);
                                GridControl.instance.registerMeOnGrid(id.myID, g, x, z, false, g.GetComponent<StatsControl>());//Deploying second time
                            }
                            else
                            {
                                ObjectCreationManager.ALL_OBJECTS_ON_GRID.Remove(g);
                                ObjectCreationManager.RemoveDefense(id.myBattleObject, true);
                                Destroy(g);
                                UIManager.instance.CreateFloatingUIElementInMousePosition(UIManager.instance.invalidDestinationPrefab, "tid_maximum_turrets");
                            }
                        }
                        else//Not a valid location!
                        {
                            ObjectCreationManager.ALL_OBJECTS_ON_GRID.Remove(g);
                            ObjectCreationManager.RemoveDefense(id.myBattleObject, true);
                            Destroy(g);
                            UIManager.instance.CreateFloatingUIElementInMousePosition(UIManager.instance.invalidDestinationPrefab, "tid_invalid_destination");
                        }
                        break;
                    }
                }
            }
        }
    }

    public static bool SCENARIO_INITIATED = false;

    /// <summary>
    /// Maps numeric defense ids to names. getDefenseIDBasedOnName is its exact inverse over the
    /// same 19 names, and an unknown id gives an empty string.
    /// </summary>
    public static string getDefenseNameBasedOnID(int ID)
    {
        switch (ID)
        {
            case 7:
                return "wonder";
            case 4:
                return "canon";
            case 2:
                return "mortar";
            case 3:
                return "missile";
            case 1:
                return "wall";
            case 10:
                return "mine";
            case 9:
                return "tesla";
            case 8:
                return "ghost";
            case 13:
                return "dps";
            case 14:
                return "shield";
            case 23:
                return "generator";
            case 15:
                return "laser";
            case 16:
                return "slow_down";
            case 19:
                return "cannon_2";
            case 17:
                return "mortar_3";
            case 18:
                return "missile_5";
            case 21:
                return "tesla_4";
			case 20:
				return "ghost_6";
			case 22:
				return "tesla_7";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Reduces numbered variant names to their base type, so "tesla_4" and "tesla_7" give "tesla"
    /// and "cannon_2" gives "canon". Base names and unknown names give an empty string.
    /// </summary>
    public static string getSmallDefenseNameBasedOnBigName(string name)
    {
        switch (name)
        {
            case "cannon_2":
                return "canon";
            case "mortar_3":
                return "mortar";
            case "missile_5":
                return "missile";
            case "tesla_7":
            case "tesla_4":
                return "tesla";
            case "ghost_6":
                return "ghost";
            default:
                return string.Empty;
        }
    }
    ////
    /// Returns the defense number based on the defense name passed.
    ///
    public static int getDefenseIDBasedOnName(string name)
    {
        switch (name)
        {
            case "wonder":
                return 7;
            case "canon":
                return 4;
            case "mortar":
                return 2;
            case "missile":
                return 3;
            case "wall":
                return 1;
            case "mine":
                return 10;
            case "tesla":
                return 9;
            case "ghost":
                return 8;
            case "dps":
                return 13;
            case "shield":
                return 14;
            case "generator":
                return 23;
            case "laser":
                return 15;
            case "slow_down":
                return 16;
            case "cannon_2":
                return 19;
            case "mortar_3":
                return 17;
            case "missile_5":
                return 18;
            case "tesla_4":
                return 21;
			case "ghost_6":
				return 20;
			case "tesla_7":
				return 22;
        }
        return 0;
    }
}
