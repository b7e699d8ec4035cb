/*
 * Drives the main hangar menu panel. It fills a scroll-snapped row of titan panels from the game's
 * titan type list, sorts them, and hands control to the assembler or fusion screens when a panel
 * is chosen. Most behavior that differs between hangars is delegated to a logic object that Awake
 * picks from isCommonHangar, and this controller is passed to it on every call. Awake must run
 * before Init, because it creates that logic object, the dummy array and the filters that
 * ChangeStatus reads. ChangeStatus rebuilds panels and _titanPanels together whenever status is
 * IDLE, and the filter toggles rerun it through SwitchFilter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Operations a hangar menu panel exposes; HangarController and HangarShowOffController both
/// implement them.
/// </summary>
public interface IHangarController {

	void Init ();
	void Init3D ();
	bool IsInitialized();
	void Unload3D ();
	bool HomePressed ();
	GameObject GetCentered();
	void RefreshTitans();
    void RefreshTitans(string id);
	void ClearSelected();
	void HideMainMenu();
	void TitanPanelPressed(GameObject go);
	bool GoToAssembler(HangarTitanVisualizer t);
}

public class HangarController : MenuPanelController, IHangarController
{
    /// <summary>
    /// Loader tag given to panels in PreInit when there is no current filter, which is the case
    /// when Awake skips InitFilters.
    /// </summary>
    private const string DefaultTag = "HangarMainTab";

    /// <summary>
    /// Indexes into _filters that match the order InitFilters adds them in: MyTabFilter at 0,
    /// category filters from 1 on.
    /// </summary>
    private const int MyTabFilterId = 0;
    private const int CategoriestFilterBaseId = 1;

    /// <summary>
    /// Prefix for renamed dummies; ChangeStatus appends the titan type index, so the third type's
    /// dummy becomes titan_2.
    /// </summary>
    private const string TitanNamePart = "titan_";

    /// <summary>
    /// Passed to every panel's PreInit during the next IDLE rebuild and reset to false when that
    /// rebuild ends, so it affects a single rebuild.
    /// </summary>
    public static bool DELAY_SHOW = false;

    public HangarStatus status = HangarStatus.IDLE;
	public GameObject center;
	public GameObject TitanPrefab;
    [HideInInspector]
    public GameObject clicked;
    public ScrollRect scrollRect;
    public BaseRectSnap snap;
	
	public HangarBuilding assembler;
	
	public static float outTransition = .4f;
	
	public enum HangarSubStatus {
		NORMAL,
		COLLECTIONS,
		TITAN
	}
	
	private HangarSubStatus _subStatus = HangarSubStatus.NORMAL;
	
	public List<GameObject> panels = new List<GameObject>();
    private IChangableHangarControllerLogic _controllerLogic;

    /// <summary>
    /// Visualizers of the panels that passed the filter, in sorted order; position i matches the
    /// index given to SetIndex, which OnVisualizableSwitch relies on.
    /// </summary>
    private List<ITitanVisualizable> _titanPanels = new List<ITitanVisualizable>();

    private IHangarTitansFilter[] _filters;
    private IHangarTitansFilter _currentFilter;

    /// <summary>
    /// Children of center captured once in Awake; ChangeStatus uses child i for titan type i, so
    /// center needs at least as many children as the type list has entries.
    /// </summary>
    private GameObject[] _dummies;

    private GameObject _toggleRoot;
	
	/// <summary>
	/// Static, so it is shared by every instance; CompareTitansHangar puts this titan first.
	/// </summary>
	public static Titan titanToOpen = null;
	
	public GameObject normalPanel;
	public NewAssemblerController assemblerController;
	
	public GameObject mainPanel;
	public FusionController fusionController;
	public BtnTgglSwitchOnOff[] filtersToggles;
	
	public static EnemyPlayer enemyPlayer;

    public bool isCommonHangar = true;

    /// <summary>
    /// Releases scene references and both panel lists when the panel is destroyed; titanToOpen is
    /// static, so it is cleared for the whole class.
    /// </summary>
    protected override void OnDestroyInternal()
    {
        center = null;
        TitanPrefab = null;
        clicked = null;
        snap = null;
        assembler = null;
        titanToOpen = null;
        normalPanel = null;
        assemblerController = null;
        mainPanel = null;
        fusionController = null;
        CleanUpUtils.CleanUp(ref panels);
        CleanUpUtils.CleanUp(ref _titanPanels);
    }

	public override void Init3D()
	{
	
	}

    public bool IsInitialized()
    {
        return initialized;
    }

	/// <summary>
	/// Sets center's z scale to zero for 0.2 seconds and then puts back the scale captured at the
	/// start; the wait only happens when this runs as a coroutine.
	/// </summary>
	public IEnumerator ShowTitans()
	{
		Vector3 scale = center.transform.localScale;
		Vector3 newScale = scale;
		
		newScale.z = 0;
		
		center.transform.localScale = newScale;
		
		yield return new WaitForSeconds(0.2f);
		
		center.transform.localScale = scale;
	}
	
	public override bool CanUpgrade()
	{
		return true;
	}
	
	public override void UpgradePreFinished ()
	{
	}	
	
	public override void Unload3D()
	{
	}

    private void Awake()
    {
        // The cast gives the conditional operator a common type; the choice is fixed once Awake
        // has run.
        _controllerLogic = isCommonHangar ? (IChangableHangarControllerLogic)new CommonHangarControllerLogic() : new ShowOffControllerLogic();
        InitDummies();
        if (isCommonHangar)
        {
            // Only the common hangar gets filters; otherwise _filters and _currentFilter stay
            // null.
            InitFilters();
        }
        InitToggles();
    }

    private void InitToggles()
    {
        int togglesCount = ListUtils.Count(filtersToggles);
        if (togglesCount > 0)
        {
            // All toggles are taken to share the first toggle's parent, which SetTogglesActive
            // shows or hides as a group.
            _toggleRoot = filtersToggles[0].transform.parent.gameObject;
        }
        if (isCommonHangar)
        {
            int filtersCount = ListUtils.Count(_filters);
            // Toggles are wired only when there is at least one per filter; toggle i selects
            // filter i, so with the 8 filters the first 8 toggles are bound.
            if (togglesCount >= filtersCount)
            {
                for (int i = 0; i < filtersCount; i++)
                {
                    // Each lambda needs its own copy, because the for loop variable is shared and
                    // would equal filtersCount once the loop ends.
                    int index = i;
                    // Only switching a toggle on acts; switching one off changes nothing here.
                    filtersToggles[i].callBack += value => { if (value) { SwitchFilter(index); } };
                }
            }
        }
        else
        {
            SetTogglesActive(false);
        }
    }

    private void SetTogglesActive(bool isActive)
    {
        if (_toggleRoot != null)
        {
            _toggleRoot.SetActive(isActive);
        }
    }

    private void InitDummies()
    {
        Transform centerTransform = center.transform;
        int childCount = centerTransform.childCount;
        if (childCount > 0)
        {
            _dummies = new GameObject[childCount];
            for (int i = 0; i < childCount; i++)
            {
                _dummies[i] = centerTransform.GetChild(i).gameObject;
            }
        }
    }

    void Start()
    {
        showUpgradePopup = true;
    }

	public override InfoPanelType GetInfoPanelType ()
	{
		return InfoPanelType.HANGAR_NORMAL;
	}

	
	public override void Init()
	{
		// In the tutorial step that sends the player to the hangar, the normal setup is skipped
		// and the assembler opens on the player's first titan.
		if (TutorialManager.GO_TO_HANGAR) {
			GoToAssemblerWithFirstTitan();
			return;
		}

        _controllerLogic.FirstInit(this);

	    mainPanel.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		
		assembler = _controllerLogic.GetHangar(this);

        normalPanel.gameObject.SetActive(true);
        
        _controllerLogic.MidInit(this);

		// Forcing IDLE makes ChangeStatus rebuild the panel row from scratch.
		status = HangarStatus.IDLE;
		ChangeStatus();
		
		Init3D();

        _controllerLogic.EndInit(this);

        // Runs last, so the row already exists when the assembler opens over it; an id found
        // neither among owned titans nor among titan types leaves the hangar unchanged.
        TryToGoToAssemblerWithSpecificTitan(GlobalVariables.Map.OPEN_HANGAR_WITH_TITAN);
	}

    public override void UpgradeFinished()
    {
        _controllerLogic.UpgradeFinishedOuter(this);
	}

	public override void UpgradeStarted()
	{

	}
	
	public override void PopupOpened ()
	{
		
	}
	
	public override void PopupClosed ()
	{
		
	}

	/// <summary>
	/// Clearing both modified sets on exit means they start empty the next time the hangar opens.
	/// </summary>
	public override void OnExit()
	{
        initialized = false;
        titanToOpen = null;
        PlayerManager.Instance.player.modifiedCollections.Clear();
        PlayerManager.Instance.player.modifiedTitanParts.Clear();
	}
	
	/// <summary>
	/// titanToOpen is compared by reference and goes ahead of every other titan; the rest sort by
	/// withPilotPower descending, so powers 300 and 500 put 500 first.
	/// </summary>
	public static int CompareTitansHangar(Titan a, Titan b) {
		if (a == titanToOpen)
			return -1;
		if (b == titanToOpen)
			return 1;
		
		return -a.withPilotPower.CompareTo(b.withPilotPower);
	}
	
	private int CompareTitansCollectionHangar(ITitanVisualizable ha, ITitanVisualizable hb) {
		var a = ha.GetCollectionData();
		var b = hb.GetCollectionData();
		return _controllerLogic.CompareTitansCollectionHangar(a, b);
	}

    /// <summary>
    /// This order fixes the toggle mapping: 0 is MyTabFilter, 1 to 3 are BASIC X, Y, Z, 4 to 6 are
    /// PRO X, Y, Z, and 7 is ELITE with COUNT; the hangar starts on index 0.
    /// </summary>
    private void InitFilters()
    {
        List<IHangarTitansFilter> filters = new List<IHangarTitansFilter>();
        filters.Add(new MyTabFilter());
        filters.Add(new CategoryTitansFilter(TitanCategory.BASIC, TitanPartModification.X));
        filters.Add(new CategoryTitansFilter(TitanCategory.BASIC, TitanPartModification.Y));
        filters.Add(new CategoryTitansFilter(TitanCategory.BASIC, TitanPartModification.Z));
        filters.Add(new CategoryTitansFilter(TitanCategory.PRO, TitanPartModification.X));
        filters.Add(new CategoryTitansFilter(TitanCategory.PRO, TitanPartModification.Y));
        filters.Add(new CategoryTitansFilter(TitanCategory.PRO, TitanPartModification.Z));
        filters.Add(new CategoryTitansFilter(TitanCategory.ELITE, TitanPartModification.COUNT));
        _filters = filters.ToArray();
        _currentFilter = _filters[0];
    }

    /// <summary>
    /// Choosing the current filter again does nothing. On a change, cached objects under the old
    /// filter's tag are destroyed before the rebuild, and the HANGAR_3 context tutorial starts if
    /// its lowercase name is not in the player's list.
    /// </summary>
    private void SwitchFilter(int index)
    {
        var nextFilter = _filters[index];
        if (_currentFilter != nextFilter)
        {
            GenericSingleton<CachingLoader>.Instance.DestroyByTag(_currentFilter.Tag);
            var tutorialManager = TutorialManager.instance;
            if (!PlayerManager.Instance.player.contextTutorials.Contains(ContextTutorials.HANGAR_3.ToString().ToLower())){
                tutorialManager.StartContextTutorial(ContextTutorials.HANGAR_3);
            }
            _currentFilter = nextFilter;
            status = HangarStatus.IDLE;
            ChangeStatus();
        }
    }

    /// <summary>
    /// Callback from a panel that replaces its visualizer; the entry at the panel's index is
    /// swapped, and indexes outside the list are ignored.
    /// </summary>
    private void OnVisualizableSwitch(ITitanVisualizable titanVisualizable, int index)
    {
        int titanVisualizersCount = _titanPanels == null ? 0 : _titanPanels.Count;
        if (index >= 0 && index < titanVisualizersCount)
        {
            _titanPanels[index] = titanVisualizable;
        }
    }
	
	/// <summary>
	/// Only IDLE rebuilds the row; every status still passes on to the sub-status update.
	/// </summary>
	void ChangeStatus ()
	{
		if (status == HangarStatus.IDLE)
		{
			_titanPanels.Clear();
			panels.Clear();
		    List<TitanCollectionData> customTitans = GameDataManager.Instance.titanTypesPlain;
			ITitanVisualizable tutorialTitan = null;
            for (int i = 0, size = customTitans.Count; i < size; i++)
            {
                var collectionData = customTitans[i];

                var dummy = _dummies[i];

                // The logic receives i + 1, so the first type is checked as 1; a rejected type has
                // its dummy hidden and gets no panel.
                if (!_controllerLogic.IsTitanValid(this, i + 1, collectionData, _currentFilter))
                {
					dummy.SetActive(false);
					continue;
				}
                _controllerLogic.OnTitanValid(this, i + 1, dummy);

				ITitanVisualizable itv = dummy.GetComponent<ITitanVisualizable>();
				
				itv.PreInit(collectionData, this, DELAY_SHOW, _currentFilter != null ? _currentFilter.Tag : DefaultTag);

				dummy.name = TitanNamePart + i; 

				panels.Add(dummy);

				// The logic may set tutorialTitan on any iteration; whatever is set last goes to
				// ChangeStatusTutorialEnd after sorting.
				_controllerLogic.ChangeStatusTutorial(this, collectionData, itv, ref tutorialTitan);

                _titanPanels.Add(itv);

                itv.SetOnSwitchCallback(OnVisualizableSwitch);
			}
			
			_titanPanels.Sort(CompareTitansCollectionHangar);

            _controllerLogic.ChangeStatusTutorialEnd(this, tutorialTitan, _titanPanels);

			DELAY_SHOW = false;
			
			int count = _titanPanels.Count;
			// snap.Init runs before the panels are reordered and snap.Reset runs after, once the
			// hierarchy matches the sorted order.
			snap.Init();
			for (int i = 0; i < count; i++)
			{
                var itv = _titanPanels[i];
				itv.SetIndex(i);
				// Moving each panel to the end in sorted order leaves the visible children ordered
				// like _titanPanels, with hidden dummies ahead of them.
				itv.GetTransform().SetAsLastSibling();
				itv.PostInit();
			}
			
			// Turning center off and on again runs OnDisable and OnEnable on it and on its active
			// children.
			center.SetActive(false);
			center.SetActive(true);
		    snap.Reset();

            // Scrolls to the left end so the first sorted panel is in view.
            scrollRect.horizontalNormalizedPosition = 0;
		}
		
		ChangeSubStatus();
	}

    private void ChangeSubStatus()
    {
        _controllerLogic.ChangeSubStatusOuter(this, _subStatus);
    }
	
	public override bool HomePressed() {
		PlayerManager.Instance.player.modifiedCollections.Clear();
		PlayerManager.Instance.player.modifiedTitanParts.Clear();
        return _controllerLogic.HomePressedOuter(this, _subStatus);
	}
	
	public void HomePressedShift()
	{
		PlayerManager.Instance.player.modifiedCollections.Clear();
		PlayerManager.Instance.player.modifiedTitanParts.Clear();
        _controllerLogic.HomePressedShiftOuter(this);
	}
	
	public void AlertClosed()
	{
		
	}

    /// <summary>
    /// Adds up only slots 0 and 1 of each repairCost and asks for no ether; for example, costs
    /// {10,5} and {20,0} need 30 and 5. If the player cannot pay, the no-resources popup gets this
    /// method as its callback so it can run again; otherwise every panel repairs.
    /// </summary>
    public void RepairAllPressed()
    {
        var costs = new int[] {0, 0, 0};
        for (int i = 0, size = _titanPanels.Count; i < size; i++)
        {
            var titanVisualizer = _titanPanels[i];
            var titan = titanVisualizer.GetTitan();
            if (titan != null && titan.repairCost != null)
            {
                costs[0] += titan.repairCost[0];
                costs[1] += titan.repairCost[1];
            }
        }

        int mat, cris, ether;
        if (!PlayerManager.Instance.player.ResourcesAvailable(costs[0], costs[1], 0, out mat, out cris, out ether)) 
        {
            PopupManager.Instance.ShowPopupNoResources(mat, cris, RepairAllPressed, null);
            SoundManager.instance.PlayClick(ButtonClicks.ERROR);
            return;
        }
		for (int i = 0, size = _titanPanels.Count; i < size; i++)
		{
            var titanVisualizer = _titanPanels[i];
            titanVisualizer.RepairPressed();
		}
        SoundManager.instance.playSound(Sounds.SID_REPAIR, false);
	}
	
	public void SetTitanToOpen(Titan t)
	{
		titanToOpen = t;
	}
	
	public void CollectionsPressed()
	{
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		
		_subStatus = HangarSubStatus.COLLECTIONS;
		ChangeSubStatus();
	}
	
	public void CloseDetail()
	{
		_subStatus = HangarSubStatus.COLLECTIONS;
		ChangeSubStatus();
	}
	
	/// <summary>
	/// Shows the loading panel with GoToCollections as its callback, resets time scale to 1 and
	/// detaches the top bar's building info before the level changes.
	/// </summary>
	public void LoadCollections() {
		UILoadingPanelControl.SHOW_ON_LOAD = true;
		Time.timeScale = 1.0f;
		UILoadingPanelControl.instance.callback = GoToCollections;
		UILoadingPanelControl.instance.showHide(true);
		
		MegaManager.Instance.callerPanel = null;
		MegaManager.Instance.topBar.DeactivateBuildingInfo();
	}
	
	public void GoToCollections() {
		SoundManager.instance.CallBeforeLoadLevel();
		ConnectionManager.Instance.LoadLevelWithIndicator("Collections");
	}
	
	/// <summary>
	/// Finds the panel whose first child is horizontally closest to the screen center as seen by
	/// the main camera. On a 1080-wide screen, children at x 500 and 600 give deltas 40 and 60, so
	/// the first wins; ties keep the earlier panel, and an empty list gives null.
	/// </summary>
	public GameObject GetCentered()
	{
		float delta = float.MaxValue;
		GameObject toRet = null;
        for (int i = 0, size = panels.Count; i < size; i++)
        {
            var go = panels[i];
			Vector3 pos = RectTransformUtility.WorldToScreenPoint(Camera.main, go.transform.GetChild(0).position);
			float newDelta = Mathf.Abs(pos.x - Screen.width / 2.0f);
			if (newDelta < delta)
			{
				delta = newDelta;
				toRet = go;
			}
		}
		return toRet;
	}
	
	public void HideMainMenu()
	{
		mainPanel.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Uses whichever titan the dictionary enumerates first; with no titans the assembler gets null
	/// data.
	/// </summary>
	private void GoToAssemblerWithFirstTitan() {
		TitanCollectionData titanCollection = null;
		foreach (KeyValuePair<string, Titan> pair in PlayerManager.Instance.player.titans)
		{
			titanCollection = pair.Value.titanData;
			break;
		}
		
		assemblerController.gameObject.SetActive(true);
		mainPanel.gameObject.SetActive(false);
		
		assemblerController.Init(this, titanCollection);
	}
	
	/// <summary>
	/// Owned titans are keyed by the id as a string and titan types by the int id; when both exist,
	/// the owned titan's data is used.
	/// </summary>
	private void TryToGoToAssemblerWithSpecificTitan(int id) {

		string key = id.ToString();
		ObmelorDictionary<string, Titan> titans = PlayerManager.Instance.player.titans;
		TitanCollectionData data = null;
		if (!titans.ContainsKey(key))
		{
			ObmelorDictionary<int, TitanCollectionData> collection = GameDataManager.Instance.titanTypes;
			if (!collection.ContainsKey(id))
			{
				return; 
			}
			data = collection[id];
		}
		else
		{
			data = titans[key].titanData;
		}
		assemblerController.gameObject.SetActive(true);
		mainPanel.gameObject.SetActive(false);
		assemblerController.Init(this, data);
	}
	
	/// <summary>
	/// Hides the chosen panel by setting its alpha to zero, fades the assembler with HideMainMenu
	/// as the completion callback, and opens it on the panel's data; it returns true every time.
	/// </summary>
	public bool GoToAssembler(HangarTitanVisualizer t)
	{
		clicked = t.gameObject;

		if (t != null)
			t.GetComponent<CanvasGroup>().alpha = 0.0f;

        StartCoroutine(
            assemblerController.GetComponent<CanvasGroupFader>().StartFade(1, 0, 2, 0, HideMainMenu));

		mainPanel.gameObject.SetActive(false);
		
		assemblerController.gameObject.SetActive(true);
		
		assemblerController.Init(this, t.GetCollectionData());
		
		return true;
	}
	
	public void TitanPanelPressed(GameObject go)
	{
        _controllerLogic.TitanPanelPressedOuter(this, go);
	}
	
	/// <summary>
	/// Acts only when go is the object already held in clicked; OnBeginDrag clears clicked, so a
	/// drag and then a snap does nothing here unless clicked is set again.
	/// </summary>
	public void SetSelected(GameObject go)
	{
		if (clicked == go) {
			if(GoToAssembler(go.GetComponent<HangarTitanVisualizer>())) 
			{
				go.GetComponent<HangarTitanVisualizer>().rootNode.gameObject.SetActive(false);
			}
		}
	}
	
	public void ClearSelected() 
	{
		clicked = null;
	}
	
	/// <summary>
	/// Reverses what GoToAssembler and SetSelected did to the clicked panel by showing its
	/// rootNode, reactivating it and restoring alpha 1; then the logic refreshes and every non-null
	/// visualizer reloads its data.
	/// </summary>
	public void RefreshTitans()
    {
		HangarTitanVisualizer htv = null;
		if (clicked != null) 
        {
			HangarTitanVisualizer tempHtv;
			if ((tempHtv = clicked.GetComponent<HangarTitanVisualizer>()) != null) 
            {
				htv = tempHtv;
				if (htv.rootNode != null) 
                {
					htv.rootNode.gameObject.SetActive(true);
				}
			}

		}

        if (clicked != null)
        {
			if (!clicked.activeInHierarchy) 
			{
				clicked.SetActive(true);
			}	
		}
		
		CanvasGroup canvasGroup = null;
		if (clicked != null) 
		{
			if ((canvasGroup = clicked.GetComponent<CanvasGroup>()) != null) 
			{
				canvasGroup.alpha = 1.0f;
			}
		}
		
		_controllerLogic.RefreshTitansOuter(this);
		
		for (int i = 0, size = _titanPanels.Count; i < size; i++)
		{
			var titanVisualizer = _titanPanels[i];
			if (titanVisualizer == null)
				continue;
			titanVisualizer.RefreshData();
		}
	}

    /// <summary>
    /// Stops after the first visualizer whose titan uid equals id; no match refreshes nothing.
    /// </summary>
    public void RefreshTitans(string id)
    {
        for (int i = 0, size = _titanPanels.Count; i < size; i++)
        {
            var titanVisualizer = _titanPanels[i];
            var titan = titanVisualizer.GetTitan();
            if (titan != null && titan.uid == id)
            {
                titanVisualizer.RefreshData();
                break;
            }
        }
    }

	/// <summary>
	/// GoToFusion and GoToRankUp share the same setup and differ only in the fusion mode they
	/// start; both hide the main row and the assembler.
	/// </summary>
	public void GoToFusion(Titan titan)
	{
		fusionController.gameObject.SetActive(true);
		fusionController.Init(titan, this);
		fusionController.GoToFusion();
		mainPanel.gameObject.SetActive(false);
		assemblerController.gameObject.SetActive(false);
	}
	
	public void GoToRankUp(Titan titan)
	{
		fusionController.gameObject.SetActive(true);
		fusionController.Init(titan, this);
		fusionController.GoToRankUp();
		mainPanel.gameObject.SetActive(false);
		assemblerController.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Returns to the assembler, not to the main row, and rebuilds the clicked panel's titan, so
	/// clicked must still be set.
	/// </summary>
	public void FusionClosed()
	{
		fusionController.gameObject.SetActive(false);
		assemblerController.gameObject.SetActive(true);
		assemblerController.RefreshData();
		
		clicked.GetComponent<HangarTitanVisualizer>().InstantiateTitan();
	}

    public void OnBeginDrag()
    {
        ClearSelected();
    }

    public void OnSnapEnd(GameObject selected)
    {
        SetSelected(selected);
    }
}
