/*
 * Runs the info panels shown at the start of a normal (non-PvP, non-event, non-tutorial) battle as
 * a queue of PanelsType entries, each tagged with when it may appear relative to the camera intro
 * run by IntroControl. Init builds the queue (a forced tactical-pause panel and a panel for newly
 * met turrets), then startSlideShow shows the head entry. finishThisPanel is called when a panel
 * is closed: it removes that entry, starts the intro or restores the HUD canvas, and shows or
 * hands off the next entry. When the queue empties, finish restores the HUD and may start a level
 * tutorial. AFTER_CAMERA_INTRO panels that arrive before the intro ends are parked in
 * IntroControl.panelToShowOnFinish, which IntroControl shows when the intro completes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

/// <summary>
/// Pairs a panel with a timing tag; type holds one of the constants below, and startSlideShow and
/// finishThisPanel branch on it.
/// </summary>
public class PanelsType
{
	public GameObject panel;
	public int type;
	public const int BEFORE_CAMERA_INTRO = 0;
	public const int AFTER_CAMERA_INTRO = 1;
	public const int AFTER_DEPLOYING_ONE_TITAN = 3;
}

public class InfoBattlePanelManager : MonoBehaviour
{
	private const string _LEVEL_01_ACCESED = "level01Accseed";
	private const string _MORE_THEN_ONE_TITAN_ACCESED = "moreThenOneTitanAccessed";
	private const string _TACTICAL_PAUSE_SHOWED = "tacticalPauseShowed";
	private const string _TACTICAL_PAUSE_FORCE_SHOW = "tacticalPauseForceShow";
	public const string _TURRETS_DISCOVERED = "turretsDiscovered";

	#region attributes

	public GameObject welcomePanel, titansControlsPanel, reachTheFinalDoorPanel, accesingMoreThenOneTitansPanel, tacticalPausePanel, newDefensesPanel, deployTitansPanel;
	public GameObject[] defensesPanels;

	/// <summary>
	/// Set true by hideShowPanel when a panel slides in, and cleared by finishThisPanel and finish.
	/// </summary>
	public static bool INFO_POPUP_ON = false;

	/// <summary>
	/// Pending panels in show order; only index 0 is ever displayed, and it is null until Init
	/// passes its early returns.
	/// </summary>
	List<PanelsType> _panelsQueue;

	public static InfoBattlePanelManager instance;

	#endregion

	#region Cleanup

	void OnDestroy()
	{
		welcomePanel = null;
		titansControlsPanel = null;
		reachTheFinalDoorPanel = null;
		accesingMoreThenOneTitansPanel = null;
		tacticalPausePanel = null;
		newDefensesPanel = null;
		deployTitansPanel = null;
		CleanUpUtils.CleanUp(ref defensesPanels);

		if (_panelsQueue != null)
		{
			for(int i=0, iMax=_panelsQueue.Count; i<iMax; ++i)
			{
				_panelsQueue[i].panel = null;
				_panelsQueue[i] = null;
			}
			_panelsQueue.Clear();
			_panelsQueue = null;
		}
		// Only clear the static reference if it still points at this object, so a newer instance
		// registered in Awake is not wiped.
		if (instance == this)
		{
			instance = null;
		}
	}

	#endregion

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Init only checks whether the key exists, so the stored value does not matter; the key is
	/// deleted once the panel has been queued.
	/// </summary>
	public static void ShowInfoTacticalPauseOnNextBattle()
	{
		PlayerPrefs.SetString(_TACTICAL_PAUSE_FORCE_SHOW, "1");
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Tutorial, PvP and PvE event battles return early without building the queue, so
	/// startSlideShow and the panel flow never run for them.
	/// </summary>
	public void Init()
	{
		if(TutorialManager.instance.active)
		{
			MegaManagerBattle.instance.LoadIntro();
			return;
		}

		if(MegaManagerBattle.instance.isPvP || MegaManagerBattle.instance.isPveEvent)
		{
			IntroControl.instance.initIntro();
			return;
		}

		if(!GlobalVariables.AUTOBATTLE)
		{
			UIManager.instance.canvas.SetActive(false);			
		}

		_panelsQueue = new List<PanelsType>();
		
		IntroControl.instance.initIntro();
		// Maps turret id to a count for this level; entries with value 0 and turrets already
		// recorded as seen are removed below, leaving only new ones.
		ObmelorDictionary<string,int> dicTurrets = (MegaManagerBattle.instance.isPvP || MegaManagerBattle.instance.isPveEvent) ? new ObmelorDictionary<string, int>() : SaveLoadManager.GetTurretsFromThisLevel(GlobalVariables.ruinLevelGenerationData.levelId.ToString());

		string sObjects = PlayerPrefs.HasKey(_TURRETS_DISCOVERED) ? PlayerPrefs.GetString(_TURRETS_DISCOVERED) : string.Empty;
		JSONArray _turretsAlreadyAccessedJSON = new JSONArray();

		// Remove any unlocked turrets from the list of new turrets. Use raw data if new data not available
		if (sObjects != string.Empty)
		{
			// For example, with dicTurrets {A:2, B:0, C:1} and the saved list ["A"], A (seen) and
			// B (zero) are removed and only C remains as new. Removal is done in a second loop
			// because the dictionary cannot be changed while it is being enumerated.
			_turretsAlreadyAccessedJSON = JSON.Parse(sObjects).AsArray;

			List<string> _turretsHaveSeen = new List<string>();
			foreach (JSONNode turret in _turretsAlreadyAccessedJSON)
			{
				_turretsHaveSeen.Add(turret.Value);
			}

			List<string> _validPlayerUnlockedTurrets = new List<string>();
			foreach (KeyValuePair<string, int> unlockedTurret in dicTurrets)
			{
				var turretId = unlockedTurret.Key;
				if (_turretsHaveSeen.Contains(turretId) || unlockedTurret.Value == 0)
					_validPlayerUnlockedTurrets.Add(unlockedTurret.Key);
			}

			foreach (string validTurret in _validPlayerUnlockedTurrets)
			{
				dicTurrets.Remove(validTurret);
			}
		}
		else {
			// With no saved list yet, every turret with a nonzero value counts as new.
			List<string> _allValidPlayerUnlockedTurrets = new List<string>();
			foreach (KeyValuePair<string, int> unlockedTurret in dicTurrets)
			{
				if (unlockedTurret.Value == 0)
					_allValidPlayerUnlockedTurrets.Add(unlockedTurret.Key);
			}

			foreach (string validTurret in _allValidPlayerUnlockedTurrets)
			{
				dicTurrets.Remove(validTurret);
			}
		}

		// The force-show key is only consumed when a panel can be shown; otherwise it stays set
		// and is tried again next battle.
		if(CanShowPanel() && PlayerPrefs.HasKey(_TACTICAL_PAUSE_FORCE_SHOW))
		{
			PlayerPrefs.DeleteKey(_TACTICAL_PAUSE_FORCE_SHOW);

			PanelsType tmp = new PanelsType();
			tmp.panel = tacticalPausePanel;
			tmp.type = PanelsType.AFTER_CAMERA_INTRO;
			_panelsQueue.Add(tmp);
		}

		// prepareNewTurretsPanel also saves the seen list, so skipping it for boss levels or
		// active context tutorials leaves newly met turrets unrecorded until a later battle.
		if (!MegaManagerBattle.instance.isPvP && !MegaManagerBattle.instance.isPveEvent && !GlobalVariables.ruinLevelGenerationData.isBoss && TutorialManager.instance.activeContextTutorial == ContextTutorials.COUNT)
			prepareNewTurretsPanel(dicTurrets, _turretsAlreadyAccessedJSON, MegaManagerBattle.LEVEL);

		startSlideShow();
	}

	/// <summary>
	/// Shows only the head of the queue; the rest are advanced one by one by finishThisPanel.
	/// </summary>
	void startSlideShow()
	{
		if(_panelsQueue.Count == 0)
		{
			finish();
			return;
		}
		UIManager.instance.canvasInfoBattle.SetActive(true);

		switch (_panelsQueue[0].type) {
		case PanelsType.BEFORE_CAMERA_INTRO:		
			UIManager.instance.canvas.SetActive(false);
			IntroControl.instance.setTheCameraPositionToDoors();
			hideShowPanel(_panelsQueue[0].panel,true);
			break;
		// If the camera intro is still running, the panel is handed to IntroControl, whose
		// onComplete shows it.
		case PanelsType.AFTER_CAMERA_INTRO:
			if(IntroControl.instance.introFinished)
				hideShowPanel(_panelsQueue[0].panel,true);
			else
				IntroControl.instance.panelToShowOnFinish = _panelsQueue[0].panel;			
		break;
		// This tag only reactivates the HUD here; finishThisPanel is where such a panel is passed
		// to TitanSelectButtonsManager.
		case PanelsType.AFTER_DEPLOYING_ONE_TITAN:
			UIManager.instance.canvas.SetActive(true);
		break;
		}
	}

	/// <summary>
	/// Called when a shown panel is dismissed. Setting skipNextTouch stops the tap that closed the
	/// panel from also ending the camera intro on the same frame.
	/// </summary>
	public void finishThisPanel(GameObject panel)
	{
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);

		if(IntroControl.instance != null)
			IntroControl.instance.skipNextTouch = true;

		GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
	
		hideShowPanel(panel,false);
		INFO_POPUP_ON = false;
		// The entry is found by reference; a panel not in the queue still gets hidden, and the
		// code then goes straight to showing the next entry.
		PanelsType panelCaleBit = null;
		foreach(PanelsType pt in _panelsQueue)
		{
			if(pt.panel == panel)
			{
				panelCaleBit = pt;
				break;
			}
		}
		
		if(panelCaleBit != null)
		{
			_panelsQueue.Remove(panelCaleBit);
			
			switch (panelCaleBit.type) {
			// After a before-intro panel, the camera intro starts only once no further
			// before-intro panel waits at the head, so consecutive ones are shown first.
			case PanelsType.BEFORE_CAMERA_INTRO:
				//dou nothing else
				if(_panelsQueue.Count > 0 && _panelsQueue[0].type == PanelsType.BEFORE_CAMERA_INTRO)
				{
				}
				else
				{
					if(IntroControl.instance != null)
						IntroControl.instance.initIntro();
					UIManager.instance.canvas.SetActive(true);
				}
			break;
			case PanelsType.AFTER_CAMERA_INTRO:
				UIManager.instance.canvas.SetActive(true);
			break;
			}

			//check if next panel is of the type camera intro
		}
		
		// Advances to the new head using the same timing rules as startSlideShow.
		if(_panelsQueue.Count > 0)
		{
			if(_panelsQueue[0].type == PanelsType.AFTER_CAMERA_INTRO)
			{
				//show it if camera intro is finished
				if(IntroControl.instance != null && IntroControl.instance.introFinished)
				{
					UIManager.instance.canvas.SetActive(true);
					hideShowPanel(_panelsQueue[0].panel,true);
				}
				else if(IntroControl.instance != null)
					IntroControl.instance.panelToShowOnFinish = _panelsQueue[0].panel;
				TitanSelectButtonsManager.instance.SetSelectedFirstTitanButton();
			}
			else if(_panelsQueue[0].type == PanelsType.AFTER_DEPLOYING_ONE_TITAN)
			{
				TitanSelectButtonsManager.instance.panelInfotoShow = _panelsQueue[0].panel;
			}
			else if(_panelsQueue[0].type == PanelsType.BEFORE_CAMERA_INTRO)
			{
				hideShowPanel(_panelsQueue[0].panel,true);
			}
		}
		else
		{
			finish();
		}
	}

	/// <summary>
	/// Levels 1 to 3 start their battle tutorial only while that level id is missing from the
	/// player's normal PvE map list.
	/// </summary>
	void finish()
	{
		INFO_POPUP_ON = false;
		GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
		UIManager.instance.canvas.SetActive(true);
		UIManager.instance.canvasInfoBattle.SetActive(false);
		TitanSelectButtonsManager.instance.SetSelectedFirstTitanButton();

		if (GlobalVariables.ruinLevelGenerationData.levelId == 1 && !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(1))
		{
			TutorialManager.instance.StartBattleTutorial01();
		}
		else if (GlobalVariables.ruinLevelGenerationData.levelId == 2 && !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(2))
		{
			TutorialManager.instance.StartBattleTutorial02();
		}
		else if (GlobalVariables.ruinLevelGenerationData.levelId == 3 && !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(3))
		{
			TutorialManager.instance.StartBattleTutorial03();
		}
	}

	/// <summary>
	/// Appends every remaining turret id with a positive value to the seen list and stores it
	/// before any early return, so new turrets are recorded even when level 1 shows no panel.
	/// </summary>
	void prepareNewTurretsPanel(ObmelorDictionary<string,int> defenses, JSONArray json, int level)
	{
		// Save all render turrets for next time
		foreach (KeyValuePair<string, int> kv in defenses)
		{
			if (kv.Value > 0)
				json.Add(kv.Key);
		}
		PlayerPrefs.SetString(_TURRETS_DISCOVERED, json.ToString());

		if (defenses.Count == 0)
			return; //no new stuff to show

		//no need on level 1
		if (level == 1)
			return;

		int i = 0;
		foreach(KeyValuePair<string, int> pair in defenses)
		{
			// Only the first two new turrets get a panel, so defensesPanels must hold at least two
			// entries; their order follows the dictionary's enumeration.
			if(i >= 2)
				break; //just show two for now
			
			// Each defense panel is expected to contain PanelDefensesStats with Icon, IconAttack,
			// Name, TypeEdit, Desc and the four stat Grid children looked up by name below.
			Transform mainPanel = defensesPanels[i].transform.Find("PanelDefensesStats").transform;
			defensesPanels[i].SetActive(true);
			
			DefensesDescriptionClass defDesc = GameDataManager.Instance.defensesDescritpionData[pair.Key];

			//thumbnail
			string thumbPath = "turrets/thumbs/" + pair.Key + GameDataManager.Instance.GetPVEModelSuffix(pair.Key, MegaManagerBattle.LEVEL, MegaManagerBattle.LEVEL_TYPE);
			Texture2D buildingTexture = GenericSingleton<CachingLoader>.Instance.Load<Texture2D>(thumbPath);
			if (buildingTexture != null)
			{
				Sprite sp = Sprite.Create(buildingTexture, new Rect(0, 0, (float)buildingTexture.width, (float)buildingTexture.height), Vector2.zero);
				Image img = mainPanel.Find("Icon").GetComponent<Image>();
				img.sprite = sp;
				img.SetNativeSize();
			}

			//attack type icon
			Image attackType = mainPanel.Find("IconAttack").GetComponent<Image>();
			// The attack icon is looked up by the localized type text, and the image is disabled
			// when no sprite matches.
			attackType.sprite = SharedImagesManagerEx.Instance.GetAttackType(LocalizationManager.Instance.GetText(defDesc.type));
			UIHelper.SetNativeSizeEx(attackType, EUIHelperImageSize.NativeSize);
			attackType.enabled = (attackType.sprite != null);

			//name
			mainPanel.Find("Name").GetComponent<Text>().text = LocalizationManager.Instance.GetText(defDesc.name);

			//type
			mainPanel.Find("TypeEdit").GetComponent<Text>().text = LocalizationManager.Instance.GetText(defDesc.type);

			//description
			mainPanel.Find("Desc").GetComponent<Text>().text = LocalizationManager.Instance.GetText("tid_description_" + defDesc.technicalName);

			//stats
			SetThePower(mainPanel.Find("Damage").Find("Grid"), defDesc.damage);
			SetThePower(mainPanel.Find("Range").Find("Grid"), defDesc.range);
			SetThePower(mainPanel.Find("Cadency").Find("Grid"), defDesc.cadency);
			SetThePower(mainPanel.Find("Armor").Find("Grid"), defDesc.armor);

			i++;
		}

		// panel there was nothing new, do nothing
		if (i == 0)
			return;

		PanelsType tmp = new PanelsType();
		tmp.panel = newDefensesPanel;
		tmp.type = PanelsType.AFTER_CAMERA_INTRO;
		_panelsQueue.Add(tmp);
	}

	/// <summary>
	/// Fills power + 1 of the first four bars: for example power 2 turns on bars 0 to 2 and hides
	/// bar 3, and -1 hides all four. Any other value leaves the bars as they were. The grid must
	/// have at least four children.
	/// </summary>
	void SetThePower(Transform grid, int power)
	{
		switch (power) {
			case 3:
				grid.GetChild(0).Find("Back").Find("Fill").gameObject.SetActive(true);
				grid.GetChild(1).Find("Back").Find("Fill").gameObject.SetActive(true);
				grid.GetChild(2).Find("Back").Find("Fill").gameObject.SetActive(true);
				grid.GetChild(3).Find("Back").Find("Fill").gameObject.SetActive(true);
				break;
			case 2:
				grid.GetChild(0).Find("Back").Find("Fill").gameObject.SetActive(true);
				grid.GetChild(1).Find("Back").Find("Fill").gameObject.SetActive(true);
				grid.GetChild(2).Find("Back").Find("Fill").gameObject.SetActive(true);
				grid.GetChild(3).Find("Back").Find("Fill").gameObject.SetActive(false);
				break;
			case 1:
				grid.GetChild(0).Find("Back").Find("Fill").gameObject.SetActive(true);
				grid.GetChild(1).Find("Back").Find("Fill").gameObject.SetActive(true);
				grid.GetChild(2).Find("Back").Find("Fill").gameObject.SetActive(false);
				grid.GetChild(3).Find("Back").Find("Fill").gameObject.SetActive(false);
				break;
			case 0:
				grid.GetChild(0).Find("Back").Find("Fill").gameObject.SetActive(true);
				grid.GetChild(1).Find("Back").Find("Fill").gameObject.SetActive(false);
				grid.GetChild(2).Find("Back").Find("Fill").gameObject.SetActive(false);
				grid.GetChild(3).Find("Back").Find("Fill").gameObject.SetActive(false);
				break;
			case -1:
				grid.GetChild(0).Find("Back").Find("Fill").gameObject.SetActive(false);
				grid.GetChild(1).Find("Back").Find("Fill").gameObject.SetActive(false);
				grid.GetChild(2).Find("Back").Find("Fill").gameObject.SetActive(false);
				grid.GetChild(3).Find("Back").Find("Fill").gameObject.SetActive(false);
				break;
		}
	}

	/// <summary>
	/// Panels are allowed when fewer than two titans are selected, or once the titan deployment
	/// context tutorial key is saved.
	/// </summary>
	bool CanShowPanel()
	{
		return GlobalVariables.SELECTED_TITANS.Length < 2 || PlayerPrefs.HasKey(ContextTutorials.TITAN_DEPLOYMENT.ToString());
	}

	public void hideShowPanel(GameObject panel,bool isOn)
	{
		if(!CanShowPanel())
			return; //do not show panels for multiple titans just because we show normal side panels.
		
		// While a context tutorial is active, a request to show falls into the hide branch below
		// instead.
		if(isOn && TutorialManager.instance.activeContextTutorial == ContextTutorials.COUNT)
		{
			if(!panel.activeSelf)
				panel.SetActive(true);

			INFO_POPUP_ON = true;
			LeanTween.move(panel.GetComponent<RectTransform>(), new Vector2(0,0), 0.8f).setEase(LeanTweenType.easeOutBack);
		}else
		{
			GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
			// The panel slides down off screen over 0.8 seconds and is only deactivated when the
			// tween completes; the null check covers a panel destroyed before that.
			LeanTween.move(panel.GetComponent<RectTransform>(), new Vector2(0,-1500), 0.8f).setEase(LeanTweenType.easeOutBack).onComplete = () => {
				if(panel != null)
					panel.SetActive(false);
			};
		}
	}

	void OnPanelHidden()
	{

	}
}
