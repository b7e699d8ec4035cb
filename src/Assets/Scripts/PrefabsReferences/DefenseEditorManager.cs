/*
 * Runs the defense editor scene: it builds the player's defense map from scenario XML, adds any
 * missing slots, keeps a per-slot count of how many more turrets each slot may take, and turns
 * single taps on the grid into turret or titan placements. The XML comes from PlayerPrefs, from
 * the game service, or from a bundled default. BuildScenario then CreateSlots then
 * FinishBuldingScenario set up the grid, camera, slot UI data and the new-options popup. Placement
 * checks and UpdateSlots read and change the shared slot-to-count map. Init must run before
 * CreateScenario because slots is read there. SaveScenario serializes the grid back to XML and
 * PUTs it to the server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Singleton component: Awake stores itself in the static instance, and static helpers at the end
/// of the file work without an instance.
/// </summary>
public class DefenseEditorManager : MonoBehaviour {
	/// <summary>
	/// Set to true at the end of FinishBuldingScenario; being static it outlives this component,
	/// and nothing in this file sets it back to false.
	/// </summary>
	public static bool SCENARIO_INITIATED = false;

	#region Fields
		public GameObject bubblePrefab;
		public GameObject turretsPerSlotPrefab;

		[HideInInspector]
		public bool deployingDefense = false;
		/// <summary>
		/// Maximum turret count for each slot, set by Init; CreateSlots reads it from the end
		/// backwards, so existing slots take up the trailing entries.
		/// </summary>
		public int[] slots;
		/// <summary>
		/// Copy of slots in reverse order built by Init, e.g. slots [2,3,4] gives [4,3,2].
		/// </summary>
		public List<int> slotsReversed;
		/// <summary>
		/// Every slot's UI control and its starting remaining count get this value in
		/// PrepareSlotsData, whatever its entry in slots is.
		/// </summary>
		public int turretsPerSlot;
		/// <summary>
		/// PrepareSlotsData pairs each slot with the control whose target is the slot's
		/// "SlotTurretsTarget" child, and UpdateTurretsPerSlotNumber walks the whole list.
		/// </summary>
		public List<UISlotTurretsControl> draftControlsOfUiSlots;
		public NewOptionsDefensePopup newDefensesPopupControl;
		public SelectTeamPopupControl_NEW selectTitanPopup;
		/// <summary>
		/// The default pair means no titan is pending; any other value makes Update treat taps as
		/// titan placement and skip turret placement entirely.
		/// </summary>
		public KeyValuePair<string, Titan> deplyingTitan = new KeyValuePair<string, Titan>();
		public Button RemoveAllTitansBtn;
		public Button btnDeployTitan;
		public bool firstTurretDeployed;
		/// <summary>
		/// SaveScenario sets defender = true on each titan in this list after posting the map.
		/// </summary>
		public List<Titan> defendingTitans = new List<Titan>();

		/// <summary>
		/// Key is a slot GameObject; value[0] is its UISlotTurretsControl and value[1] a boxed int
		/// of turrets it may still take. A negative count makes CheckAllSlotsAreFine fail.
		/// </summary>
		private ObmelorDictionary<GameObject, object[]> _eachSlotAndNumberOfTurrets;
		/// <summary>
		/// Name of the defense chosen for placement, turned into a prefab ID in Update; the value
		/// "door" stops Update from placing anything.
		/// </summary>
		private string _currentDeployingName = string.Empty;
		/// <summary>
		/// Filled by SaveScenario just before posting and sent as the "data" field by
		/// GetDefenseDictionary and OnHTTPPostDefenseScenarioInit.
		/// </summary>
		private string _currentScenarioXml = string.Empty;

	#endregion

	#region Methods

		/// <summary>
		/// Drops scene references and empties both collections through CleanUpUtils. The singleton
		/// is cleared only if it still points here, so a newer instance registered by its own Awake
		/// is not lost.
		/// </summary>
		private void OnDestroy() {
			newDefensesPopupControl = null;
			selectTitanPopup = null;
			slots = null;
			slotsReversed = null;
			turretsPerSlotPrefab = null;
			bubblePrefab = null;

			CleanUpUtils.CleanUp(ref draftControlsOfUiSlots);
			CleanUpUtils.CleanUp(ref _eachSlotAndNumberOfTurrets);

			if (instance == this) {
				instance = null;
			}
		}

		/// <summary>
		/// Creates the collections that PrepareSlotsData and the placement checks fill and read
		/// later, and starts with the remove-all button disabled.
		/// </summary>
		private void Awake() {
			instance = this;

			RemoveAllTitansBtn.interactable = false;

			_eachSlotAndNumberOfTurrets = new ObmelorDictionary<GameObject, object[]>();
			draftControlsOfUiSlots = new List<UISlotTurretsControl>();
		}

		/// <summary>
		/// Maps a numeric defense ID to its name; any ID not listed gives an empty string. This is
		/// the inverse of getDefenseIDBasedOnName, e.g. 19 gives "cannon_2", which maps back to 19.
		/// </summary>
		public static string getDefenseNameBasedOnID(int ID) {
			switch(ID) {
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
			}
			return string.Empty;
		}

		/// <summary>
		/// Maps a numbered variant to its base name, e.g. "tesla_4" and "tesla_7" both give
		/// "tesla"; base names and unknown names give an empty string.
		/// </summary>
		public static string getSmallDefenseNameBasedOnBigName(string name) {
			switch(name) {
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
			}
			return string.Empty;
		}

		/// <summary>
		/// Inverse of getDefenseNameBasedOnID; an unknown name gives 0. Update uses it to pick both
		/// the prefab and the ID of the placed defense.
		/// </summary>
		public static int getDefenseIDBasedOnName(string name) {
			switch(name) {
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

		/// <summary>
		/// Does nothing if SaveLoadManager.CheckMapObjects rejects the map. Otherwise it saves and
		/// starts the upload, points the PvP globals at the player's own id, clears the selected
		/// building, and lets the loading panel call OnCompletedLoadingScreen after 0.2 s.
		/// </summary>
		public void TestPressed() {
			if(!SaveLoadManager.CheckMapObjects()) {
				return;
			}

			SaveScenario(null);

			#region Defenses PvP

				GlobalVariables.PvP.MAP_NAME = ConnectionManager.userID.ToString();
				GlobalVariables.PvP.IS_ALLIANCE_WARS = false;

			#endregion

			MegaManager.Instance.currentPlayerBuilding = null;
			MegaManager.Instance.topBar.currentBuilding = null;
			MegaManager.Instance.callerPanel = null;
			MegaManager.Instance.topBar.DeactivateBuildingInfo();

			UILoadingPanelControl.instance.waitBeforeCallback = 0.2f;
			UILoadingPanelControl.instance.callback = OnCompletedLoadingScreen;
			UILoadingPanelControl.instance.showHide(true);
		}

		/// <summary>
		/// Scans grid layer 0 for x from 0 to 29 and every z. For each occupied cell whose object
		/// has ID 5, 11 or 12, it unregisters the object at its rounded position and removes it
		/// from the global object and titan lists and from the unique-id list. It tells the
		/// alliance editor if one exists, gives the titan class back to the bottom panel, then
		/// destroys the object.
		/// </summary>
		public void OnRemoveAllTitansButtonTouch() {
			for(var x = 0; x < 30; x++) {
				for(var z = 0; z < GridControl.WORLD_HEIGHT; z++) {
					if(GridControl.instance.gridIDs[0, x, z] != 0) {
						GameObject gridGameObject = GridControl.instance.gridGameObjects[0, x, z];
						ObjectID objectID = gridGameObject.GetComponent<ObjectID>();
						if(objectID != null) {
							int id = objectID.myID;

							if(id == 5 || id == 11 || id == 12) {
								var rbx = Mathf.RoundToInt(gridGameObject.transform.position.x);
								var rbz = Mathf.RoundToInt(gridGameObject.transform.position.z);

								GridControl.instance.unregisterMeFromGrid(id, rbx, rbz, gridGameObject.GetComponent<StatsControl>());
								ObjectCreationManager.ALL_OBJECTS_ON_GRID.Remove(gridGameObject);
								ObjectCreationManager.ALL_TITANS_ON_GRID.Remove(objectID.myBattleObject);

								GridControl.instance.uniqueIdsList.Remove(objectID.uniqueId);

								if(AllianceDefenseEditorManager.instance != null) {
									AllianceDefenseEditorManager.instance.RemovedTitan(objectID.uniqueId);
								}

								DefensesBottomPanel.instance.AddTitan(objectID.titanClass);

								// Unity destroys the object at the end of the frame, so the
								// reference is still usable for the rest of this loop.
								Destroy(gridGameObject);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Ignored while any context tutorial other than COUNT is active. Pressing while the titan
		/// button is the current icon cancels it and returns, so the button works as a toggle. Any
		/// other active icon is cancelled first, and then the titan popup's visibility is flipped.
		/// </summary>
		public void TestTitanPressed() {
			if(TutorialManager.instance.activeContextTutorial != ContextTutorials.COUNT) {
				return;
			}

			if(DefenseIconControl.CURRENT_DEFENSE_ICON != null) {
				if(DefenseIconControl.CURRENT_DEFENSE_ICON == DefensesBottomPanel.instance.titanButtonControl) {
					DefenseIconControl.CURRENT_DEFENSE_ICON.CancelAction();

					DefenseIconControl.CURRENT_DEFENSE_ICON = null;
					return;
				} else {
					DefenseIconControl.CURRENT_DEFENSE_ICON.CancelAction();

					DefenseIconControl.CURRENT_DEFENSE_ICON = null;
				}
			}

			selectTitanPopup.gameObject.SetActive(!selectTitanPopup.gameObject.activeSelf);
			// Init runs on every press, including the one that hides the popup.
			selectTitanPopup.Init(null, null);
		}

		/// <summary>
		/// Restores normal time and unpauses before loading the BattleEditor scene; SHOW_ON_LOAD
		/// asks the loading panel to appear there.
		/// </summary>
		private void OnCompletedLoadingScreen() {
			UILoadingPanelControl.SHOW_ON_LOAD = true;

			Time.timeScale = 1;
			GlobalVariables.PAUSE = false;

			ConnectionManager.Instance.LoadLevelWithIndicator("BattleEditor");
		}

		/// <summary>
		/// Stores the slot limits and builds slotsReversed before passing all values to the bottom
		/// panel; CreateScenario and CreateScenarioAfterUpgrdae rely on slots set here.
		/// </summary>
		public void Init(ObmelorDictionary<string, int> defenses, int[] slotsValue, int turretsPerSlotValue, int maxTitansValue) {
			turretsPerSlot = turretsPerSlotValue;
			slots = slotsValue;

			slotsReversed = new List<int>();

			for(var i = slots.Length - 1; i >= 0; i--) {
				slotsReversed.Add(slots[i]);
			}

			DefensesBottomPanel.instance.Init(defenses, slotsValue, turretsPerSlotValue, maxTitansValue);
		}

		public void CreateScenarioAfterUpgrdae() { //this method is called when player buy upgrade, add new slot or if have all defenses type
			ObjectCreationManager.instance.CheckObstaclesAndSlotsAndSwap();
			// Slots still to create, e.g. 5 entries in slots with 3 slot objects on the map gives
			// 2; passing initial false limits slot data to these new slots and shows the popup at
			// once.
			addSlots = slots.Length - ObjectCreationManager.instance.slotsObjects.Count;
			List<GameObject> newSlots = CreateSlots(addSlots, slots);
			FinishBuldingScenario(newSlots, false);
		}

		/// <summary>
		/// A scenario stored locally under "defenseEditorSave" is built directly; without one, the
		/// map is requested from the server.
		/// </summary>
		public void CreateScenario() {
			if(!PlayerPrefs.HasKey("defenseEditorSave")) { //if not new scenario, try and retrieve old scenario
				TryToRetrieveOldScenario();
			} else { //otherwise, new scenario created, simply build
				BuildScenario(PlayerPrefs.GetString("defenseEditorSave"));
			}
		}

		/// <summary>
		/// Sends a signed GET to /player/map on the game service with the common parameters.
		/// HTTPWrapper passes the reply to OnHTTPGetDefenseScenarioP01Result, which hands it to
		/// OnScenarioRetrieved.
		/// </summary>
		private void TryToRetrieveOldScenario() {
			var staticMapPart = "/player/map";
			var commomParams = '?' + ConnectionManager.Instance.GetCommonParams();
			var url = "https://" + ConnectionManager.Instance.GetUrl(ConnectionManager.SERVICE.GAME);

			var testHtIt = new HTTPWrapper<DefenseEditorScenarioHTTPDataGet>(Constants.ServicesSignature, url, staticMapPart, commomParams, StartCoroutine, OnHTTPGetDefenseScenarioP01Init, OnHTTPGetDefenseScenarioP01Result, EHTTPMethod.Get);

			testHtIt.Send(new DefenseEditorScenarioHTTPDataGet { callback = OnScenarioRetrieved });
		}

		/// <summary>
		/// The result counts as success only if the transport succeeded and the reply parses to a
		/// JSON object with status "success" and a non-empty data string.
		/// </summary>
		private void OnScenarioRetrieved(bool success, string jsonStr) {
			var json = string.IsNullOrEmpty(jsonStr) ? null : JSONNode.Parse(jsonStr)?.AsObject;

			success &= json != null && json.ContainsKey("status") && json["status"].Value == "success" && json.ContainsKey("data") && !string.IsNullOrEmpty(json["data"].Value);

			if(success) {
				BuildScenario(json["data"].Value);
			} else {
				Debug.Log($"Loading default scenario [json: '{(string)json}']");

				// Picks one of three bundled maps from the user id, e.g. id 7 gives 7 % 3 = 1 and
				// loads "ScenariosSaves/pvp2"; int.Parse throws if the id is not numeric.
				var id = int.Parse(ConnectionManager.userID) % 3;
				var xmlValue = SaveLoadManager.load("ScenariosSaves/pvp" + (id + 1));

				BuildScenario(xmlValue);

				// Uploads the default map so the server holds a scenario from now on.
				SaveScenario(null);
			}
		}

		private void BuildScenario(string xmlValue) { //based on xml of the scenario, this method will build it
			// Loads the map objects first, so slotsObjects.Count below reflects the slots already
			// in the XML.
			SaveLoadManager.loadScenarioXmlDefense(xmlValue, 0, false);
			addSlots = slots.Length - ObjectCreationManager.instance.slotsObjects.Count;
			CreateSlots(addSlots, slots);
			// The list from CreateSlots is not passed on; with null and initial true,
			// PrepareSlotsData sets up every slot on the map, old and new.
			FinishBuldingScenario(null);
		}

		/// <summary>
		/// Aims the camera at the last left slot, updates unwalkable cells and slot textures, adds
		/// border slots, and bounds the free camera between the last left slot's z + 3.5 and the
		/// last right slot's z − 4. It then places the slot flash, sets up slot data and counts,
		/// applies stats, and marks the scenario as started.
		/// </summary>
		private void FinishBuldingScenario(List<GameObject> newSlots = null, bool initial = true) {
			CameraControl.instance.target = Tools.GetLastLeftSlot().Find("mesh");
			CameraControl.instance.setTheCamaeraPositionAndRotation();

			GridControl.instance.turnOnOffUnwakables(false, true);
			GridControl.instance.updateSlotsTextures();

			GridControl.instance.createAdditionalSlotsOnBorders();
			CameraControl.instance.setLimitsToFreeCamera(Tools.GetLastLeftSlot().Find("mesh").position.z + 3.5f, Tools.GetLastRightSlot().Find("mesh").position.z  - 4f);

			// The flash sits 6 units toward −z from the last left slot, the same offset
			// CreateSlots uses to place a new slot.
			GridControl.instance.slotFlash = ObjectsInstantiator.LoadObject(EffectsManager.instance.slotFlash, Tools.GetLastLeftSlot().position + Vector3.back * 6 + Vector3.up * 0.01f,
				EffectsManager.instance.slotFlash.transform.rotation);
			GridControl.instance.slotFlash.SetActive(true);
			EffectsManager.instance.turnOnOffFlashingLastLeftSlot(true);

			// Must run before UpdateTurretsPerSlotNumber, which indexes
			// _eachSlotAndNumberOfTurrets by slot and needs the entries added here.
			PrepareSlotsData(newSlots, initial);
			
			DefensesBottomPanel.instance.UpdateTurretsNumber(initial);
			DefensesBottomPanel.instance.UpdateTitansNumber(initial);
			UpdateTurretsPerSlotNumber();

			SetStatsManager.instance.initSetStatsToAllObjects();

			SCENARIO_INITIATED = true;

			// On first build the popup waits until the loading panel has hidden; after an upgrade
			// it opens at once.
			if(initial) {
				UILoadingPanelControl.instance.callbackWhenHide = InitNewOptionsDefensesPopup;
				UILoadingPanelControl.instance.showHide(false);
			} else {
				InitNewOptionsDefensesPopup();
			}
		}

		/// <summary>
		/// For each UI control, UpdateMaxNumber applies turretsPerSlot and returns a difference.
		/// Negative differences are skipped; any other value is added to the remaining count of the
		/// slot that is the parent of the control's target. For example, 1 remaining and a
		/// difference of 2 gives 3.
		/// </summary>
		private void UpdateTurretsPerSlotNumber() {
			foreach(var uiSlot in draftControlsOfUiSlots) {
				var differenceAmountOfTurretsPerSlot = uiSlot.UpdateMaxNumber(turretsPerSlot);

				if(differenceAmountOfTurretsPerSlot < 0) {
					continue;
				}

				foreach(var slotGameObject in ObjectCreationManager.instance.slotsObjects) {
					if(uiSlot != null && uiSlot.target != null && uiSlot.target.parent.gameObject == slotGameObject) {
						var newNumber = (int)_eachSlotAndNumberOfTurrets[slotGameObject][1];
						newNumber += differenceAmountOfTurretsPerSlot;

						_eachSlotAndNumberOfTurrets[slotGameObject][1] = newNumber;
						break;
					}
				}						
			}		
		}

		/// <summary>
		/// Runs only when no context tutorial is active and the defense building's level is above
		/// the one stored in "lastLevelShowedDefenses" (PlayerPrefs.GetInt returns 0 if the key is
		/// missing). It collects the turret increases, new slot points and addSlots, opens the
		/// popup if any is positive, and stores the level so the same upgrade is not shown again.
		/// </summary>
		public void InitNewOptionsDefensesPopup() {
			if(TutorialManager.instance.activeContextTutorial != ContextTutorials.COUNT) {
				return;
			}

			var levelCurrent = PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.DEFENSE).currentLevel;

			if(levelCurrent > PlayerPrefs.GetInt("lastLevelShowedDefenses")) { //if have upgrade
				string isNew = null; //if have turret isNew will be string for notification
				var newDefensesList = new ObmelorDictionary<string, int>();
				// Level 1 has no earlier level to compare with, so its full turret counts count as
				// new.
				var oldTurretsData = levelCurrent == 1 ? null : GameDataManager.Instance.defenseBuildingData[levelCurrent - 1].turrets;
				var newTurretsData = GameDataManager.Instance.defenseBuildingData[levelCurrent].turrets;
				var isFirstTime = false;

				foreach(var item in newTurretsData) {
					var number = item.Value;

					if(oldTurretsData != null) {
						// Increase since the previous level, e.g. 3 at this level and 1 before
						// gives 2.
						number = item.Value - oldTurretsData[item.Key];
					}

					if(number > 0) {
						newDefensesList.Add(item.Key, number);
					}

					if(number > 0) {
						// isNew is overwritten on each match, so it ends up as the last type that
						// had a count of 0 at the previous level.
						if(oldTurretsData == null || oldTurretsData[item.Key] == 0) {
							isNew = item.Key;
						}

						isFirstTime = true;
					}
				}

				// New slot points, e.g. 4 points now and 3 at the previous level gives 1; at level
				// 1 all points count.
				var newSlotNumber = levelCurrent == 1 ? GameDataManager.Instance.defenseBuildingData[levelCurrent].points : GameDataManager.Instance.defenseBuildingData[levelCurrent].points - GameDataManager.Instance.defenseBuildingData[levelCurrent - 1].points;

				if(isFirstTime || newSlotNumber > 0 || addSlots > 0) {
					if(TutorialManager.instance.activeContextTutorial == ContextTutorials.COUNT) {
						PlayerPrefs.SetInt("lastLevelShowedDefenses", levelCurrent);

						newDefensesPopupControl.gameObject.SetActive(true);
						newDefensesPopupControl.Init(isNew, newDefensesList, newSlotNumber, addSlots);
					}
				}
			}
		}

		/// <summary>
		/// A non-initial call with no new slots returns early. Otherwise each slot, in the order
		/// given by Tools.GetSortedSlotsFromList, is paired with its UI control, gets
		/// turretsPerSlot as its limit, and is added to _eachSlotAndNumberOfTurrets. Every slot
		/// needs a matching control in draftControlsOfUiSlots before this runs.
		/// </summary>
		private void PrepareSlotsData(List<GameObject> newSlots = null, bool initial = true) {
			var slotNumberForGridNumber = 1;

			if(newSlots == null && !initial) {
				return;
			}

			var slotsSorted = newSlots != null ? Tools.GetSortedSlotsFromList(newSlots) : Tools.GetSortedSlotsFromList(ObjectCreationManager.instance.slotsObjects); //If scenario create, get all SlotsObjects, else, get only new slots

			foreach(var item in slotsSorted) {
				UISlotTurretsControl slotEditorSlotDraftControlObject = null;

				foreach(var draft in draftControlsOfUiSlots) {
					if(draft.target == item.transform.Find("SlotTurretsTarget")) {
						slotEditorSlotDraftControlObject = draft;
						break;
					}
				}

				// Every slot starts with the same remaining count, turretsPerSlot, whatever its
				// own entry in slots is.
				var slotNumberTurret = turretsPerSlot;

				slotEditorSlotDraftControlObject.Init(slotNumberTurret);

				_eachSlotAndNumberOfTurrets.Add(item, new object[] { slotEditorSlotDraftControlObject, slotNumberTurret });
				slotNumberForGridNumber++;
			}
		}

		/// <summary>
		/// For the i-th new slot the limit is slotsValue[Length − existing − i]; with 5 entries and
		/// 3 existing, i = 1 reads index 1 and i = 2 reads index 0. Each slot is loaded from a
		/// randomly chosen prefab whose name starts with that limit, then registered and stripped
		/// of tower areas. The scenario is saved if any slot was created.
		/// </summary>
		private List<GameObject> CreateSlots(int number, int[] slotsValue) { //create new slot, or slots
			var numberOfSlotsCreatedOnScenario = ObjectCreationManager.instance.slotsObjects.Count;
			var newSlots = new List<GameObject>();

			for(var i = 1; i <= number; i++) {
				var maxNumberOfTurretsForThisSlot = slotsValue[slotsValue.Length - numberOfSlotsCreatedOnScenario - i];
				var allSlotPrefabsNames = SaveLoadManager.getAllSlotsPrefabsNames();
				var currentSlotTransform = Tools.GetLastLeftSlot();
				var startingPosx = Mathf.RoundToInt(currentSlotTransform.transform.position.x);
				var startingPosz = Mathf.RoundToInt(currentSlotTransform.transform.position.z);
				var filteredSlotList = new List<string>();

				foreach(var item in allSlotPrefabsNames) {
					if(item == "empty") {
						continue;
					}

					// Prefab names begin with their turret count followed by a space, so the first
					// token is parsed and compared with this slot's limit.
					var parts = item.Split(' ');
					var numberOfTurrets = int.Parse(parts[0]);

					if(numberOfTurrets == maxNumberOfTurretsForThisSlot) {
						filteredSlotList.Add(item);
					}
				}

				// Random.Range with ints excludes the upper bound, so every matching prefab can be
				// picked; at least one name must match for the index to be valid.
				var slotXmlName = filteredSlotList[Random.Range(0, filteredSlotList.Count)];
				// Placed at the current last left slot's rounded x and 6 units lower in z.
				var newSlot = SaveLoadManager.loadSlotXml(slotXmlName, startingPosx, startingPosz - 6, false);

				newSlot.GetComponent<SlotControl>().registerSlot();
				newSlot.GetComponent<SlotControl>().unregisterAllUnwakalblesBeneathAndRegisterOnBordersNewUnwakabless();
				newSlots.Add(newSlot);

				var toDestroyTowerArea = new List<GameObject>();

				foreach(Transform child in newSlot.transform) {
					if(child.name == "towersArea(Clone)") { //tower area objects have no use on defense editor scenario
						toDestroyTowerArea.Add(child.gameObject);
					}
				}

				foreach(var towerArea in toDestroyTowerArea) {
					Destroy(towerArea);
				}
			}

			if(number > 0) {
				SaveScenario(null);
			}

			// Returns null rather than an empty list, which PrepareSlotsData treats as nothing to
			// set up when initial is false.
			return newSlots.Count == 0 ? null : newSlots; //return newSlots
		}

		public void SaveScenario(Action callback) {
			// The XML is stored in a field because the form builders read it from there rather
			// than taking it as a parameter.
			_currentScenarioXml = SaveLoadManager.saveScenarioXml("", true);
			PostTheDefenseScenario(callback);

			foreach(var titan in instance.defendingTitans) {
				titan.defender = true;
			}
		}

		/// <summary>
		/// Saves player data, then fills the upload form with client details and the scenario XML
		/// held in _currentScenarioXml.
		/// </summary>
		private void OnHTTPPostDefenseScenarioInit(IFormWrapper form, DefenseEditorScenarioHTTPDataPut data) {
			PlayerManager.Instance.player.SaveData();

			form.AddField("extension", "json");
			form.AddField("player", ConnectionManager.userID);
			form.AddField("release", Constants.Release);
			form.AddField("platform", "android");
			form.AddField("uuid", ConnectionManager.DeviceIdentifier);
			form.AddField("device", ConnectionManager.DeviceModel);
			form.AddField("mimetype", "application/json");
			form.AddField("type", "map");
			form.AddField("data", _currentScenarioXml);
		}

		/// <summary>
		/// Common request fields from Utils, plus the map type and the XML from the last
		/// SaveScenario.
		/// </summary>
		private ObmelorDictionary<string, string> GetDefenseDictionary() {
			var form = Utils.CreateCommonDictionary();

			form.Add("extension", "json");
			form.Add("mimetype", "application/json");
			form.Add("type", "map");
			form.Add("data", _currentScenarioXml);

			return form;
		}

		/// <summary>
		/// Runs the payload callback whatever the error and text are.
		/// </summary>
		private void OnHTTPPostDefenseScenarioResult(string error, string text, DefenseEditorScenarioHTTPDataPut data) {
			if(data.callback != null) {
				data.callback();
			}
		}

		/// <summary>
		/// Signed PUT to /player/map on the game service. Success and error both run the callback,
		/// so a caller goes on either way; errors are only logged.
		/// </summary>
		private void PostTheDefenseScenario(Action callback) {
			var url = "https://" + ConnectionManager.Instance.GetUrl(ConnectionManager.SERVICE.GAME);

			var staticMapPart = "/player/map";
			var commomParams = GetDefenseDictionary();

			StartCoroutine(ConnectionManager.Instance.CallService(Constants.ServicesSignature, staticMapPart, "PUT", commomParams,
				delegate(JSONClass json) {
					if(callback != null) {
						callback();
					}
				},
				delegate(string str) {
					Debug.LogError(str);
					if(callback != null) {
						callback();
					}
				}, ConnectionManager.SERVICE.GAME));
		}

		/// <summary>
		/// The GET needs no form fields, so this init step adds nothing.
		/// </summary>
		private static void OnHTTPGetDefenseScenarioP01Init(IFormWrapper form, DefenseEditorScenarioHTTPDataGet data) {

		}

		/// <summary>
		/// A reply that starts with "&lt;?xml" or comes with a non-empty error counts as failure;
		/// the text is passed to the callback in both cases.
		/// </summary>
		private static void OnHTTPGetDefenseScenarioP01Result(string error, string text, DefenseEditorScenarioHTTPDataGet data) {
			var successMust = !text.StartsWith("<?xml");
			var isSuccess = successMust && string.IsNullOrEmpty(error);

			data.callback(isSuccess, text);
		}

		/// <summary>
		/// Fetches /{mapNameValue}.json from the PvP service with no signature and no parameters;
		/// it uses the caller's StartCoroutine, so no instance of this class is needed.
		/// </summary>
		public static void GetTheDefenseScenario(Action<bool, string> callback, Func<IEnumerator, Coroutine> startCoroutine, string mapNameValue) {
			var url = "https://" + ConnectionManager.Instance.GetUrl(ConnectionManager.SERVICE.PVP);
			var staticMapPart = "/" + mapNameValue + ".json";
			var commomParams = string.Empty;

			Debug.Log(string.Format("Getting Defense Editor Map from {0} ...", url));

			var testHtIt = new HTTPWrapper<DefenseEditorScenarioHTTPDataGet>(string.Empty, url, staticMapPart, commomParams, startCoroutine, OnHTTPGetDefenseScenarioP01Init, OnHTTPGetDefenseScenarioP01Result, EHTTPMethod.Get);

			testHtIt.Send(new DefenseEditorScenarioHTTPDataGet { callback = callback });
		}

		/// <summary>
		/// Same flow as GetTheDefenseScenario, but from a fixed host and keyed by map hash.
		/// </summary>
		public static void GetPveEventMap(Action<bool, string> callback, Func<IEnumerator, Coroutine> startCoroutine, string mapHash) {
			var staticMapPart = "/" + mapHash + ".json";

			var testHtIt = new HTTPWrapper<DefenseEditorScenarioHTTPDataGet>(string.Empty, "https://levels.example", staticMapPart, string.Empty, startCoroutine, OnHTTPGetDefenseScenarioP01Init, OnHTTPGetDefenseScenarioP01Result, EHTTPMethod.Get);

			testHtIt.Send(new DefenseEditorScenarioHTTPDataGet { callback = callback });
		}

		/// <summary>
		/// Looks for a slot whose six rows, tz to tz + 5, contain z; e.g. a slot at z 12 covers 12
		/// to 17. If that slot has turrets left and the bottom panel can take one of this defense,
		/// the slot count goes down by 1 and the result is true. Otherwise the search goes on to
		/// the other slots.
		/// </summary>
		public bool CheckIfCanPlaceDefenseOnThisSlotAndManage(int z, string defenseName) {
			var ID = getDefenseIDBasedOnName(defenseName);

			foreach(var slot in ObjectCreationManager.instance.slotsObjects) {
				var tz = Mathf.RoundToInt(slot.transform.position.z);
				if(z >= tz && z <= tz + 5) {
					if((int)_eachSlotAndNumberOfTurrets[slot][1] > 0) {
						if(DefensesBottomPanel.instance.RemoveDefense(defenseName)) {
							UpdateSlots(z, -1);
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Adds i to the count of the first slot covering z and copies the result to its UI
		/// control; for example, 2 with i = −1 gives 1.
		/// </summary>
		public void UpdateSlots(int z, int i) {
			foreach(var slot in ObjectCreationManager.instance.slotsObjects) {
				var tz = Mathf.RoundToInt(slot.transform.position.z);
				if(z >= tz && z <= tz + 5) {
					var newNumber = (int)_eachSlotAndNumberOfTurrets[slot][1];
					newNumber += i;

					_eachSlotAndNumberOfTurrets[slot][1] = newNumber;

					(_eachSlotAndNumberOfTurrets[slot][0] as UISlotTurretsControl).currentTurrets = newNumber;
					break;
				}
			}
		}

		/// <summary>
		/// slotIndex counts the slots visited, starting at 1. On false it is the position of the
		/// first slot with a negative count; on true it equals the number of slots.
		/// </summary>
		public bool CheckAllSlotsAreFine(out int slotIndex) {
			slotIndex = 0;

			foreach(var slot in ObjectCreationManager.instance.slotsObjects) {
				slotIndex++;

				var tz = Mathf.RoundToInt(slot.transform.position.z);

				if((int)_eachSlotAndNumberOfTurrets[slot][1] < 0) {
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Same slot lookup as CheckIfCanPlaceDefenseOnThisSlotAndManage, but it only reports
		/// whether a covering slot has room and changes nothing.
		/// </summary>
		public bool CheckIfCanPlaceDefenseOnThisSlot(int z) {
			foreach(var slot in ObjectCreationManager.instance.slotsObjects) {
				var tz = Mathf.RoundToInt(slot.transform.position.z);
				if(z >= tz && z <= tz + 5) {
					if((int)_eachSlotAndNumberOfTurrets[slot][1] > 0) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Puts Update into turret-placement mode for the named defense.
		/// </summary>
		public void initDeployOfThisDefense(string name) {
			_currentDeployingName = name;
			deployingDefense = true;
		}

		public void setCameraToRightSlot() {
			CameraControl.instance.target = Tools.GetLastRightSlot().Find("mesh");
		}

		/// <summary>
		/// Runs each frame. Multi-touch is ignored. A door is created if none exists, with armor
		/// taken from the defense building level in the editor, from the PvP level, or from PvE
		/// level data. A single tap that ends with little drag is then raycast up to 100 units. The
		/// first hit on layer 9 places either the pending titan or the chosen defense.
		/// </summary>
		private void Update() {
			if(Input.touchCount > 1) {
				return;
			}

			// Index 7 is used both as the prefab slot and as the object ID for the door.
			if(GridControl.instance.doorObject == null) {
				var life = 0;

				if(GridControl.instance.isDefenseEditor) {
					life = GameDataManager.Instance.defenseBuildingData[PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.DEFENSE).currentLevel].doorArmor;
				} else if(MegaManagerBattle.instance.isPvP) {
					life = GameDataManager.Instance.defenseBuildingData[GlobalVariables.PvP.LEVEL].doorArmor;
				} else {
					life = (int)GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][MegaManagerBattle.LEVEL_TYPE].doorArmor;
				}

				GridControl.instance.doorObject = ObjectCreationManager.instance.createObject(ObjectCreationManager.instance.objects[7], 7,
					GridControl.DOORS_POSITION[0], GridControl.DOORS_POSITION[1], true, true, "-1", life);
			}

			if(ChatManager.Instance.chatController.opened) {
				return;
			}

			// Set by the placement code below when a tap is consumed, so other grid tap handlers
			// skip it.
			if(GlobalVariables.IGNORE_NEXT_TAP_ON_GRID) {
				return;
			}

			if(!deplyingTitan.Equals(default(KeyValuePair<string, Titan>))) {
				if(Input.touchCount == 1) { //if it's a tap
					if(Input.GetTouch(0).phase == TouchPhase.Ended && Mathf.Abs(CameraControl.DELTA_MOVE) <= 22) { //don't let keep clicking and dragging (that's for MOBILE)
						var ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
						var hits = Physics.RaycastAll(ray, 100f);

						foreach(var hit in hits) {
							if(hit.collider.gameObject.layer == 9) { //deploy limited area

								GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;

								var finalX = Mathf.RoundToInt(hit.point.x);
								var finalZ = Mathf.RoundToInt(hit.point.z);

								// The titan is placed only on an empty cell of grid layer 0.
								if(GridControl.instance.gridIDs[0, finalX, finalZ] == 0) {
									var obj = GridControl.instance.CreateTitian(deplyingTitan, finalX, finalZ, false);
									var objID = obj.GetComponent<ObjectID>();

									// The bottom panel has the last word: if it cannot take the
									// titan, the new object is unregistered, removed from both
									// lists and destroyed, and a maximum-titans message is shown.
									if(DefensesBottomPanel.instance.RemoveTitan(deplyingTitan.Value)) {
										deplyingTitan = default(KeyValuePair<string, Titan>);

										if(DefenseIconControl.CURRENT_DEFENSE_ICON != null) {
											DefenseIconControl.CURRENT_DEFENSE_ICON.CancelAction();

											DefenseIconControl.CURRENT_DEFENSE_ICON = null;
										}
									} else {
										deplyingTitan = default(KeyValuePair<string, Titan>);

										GridControl.instance.unregisterMeFromGrid(objID.myID, finalX, finalZ, obj.GetComponent<StatsControl>());
										ObjectCreationManager.ALL_OBJECTS_ON_GRID.Remove(obj);
										ObjectCreationManager.ALL_TITANS_ON_GRID.Remove(objID.myBattleObject);
										Destroy(obj);
										UIManager.instance.CreateFloatingUIElementInMousePosition(UIManager.instance.invalidDestinationPrefab, "tid_maximum_titans");

										if(DefenseIconControl.CURRENT_DEFENSE_ICON != null) {
											DefenseIconControl.CURRENT_DEFENSE_ICON.CancelAction();

											DefenseIconControl.CURRENT_DEFENSE_ICON = null;
										}
										break;
									}
									break;
								} else {
									UIManager.instance.CreateFloatingUIElementInMousePosition(UIManager.instance.invalidDestinationPrefab, "tid_invalid_destination");
									deplyingTitan = default(KeyValuePair<string, Titan>);
								}
							}
						}
					}
				}

				// While a titan is pending, turret placement is never reached in the same frame.
				return;
			}

			if(!deployingDefense) {
				return;
			}

			if(_currentDeployingName == "door") {
				return;
			}

			if(Input.touchCount == 1) { //if it's a tap
				if(Input.GetTouch(0).phase == TouchPhase.Ended && Mathf.Abs(CameraControl.DELTA_MOVE) <= 22) { //don't let keep clicking and dragging (that's for MOBILE)
					var ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
					var hits = Physics.RaycastAll(ray, 100f);

					foreach(var hit in hits) {
						if(hit.collider.gameObject.layer == 9) { //deploy limited area

							GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;

							var finalX = Mathf.RoundToInt(hit.point.x);
							var finalZ = Mathf.RoundToInt(hit.point.z);

							// registerMeOnGrid is called twice. The call with true decides whether
							// the cell accepts the object; only after the slot quota is charged
							// are stats applied and the call repeated with false.
							var obj = ObjectCreationManager.instance.createObject(GridControl.instance.GetDefensePrefab(getDefenseIDBasedOnName(_currentDeployingName)), getDefenseIDBasedOnName(_currentDeployingName), finalX, finalZ, true, false);
							var objID = obj.GetComponent<ObjectID>();

							if(GridControl.instance.registerMeOnGrid(objID.myID, obj, finalX, finalZ, true, obj.GetComponent<StatsControl>())) {
								if(CheckIfCanPlaceDefenseOnThisSlotAndManage(finalZ, _currentDeployingName)) {

									SetStatsManager.instance.SetStatstoThisDefense(objID.myID, obj, false);
									GridControl.instance.registerMeOnGrid(objID.myID, obj, finalX, finalZ, false, obj.GetComponent<StatsControl>());

									if(TutorialManager.instance.activeContextTutorial == ContextTutorials.DEFENSE) {
										obj.name = "tut_defense";
									}

									firstTurretDeployed = true;
								} else {
									// Slot is full or the bottom panel has no such defense left,
									// so the object is removed again and a maximum-turrets message
									// is shown.
									ObjectCreationManager.ALL_OBJECTS_ON_GRID.Remove(obj);
									ObjectCreationManager.RemoveDefense(objID.myBattleObject);
									Destroy(obj);
									UIManager.instance.CreateFloatingUIElementInMousePosition(UIManager.instance.invalidDestinationPrefab, "tid_maximum_turrets");
								}
							} else {
								ObjectCreationManager.ALL_OBJECTS_ON_GRID.Remove(obj);
								ObjectCreationManager.RemoveDefense(objID.myBattleObject);
								Destroy(obj);
								UIManager.instance.CreateFloatingUIElementInMousePosition(UIManager.instance.invalidDestinationPrefab, "tid_invalid_destination");
							}
							// Only the first layer-9 hit is used, whatever the outcome.
							break;
						}
					}
				}
			}
		}

	#endregion

	#region Singleton

		/// <summary>
		/// Set in Awake and cleared in OnDestroy only while it still refers to the destroyed
		/// component.
		/// </summary>
		public static DefenseEditorManager instance;

	#endregion

	#region Nested

		/// <summary>
		/// Carries the caller's callback through HTTPWrapper to OnHTTPGetDefenseScenarioP01Result.
		/// </summary>
		private struct DefenseEditorScenarioHTTPDataGet {
			public Action<bool, string> callback;
		}

		/// <summary>
		/// Carries the callback given to OnHTTPPostDefenseScenarioResult.
		/// </summary>
		private struct DefenseEditorScenarioHTTPDataPut {
			public Action callback;
		}


	#endregion
	/// <summary>
	/// Number of slots created by the last BuildScenario or CreateScenarioAfterUpgrdae; a positive
	/// value alone is enough for InitNewOptionsDefensesPopup to open the popup, and it is passed on
	/// to it.
	/// </summary>
	public int addSlots;
}
