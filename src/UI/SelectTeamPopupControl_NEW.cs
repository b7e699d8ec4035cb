/*
 * Drives a pre-battle team picker. It lists the player's assembled, collected titans as cards,
 * lets the player move up to three of them into ordered slots, and then starts a PvE battle, an
 * auto battle, a PvP battle or a defense deployment. Init builds the cards and slots and must run
 * before any selection call, because it creates _selectedTitans and the slot array; Refresh and
 * NotSoQuickRefresh re-apply card states afterwards. Selection goes through SelectTitan and
 * removal through SelectedTitanPressed, which compacts the slots so slot order matches the
 * _selectedTitans list. The static ruin field is shared with the static sort comparer, and Update
 * ticks the auto-battle point counter once Init turns it on.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class SelectTeamPopupControl_NEW : BaseClosablePopup {
  /// <summary>
  /// When set, the popup picks a single titan for defense deployment. Init caps the slots at one
  /// and always resets the selection, and ClosePressed hides the popup instead of destroying it.
  /// </summary>
  public bool deployTitan;
  public GameObject tankPrefab;
  public GameObject rangedPrefab;
  public GameObject supportPrefab;
  public RectTransform gridTitansFromHangar;
  public RectTransform gridTitansSelected;

  /// <summary>
  /// One card per eligible titan. The list is filled only on the first Init that finds it empty, so
  /// later refreshes reuse the same cards.
  /// </summary>
  private List<TitanSelectTeamPopupControl_NEW> _selectableTitansList = new List<TitanSelectTeamPopupControl_NEW>();
  /// <summary>
  /// The level being set up, shared statically with CompareTitansRadar. Init replaces it only when
  /// given a non-null ruin, and OnDestroy clears it.
  /// </summary>
  public static RuinInfo _sellectedRuinInfo;
  /// <summary>
  /// Titans in slot order: index n is shown in _selectedTitansControls[n]. Init creates this list,
  /// so selection calls made before Init cannot work.
  /// </summary>
  private List<Titan> _selectedTitans;
  /// <summary>
  /// Three slot controls taken from the children of gridTitansSelected. Slots at or past _maxTitans
  /// are hidden.
  /// </summary>
  private SelectedTitanIcon_NEW[] _selectedTitansControls;
  private ScrollRect _myScrollRect;
  private float _maxScrollRect;
  public GameObject attackButton;
  public Button autoBattleButton;
  public Text autoBattlePointsText;
  public Button refillButton;
  public GameObject autoBattleDisabledButton;
  public Text refillTimeText;
  public Text refillCreditsText;

  /// <summary>
  /// Slot cap after Init: the ruin's maxTitans or the PvP value, clamped to 3, and forced to 1 for
  /// deployment.
  /// </summary>
  private int _maxTitans;

  public GameObject difficultyMeter;
  public Text lblDifficulty;
  public Image difficultyArrow;

  public static SelectTeamPopupControl_NEW instance;

	/// <summary>
	/// True when the level id is not yet among the player's normal PvE maps; it blocks auto battle.
	/// </summary>
	private bool _isLevelFirstTime;
	/// <summary>
	/// Set by Init only when a single-map controller exists; it gates the per-frame auto-battle
	/// counter in Update.
	/// </summary>
	private bool _updateAutoBattle;

  /// <summary>
  /// Used only for the auto-battle button colours. Interactability in SetAutobattleButtonState
  /// checks just the selection count, so on a first-time level the button stays clickable but looks
  /// disabled, and AutobattlePressed then shows the locked alert.
  /// </summary>
  private bool ShowAutoBattleBeEnabled { get { return _selectedTitans.Count > 0 && !_isLevelFirstTime ;} }

  /// <summary>
  /// Lights switched off by ManageSceneLights, kept together with the previous ambient colour.
  /// </summary>
  private List<Light> _activeLights;
  private Color _ambient;
  /// <summary>
  /// Camera state saved by ManageCamera; ClosePressed writes the saved orthographic size back.
  /// _initCamPosition holds the main camera position from before the PvP offset.
  /// </summary>
  private Camera _cam;
  private bool _ortho;
  private float _orthoSize;
  private Vector3 _initCamPosition;

  public bool initiated;
  /// <summary>
  /// Objects re-enabled by ClosePressed, kept so Refresh can pass them back to Init.
  /// </summary>
  private GameObject[] toTurnOn;
  private System.Action _toCallOnClose;

  /// <summary>
  /// Clears references and the shared ruin. It drops the static instance only if it still points at
  /// this popup, so a newer popup's registration survives.
  /// </summary>
  void OnDestroy() {
    tankPrefab = null;
    rangedPrefab = null;
    supportPrefab = null;
    gridTitansFromHangar = null;
    gridTitansSelected = null;
    _sellectedRuinInfo = null;
    _myScrollRect = null;
    attackButton = null;
    autoBattleButton = null;
    autoBattlePointsText = null;
    refillButton = null;
    autoBattleDisabledButton = null;
    refillTimeText = null;
    refillCreditsText = null;
    
    difficultyArrow = null;
    lblDifficulty = null;
    difficultyArrow	= null;

    CleanUpUtils.CleanUp(ref _selectedTitansControls);

    if(instance == this) {
      instance = null;
    }
  }

  void Awake() {
    instance = this;
  }

	/// <summary>
	/// Recomputes the auto-battle points each frame from the last consume timestamp: one point per
	/// timeToNextPoint seconds, capped at maxPoints, with a zero timestamp meaning full. Example:
	/// with timeToNextPoint 600, maxPoints 3 and 1500 s elapsed, floor(2.5) gives 2 points.
	/// </summary>
	void Update() {
		if(_updateAutoBattle == false) { return; }

		int now = Utils.GetTimestamp();
		int lastConsumedAutoBattle = PlayerManager.Instance.player.autoBattleTs;
		int points;
    AutoBattleData data = GameDataManager.Instance.autoBattleData;
		if(lastConsumedAutoBattle == 0) {
			autoBattlePointsText.text = data.maxPoints.ToString();
			points = data.maxPoints;
		}
		else {
      // The elapsed seconds are divided as floats so the floor drops the partial interval.
      points = Mathf.FloorToInt((now - lastConsumedAutoBattle) / (float)data.timeToNextPoint);
      points = Mathf.Min(points, data.maxPoints);
			autoBattlePointsText.text = points.ToString();

			if(points == data.maxPoints) {
				refillTimeText.gameObject.SetActive(false);
			}
			else {
				// Timestamp of the next point, (points + 1) intervals after the last consume. In
				// the example above that is last + 3 × 600, so 300 s remain on the timer.
				int ts_point_left = lastConsumedAutoBattle + (points + 1) * data.timeToNextPoint;
				refillTimeText.text = Utils.SecondsToDHMS(ts_point_left - now);
			}
		}

		// With zero points the refill button replaces the auto-battle button; with any points the
		// auto-battle button shows instead.
		refillButton.gameObject.SetActive(points == 0);
		autoBattleButton.gameObject.SetActive(points > 0);
	}

  /// <summary>
  /// Sort comparer for the hangar cards. Titans come first when they have a pilot, are not under
  /// repair (endRepairTs == -1), and have a class the shared ruin allows (or the ruin sets no class
  /// list). Within each group titans are ordered by descending withPilotPower, so a ready titan at
  /// 500 power sorts before an unready one at 900.
  /// </summary>
  static public int CompareTitansRadar(Titan a, Titan b) {
    int i = 0;

    HangarBuilding hangar = (HangarBuilding) PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.HANGAR);

    var aNoPilotInBattleReady = a.pilot != null && (_sellectedRuinInfo == null || _sellectedRuinInfo.levelData.allowedClasses == null || _sellectedRuinInfo.levelData.allowedClasses.Contains(a.titanClass)) && a.endRepairTs == -1;
    var bNoPilotInBattleReady = b.pilot != null && (_sellectedRuinInfo == null || _sellectedRuinInfo.levelData.allowedClasses == null || _sellectedRuinInfo.levelData.allowedClasses.Contains(b.titanClass)) && b.endRepairTs == -1;

    if(aNoPilotInBattleReady && !bNoPilotInBattleReady) { return -1; }
    if(!aNoPilotInBattleReady && bNoPilotInBattleReady) { return 1; }

    // Negated so that higher power sorts first.
    i = -a.withPilotPower.CompareTo(b.withPilotPower);

    return i;
  }

  /// <summary>
  /// Saves the ambient colour and sets it to mid grey. It then disables every active, enabled light
  /// except those on objects named OnlyTitansLight, keeping the disabled lights in _activeLights.
  /// </summary>
  void ManageSceneLights() {
    _ambient = RenderSettings.ambientLight;
    RenderSettings.ambientLight = new Color(0.5f, 0.5f, 0.5f);

    Light[] lights = Object.FindObjectsOfType<Light>();
    _activeLights = new List<Light>();

    foreach(Light light in lights) {
      if(light.gameObject.name == "OnlyTitansLight") {
        continue;
      }

      if(light.isActiveAndEnabled) {
        _activeLights.Add(light);
      }
    }

    foreach(Light light in _activeLights) {
      light.enabled = false;
    }
  }

  /// <summary>
  /// Forces the popup canvas's world camera into orthographic mode with size 3, after saving its
  /// previous mode and size. The popup's parent must hold a Canvas with a worldCamera.
  /// </summary>
  void ManageCamera() {
    _cam = transform.parent.GetComponent<Canvas>().worldCamera;

    _ortho = _cam.orthographic;
    _cam.orthographic = true;

    _orthoSize = _cam.orthographicSize;
    _cam.orthographicSize = 3;
  }

  /// <summary>
  /// Re-runs Init with the stored ruin, objects and cap in refresh mode. This keeps the current
  /// selection and cards (except in deploy mode, where Init resets the selection) and does not
  /// recreate titan models.
  /// </summary>
  public void Refresh() {
    Init(_sellectedRuinInfo, toTurnOn, true, _maxTitans);
  }

  /// <summary>
  /// Re-applies each card's status from current titan data without rebuilding the cards, then
  /// updates the armor bars of slots that hold the same titans. The order of checks per card is: no
  /// pilot; zero armor (repairing with a speed-up button when endRepairTs &gt; 0, otherwise
  /// destroyed with a repair cost); class not allowed by the ruin; partly damaged (selectable with
  /// a repair cost); and full armor.
  /// </summary>
  public void NotSoQuickRefresh() {
    HangarBuilding hangar = (HangarBuilding) PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.HANGAR);
    
    foreach (TitanSelectTeamPopupControl_NEW component in _selectableTitansList) {
      Transform _grid = component.transform;
      _grid.gameObject.SetActive(true);

      if(component.MyTitan.pilot == null) {
        component.button.interactable = false;
        component.pilotIcon.gameObject.SetActive(false);
        component.pilotFrame.gameObject.SetActive(false);
        component.textDestroyedObj.SetActive(true);
        component.textDestroyedObj.GetComponent<Text>().text = LocalizationManager.Instance.GetText("tid_titan_no_pilot");
      } else {
        component.pilotIcon.gameObject.SetActive(true);
        component.pilotFrame.gameObject.SetActive(true);
        PilotData pilotData = GameDataManager.Instance.pilots[component.MyTitan.pilot.name];
        component.pilotFrame.color = pilotData.GetPilotLevelColor();
        component.pilotIcon.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(component.MyTitan.pilot.name);
      }
      component.powerText.text = component.MyTitan.withPilotPower.ToString("n0");
      component.armorBarSlider.minValue = 0;
      component.armorBarSlider.maxValue = component.MyTitan.stats.armor;
      component.armorBarSlider.value = (int) component.MyTitan.armor;
      component.armorBarSlider.gameObject.SetActive(true);
      component.repairTimeBarSlider.gameObject.SetActive(false);
      if(component.resourcesButton != null) {
        component.resourcesButton.gameObject.SetActive(false);
      }
      if(component.speedupButton != null) {
        component.speedupButton.gameObject.SetActive(false);
      }
      component.SetAssembleState();

      // In the defense editor, titans already defending cannot be picked; outside it only the
      // collected flag matters.
      bool canInteract = component.MyTitan.collected && (GridControl.instance == null || !GridControl.instance.isDefenseEditor || !component.MyTitan.defender);
      if(component.MyTitan.pilot == null) {
        component.SetEnabledOrDisabled(false);
        component.button.interactable = false;
        component.pilotIcon.gameObject.SetActive(false);
        component.textDestroyedObj.SetActive(true);
        component.textDestroyedObj.GetComponent<Text>().text = LocalizationManager.Instance.GetText("tid_titan_no_pilot");
      } else {
        component.pilotIcon.gameObject.SetActive(true);
        component.pilotIcon.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(component.MyTitan.pilot.name);
        // Zero armor always disables the card, whether the titan is being repaired or waits for a
        // paid repair.
        if(component.MyTitan.armor <= 0) {
          if(component.MyTitan.endRepairTs > 0) {
            component.armorBarSlider.gameObject.SetActive(false);
            component.repairTimeBarSlider.gameObject.SetActive(true);
            component.resourcesButton.gameObject.SetActive(false);
            component.speedupButton.gameObject.SetActive(true);
            component.textDestroyedObj.SetActive(true);
            component.textDestroyedObj.GetComponent<Text>().text = LocalizationManager.Instance.GetText("tid_titan_repairing");
          } else {
            int[] repairCost = component.MyTitan.repairCost;
            component.resourcesButton.SetValues(repairCost[0], repairCost[1], true);
            component.resourcesButton.gameObject.SetActive(true);
            component.speedupButton.gameObject.SetActive(false);
            component.textDestroyedObj.SetActive(true);
            component.textDestroyedObj.GetComponent<Text>().text = LocalizationManager.Instance.GetText("tid_titan_destroyed");
          }

          component.button.interactable = false;
          component.textDestroyedObj.SetActive(true);
          component.SetEnabledOrDisabled(false);
        } else if(_sellectedRuinInfo != null && !_sellectedRuinInfo.levelData.allowedClasses.Contains(component.MyTitan.titanClass)) {
          component.SetEnabledOrDisabled(false);
          component.button.interactable = false;
          component.textDestroyedObj.SetActive(true);
          component.textDestroyedObj.GetComponent<Text>().text = LocalizationManager.Instance.GetText("tid_titan_class_not_allowed");
          component.locker.SetActive(true);
          component.resourcesButton.gameObject.SetActive(false);
          component.speedupButton.gameObject.SetActive(false);
          component.powerText.gameObject.SetActive(false);
        } else if(component.MyTitan.armor < component.MyTitan.stats.armor) {
          component.SetEnabledOrDisabled(true);
          component.button.interactable = canInteract;
          int[] repairCost = component.MyTitan.repairCost;
          component.textDestroyedObj.SetActive(false);
          component.resourcesButton.SetValues(repairCost[0], repairCost[1], true);
          component.resourcesButton.gameObject.SetActive(true);
          component.speedupButton.gameObject.SetActive(false);
        } else {
          component.SetEnabledOrDisabled(true);
          component.button.interactable = canInteract;
          component.textDestroyedObj.SetActive(false);
          component.resourcesButton.gameObject.SetActive(false);
          component.speedupButton.gameObject.SetActive(false);
        }

        // Slot icons link back to their card, so the selected titan's slot shows the same armor
        // values as the card.
        foreach(SelectedTitanIcon_NEW icon in _selectedTitansControls) {
          if(icon!=null && icon._myCorrespondingTitanSelectIcon!=null &&  icon._myCorrespondingTitanSelectIcon.MyTitan == component.MyTitan) {
            icon.armorProgressBar.minValue = 0;
            icon.armorProgressBar.maxValue = component.MyTitan.stats.armor;
            icon.armorProgressBar.value = component.MyTitan.armor;
          }
        }
      } //else block
      // In the defense editor the defender label reflects membership in the defending list;
      // elsewhere it is hidden.
      if(GridControl.instance != null && GridControl.instance.isDefenseEditor) {
        bool isDefender = false;
        foreach(Titan titan in DefenseEditorManager.instance.defendingTitans) {
          if(titan == component.MyTitan) {
            isDefender = true;
            break;
          }
        }
        if(component.textDefenderObj != null) {
          component.textDefenderObj.SetActive(isDefender);  
        }
      } else {
        if(component.textDefenderObj != null) {
          component.textDefenderObj.SetActive(false);
        }
      }
    }

    // Difficulty depends on the selection and the ruin, so it is recomputed only on the single-map
    // screen.
    if(SingleMapController.instance != null) {
      SetDifficulty();
    }
  }

  /// <summary>
  /// Sets up the popup. sellectedRuinInfo is null for PvP and deployment, where pvpMaxTitans
  /// supplies the cap. refresh = true keeps the current selection and cards, and toCallOnClose runs
  /// from ClosePressed.
  /// </summary>
  public void Init(RuinInfo sellectedRuinInfo, GameObject[] aToTurnOn, bool refresh = false, int pvpMaxTitans = -1, System.Action toCallOnClose = null) {
	if(sellectedRuinInfo != null) {
      _sellectedRuinInfo = sellectedRuinInfo;
			_isLevelFirstTime = !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(_sellectedRuinInfo.levelId);
		}
    
		// Renamed so the battle tutorial can find the attack button.
		if(TutorialManager.instance.activeBattleTutorial != 0) {
      attackButton.name = "btnAttackForTutorial";
    }

    _toCallOnClose = toCallOnClose;
    toTurnOn = aToTurnOn;
    
    ManageCamera();

    // In a fresh PvP setup, battle camera control is paused and the main camera is lifted 10000
    // units so the battle scene is out of view. ClosePressed restores both.
    if(!refresh && MegaManagerBattle.instance != null && MegaManagerBattle.instance.isPvP) {
      CameraControl.instance.enabled = false;
      _initCamPosition = Camera.main.transform.localPosition;
      Camera.main.transform.localPosition += Vector3.up * 10000;
    }

    initiated = true;

    if(sellectedRuinInfo == null) {
      _maxTitans = pvpMaxTitans;
    } else {
      _maxTitans = sellectedRuinInfo.maxTitans;
    }

    // Example: a ruin allowing 5 titans still gets 3 slots, since only three slot controls exist.
    if(_maxTitans > 3) {
      _maxTitans = 3;
    }

    if(deployTitan) {
      _maxTitans = 1;
    }

    // Attack stays disabled until a titan is selected. The end of Init re-enables it for PvE if a
    // kept selection is not empty.
    attackButton.GetComponent<Button>().interactable = false;

    // Auto battle and the difficulty meter are hidden in PvP and wherever no single-map controller
    // exists.
    if(MegaManagerBattle.instance != null && MegaManagerBattle.instance.isPvP) {
      autoBattleButton.transform.parent.gameObject.SetActive(false);
      difficultyMeter.transform.parent.gameObject.SetActive(false);
    } else if(SingleMapController.instance == null) {
			autoBattleButton.transform.parent.gameObject.SetActive(false);
      difficultyMeter.transform.parent.gameObject.SetActive(false);
		} else if(SingleMapController.instance != null) {
      SetDifficulty();
    }

    _myScrollRect = gridTitansFromHangar.GetComponent<ScrollRect>();

    // initialize
    if(!refresh || deployTitan) {
      _selectedTitans = new List<Titan>();

      if(SingleMapController.instance != null) {
        SetAutobattleButtonState();
        autoBattleDisabledButton.SetActive(!autoBattleButton.interactable && !refillButton.gameObject.activeSelf);
        refillCreditsText.text = GameDataManager.Instance.autoBattleData.refillCost.ToString();
				_updateAutoBattle = true;
      }

      _selectedTitansControls = new SelectedTitanIcon_NEW[3];

      int i = 0;

      foreach (Transform _grid in gridTitansSelected) {
        _selectedTitansControls[i] = _grid.GetComponent<SelectedTitanIcon_NEW>();
        i++;
      }

      // Hides the unused slots; for example, a cap of 2 hides slot index 2 only.
      for(int j = _maxTitans; j < _selectedTitansControls.Length; j++) {
        _selectedTitansControls[j].gameObject.SetActive(false);
      }

      if(deployTitan) {
        _selectedTitansControls[0].CleanTitan();
      }
    }

    // Only titans with all pieces and the collected flag are listed, ranked by CompareTitansRadar.
    List<Titan> allActivedTitans = new List<Titan>();
    foreach(Titan titan in PlayerManager.Instance.player.titans.Values) {
      if(titan.HasAllPieces() && titan.collected) {
        allActivedTitans.Add(titan);
      }
    }

    allActivedTitans.Sort(CompareTitansRadar);

    // With no eligible titans the template card is hidden.
    if(allActivedTitans.Count == 0) {
      gridTitansFromHangar.transform.Find("Viewport").Find("Grid").GetChild(0).gameObject.SetActive(false);
    }

    int index = 0;
    // The grid's first child is the template card. The first titan reuses it, and each later titan
    // gets a clone parented beside it and reset to zero local position.
    Transform EnemyPanelGrid = gridTitansFromHangar.Find("Viewport/Grid").GetChild(0);
    
    // Cards are built only once. Later Init calls leave them as they are, and NotSoQuickRefresh
    // updates their state.
    if(_selectableTitansList.Count == 0) {
      foreach(Titan titan in allActivedTitans) {
        Transform grid = EnemyPanelGrid;
        
        if(index > 0) {
          grid = ((GameObject) ObjectsInstantiator.LoadObject(EnemyPanelGrid.gameObject, Vector3.zero, Quaternion.identity)).transform;
          grid.SetParent(EnemyPanelGrid.parent);
          grid.localScale = EnemyPanelGrid.localScale;
          grid.rotation = EnemyPanelGrid.rotation;
          grid.localPosition = Vector3.zero;
        }

        grid.gameObject.SetActive(true);
        var component = grid.GetComponent<TitanSelectTeamPopupControl_NEW>();
        _selectableTitansList.Add(component);
        component.Init(titan, sellectedRuinInfo != null ? sellectedRuinInfo.levelData.allowedClasses : null, false, true);
        
        component.locker.SetActive(false);
				component.powerText.gameObject.SetActive(true);
        component.SetAssembleState();
        bool canInteract = component.MyTitan.collected;

        // Grey scale is turned on only for titans without a pilot.
        component.useGrayScale = false;
        if(titan.pilot == null) {
          component.button.interactable = false;
          component.pilotIcon.gameObject.SetActive(false);
          component.pilotFrame.gameObject.SetActive(false);
          component.textDestroyedObj.SetActive(true);
          component.textDestroyedObj.GetComponent<Text>().text = LocalizationManager.Instance.GetText("tid_titan_no_pilot");
          component.useGrayScale = true;
					component.powerText.gameObject.SetActive(false);
        } else {
          component.pilotIcon.gameObject.SetActive(true);
          component.pilotFrame.gameObject.SetActive(true);
          PilotData pilotData = GameDataManager.Instance.pilots[titan.pilot.name];
          component.pilotFrame.color = pilotData.GetPilotLevelColor();
          component.pilotIcon.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(titan.pilot.name);
        }

        component.powerText.text = titan.withPilotPower.ToString("n0");
        component.armorBarSlider.minValue = 0;
        component.armorBarSlider.maxValue = titan.stats.armor;
        component.armorBarSlider.value = (int) titan.armor;
        component.armorBarSlider.gameObject.SetActive(true);
        component.repairTimeBarSlider.gameObject.SetActive(false);
        if(component.resourcesButton != null) {
          component.resourcesButton.gameObject.SetActive(false);
        }
        if(component.speedupButton != null) {
          component.speedupButton.gameObject.SetActive(false);
        }

        if(titan.pilot == null) {
          component.SetEnabledOrDisabled(false);
          component.button.interactable = false;
          component.pilotIcon.gameObject.SetActive(false);
          component.textDestroyedObj.SetActive(true);
          component.textDestroyedObj.GetComponent<Text>().text = LocalizationManager.Instance.GetText("tid_titan_no_pilot");
          component.useGrayScale = true;
					component.powerText.gameObject.SetActive(false);
        } else {
          component.pilotIcon.gameObject.SetActive(true);
          component.pilotIcon.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(titan.pilot.name);
          // Same order of status checks as in NotSoQuickRefresh; here zero-armor cards also hide
          // their power text.
          if(titan.armor <= 0) {
            if(titan.endRepairTs > 0) {
              component.armorBarSlider.gameObject.SetActive(false);
              component.repairTimeBarSlider.gameObject.SetActive(true);
              component.resourcesButton.gameObject.SetActive(false);
              component.speedupButton.gameObject.SetActive(true);
              component.textDestroyedObj.SetActive(true);
              component.textDestroyedObj.GetComponent<Text>().text = LocalizationManager.Instance.GetText("tid_titan_repairing");
            } else {
              int[] repairCost = titan.repairCost;
              component.resourcesButton.SetValues(repairCost[0], repairCost[1], true);
              component.resourcesButton.gameObject.SetActive(true);
              component.speedupButton.gameObject.SetActive(false);
              component.textDestroyedObj.SetActive(true);
              component.textDestroyedObj.GetComponent<Text>().text = LocalizationManager.Instance.GetText("tid_titan_destroyed");
            }
              
            component.button.interactable = false;
            component.textDestroyedObj.SetActive(true);
            component.SetEnabledOrDisabled(false);
						component.powerText.gameObject.SetActive(false);
          } else if(sellectedRuinInfo != null && !sellectedRuinInfo.levelData.allowedClasses.Contains(titan.titanClass)) {
            component.SetEnabledOrDisabled(false);
            component.button.interactable = false;
            component.textDestroyedObj.SetActive(true);
            component.textDestroyedObj.GetComponent<Text>().text = LocalizationManager.Instance.GetText("tid_titan_class_not_allowed");
            component.locker.SetActive(true);
            component.resourcesButton.gameObject.SetActive(false);
            component.speedupButton.gameObject.SetActive(false);
            component.powerText.gameObject.SetActive(false);
          } else if(titan.armor < titan.stats.armor) {
            component.SetEnabledOrDisabled(true);
            component.button.interactable = canInteract;
            int[] repairCost = titan.repairCost;
            component.textDestroyedObj.SetActive(false);
            component.resourcesButton.gameObject.SetActive(true);
            component.resourcesButton.SetValues(repairCost[0], repairCost[1], true);
            component.speedupButton.gameObject.SetActive(false);
          } else {
            component.SetEnabledOrDisabled(true);
            component.button.interactable = canInteract;
            component.textDestroyedObj.SetActive(false);
            component.resourcesButton.gameObject.SetActive(false);
            component.speedupButton.gameObject.SetActive(false);
          }
        } //else block

        // Defending titans get the defender label and a card that cannot be pressed.
        if(GridControl.instance != null && GridControl.instance.isDefenseEditor) {
          bool isDefender = false;
          foreach(Titan titanDefender in DefenseEditorManager.instance.defendingTitans) {
            if(titanDefender == titan) {
              Debug.Log(titan.titanClass.ToString() + " | " + titanDefender.titanClass.ToString() + " | " + DefenseEditorManager.instance.defendingTitans.Count);
              isDefender = true;
              break;
            }
          }
          if(component.textDefenderObj != null) {
            component.textDefenderObj.SetActive(isDefender);  
          }
          component.button.interactable = !isDefender;
          Debug.Log(isDefender);
        } else {
          if(component.textDefenderObj != null) {
            component.textDefenderObj.SetActive(false);
          }
          if(GridControl.instance != null && GridControl.instance.isDefenseEditor) {
            component.button.interactable = canInteract;
          }
        }
        index++;
      }
    }

    // Titan models are created only on the first init, after all cards exist.
    if(!refresh) {
      foreach(TitanSelectTeamPopupControl_NEW component in _selectableTitansList) {
        component.CreatTitanObj();
      }
    }

    UpdateArmorBarOnSelectedTitans();
    SetScrollRect();

    // On the first init every slot starts with its empty look.
    if(!refresh) {
      foreach(SelectedTitanIcon_NEW icon in _selectedTitansControls) {
        icon.pilotFrame.gameObject.SetActive(false);
        icon.pilotIcon.gameObject.SetActive(false);
        icon.closeBtn.SetActive(false);
        icon.emptyTextObj.SetActive(true);
        icon.levelTextObj.SetActive(false);
        icon.emptyPlace.enabled = true;
        icon.filledPlace.enabled = false;
        icon.armorProgressBar.gameObject.SetActive(false);
      }
    }

    // For PvE the attack button follows whether anything is selected, which matters when refresh
    // keeps a selection.
    if(sellectedRuinInfo != null) {
      attackButton.GetComponent<Button>().interactable = _selectedTitans.Count > 0;
    }
  }

  /// <summary>
  /// The grid's child count includes the template card; with four or fewer cards scrolling is
  /// turned off.
  /// </summary>
  void SetScrollRect() {
    int count = gridTitansFromHangar.transform.Find("Viewport").Find("Grid").childCount;
    if(count <= 4) {
      _myScrollRect.enabled = false;
    }
  }

  /// <summary>
  /// Only the true case does anything: it hides the selected titan's defender label.
  /// </summary>
  void TurnOnOffSelectedImageOntitanIcon(TitanSelectTeamPopupControl_NEW c, bool isOn) {
    if(isOn) { 
      if(c.textDefenderObj != null) {
        c.textDefenderObj.SetActive(false);
      }
    }
  }

  /// <summary>
  /// The colour (113, 157, 146, 255) divided by 255 gives the normalised enabled colour. Otherwise
  /// the button's disabled colour is used for both the normal and highlighted states.
  /// </summary>
  public void SetAutobattleButtonState() {
    var colors = autoBattleButton.colors;
    colors.normalColor = ShowAutoBattleBeEnabled ? new Color(113.0f, 157f, 146f, 255f) / 255.0f : autoBattleButton.colors.disabledColor;
    colors.highlightedColor = ShowAutoBattleBeEnabled ? new Color(113.0f, 157f, 146f, 255f) / 255.0f : autoBattleButton.colors.disabledColor;
    autoBattleButton.colors = colors;

    autoBattleButton.interactable = _selectedTitans.Count > 0;
  }
  
  /// <summary>
  /// Toggles a card. If the card is already selected, it finds the slot holding that titan and
  /// removes it through SelectedTitanPressed. Otherwise it adds the titan unless the slots are
  /// full, the titan has no armor, it is already in the list, or it defends an alliance.
  /// </summary>
  public void TitanPressed(Titan t, TitanSelectTeamPopupControl_NEW c) {
    SoundManager.instance.PlayClick(ButtonClicks.NORMAL);

		//si el titan ya ha sido asignado, permitimos que el jugador pueda quitarlo de la batalla
		if(c.alreadySelected) {
      foreach(SelectedTitanIcon_NEW icon in _selectedTitansControls) {
        if(icon.GetTitan() == t) {
          SelectedTitanPressed(t, icon, c);
          return;
        }
      }
    }

    // The cap is _maxTitans when there is no ruin and the ruin's own maxTitans when there is one.
    if(_sellectedRuinInfo == null) {
      if(_selectedTitans.Count >= _maxTitans) {
        return;
      }
    } else {
      if(_sellectedRuinInfo != null && _selectedTitans.Count >= _sellectedRuinInfo.maxTitans) {
        return;
      }
    }

    // if titan hasnt enough armor to enter the battle
    if(t.armor <= 0U) {
      return;
    }
    if(_selectedTitans.Contains(t)) {
      return;
    }
    if(t.defenderAlliance == true) {
      return;
    }

    SoundManager.instance.playSound(Sounds.SID_BUTTON_TEAM_ADD);

    SelectTitan(t, c);
  }

  /// <summary>
  /// Selects a titan from code. It skips the click sound and the cap, duplicate and
  /// alliance-defender checks; only zero armor blocks it. It logs an error when no card shows the
  /// titan.
  /// </summary>
  public void ForceSelectTitan(Titan t) {
    if(t.armor <= 0U) {
      return;
    }
    
    for(int i = 0, len = _selectableTitansList.Count; i < len; i++) {
      if(_selectableTitansList[i].MyTitan == t) {
        SelectTitan(t, _selectableTitansList[i]);
        return;
      }
    }
    
    Debug.LogError("Titan '" + t.titanData.name + "' selectable not found!");
  }

  /// <summary>
  /// Marks the card, appends the titan and fills the slot at the list's new last index, so slots
  /// fill left to right. This relies on removals compacting the slots. It enables attack and saves
  /// player data on every selection.
  /// </summary>
  private void SelectTitan(Titan titan, TitanSelectTeamPopupControl_NEW titanPopup) {
    titanPopup.alreadySelected = true;

    _selectedTitans.Add(titan);

    if(SingleMapController.instance != null) {
      SetDifficulty();
    }

    // Example: with one titan already chosen, the second goes into slot 1.
    SelectedTitanIcon_NEW titanIcon = _selectedTitansControls[_selectedTitans.Count-1];
    TurnOnThisSelectedTitanSlot(titanIcon, titan, titanPopup);

    TurnOnOffSelectedImageOntitanIcon(titanPopup, true);

    if(attackButton) {
      if(SingleMapController.instance != null) {
        SetAutobattleButtonState();
        autoBattleDisabledButton.SetActive(!autoBattleButton.interactable && !refillButton.gameObject.activeSelf);
      }

      attackButton.GetComponent<Button>().interactable = true;
    }

    PlayerManager.Instance.player.SaveData();
  }

  /// <summary>
  /// Refreshes the armor bars on occupied slots from each titan's current armor.
  /// </summary>
  void UpdateArmorBarOnSelectedTitans() {
    foreach(SelectedTitanIcon_NEW item in _selectedTitansControls) {
      if(item.occupied) {
        item.armorProgressBar.minValue = 0;
        item.armorProgressBar.maxValue = item.GetTitan().stats.armor;
        item.armorProgressBar.value = item.GetTitan().armor;
      }
    }
  }

  /// <summary>
  /// Moves occupied slots to the front in one pass: count tracks the slot index, and each empty
  /// slot before the last pulls in the next occupied slot. Example: [A, empty, C] becomes [A, C,
  /// empty]. [empty, B, C] becomes [B, C, empty], because slot 1 empties when B moves and then
  /// pulls in C. The do-while ends after the first pass either way.
  /// </summary>
  void SortSelectedTitans() {
    int count = 0;

    bool done = true;
    do {
      foreach(SelectedTitanIcon_NEW item in _selectedTitansControls) {
        if(!item.occupied && count < _selectedTitansControls.Length-1) {
          for(int i = count; i < _selectedTitansControls.Length; i++) {
            if(_selectedTitansControls[i].occupied == true) {
              TurnOnThisSelectedTitanSlot(item, _selectedTitansControls[i].GetTitan(), _selectedTitansControls[i].GetTitanSelectControl());
              TurnOffThisSelectedTitanSlot(_selectedTitansControls[i]);
              done = false;
              break;
            }
          }
        }
        count++;
      }
      if(done == false) {
        break;
      }
    } while(done == false);
  }

  /// <summary>
  /// Fills slot s with titan t and its card c. t must have a pilot, since the pilot's level and
  /// name feed the level text, frame colour and photo.
  /// </summary>
  void TurnOnThisSelectedTitanSlot(SelectedTitanIcon_NEW s, Titan t, TitanSelectTeamPopupControl_NEW c) {
    s.Init(t, c);
    s.occupied = true;
    s.filledPlace.enabled = true;
    s.emptyPlace.enabled = false;
    s.closeBtn.SetActive(true);
    s.pilotIcon.gameObject.SetActive(true);
    s.pilotFrame.gameObject.SetActive(true);
    s.emptyTextObj.SetActive(false);
    s.levelTextObj.SetActive(true);
    s.textLevelNumber.gameObject.SetActive(true);
    s.textLevelNumber.text = t.pilot.level.ToString();
    PilotData pilotData = GameDataManager.Instance.pilots[t.pilot.name];
    s.pilotFrame.color = pilotData.GetPilotLevelColor();
    s.armorProgressBar.gameObject.SetActive(true);
    s.armorProgressBar.minValue = 0;
    s.armorProgressBar.maxValue = t.stats.armor;
    s.armorProgressBar.value = t.armor;
    s.pilotIcon.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(t.pilot.name);
    s.CreatTitanObj(t);

    if(c.textDefenderObj != null) {
      c.textDefenderObj.SetActive(false);
    }
  }

  /// <summary>
  /// Restores the slot's empty look and drops its titan model through CleanupTitan.
  /// </summary>
  void TurnOffThisSelectedTitanSlot(SelectedTitanIcon_NEW s) {
    s.emptyTextObj.SetActive(true);
    s.levelTextObj.SetActive(false);
    s.textLevelNumber.gameObject.SetActive(false);
    s.occupied = false;
    s.closeBtn.SetActive(false);
    s.filledPlace.enabled = false;
    s.emptyPlace.enabled = true;
    s.pilotIcon.gameObject.SetActive(false);
    s.pilotFrame.gameObject.SetActive(false);
    s.CleanupTitan();
    s.armorProgressBar.gameObject.SetActive(false);
  }

  /// <summary>
  /// Removes a titan from the team and does nothing for empty slots. Removing from the list before
  /// clearing the slot, then compacting, keeps slot order equal to list order: removing B from [A,
  /// B, C] gives the list [A, C] and slots [A, C, empty].
  /// </summary>
  public void SelectedTitanPressed(Titan t, SelectedTitanIcon_NEW s, TitanSelectTeamPopupControl_NEW c) {
    if(s.occupied == false) {
      return;
    }

    SoundManager.instance.PlayClick(ButtonClicks.BACK);

    c.alreadySelected = false;
    _selectedTitans.Remove(t);

    if(SingleMapController.instance != null) {
      SetDifficulty();
    }

    TurnOffThisSelectedTitanSlot(s);

    SoundManager.instance.playSound(Sounds.SID_BUTTON_TEAM_REMOVE);

    SortSelectedTitans();

    if(attackButton) {
      attackButton.GetComponent<Button>().interactable = _selectedTitans.Count > 0;

      if(SingleMapController.instance != null) {
        SetAutobattleButtonState();
        autoBattleDisabledButton.SetActive(!autoBattleButton.interactable && !refillButton.gameObject.activeSelf);
      }
    }

  }
  
  /// <summary>
  /// Starts a PvP battle in the scene that is already loaded. It stores the team in
  /// GlobalVariables, spawns titans, swaps the PvP panels for the battle panels, then closes the
  /// popup, which restores the camera.
  /// </summary>
  public void AttackPressedPvP() {
    SoundManager.instance.playSound(Sounds.SID_BUTTON_ATTACK);
    GlobalVariables.SELECTED_TITANS = _selectedTitans.ToArray();
    RemoveDefenders();
    GridControl.instance.CreateTitians(true, true, true, true);
    TitanSelectButtonsManager.instance.StartInitTitansButtons(0.4f);
    UIManager.instance.pvpPanel.SetActive(false);
    UIManager.instance.pvpBackButtonPanel.SetActive(false);
    UIManager.instance.panelTitans.SetActive(true);
    UIManager.instance.panelPause.SetActive(true);

    // Self-defense tests send nothing and record no analytics. Alliance-exit battles outside an
    // alliance war, and alliance war battles, send no start command but are still marked as sent
    // and logged to analytics.
    if(!MegaManagerBattle.instance.isSelfDefenseTest) {
			Debug.Log(GlobalVariables.PvP.MAP_NAME);
			if(GlobalVariables.PvP.EXIT_TARGET == PvPExitTarget.ALLIANCE && !GlobalVariables.PvP.ALLIANCE_WAR_BATTLE) {
        // no enviamos nada
      } else {
        if(GlobalVariables.PvP.ALLIANCE_WAR_BATTLE) {
          // no enviamos nada
        } else {
          //std battle!
          string[] aux = MegaManagerBattle.instance.pvpName.Split('_');
          if(aux.Length == 1) {
            CommandManager.Instance.SendPVPStartCommand(GlobalVariables.PvP.ENEMY_USER_ID, aux[0], _selectedTitans);
          } else {
            CommandManager.Instance.SendPVPStartCommand(aux[0], aux[1], _selectedTitans);
          }

          Utils.StorePVPInfo(GlobalVariables.PvP.ENEMY_USER_ID, MegaManagerBattle.instance.pvpName, _selectedTitans, GlobalVariables.PvP.RANKING, GlobalVariables.PvP.LEVEL, GlobalVariables.PvP.TROFIEZ_BET.lose);
        }
      }

      GlobalVariables.PvP.StartCommandSent = true;
      AnalyticsManager.Instance.BattleStart_PVP(_selectedTitans, GlobalVariables.PvP.PVP_MODE == PvPMode.ATTACK_BATTLE_REVANGE);
    }

    ClosePressed();
  }

  /// <summary>
  /// PvP is routed to AttackPressedPvP. For PvE, the level key is "boss" plus the boss id for boss
  /// ruins, or the level id otherwise. The team and level data go to GlobalVariables, the start
  /// command and analytics are sent, and the loading panel runs goToBattleScene once shown.
  /// </summary>
  public void AttackPressed() {
      if (MegaManagerBattle.instance != null && MegaManagerBattle.instance.isPvP) {
        AttackPressedPvP();
        return;
      }

    SoundManager.instance.playSound(Sounds.SID_BUTTON_ATTACK);

    if(_sellectedRuinInfo.isBoss) {
      UIAndCreationControl.CURRENT_LOADED_LEVEL = string.Format("boss{0}", _sellectedRuinInfo.bossId);
    } else {
      UIAndCreationControl.CURRENT_LOADED_LEVEL = _sellectedRuinInfo.levelId.ToString();
    }

    GlobalVariables.ruinLevelGenerationData = _sellectedRuinInfo.levelData;
    GlobalVariables.AUTOBATTLE = false;
    GlobalVariables.SELECTED_TITANS = _selectedTitans.ToArray();
    RemoveDefenders();

    CommandManager.Instance.SendPVEStartCommand(_sellectedRuinInfo.levelId, _selectedTitans, false);

    AnalyticsManager.Instance.BattleStart(_sellectedRuinInfo.levelId, _selectedTitans, _sellectedRuinInfo.maxTitans);

    UILoadingPanelControl.instance.callback = goToBattleScene;
    UILoadingPanelControl.instance.showHide(true);

  }

  void RemoveDefenders() {
    foreach (Titan titan in GlobalVariables.SELECTED_TITANS) {
      string defenderTitanId = string.Empty;
      foreach(KeyValuePair<string, Titan> kvp in PlayerManager.Instance.player.completedTitans) {
        if(kvp.Value == titan)
        {
          defenderTitanId = kvp.Key;
          break;
        }
      }
    }
  }

  /// <summary>
  /// Hands the single selected titan to the defense editor. It finds the titan's key in
  /// completedTitans and stores the pair on DefenseEditorManager, or on
  /// AllianceDefenseEditorManager when the first is absent. _selectedTitans must hold at least one
  /// titan.
  /// </summary>
  public void DeployPressed() {
    GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
    SoundManager.instance.PlayClick(ButtonClicks.NORMAL);

    foreach(KeyValuePair<string, Titan> kvp in PlayerManager.Instance.player.completedTitans) {
      if (kvp.Value == _selectedTitans[0]) {
        if(DefenseEditorManager.instance != null) {
          DefenseEditorManager.instance.deplyingTitan = kvp;
        } else {
          AllianceDefenseEditorManager.instance.deplyingTitan = kvp;
        }
        break;
      }
    }

    DefensesBottomPanel.instance.deployTitanTextObj.SetActive(true);
    DefensesBottomPanel.instance.titanButtonControl.OnClick();
    
    SoundManager.instance.PlayClick(ButtonClicks.CONFIRM);
    
    ClosePressed();
  }
  
  /// <summary>
  /// Close handling for the base popup: it closes and reports the event as handled.
  /// </summary>
  public override bool ClosePressedHandler() {
    ClosePressed();
    return true;
  }

  /// <summary>
  /// Undoes Init's camera changes, re-enables the objects passed to Init and runs the close
  /// callback. It then destroys the popup, or in deploy mode only hides it so it can be reused.
  /// </summary>
  public void ClosePressed() {
    if(MegaManagerBattle.instance != null && MegaManagerBattle.instance.isPvP) {
      CameraControl.instance.enabled = true;
      Camera.main.transform.localPosition = _initCamPosition;
    }
      
    SoundManager.instance.PlayClick(ButtonClicks.BACK);

    if(toTurnOn!=null) {
      for(int i = 0; i < toTurnOn.Length; i++) {
        toTurnOn[i].SetActive(true);  
      }
    }
    
    _cam.orthographic = false;
    _cam.orthographicSize = _orthoSize;

    if(_toCallOnClose != null) {
      _toCallOnClose();
    }

    if(!deployTitan) {
      Destroy(gameObject);
    } else {
      gameObject.SetActive(false);
    } 
  }
  

  /// <summary>
  /// Destroys the popup at the end of the current frame instead of immediately.
  /// </summary>
  IEnumerator WiatTillEndOfFrameAndDestory() {
    yield return new WaitForEndOfFrame();
    Destroy(gameObject);
  }

	/// <summary>
	/// Auto battle is refused on a level that has never been cleared. Both buttons are disabled at
	/// once so a second press cannot fire while loading. The use is recorded and saved before
	/// loading, and DO_NOT_HIDE_ON_LOAD keeps the loading panel up across the scene load.
	/// </summary>
	public void AutobattlePressed() {
		if(_isLevelFirstTime) {
			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_autobattle_not_unclocked"), LocalizationManager.Instance.GetText("tid_autobattle_not_unclocked_desc"));
			return;
		}

		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);

		if(_sellectedRuinInfo.isBoss) {
      UIAndCreationControl.CURRENT_LOADED_LEVEL = string.Format("boss{0}", _sellectedRuinInfo.bossId);
    } else {
      UIAndCreationControl.CURRENT_LOADED_LEVEL = _sellectedRuinInfo.levelId.ToString();
    }

		autoBattleButton.interactable = false;
		refillButton.interactable = false;
		GlobalVariables.ruinLevelGenerationData = _sellectedRuinInfo.levelData;
		GlobalVariables.SELECTED_TITANS = _selectedTitans.ToArray();
		GlobalVariables.AUTOBATTLE = true;

		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
    PlayerManager.Instance.player.AutoBattleUsed();
    PlayerManager.Instance.player.SaveData();

    RemoveDefenders();

    UILoadingPanelControl.DO_NOT_HIDE_ON_LOAD = true;
    UILoadingPanelControl.instance.callback = goToBattleScene;
    UILoadingPanelControl.instance.showHide(true);
	}

	/// <summary>
	/// Refill checks the player's autoBattleUnlocked flag, not the per-level first-time flag. The
	/// cost is passed as the third resource; if the player cannot afford it, the store opens and
	/// nothing is spent. On success it removes resources, refills points, updates the top bar,
	/// saves and sends the purchase.
	/// </summary>
	public void RefillPressed() {
		if(!PlayerManager.Instance.player.autoBattleUnlocked) {
			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_autobattle_not_unclocked"), LocalizationManager.Instance.GetText("tid_autobattle_not_unclocked_desc"));
			return;
		}

		autoBattleDisabledButton.SetActive(!autoBattleButton.interactable && !refillButton.gameObject.activeSelf);

		int cost_a, cost_b, cost_c;
    if(!PlayerManager.Instance.player.ResourcesAvailable(0, 0, GameDataManager.Instance.autoBattleData.refillCost, out cost_a, out cost_b, out cost_c)) {
			PopupManager.Instance.ShowPopupStore(null);
      SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			return;
		}

		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
    PlayerManager.Instance.player.RemoveResources(0, 0, GameDataManager.Instance.autoBattleData.refillCost, "points_autobattle", "pvp", false);
    PlayerManager.Instance.player.RefillAutoBattle();
    MegaManager.Instance.topBar.UpdateTopBar();
    PlayerManager.Instance.player.SaveData();

    CommandManager.Instance.SendPVEAutoBattleBuyCommand();
	}

  public void AttackDisabledPressed() {
  }
  
  /// <summary>
  /// Loading-panel callback: loads the BattleEditor scene with the loading panel shown on load and
  /// no caller panel.
  /// </summary>
  void goToBattleScene() {
    UILoadingPanelControl.SHOW_ON_LOAD = true;
    MegaManager.Instance.callerPanel = null;
    ConnectionManager.Instance.LoadLevelWithIndicator("BattleEditor");
  }

  /// <summary>
  /// Places the difficulty arrow from the team's strength against the ruin. Each titan adds power /
  /// power2difficulty scaled by Lerp(0.5, 1, armor / max armor), so a titan at half armor counts
  /// 75%, plus its summed pilot skills / skillLevel2difficulty. Example: power 1000 with
  /// power2difficulty 100 at full armor gives 10, and skills 20 with skillLevel2difficulty 10 give
  /// 2. It needs a ruin, and a pilot on every selected titan.
  /// </summary>
  void SetDifficulty() {
    var aux = GameDataManager.Instance.newAutoBattleData;

    float power = 0f;
    float skill = 0f;
    
    if(_selectedTitans != null) {
      foreach(var t in _selectedTitans) {
        Debug.Log(t.armor);
        power += (((float)t.power / aux.power2difficulty) * Mathf.Lerp(0.5f, 1f, (float)t.armor / t.stats.armor));
        
        var totalPilotSkill = 0;
        var pilot = t.pilot;
        foreach(var s in pilot.skills.Values) {
          totalPilotSkill += s;
        }
        skill += (float)totalPilotSkill / (float)aux.skillLevel2difficulty;
      }
    }
    
    Debug.Log(power);
    
    Debug.Log(_sellectedRuinInfo);
    Debug.Log(_sellectedRuinInfo.levelData);
    var enemyDifficulty = _sellectedRuinInfo.levelData.difficulty;
    // p = (power + skill − difficulty) / difficulty. With difficulty 10 the example gives p = 0.2;
    // an empty team gives p = −1.
    var p = power+skill-enemyDifficulty;
    p /= enemyDifficulty;
    Debug.Log(p);


    AutoBattleRollData data = null;
    // Takes the first roll bucket whose diff is at least p, so the order of rollData decides the
    // match. If p exceeds every bucket, the last one is used.
    foreach(var d in aux.rollData) {
      if(p <= d.diff) {
        data = d;
        break;
      } 
    }
    if(data == null) {
      data = aux.rollData[aux.rollData.Count-1];
    }

    // The arrow uses the bucket's diff, not p, mapped from [−1, 1] to [0, 1]: a diff of 0.25 gives
    // 0.625.
    float normalize = Mathf.InverseLerp(-1f, 1f, data.diff);

    lblDifficulty.text = LocalizationManager.Instance.GetText("tid_difficulty_" + data.difficulty);
    // Keeps a 10-unit margin on each side: a parent 200 wide puts the arrow at 10 + 180 × 0.625 =
    // 122.5.
    difficultyArrow.rectTransform.anchoredPosition = new Vector2(10f + (difficultyArrow.transform.parent.GetComponent<RectTransform>().sizeDelta.x - 20f) * normalize, difficultyArrow.rectTransform.anchoredPosition.y);
  }
}
