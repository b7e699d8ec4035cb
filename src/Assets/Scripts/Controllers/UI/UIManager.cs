/*
 * Creates and places the battle scene's UI overlay: skill icons and duration counters, charge-shot
 * attack arrows, floating damage numbers and text, defense editor bubbles and repair tooltips, and
 * the PvP team-selection popup. Most overlay elements come from a prefab, are parented under
 * panelBack or panelBackOver, and get unit or fixed scale with zero anchored position and rotation
 * before their control component receives a target. Other code reaches the manager through the
 * static instance, which Awake sets and OnDestroy clears. Charge-shot arrows live in a private
 * list; CreateAttackArrowsForListOfObjects diffs each call against the list it got last time, and
 * ClearAttackArrows resets both.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour {

	public Text tactiaclModeMovesText;

	public GameObject canvas3D;
	public GameObject canvas;
	public CanvasScaler canvasScaler;
	public GameObject panelQualitySettings;
	public GameObject canvasAdmin;
	public GameObject canvasInfoBattle;
	public GameObject panelBack;
	public GameObject defensesPanel;
	public GameObject panelStats;
	public GameObject defenseButton;
	public GameObject notInRangePrefab;
	public GameObject invalidDestinationPrefab;
	public GameObject attackArrow;
	public GameObject attackArrowSmall;
	public GameObject floatingDamageNumber;
	public GameObject attackMeeleArrow;
	public RectTransform pausePopupRectTransform;
	public GameObject panelArtifacts =null;
	public GameObject buttonExit;
	public GameObject barSlider;
	public GameObject chooseAttackType;
	public GameObject empDurationText;
	public GameObject retreatButton;
	public GameObject skillsPanelTitans;
	public GameObject statsDefensesPanel;
	public GameObject canvasTutorialPlanet;

	public PlanetPanelControl planetControl;

	//========================================
	//Popup war
	//========================================
	public GameObject panelBackOver;
	public GameObject canvasOver;
	public GameObject canvasDefensePopups;
	public GameObject panelPauseFrame;
	//1.- CHOOSE EXISTING FLAG
	public GameObject selectTeamPopup = null; // DONT TOUCH THIS NAME It match the prefab

	//3.- PvP
	public GameObject pvpPanel;
	public GameObject pvpPanelRoot;
	public PvPChestPopup pvpChestPopupControl;
	public GameObject pvpBackButtonPanel;
	public GameObject pvpAttackButton;

	//MINITUTS
	public GameObject minitutBlocker;
	public MinitutUnlockedPopup minitutUnlockedPopup;

	public GameObject panelTitans;
	public GameObject panelPause;
	public GameObject blackFader;
	public Color shiledBarColor;
	public Color armorBarColor;
	public Color defensesBarColor;
	public BoosterTimer boosterTimer;

	/// <summary>
	/// SelectTeamPvPSwitch deactivates these before opening the team popup, and the same array is
	/// handed to the popup's Init.
	/// </summary>
	public GameObject[] canvasesToTurnOff;

	//this list has to be cleaned up when entering an PvP battle.
	//This list is a list of attack arrows used by the chargeShot skill in the UI
	private List<GameObject> _attackArrowsForChargeSkill;

	//keeps ref of the last value given to _AttackArrowsForChargeSkill
	//used to avoid updating the attack arrows if the value is the same
	private List<GameObject> _previousListOfObjectsForAttacArrows;

	/// <summary>
	/// Awake overwrites this each time, so the most recently awakened manager is the one other code
	/// sees.
	/// </summary>
	public static UIManager instance;

	#region CleanUp
	/// <summary>
	/// Drops the serialized references and releases the arrays and lists through CleanUpUtils when
	/// the object is destroyed.
	/// </summary>
	private void OnDestroy() {
		tactiaclModeMovesText = null;
		canvas3D = null;
		canvas = null;
		canvasScaler = null;
		panelQualitySettings = null;
		canvasAdmin = null;
		canvasInfoBattle = null;
		panelBack = null;
		defensesPanel = null;
		panelStats = null;
		defenseButton = null;
		notInRangePrefab = null;
		invalidDestinationPrefab = null;
		attackArrow = null;
		attackArrowSmall = null;
		floatingDamageNumber = null;
		attackMeeleArrow = null;
		pausePopupRectTransform = null;
		panelArtifacts = null;
		buttonExit = null;
		barSlider = null;
		chooseAttackType = null;
		empDurationText = null;
		retreatButton = null;
		skillsPanelTitans = null;
		statsDefensesPanel = null;
		canvasTutorialPlanet = null;
		planetControl = null;
		panelBackOver = null;
		canvasOver = null;
		canvasDefensePopups = null;
		panelPauseFrame = null;
		selectTeamPopup = null;
		pvpPanel = null;
		pvpPanelRoot = null;
		pvpChestPopupControl = null;
		pvpBackButtonPanel = null;
		pvpAttackButton = null;
		minitutBlocker = null;
		minitutUnlockedPopup = null;
		panelTitans = null;
		panelPause = null;
		blackFader = null;
		panelTitans = null;
		panelPause = null;
		blackFader = null;
		boosterTimer = null;
		CleanUpUtils.CleanUp(ref canvasesToTurnOff);
		CleanUpUtils.CleanUp(ref _attackArrowsForChargeSkill);
		CleanUpUtils.CleanUp(ref _previousListOfObjectsForAttacArrows);

		// The static is cleared only while it still points here, so destroying an older manager
		// after a newer one has awakened leaves the newer reference in place.
		if (instance == this) instance = null;
	}
	#endregion

	void Awake()
	{
		instance = this;

		// Only the arrow list is created here; _previousListOfObjectsForAttacArrows stays null
		// until CreateAttackArrowsForListOfObjects first stores a list, and the code checks for
		// that null.
		_attackArrowsForChargeSkill = new List<GameObject> ();
	}

	/* Skills duration count */
	public void createDurationSkillCount(Skill skill, Transform target, float addYFactor){
		// Reads the prefab and panelBack through the static instance rather than this object, so
		// it uses whichever manager is currently registered.
		var myIcon = ObjectsInstantiator.LoadObject(instance.empDurationText, Vector3.zero, instance.empDurationText.transform.rotation);
		myIcon.transform.SetParent (instance.panelBack.transform);
		myIcon.transform.localScale = Vector3.one;
		myIcon.GetComponent<RectTransform> ().anchoredPosition3D = Vector3.zero;
		myIcon.GetComponent<RectTransform> ().localRotation = Quaternion.Euler (Vector3.zero);

		var  skillDurationControl= myIcon.GetComponent<UISkillDurationControl> ();
		skillDurationControl.target = target;
		// updatePosition runs before addYFactor and skill are assigned, so the first placement
		// uses the prefab's own addYFactor value.
		skillDurationControl.updatePosition ();
		skillDurationControl.addYFactor = addYFactor;
		skillDurationControl.skill = skill;
	}


	public void hideShowPausePopup(bool isOn){
		pausePopupRectTransform.gameObject.SetActive (isOn);
	}

	/// <summary>
	/// Returns the arrow at the panel origin with neutral scale and rotation; the caller is left to
	/// position it, for example with PutAttackMeeleArrowForTheObject.
	/// </summary>
	public GameObject createArrow(GameObject prefab){
		var arrow = ObjectsInstantiator.LoadObject(prefab, Vector3.zero, Quaternion.identity);
		arrow.transform.SetParent (panelBack.transform);
		arrow.transform.localScale = Vector3.one;
		arrow.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
		arrow.GetComponent<RectTransform>().localRotation =Quaternion.Euler (Vector3.zero);
		return arrow;
	}
	public void CreateIconToThisTitan(GameObject obj, Skill skill)
	{
		var titanPilotComponent = obj.GetComponent<TitansPilotComponent>();
		// An invisible titan that is not on the attacking side gets no icon, so a stealthed
		// defender shows no skill badge.
		if (!titanPilotComponent.myBattleComponent.attacker && titanPilotComponent.myBattleComponent.Invisible) return; //stealth
		var iconPrefab = ObjectsInstantiator.LoadObject(SkillsManager.instance.skillIconPrefab, Vector3.zero, SkillsManager.instance.skillIconPrefab.transform.rotation);
		iconPrefab.transform.SetParent (panelBack.transform);
		// Titan skill icons are drawn at 0.8 scale, while defense target icons keep scale 1.
		iconPrefab.transform.localScale = Vector3.one * .8f;
		iconPrefab.GetComponent<RectTransform> ().anchoredPosition3D = Vector3.zero;
		iconPrefab.GetComponent<RectTransform> ().localRotation = Quaternion.Euler (Vector3.zero);

		var skillControl = iconPrefab.GetComponent<UISkillIconControl> ();
		skillControl.defensesIcon = false;
		skillControl.titanPilotComponent = titanPilotComponent;
		skillControl.skill = skill;
		skillControl.mySkillImage.sprite = SharedImagesManagerEx.Instance.GetSkillSprite (skill.type);
		skillControl.mySkillDurationControl.titansSkillPanel = true;
		skillControl.mySkillDurationControl.skill = skill;
        
		// The icon is handed to the titan's own skills panel, and that panel is then activated so
		// it becomes visible once it holds an icon.
		titanPilotComponent.panelSkillsOverTitanControl.addSkillIcon (ref iconPrefab, skill);
		titanPilotComponent.panelSkillsOverTitanControl.gameObject.SetActive (true);
	}

	/// <summary>
	/// Builds an icon that follows obj's transform; SetAsFirstSibling puts it first among
	/// panelBack's children so later UI draws over it.
	/// </summary>
	public void createIconToThisDefenseTarget (GameObject obj, int skillType) { 
		var iconPrefab = ObjectsInstantiator.LoadObject (SkillsManager.instance.skillIconPrefab, Vector3.zero, SkillsManager.instance.skillIconPrefab.transform.rotation);
		iconPrefab.transform.SetParent (panelBack.transform);
		iconPrefab.transform.SetAsFirstSibling ();
		iconPrefab.transform.localScale = Vector3.one;
		iconPrefab.GetComponent<RectTransform> ().anchoredPosition3D = Vector3.zero;
		iconPrefab.GetComponent<RectTransform> ().localRotation = Quaternion.Euler (Vector3.zero);


		var skillControl =iconPrefab.GetComponent<UISkillIconControl>();
		skillControl.defensesIcon = true;
		skillControl.target = obj.transform;
		skillControl.mySkillImage.sprite = SharedImagesManagerEx.Instance.GetSkillSprite (skillType);
		skillControl.updatePosition ();
		// While the game is paused, the icon is also recorded in SkillsManager.skillsObjects under
		// the currently selected object, not under obj.
		if (GlobalVariables.PAUSE) {
			SkillsManager.instance.skillsObjects[MoveAndSelectComponent.SELECTED_OBJECT.obj].Add (iconPrefab);
		}
	}


	/// <summary>
	/// Returns the first charge-shot arrow in creation order, or null when the list is empty.
	/// </summary>
	public GameObject GetCurrentTargetIcon(){
		if (_attackArrowsForChargeSkill.Count > 0) {
			return _attackArrowsForChargeSkill [0];
		} else {
			return null;
		}

	}
	/// <summary>
	/// Diffs objs against the previous call's list: new objects get an arrow and objects that
	/// dropped out lose theirs. Example: previous [A, B] and now [B, C] creates an arrow for C,
	/// skips B, and removes A's arrow by A's rounded x and z.
	/// </summary>
	public void CreateAttackArrowsForListOfObjects(List<GameObject> objs){
		// Returns before the stored list is updated, so the first call after the block lifts diffs
		// against the list from before the block.
		if (TutorialManager.instance.block3dActions) return; // actions are blocking for this tutorial

		foreach (GameObject obj in objs) {



			// Null entries get no arrow and are skipped again in the removal pass below.
			if (obj != null) {

				//Avoids adding the object to the list if the object was already on the list on the previous frame.
				//I need to use the flag because the use  of the continue is skipping the code at the end of the foreach  loop and its not executed
				//hence the objj not being put on the _previousListOfObjectsForAttackArrows
				//So this little hack is nessesary
				bool skip = false;  

				//I have to check for the _previous list if its not null, this only happens the first time an arrow is instantiated
				if(_previousListOfObjectsForAttacArrows != null){
					foreach (GameObject oldObj in _previousListOfObjectsForAttacArrows) {
						if (obj == oldObj) { skip = true; break;} // if obj is in the other list break and skip it
					}
				}

				if (skip) continue;// skip this game obj

				var prefab = ObjectsInstantiator.LoadObject(attackArrowSmall, Vector3.zero, attackArrowSmall.transform.rotation);
				prefab.SetActive (true);
				prefab.transform.SetParent (panelBack.transform);
				prefab.transform.localScale = Vector3.one *.8f;
				prefab.GetComponent<RectTransform> ().anchoredPosition3D = Vector3.zero;
				prefab.GetComponent<RectTransform> ().localRotation = Quaternion.Euler (Vector3.zero);

				var arrowControl = prefab.GetComponent<UIAttackArrowControl>();
				// Each object must have a child named "mesh" with a Collider, because the arrow
				// tracks that collider.
				arrowControl.target = obj.transform.Find ("mesh").GetComponent<Collider> ();

				// The starting screen position is the collider's bounds centre projected onto the
				// ground plane at y = 0.
				prefab.GetComponent<RectTransform> ().anchoredPosition = Tools.GetScreenPositionFromWorldPosition (new Vector3(arrowControl.target.bounds.center.x,0,arrowControl.target.bounds.center.z),0);
				_attackArrowsForChargeSkill.Add (prefab);


			}
		}

		if (_previousListOfObjectsForAttacArrows != null) {
			foreach (GameObject obj in _previousListOfObjectsForAttacArrows) {

				if (obj != null) {

					bool foundInList = false;

					foreach (GameObject obj2 in objs) {
						if (obj == obj2) {foundInList = true;break;}
					}

					if (!foundInList) {
						// Removal is by tile: the object's rounded transform x and z must equal
						// the rounded bounds centre of an arrow's collider for that arrow to be
						// found.
						RemoveAttackArrowForThisTile (Mathf.RoundToInt (obj.transform.position.x), Mathf.RoundToInt (obj.transform.position.z));
					}
				}

			}
		}

		// The caller's list reference is stored, not copied, so later changes the caller makes to
		// that list also change what the next diff compares against.
		_previousListOfObjectsForAttacArrows = objs;

	}


	/// <summary>
	/// Loops over a copy so entries can be removed mid-loop. Arrows whose target collider is gone
	/// are purged as they are met, and at most one arrow on tile (x, z) is destroyed.
	/// </summary>
	public void RemoveAttackArrowForThisTile(int x, int z){
		GameObject attackArrowToDestroy = null;
		foreach (GameObject attackArrow in new List<GameObject>(_attackArrowsForChargeSkill)) {
			if (attackArrow != null) {
				
				// Unity's overloaded == reports a destroyed collider as null, so arrows of
				// destroyed targets are removed here.
				if (attackArrow.GetComponent<UIAttackArrowControl> ().target == null) {
					_attackArrowsForChargeSkill.Remove (attackArrow);
					Destroy (attackArrow);
					continue;
				}

				// A bounds centre at (3.4, 0, 7.6) rounds to tile (3, 8) and matches x = 3, z = 8.
				if (Mathf.RoundToInt (attackArrow.GetComponent<UIAttackArrowControl> ().target.bounds.center.x) == x) {
					if (Mathf.RoundToInt (attackArrow.GetComponent<UIAttackArrowControl> ().target.bounds.center.z) == z) {
						attackArrowToDestroy = attackArrow;
						break;
					}
				}
			}
		}

		if (attackArrowToDestroy != null) {
			_attackArrowsForChargeSkill.Remove (attackArrowToDestroy);
			Destroy (attackArrowToDestroy);
		}


	}

	/// <summary>
	/// True when any charge-shot arrow's collider centre rounds to tile (x, z), using the same
	/// matching as RemoveAttackArrowForThisTile.
	/// </summary>
	public bool CheckIfTileIsInRangeOfSkillSoItHasAttackArrowAboveIt(int x, int z){
		foreach (GameObject attackArrow in _attackArrowsForChargeSkill) {
			if (Mathf.RoundToInt (attackArrow.GetComponent<UIAttackArrowControl> ().target.bounds.center.x) == x) {
				if (Mathf.RoundToInt (attackArrow.GetComponent<UIAttackArrowControl> ().target.bounds.center.z) == z) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Destroys all arrows and nulls the previous list, so the next
	/// CreateAttackArrowsForListOfObjects call treats every object as new.
	/// </summary>
	public void ClearAttackArrows(){
		foreach (GameObject icon in _attackArrowsForChargeSkill) {
			Destroy (icon);
		}
		_attackArrowsForChargeSkill = new List<GameObject>();
		_previousListOfObjectsForAttacArrows = null;
    }

	/// <summary>
	/// Places the arrow over tile (x, z) on the ground plane and stores that tile on its control.
	/// </summary>
	public void PutAttackMeeleArrowForTheObject(int x, int z, GameObject arrow){
		arrow.GetComponent<RectTransform> ().anchoredPosition = Tools.GetScreenPositionFromWorldPosition (new Vector3(x,0,z),0);
		arrow.GetComponent<UIAttackMeeleArrowControl> ().targetTile = new int[]{ x, z };

		// newWallOfMeele works out to 44 - x, so the uniform scale is (22 / (44 - x))^2. For
		// example, x = 22 gives 1, x = 11 gives about 0.44, and x = 30 gives about 2.47.
		var newWallOfMeele = 22f;
		var diff = 22 - x;

		newWallOfMeele += diff;

		arrow.transform.localScale = 
			new Vector3 ( Mathf.Pow( 22f / newWallOfMeele,2),
				          Mathf.Pow( 22f / newWallOfMeele,2),
				          Mathf.Pow( 22f / newWallOfMeele,2) );
	}

	public GameObject CreateFloatingUIElementInMousePosition(GameObject prefab, string tid){
		// This tid returns null without creating anything, so callers must handle a null result.
		if (tid == "tid_invalid_destination")
		{
			return null;
		}
		var icon = ObjectsInstantiator.LoadObject(prefab, Vector3.zero, prefab.transform.rotation);

		// The tid is resolved through LocalizationManager before the text is assigned.
		icon.GetComponent<UIInvalidDestinationPanelControl> ().text = LocalizationManager.Instance.GetText (tid);

		icon.transform.SetParent (panelBack.transform);
		icon.transform.localScale = Vector3.one;
		icon.GetComponent<RectTransform> ().anchoredPosition3D = Vector3.zero;
		icon.GetComponent<RectTransform> ().localRotation = Quaternion.Euler (Vector3.zero);

		// With exactly one touch, the icon moves to that touch, scaled from device pixels to the
		// Constants.ScreenWidth and ScreenHeight reference size. A touch halfway across the screen
		// lands halfway across ScreenWidth. With zero or several touches it stays at the panel
		// origin.
		if (Input.touchCount == 1) {
		var x = (Input.GetTouch (0).position.x *Constants.ScreenWidth / Screen.width) ;
		var y = (Input.GetTouch (0).position.y *Constants.ScreenHeight / Screen.height);
			icon.GetComponent<RectTransform> ().anchoredPosition =new Vector3 (x,y,0f);
		}

		return icon;
	}

	public void CheckForBubbleAndCleanUp(){
		// Destroys the last defense bubble if one exists, so CreateDeleteBubbleForThisDefense
		// keeps at most one bubble open.
		if (UIBubbleDefenseControl.LAST_DEFENSE_BUBBLE != null) {
			UIBubbleDefenseControl.LAST_DEFENSE_BUBBLE.destroy ();
		}
	}
	public void CheckForRepairTooltip(){
		// Destroys the last repair tooltip if one exists, which CreateRepairTooltip relies on to
		// show a single tooltip.
		if (DefenseRepairTooltip.LAST_TOOLTIP != null) {
			DefenseRepairTooltip.LAST_TOOLTIP.destroy ();
		}
	}

	public UISlotTurretsControl CreateSlotTurretsAboveThisSlot (GameObject slot) {
		// Uses DefenseEditorManager's prefab when that manager exists and otherwise
		// AllianceDefenseEditorManager's, so one of the two must be present.
		var prefab = ObjectsInstantiator.LoadObject(
			DefenseEditorManager.instance != null ? 
				DefenseEditorManager.instance.turretsPerSlotPrefab:AllianceDefenseEditorManager.instance.
				turretsPerSlotPrefab, Vector3.zero, Quaternion.identity);
		prefab.transform.SetParent (panelBack.transform);
		prefab.transform.localScale = Vector3.one *.93f;
		prefab.GetComponent<RectTransform> ().anchoredPosition3D = Vector3.zero;
		prefab.GetComponent<RectTransform> ().localRotation = Quaternion.Euler (Vector3.zero);

		var control = prefab.GetComponent<UISlotTurretsControl> ();
		// The widget follows the slot's child named "SlotTurretsTarget" and is placed once right
		// away.
		control.target = slot.transform.Find ("SlotTurretsTarget");
		control.updatePosition ();

		return control;
	}
		
	/// <summary>
	/// Closes any open repair tooltip and builds a new one under panelBackOver rather than
	/// panelBack. Init receives defense, c, isTitan and callback unchanged.
	/// </summary>
	public DefenseRepairTooltip CreateRepairTooltip(GameObject defense,int c,bool isTitan,System.Action callback) {
		CheckForRepairTooltip ();

		var prefab = ObjectsInstantiator.LoadObject(
			AllianceDefenseEditorManager.instance.repairTooltipPrefab, Vector3.zero, Quaternion.identity);
		prefab.transform.SetParent (panelBackOver.transform);
		prefab.transform.localScale = Vector3.one;
		prefab.GetComponent<RectTransform> ().anchoredPosition3D = Vector3.zero;
		prefab.GetComponent<RectTransform> ().localRotation = Quaternion.Euler (Vector3.zero);

		var control = prefab.GetComponent<DefenseRepairTooltip> ();
		control.Init (defense,c,isTitan,callback);

		return control;

	}

	public void CreateDeleteBubbleForThisDefense (GameObject defense, string defenseName) {

		// Closes any open delete bubble first, then opens one for this defense under
		// panelBackOver.
		CheckForBubbleAndCleanUp ();

		var prefab = ObjectsInstantiator.LoadObject(
			DefenseEditorManager.instance != null ? 
			DefenseEditorManager.instance.bubblePrefab:AllianceDefenseEditorManager.instance.bubblePrefab, Vector3.zero, Quaternion.identity);
		prefab.transform.SetParent (panelBackOver.transform);

		prefab.transform.localScale = Vector3.one;
		prefab.GetComponent<RectTransform> ().anchoredPosition3D = Vector3.zero;
		prefab.GetComponent<RectTransform> ().localRotation = Quaternion.Euler (Vector3.zero);

		var control = prefab.GetComponent<UIBubbleDefenseControl> ();
		control.myDefenseToDelete = defense;
		control.defenseName = defenseName;
	}

	public void CreateFloatingNumberAboveTarget(Transform target,float damage){

		// Exactly zero damage shows nothing; any other value, negative included, gets a number.
		if (damage == 0) {
			return;
		}

		// Takes an instance from the pool instead of instantiating; a null result means nothing is
		// shown.
		var icon = PrefabsToGameObjectsPool.Load(floatingDamageNumber, Vector3.zero, floatingDamageNumber.transform.rotation);
		if (icon == null) return;

		var control = icon.GetComponent<UIFloatingDamageNumberControl> ();

		icon.transform.SetParent (panelBack.transform);
		icon.transform.localScale = Vector3.one;
		var rt = control.GetRectTransform ();
		rt.anchoredPosition3D = Vector3.zero;
		rt.localRotation = Quaternion.Euler (Vector3.zero);

		// The world position is stored on the control and converted to a screen position by
		// UpdatePosition.
		control.positionWorld = target.position;
		control.SetDamage (damage);
		control.UpdatePosition ();
	}
	public void CreateFloatingTextAboveTarget(Vector3 target,string tid){

		// Reuses the damage-number prefab at double scale to show localized text from tid at a
		// fixed world point.
		var icon = PrefabsToGameObjectsPool.Load(floatingDamageNumber, Vector3.zero, floatingDamageNumber.transform.rotation);
		if (icon == null) return;

		var control = icon.GetComponent<UIFloatingDamageNumberControl> ();

		icon.transform.SetParent (panelBack.transform);
		icon.transform.localScale = Vector3.one * 2f;
		var rt = control.GetRectTransform ();
		rt.anchoredPosition3D = Vector3.zero;
		rt.localRotation = Quaternion.Euler (Vector3.zero);

		control.positionWorld = target;
		control.SetTid (tid);
		control.UpdatePosition ();
	}

	//=================================================
	//POPUPS
	//=================================================
	public void ExternalCallOnClose(){

		// Passed to the team popup as its close callback. It restores the attack button, and turns
		// the sunrays back on only if SelectTeamPvPSwitch found them active.
		SoundManager.instance.PlayClick (ButtonClicks.BACK);

		pvpAttackButton.SetActive (true);

		if (sunraysACtive) {
			GameObject sunrays = Camera.main.transform.Find ("sunrays").gameObject;
			sunrays.SetActive (true);
			sunraysACtive = false;
		}
	}
	/// <summary>
	/// Records whether the camera's sunrays were on when the popup opened, so closing re-enables
	/// only what was hidden.
	/// </summary>
	private bool sunraysACtive = false;
	//3.- PVP
	public void SelectTeamPvPSwitch(){


		// Acts as a toggle. An open popup is closed through SelectTeamPopupControl_NEW.instance;
		// otherwise the listed canvases and sunrays are hidden and the popup opens.
		if (selectTeamPopup != null) {
			SelectTeamPopupControl_NEW.instance.ClosePressed ();

		} else {

			if (canvasesToTurnOff != null) {
				foreach (var c in canvasesToTurnOff) {
					c.SetActive (false);
				}
			}

			Transform sunray =  Camera.main.transform.Find ("sunrays");
			if (sunray != null) {
				sunraysACtive = sunray.gameObject.activeSelf;
				sunray.gameObject.SetActive(false);
			}

			// When the player can see a "boosters" ad, ContinueSelectTeamPopupSwitch is passed to
			// ShowVideoAdsBooster as its callback, so the popup opens after the ad flow instead of
			// immediately.
			if (!PlayerManager.Instance.player.CanSeeAnAd("boosters"))
			{
				ContinueSelectTeamPopupSwitch();
			}
			else
			{
				PopupManager.Instance.ShowVideoAdsBooster(ContinueSelectTeamPopupSwitch);
			}
		}
	}

	public void ContinueSelectTeamPopupSwitch()
	{
		// Updates the booster timer first so it reflects the current damage boost when the popup
		// appears.
		RefreshBars();
		var selectTeamPopupPrefab = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("NewUI/PopupSelectTeam", null, null, ECachingLoaderOptions.PrefabsPreCache);
		selectTeamPopup = ObjectsInstantiator.LoadObject(selectTeamPopupPrefab);
		selectTeamPopup.transform.SetParent (canvas3D.transform);
		selectTeamPopup.GetComponent<RectTransform> ().anchoredPosition3D = Vector3.zero;
		selectTeamPopup.GetComponent<RectTransform> ().sizeDelta = Vector2.zero;
		selectTeamPopup.transform.localScale = Vector3.one;
		selectTeamPopup.transform.localRotation = Quaternion.Euler (0,0,0);
		// The popup's max titans comes from pvpStartData at the current PvP level, and
		// ExternalCallOnClose is its close callback.
		selectTeamPopup.GetComponent<SelectTeamPopupControl_NEW> ().Init (null, canvasesToTurnOff, false, GameDataManager.Instance.pvpStartData [GlobalVariables.PvP.LEVEL].maxTitans,ExternalCallOnClose);

		SoundManager.instance.PlayClick (ButtonClicks.NORMAL);

		pvpAttackButton.SetActive (false);
	}

	//============================================
	public void RefreshBars(){
		// The booster timer shows only while a damage boost exists and its end timestamp is later
		// than Utils.GetTimestamp.
		boosterTimer.gameObject.SetActive(PlayerManager.Instance.player.damageBoost!=null && PlayerManager.Instance.player.damageBoost.end > Utils.GetTimestamp());
	}
}
