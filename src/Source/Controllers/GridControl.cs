/*
 * Keeps the battle board as parallel arrays indexed [layer, x, z]: tile ids, unique ids and the
 * GameObject that owns each tile, plus a per-tile slot size table. Awake sets the board height and
 * door position, and InitObjects must run next to size the arrays and pathfinding. InitScenario
 * then fills the normal layer with 777, loads a layout into it and builds the camera, slots and
 * titans. recreateScenario rebuilds the scene objects from the id grid, and clearLevel and
 * clearLevelDefenseEditor tear it down and place a new door. Other objects claim and release tiles
 * through registerMeOnGrid and unregisterMeFromGrid, which hold the occupancy rules.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class GridControl : MonoBehaviour {
	private GameObject _doorObject;
//grid ids - id 0 -> empty space, id 777 -> controlls, id 778-> unwalkables, id 7 -> doors
	public int[,,] gridIDs;
	/// <summary>
	/// Has the same [layer, x, z] shape as gridIDs; this class only allocates it and releases it in
	/// OnDestroy.
	/// </summary>
	public int[,,] gridUniqueIDs;
//grid gameobjects - gameobjects where the id goes
	public GameObject[,,] gridGameObjects;
	
	/// <summary>
	/// Indexed [x, z, k], with two values per tile that recreateScenario passes to CreateSlot as
	/// the slot's size. A non-zero k = 0 entry marks the tile where a slot starts.
	/// </summary>
	public int[,,] slotWidthAndHeightIDs;
	
	/// <summary>
	/// Marker objects spawned on 778 tiles. cleanSceanrio uses their rounded positions to decide
	/// which 778 tiles survive.
	/// </summary>
	public List<GameObject> customUnwalkablesObjects;
	/// <summary>
	/// This class only allocates this list in InitObjects and releases it in OnDestroy.
	/// </summary>
	public List<GameObject> customTowersAreaObjects;
	
	/// <summary>
	/// These three meshes are cycled 1, 2, 3 across the slots by updateSlotsTextures, and
	/// createAdditionalSlotsOnBorders picks the next one in that cycle for the back slot.
	/// </summary>
	public Mesh slot01Mesh;
	public Mesh slot02Mesh;
	public Mesh slot03Mesh;
	public GameObject backSlotPrefab;
	
	/// <summary>
	/// Only the width is constant. WORLD_HEIGHT and DOORS_POSITION are static and are reassigned in
	/// every Awake, so they hold whatever the most recent Awake chose.
	/// </summary>
	public const int WORLD_WIDTH = 30;
	public static int WORLD_HEIGHT = 120;
	/// <summary>
	/// Stored as {x, z}, with the door on the last row (WORLD_HEIGHT - 1).
	/// </summary>
	public static int[] DOORS_POSITION = new int[2] { 16, 119 };
	
	/// <summary>
	/// Instantiated by InitScenario above the last left slot and destroyed by
	/// clearLevelDefenseEditor.
	/// </summary>
	public GameObject slotFlash;
	
	/// <summary>
	/// Set by Awake and cleared by OnDestroy only while it still points at this component.
	/// </summary>
	public static GridControl instance;
	
	/// <summary>
	/// Filled from the keys of GameDataManager turretModels. GetDefensePrefab uses membership here
	/// to choose between a stored prefab and a model loaded by path.
	/// </summary>
	public List<string> defensesModelsIds;
	
	public bool isDefenseEditor = false;
	public bool isAllianceEditor = false;
	
	/// <summary>
	/// Each entry holds {x, z, refId}, which recreateScenario casts to int to build alliance
	/// titans.
	/// </summary>
	public List<object[]> titansToCreate;
	
	/// <summary>
	/// Holds the ids that GetFirstUniqueId has handed out; it is reset to empty by InitObjects.
	/// </summary>
	public List<int> uniqueIdsList;

	/// <summary>
	/// Holds the uids of defending titans added by CreateTitian in PvP or self-test.
	/// CheckLastPVPTitan counts this list down to end the door's boss immunity.
	/// </summary>
	public List<string> defendingTitans;
	
	/// <summary>
	/// Caches the result of IsTitanAIControlled per titan GameObject. Awake creates it or clears
	/// it.
	/// </summary>
	private Dictionary<GameObject, bool> _isAIMapper;

	/// <summary>
	/// Created by createAdditionalSlotsOnBorders and destroyed by clearLevel and
	/// clearLevelDefenseEditor.
	/// </summary>
	private GameObject _backSlot;

	/// <summary>
	/// Built by createAdditionalSlotsOnBorders only when withDeploySlot is true, and destroyed with
	/// the back slot.
	/// </summary>
	private GameObject _deploySlot;
	
	public bool showTileID = true;
	
	public GameObject doorObject
	{
		get { return _doorObject; }
		set { _doorObject = value; }
	}
	
	// Make sure everything is null when goind back to lobby
	// This was a problem with log occupied by old camera holder
	private void OnDestroy ()
	{
		_doorObject           = null;
		slot01Mesh            = null;
		slot02Mesh            = null;
		slot03Mesh            = null;
		backSlotPrefab        = null;
		slotFlash             = null;
		gridIDs               = null;
		gridUniqueIDs         = null;
		gridGameObjects       = null;
		slotWidthAndHeightIDs = null;
		CleanUpUtils.CleanUp(ref defensesModelsIds);
		CleanUpUtils.CleanUp(ref titansToCreate);
		CleanUpUtils.CleanUpSimple(ref uniqueIdsList);
		CleanUpUtils.CleanUp(ref customUnwalkablesObjects);
		CleanUpUtils.CleanUp(ref customTowersAreaObjects);
		CleanUpUtils.CleanUp(ref defendingTitans);

		// Only this component's own registration is cleared, so a newer GridControl that has
		// already run Awake stays as instance.
		if (instance == this)
		{
			instance = null;
		}
	}
	
	private void Awake()
	{
		// The last GridControl to wake becomes the shared instance.
		instance = this;
		
		// Alliance defense and alliance war use a 400-row board with the door on row 399; every
		// other mode uses 120 rows with the door on row 119. The door x stays 16. This has to
		// happen before InitObjects, which sizes the arrays and AStar from these statics.
		if (GlobalVariables.Defense.GO_TO_ALLIANCES || GlobalVariables.PvP.ALLIANCE_WAR_BATTLE)
		{
			DOORS_POSITION = new int[]{16, 399};
			WORLD_HEIGHT = 400;
		}
		else
		{
			DOORS_POSITION = new int[]{16, 119};
			WORLD_HEIGHT = 120;
		}
		
		// An existing cache is emptied instead of replaced, so no AI results from an earlier scene
		// carry over.
		if (_isAIMapper != null)
		{
			_isAIMapper.Clear();
		}
		else
		{
			_isAIMapper = new Dictionary<GameObject, bool>();
		}
	}
	
	//In case 30 seconds have passed and the player didn't kill all the defenses .When the Scan Event is over, the gameoover screen should show up
	public bool AllTurretsAreGone()
	{
		// Starts true and turns false at the first ALL_DEFENSES entry that still has a live obj
		// whose id Tools counts as a defense. An empty list, or one with only null or destroyed
		// entries, returns true.
		bool areAllTurretsGone = true;
		foreach (BattleObject battleObj in ObjectCreationManager.ALL_DEFENSES)
		{
			if (battleObj != null && battleObj.obj != null && Tools.IsTheIdDefense(battleObj.objectId.myID))
			{
				areAllTurretsGone = false;
				break;
			}
		}
		return areAllTurretsGone;
	}
	
	public bool IsTitanAIControlled(GameObject go)
	{
		// Only the first lookup for a GameObject asks BattleComponent.IsAI; later calls return the
		// cached value even if the component's state changes. A missing BattleComponent logs an
		// error and returns false without caching, so the next call checks again.
		bool isAI;
		if (!_isAIMapper.TryGetValue(go, out isAI))
		{
			BattleComponent bc = go.GetComponent<BattleComponent>();

			if (bc == null)
			{
				Debug.LogError("IsTitanAIControlled BattleComponent is null " + gameObject.name);
				return false;
			}
				
			bool isAIControlled = bc.IsAI();
					
			_isAIMapper[go] = isAIControlled;
			
			isAI = isAIControlled;
		}
		
		return isAI;
	}
	
	//Step01 instatiating the gridIDs and gridGameObjects matrices.
	public void InitObjects()
	{
		//init AStar paths
		AStar.Init(WORLD_WIDTH, WORLD_HEIGHT);
		
		// AStar was initialised just above with the same width and height as these arrays, so
		// paths and tiles share coordinates.
		uniqueIdsList = new List<int>();
		
		// Sized from the current statics. In the normal mode that is 6 × 30 × 120 = 21600 cells
		// per array, and in alliance modes 6 × 30 × 400 = 72000.
		gridIDs = new int[GridLayers.NUMBER_OF_LAYERS, WORLD_WIDTH, WORLD_HEIGHT];
		gridUniqueIDs = new int[GridLayers.NUMBER_OF_LAYERS, WORLD_WIDTH, WORLD_HEIGHT];
		
		gridGameObjects = new GameObject[GridLayers.NUMBER_OF_LAYERS, WORLD_WIDTH, WORLD_HEIGHT]; 
		
		
		// The last dimension holds the two size values per tile that recreateScenario hands to
		// CreateSlot.
		slotWidthAndHeightIDs = new int[WORLD_WIDTH, WORLD_HEIGHT, 2]; 
		
		defendingTitans = new List<string>();
		
		customUnwalkablesObjects = new List<GameObject>();
		customTowersAreaObjects = new List<GameObject>();
		
		titansToCreate = new List<object[]>();
		
		SetDefensesModelsIds();

		// Barriers are on for alliance defense, an alliance exit target or an alliance war.
		// Checking defenses outside the editor then forces them off again.
		GlobalVariables.BARRIERS_ON = GlobalVariables.Defense.GO_TO_ALLIANCES || GlobalVariables.PvP.EXIT_TARGET == PvPExitTarget.ALLIANCE || GlobalVariables.PvP.ALLIANCE_WAR_BATTLE;
		
		if (!isDefenseEditor && (GlobalVariables.PvP.PVP_MODE == PvPMode.CHECK_DEFENSES || GlobalVariables.PvP.PVP_MODE == PvPMode.CHECK_DEFENSES_ALLIANCE))
		{
			GlobalVariables.BARRIERS_ON = false;
		}
	}

	public int GetFirstUniqueId()
	{
		// Sorts the list in place, then returns the first value that fills a gap and appends it.
		// The list must hold at least one id, because the fallback reads its last element.
		uniqueIdsList.Sort();
		
		for (int i = 0; i < uniqueIdsList.Count; i++)
		{
			// Skips the last index, which has no following element to compare with. For example,
			// {1, 2, 5} has a gap between 2 and 5, so 3 is appended and returned.
			if (uniqueIdsList.Count > i + 1)
				if (uniqueIdsList[i + 1] - uniqueIdsList[i] > 1)
				{
					uniqueIdsList.Add(uniqueIdsList[i] + 1);
					return uniqueIdsList[i] + 1;
				}
		}

		// With no gap, such as {1, 2, 3}, the result is one past the largest value (4). Appending
		// leaves the list unsorted until the next call sorts it again.
		int nextId = uniqueIdsList[uniqueIdsList.Count - 1] + 1;
		uniqueIdsList.Add(nextId);
		return nextId;
	}

	private void SetDefensesModelsIds()
	{
		// The list is rebuilt on each InitObjects so it follows the current turret model data.
		defensesModelsIds = new List<string>();
		
		foreach (string id in GameDataManager.Instance.turretModels.Keys)
		{
			defensesModelsIds.Add(id);
		}
	}
	
	//Step02 - Creating the rest of the scenario + Initial CameraPosition + Ugrading Objects if necessary
	public void InitScenario(string xmlValue = null)
	{
		// Fill the board (except for the towers area 2 last slots) with black
		// The real layers will overwrite those values
		for (int i = 0; i < WORLD_WIDTH; i++)
		{
			for (int j = 0; j < WORLD_HEIGHT; j++)
			{
				// Every tile of the normal layer starts as 777 owned by this GridControl, and the
				// loaders below overwrite the tiles they use. While a tile is in this state,
				// registerMeOnGrid turns other objects away until something resets it to 0.
				gridIDs[GridLayers.LAYER_NORMAL, i, j] = 777;
				gridGameObjects[GridLayers.LAYER_NORMAL, i, j] = gameObject;
			}
		}
		
		//load the regular scenario stuff + for the defense editor
		if (isDefenseEditor)
		{

		}
		else if (MegaManagerBattle.instance.isPvP)
		{	
			// In PvP, an alliance war passes xmlValue as JSON text that is parsed to an object,
			// while other PvP battles pass a defense layout string. Outside PvP, a given xmlValue
			// loads that defense layout, and null loads the current level.
			if(GlobalVariables.PvP.ALLIANCE_WAR_BATTLE)
			{
				SaveLoadManager.loadAllianceScenarioXmlDefense(JSON.Parse(xmlValue as string).AsObject);
			}
			else
			{
				SaveLoadManager.loadScenarioXmlDefense(xmlValue as string);
			}
		}
		else
		{
			if (xmlValue != null)
			{
				SaveLoadManager.loadScenarioXmlDefense(xmlValue as string);
			}
			else
			{
				SaveLoadManager.loadScenarioXml(UIAndCreationControl.CURRENT_LOADED_LEVEL);
			}
		}

		if (!isDefenseEditor)
		{
			// The flash sits 0.01 above the last left slot so it draws over the slot surface, and
			// it stays hidden until EffectsManager turns it on.
			slotFlash = ObjectsInstantiator.LoadObject(EffectsManager.instance.slotFlash, Tools.GetLastLeftSlot().position + (Vector3.up * 0.01f), EffectsManager.instance.slotFlash.transform.rotation);
			slotFlash.SetActive(false);
		}
		
		if (!isDefenseEditor)
		{
			// Play mode is set as the opposite of the editor flag, and the camera branch below
			// depends on it.
			GlobalVariables.IN_PLAY_MODE = true;
		}
		else
		{
			GlobalVariables.IN_PLAY_MODE = false;
		}

		//building the environment
		if(GlobalVariables.IN_PLAY_MODE)
		{
			// The free camera is limited in z from 3.5 past the last left slot's mesh to 4 short
			// of the last right slot's mesh.
			CameraControl.instance.setLimitsToFreeCamera(Tools.GetLastLeftSlot().Find("mesh").position.z + 3.5f,  Tools.GetLastRightSlot().Find("mesh").position.z - 4);
			//setting the camera target to the middle
			CameraControl.instance.target = Tools.GetLastLeftSlot().Find("mesh");
			CameraControl.instance.setTheCamaeraPositionAndRotation();
			
			if(!isDefenseEditor)
			{
				TitanSelectButtonsManager.instance.prepareTitansToDeploy();
			}
			// Called with the editor parameter left false, so the unwalkable markers are destroyed
			// and the list is emptied in play mode.
			instance.turnOnOffUnwakables(false);
			
			if (!isDefenseEditor)
			{
				// The last left slot flashes unless the tutorial is active.
				EffectsManager.instance.turnOnOffFlashingLastLeftSlot(!TutorialManager.instance.active);
			}
			
			// updateSlotsTextures must run before createAdditionalSlotsOnBorders, because the back
			// slot picks its mesh from the mesh that has just been assigned to the last left slot.
			updateSlotsTextures();
			createAdditionalSlotsOnBorders();
		}
		else if (!isDefenseEditor)
		{
			//keepint the black screen, by deactivating the canvas
			UIManager.instance.canvas.SetActive(false);
			CameraControl.instance.target = Tools.GetLastRightSlot().Find("mesh");
			CameraControl.instance.setTheCamaeraPositionAndRotation();
			CameraControl.instance.manualCameraTarget.position = CameraControl.instance.target.position;
		}
		
		//changing the stats if the architecture is not the default one
		if (!isDefenseEditor)
		{
			// Stats are applied last, after every scenario object exists.
			SetStatsManager.instance.initSetStatsToAllObjects();
		}
		
	}
	
	public void createAdditionalSlotsOnBorders(bool withDeploySlot = false)
	{
		Transform lastLeftSlot = Tools.GetLastLeftSlot();
		// The back slot goes 6 units behind the last left slot, or 12 when a deploy slot is
		// wanted, which leaves the 6-unit gap where the deploy slot is placed.
		GameObject backSlot = ObjectsInstantiator.LoadObject(backSlotPrefab, lastLeftSlot.position + (Vector3.back * (withDeploySlot ? 12 : 6)), backSlotPrefab.transform.rotation);
		
		// Reading MeshFilter.mesh gives an instanced copy named with an " Instance" suffix, which
		// is why the names are compared this way. The back slot continues the 1 → 2 → 3 → 1 cycle,
		// and with no match it keeps the prefab's mesh.
		if (lastLeftSlot.Find("mesh02").GetComponent<MeshFilter>().mesh.name == "Slot_1 Instance")
		{
			((backSlot.transform.Find("mesh02")).GetComponent<MeshFilter>() as MeshFilter).mesh = slot02Mesh;
		}
		else if (lastLeftSlot.Find("mesh02").GetComponent<MeshFilter>().mesh.name == "Slot_2 Instance")
		{
			((backSlot.transform.Find("mesh02")).GetComponent<MeshFilter>() as MeshFilter).mesh = slot03Mesh;
		}
		else if (lastLeftSlot.Find("mesh02").GetComponent<MeshFilter>().mesh.name == "Slot_3 Instance")
		{
			((backSlot.transform.Find("mesh02")).GetComponent<MeshFilter>() as MeshFilter).mesh = slot01Mesh;
		}
		
		_backSlot = backSlot;

		// Outside the normal environment, the back slot and its obstacles are converted to match
		// the level's environment.
		EnviroTypes enviroType = ObjectCreationManager.instance.GetEnviroType();

		if (enviroType != EnviroTypes.NORMAL)
		{
			ObjectCreationManager.instance.ConvertThisSlot(_backSlot, enviroType);
			ObjectCreationManager.instance.ConvertThisSlotsObstacles(_backSlot);
		}

		if (withDeploySlot)
		{
			// The deploy slot is placed at x 8 and six rows behind the last left slot, and it is
			// kept out of the slot array. For example, a last left slot at z 20 puts the back slot
			// at 8 and the deploy slot at 14.
			_deploySlot = createEmptySlot(8, Mathf.RoundToInt(Tools.GetLastLeftSlot().transform.position.z) - 6, true);
		}
	}
	
	//updates the textures of the slots - if by chance the architecture changed
	public void updateSlotsTextures()
	{
		// The loop below removes entries as it goes, so it works on a copy that leaves out null
		// slots and keeps the manager's list untouched.
		List<GameObject> slotsObjectsCopy = new List<GameObject>();
		
		foreach (GameObject slotObject in ObjectCreationManager.instance.slotsObjects)
		{
			if (slotObject != null)
			{
				slotsObjectsCopy.Add(slotObject);
			}
		}
		
		//create each slot
		int slotVariation = 0;
		
		// Each pass takes the slot that Tools.GetLastSlotFromList picks from those remaining, so
		// five slots get meshes 1, 2, 3, 1, 2 in that order.
		while (slotsObjectsCopy.Count > 0)
		{
			//create the slots in order lastLeft, middleLeft, firstLeft, firstRight, middleRight, lastRight
			GameObject slotOject = Tools.GetLastSlotFromList (slotsObjectsCopy);
			
			switch (slotVariation)
			{
				case 0:
				
					((slotOject.transform.Find("mesh02")).GetComponent<MeshFilter>() as MeshFilter).mesh = slot01Mesh;
					
				break;
			
				case 1:
				
					((slotOject.transform.Find("mesh02")).GetComponent<MeshFilter>() as MeshFilter).mesh = slot02Mesh;
				
				break;

				case 2:
				
					((slotOject.transform.Find("mesh02")).GetComponent<MeshFilter>() as MeshFilter).mesh = slot03Mesh;
				
				break;
			}
			
			slotVariation++;
			if(slotVariation >= 3)
			{
				slotVariation = 0;
			}
			
			slotsObjectsCopy.Remove(slotOject);
		}
		
	}
	/// <summary>
	/// Each tile goes through several passes in turn: stale ids are reset, 778 tiles without a
	/// marker are dropped, every marker is stamped again as 778, slot size entries without a slot
	/// are cleared, and tiles outside all slots are claimed as 777. Each pass scans whole object
	/// lists, so the cost grows with tiles times objects.
	/// </summary>
	public void cleanSceanrio()
	{
		//CLEANING REMOVED OBJECTS
		for (int i = 0; i <WORLD_WIDTH; i++)
		{
			for (int j = 0; j < WORLD_HEIGHT; j++)
			{
				//if the slot is not empty
				if (gridIDs[GridLayers.LAYER_NORMAL, i, j] != 0 && gridIDs[GridLayers.LAYER_NORMAL, i, j] != 777 && gridIDs[GridLayers.LAYER_NORMAL, i, j] != 778 )
				{
					//check if the object still exists
					bool shoulDeleteBlock = false;
					// A tile counts as stale only when its owner is null or named with "Grid". It
					// is then kept if any ALL_OBJECTS_ON_GRID object rounds to (i, j); otherwise
					// only its id is reset to 0 and the owner reference is left as it is.
					if (gridGameObjects[GridLayers.LAYER_NORMAL, i, j] == null || gridGameObjects[GridLayers.LAYER_NORMAL, i, j].name.Contains("Grid"))
					{
						bool goAhead = false;
						
						foreach (GameObject obj in ObjectCreationManager.ALL_OBJECTS_ON_GRID)
						{
							if (obj != null)
							{
								int xPos = Mathf.RoundToInt(obj.transform.position.x);
								int zPos = Mathf.RoundToInt(obj.transform.position.z);
								
								if (i == xPos && j == zPos)
								{
									goAhead = true;
									break;
								}
							}
						}
						
						shoulDeleteBlock = (goAhead == false) ? true : false;
						
					}
					
					//if no object was found - delete the block
					if(shoulDeleteBlock)
					{
						gridIDs[GridLayers.LAYER_NORMAL, i, j] = 0;
					}
				}
				//if the slot is used to be an custom unwalkable
				if (gridIDs[GridLayers.LAYER_NORMAL, i, j] == 778)
				{
					// A 778 tile survives only if a marker rounds to this exact tile; if none
					// does, both the id and the owner are cleared.
					bool shoulDeleteBlock = true;
					
					//search for the nerby slots
					foreach (GameObject obj in customUnwalkablesObjects)
					{
						if (obj != null)
						{
							int xPos = Mathf.RoundToInt(obj.transform.position.x);
							int zPos = Mathf.RoundToInt(obj.transform.position.z);
							
							if (xPos == i && zPos == j)
							{
								shoulDeleteBlock = false;
								break;
							}
						}
					}
					if(shoulDeleteBlock)
					{
						gridIDs[GridLayers.LAYER_NORMAL, i, j] = 0;
						gridGameObjects[GridLayers.LAYER_NORMAL, i, j] = null;
					}
				}
				
				//update unwalkables
				
				foreach (GameObject obj in customUnwalkablesObjects)
				{
					if (obj != null)
					{
						// Each marker's rounded tile is forced back to 778 owned by this object,
						// so a marker always wins over whatever id the tile held.
						int xPos = Mathf.RoundToInt((obj.transform.position.x));
						int zPos = Mathf.RoundToInt((obj.transform.position.z));
						
						if (gridIDs[GridLayers.LAYER_NORMAL, xPos, zPos] != 778)
						{
							gridIDs[GridLayers.LAYER_NORMAL, xPos, zPos] = 778;
							gridGameObjects[GridLayers.LAYER_NORMAL, xPos, zPos] = gameObject;
						}
					}
				}
				
				/*ALSO CLEANING REMOVED SLOTS*/
				//checking if it must be deleted
				bool shoulDeleteSlot = true;
				
				//the other check was necessary because on the check the slotwidthandheight is already turned to 0 and maybe this slot does exists
				if (slotWidthAndHeightIDs[i,j,0] != 0)
				{
					//search for the nerby slots
					foreach (GameObject slotObject in ObjectCreationManager.instance.slotsObjects)
					{
						if (slotObject != null)
						{
							int xPos = Mathf.RoundToInt((slotObject.transform.position.x));
							int zPos = Mathf.RoundToInt((slotObject.transform.position.z));
							
							if (xPos == i && zPos == j)
							{
								shoulDeleteSlot = false;
								break;
							}
						}
					}
					if(shoulDeleteSlot)
					{
						slotWidthAndHeightIDs[i,j,0] = 0;
						slotWidthAndHeightIDs[i,j,1] = 0;
					}
				}
				//finding again those slots off towers area
				bool shoulDeleteLoadedSlot = true;
				
				// A tile counts as covered when it lies in [x, x + width) × [z, z + height) of
				// some slot. For example, a slot at (8, 20) with width 15 and height 6 covers x
				// 8–22 and z 20–25.
				foreach (GameObject slotObject in ObjectCreationManager.instance.slotsObjects)
				{
					if (slotObject != null)
					{
						int xPos = Mathf.RoundToInt(slotObject.transform.position.x);
						int zPos = Mathf.RoundToInt(slotObject.transform.position.z);
						
						for (int ii = 0; ii < slotObject.GetComponent<SlotControl>().width; ii++)
						{
							for (int jj = 0; jj < slotObject.GetComponent<SlotControl>().height; jj++)
							{
								if (i == xPos + ii && j == zPos + jj)
								{
									shoulDeleteLoadedSlot = false;
									break;
								}
							}
							
							if (shoulDeleteLoadedSlot == false)
							{
								break;
							}
						}			
					}
				}
				
				if (shoulDeleteLoadedSlot)
				{
					// This claim succeeds only on tiles that are 0 or already owned by this
					// object, and it leaves door tiles (7) unchanged.
					instance.registerMeOnGrid(777, instance.gameObject, i, j);
				}
			}
		}
	}
	
	public GameObject createEmptySlot(int x, int z, bool doNotPutIntoArray = false)
	{
		// Loads a slot from a fixed slot description at (x, z); doNotPutIntoArray is passed
		// straight to the loader.
		GameObject slotObject = SaveLoadManager.loadSlotXml("0 1", x, z, doNotPutIntoArray);
			
		List<GameObject> towerAreasToDestroy = new List<GameObject>();
		
		foreach (Transform child in slotObject.transform)
		{
			// Only children still named exactly with the towersArea clone name are removed, which
			// strips the tower areas from the new slot.
			if (child.name == "towersArea(Clone)")
			{
				towerAreasToDestroy.Add(child.gameObject);
			}
		}
		
		foreach (GameObject towerObject in towerAreasToDestroy)
		{
			Destroy(towerObject);
		}
		
		//fixing the camera - setting the camera target to this slot
		//this is just for the defense editor - should not have effect on the battles
		CameraControl.instance.target = slotObject.transform.Find("mesh");
		CameraControl.instance.setNewTarget(slotObject.transform.Find("mesh"));
		
		// The slot registers itself before it clears the unwalkables beneath it and rebuilds them
		// on its border, so the border pass sees the slot's own tiles.
		slotObject.GetComponent<SlotControl>().registerSlot();
		slotObject.GetComponent<SlotControl>().unregisterAllUnwakalblesBeneathAndRegisterOnBordersNewUnwakabless();
		
		return slotObject;
	}
	
	public void clearLevelDefenseEditor()
	{
		// Removes the border slots and the flash, then only recreates the door; slots and defenses
		// stay as they are.
		Destroy(_deploySlot);
		Destroy(_backSlot);
		
		Destroy(slotFlash);

		int maxDoorArmor = 0;
		
		if (GlobalVariables.Defense.GO_TO_ALLIANCES || GlobalVariables.PvP.EXIT_TARGET == PvPExitTarget.ALLIANCE)
		{
			// For alliances, the level is read from allianceInfo["level"], and a value of 0 falls
			// back to the nested alliance level. For example, {"level":0,"alliance":{"level":3}}
			// gives 3. With allianceInfo null the default of 1 is kept.
			int defenseLevel = 1;
			if (MegaManagerAllianceDefense.allianceInfo != null)
			{
				defenseLevel = MegaManagerAllianceDefense.allianceInfo["level"].AsInt;
			}
			if (defenseLevel == 0)
			{
				defenseLevel = MegaManagerAllianceDefense.allianceInfo["alliance"].AsObject["level"].AsInt;
			}
			maxDoorArmor = GameDataManager.Instance.allianceData.defenseBuildingData[defenseLevel].doorArmor;
		}
		else
		{
			// Outside alliances, the editor uses the player's defense building level, PvP uses the
			// PvP level, and other battles use the PvE level generator's door armor.
			if (instance.isDefenseEditor)
			{
				maxDoorArmor = GameDataManager.Instance.defenseBuildingData[PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.DEFENSE).currentLevel].doorArmor;
			}
			else if (MegaManagerBattle.instance.isPvP)
			{
				maxDoorArmor = GameDataManager.Instance.defenseBuildingData[GlobalVariables.PvP.LEVEL].doorArmor;
			}
			else
			{
				maxDoorArmor = (int) GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][MegaManagerBattle.LEVEL_TYPE].doorArmor;
			}
		}

		// Prefab slot 7 is created as id 7 at DOORS_POSITION with the computed armor, and the
		// result is kept as doorObject.
		doorObject = ObjectCreationManager.instance.createObject(ObjectCreationManager.instance.objects[7], 7, DOORS_POSITION[0], DOORS_POSITION[1], true, true, "-1", maxDoorArmor);
	}
	
	public GameObject clearLevel()
	{
		Destroy(_deploySlot);
		Destroy(_backSlot);
		//Destroy the right side stuff
		ObjectCreationManager.ALL_TITANS_ON_GRID = new List<BattleObject>();
		
		foreach (GameObject cObject in ObjectCreationManager.instance.customObstaclesObjects)
		{
			Destroy(cObject);
		}
		
		ObjectCreationManager.instance.customObstaclesObjects = new List<GameObject>();
		
		foreach (GameObject cUObject in customUnwalkablesObjects)
		{
			Destroy(cUObject);
		}
		
		customUnwalkablesObjects = new List<GameObject>();
		
		//Destroy(all objects on grid)
		foreach (GameObject objectOnGrid in ObjectCreationManager.ALL_OBJECTS_ON_GRID)
		{
			//not the wall component
			if (objectOnGrid != null && !(objectOnGrid.name.Contains("Grid")))
			{
				Destroy(objectOnGrid);
			}
		}
		//Destroy(all minesObjects)
		foreach (GameObject objectOnGrid in ObjectCreationManager.ALL_MINES)
		{
			//not the wall component
			if (objectOnGrid != null && !(objectOnGrid.name.Contains("Grid")))
			{
				Destroy(objectOnGrid);
			}
		}
		//Destroying slots - and tower areas
		foreach (GameObject s in ObjectCreationManager.instance.slotsObjects)
		{
			Destroy(s);
		}
		// The slot registry is reset only after every slot GameObject has been destroyed.
		ObjectCreationManager.instance.ResetSlots();
		
		ObjectCreationManager.ALL_OBJECTS_ON_GRID = new List<GameObject>();
		ObjectCreationManager.ALL_MINES = new List<GameObject>();
		
		//clean the grid level
		for (int i = 0; i < WORLD_WIDTH; i++)
		{
			for (int j = 0; j < WORLD_HEIGHT; j++)
			{
				// Only tiles that are not 777 and whose owner exists without "Grid" in its name
				// are affected: the owner is destroyed and the tile goes back to 777 owned by this
				// object. Tiles holding 0 with no owner stay 0.
				if (gridIDs[GridLayers.LAYER_NORMAL, i, j] != 777 && gridGameObjects[GridLayers.LAYER_NORMAL, i, j] != null && !gridGameObjects[GridLayers.LAYER_NORMAL, i, j].name.Contains("Grid"))
				{
					Destroy(gridGameObjects[GridLayers.LAYER_NORMAL, i, j]);
					
					gridIDs[GridLayers.LAYER_NORMAL, i, j] = 777;
					gridGameObjects[GridLayers.LAYER_NORMAL, i, j] = gameObject;
				}
			}
		}
		
		// A fresh empty slot at (8, 114) is created and returned, and the door is then rebuilt
		// with armor chosen in the same order as clearLevelDefenseEditor.
		GameObject slotObject = createEmptySlot(8, 114);
		
		int maxDoorArmor = 0;
		
		if (GlobalVariables.Defense.GO_TO_ALLIANCES || GlobalVariables.PvP.EXIT_TARGET == PvPExitTarget.ALLIANCE)
		{
			int defenseLevel = 1;
			if (MegaManagerAllianceDefense.allianceInfo != null)
			{
				defenseLevel = MegaManagerAllianceDefense.allianceInfo["level"].AsInt;
			}
			if (defenseLevel == 0)
			{
				defenseLevel = MegaManagerAllianceDefense.allianceInfo["alliance"].AsObject["level"].AsInt;
			}
			maxDoorArmor = GameDataManager.Instance.allianceData.defenseBuildingData[defenseLevel].doorArmor;
		}
		else if (instance.isDefenseEditor)
		{
			maxDoorArmor = GameDataManager.Instance.defenseBuildingData[PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.DEFENSE).currentLevel].doorArmor;
		}
		else if (MegaManagerBattle.instance.isPvP)
		{
			maxDoorArmor = GameDataManager.Instance.defenseBuildingData[GlobalVariables.PvP.LEVEL].doorArmor;
		}
		else
		{
			maxDoorArmor = (int) GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][MegaManagerBattle.LEVEL_TYPE].doorArmor;
		}

		doorObject = ObjectCreationManager.instance.createObject(ObjectCreationManager.instance.objects[7], 7, DOORS_POSITION[0], DOORS_POSITION[1], true, true, "-1", maxDoorArmor);
		
		return slotObject;
	}
	
	public void turnOnOffUnwakables(bool isOn, bool isDefenseEditor = false)
	{
		// Turning on throws away the old markers and spawns one marker at (i, 0, j) for every 778
		// tile, so the markers match the grid exactly.
		if (isOn)
		{
			foreach (GameObject cUObject in customUnwalkablesObjects)
			{
				Destroy(cUObject);
			}
			
			customUnwalkablesObjects = new List<GameObject>();
			
			for (int i = 0; i < WORLD_WIDTH; i++)
			{
				for (int j = 0; j < WORLD_HEIGHT; j++)
				{
					int layerID = gridIDs[GridLayers.LAYER_NORMAL, i, j];
					
					if (layerID == 778)
					{
						GameObject newUnw = ObjectsInstantiator.LoadObject(UIAndCreationControl.instance.unwalkablePrefab, new Vector3(i, 0, j), UIAndCreationControl.instance.unwalkablePrefab.transform.rotation);
						
						customUnwalkablesObjects.Add(newUnw);
					}
				}
			}
		}
		else
		{
			// The editor parameter shadows the field of the same name. In the editor, turning off
			// only hides each marker's "tile" renderer, so the markers remain for cleanSceanrio to
			// match against.
			if (isDefenseEditor)
			{
				foreach (GameObject cUObject in customUnwalkablesObjects)
				{
					cUObject.transform.Find("tile").GetComponent<Renderer>().enabled = false;
				}
			}
			else
			{
				foreach (GameObject cUObject in customUnwalkablesObjects)
				{
					Destroy(cUObject);
				}
				
				customUnwalkablesObjects = new List<GameObject>();
			}
		}

	}

	public void recreateScenario()
	{
		// The camera looks at this object while every scene object is destroyed and rebuilt from
		// the grids.
		CameraControl.instance.target = transform;
		
		for (int i = 0, size = ObjectCreationManager.ALL_OBJECTS_ON_GRID.Count; i < size; i++)
		{
			GameObject objectOnGrid = ObjectCreationManager.ALL_OBJECTS_ON_GRID[i];

			if (objectOnGrid != null && !objectOnGrid.name.Contains("Grid"))
			{
				Destroy(objectOnGrid);
			}
		}
		for (int i = 0, size = ObjectCreationManager.instance.customObstaclesObjects.Count; i < size; i++)
		{
			GameObject objectOnGrid = ObjectCreationManager.instance.customObstaclesObjects[i];

			Destroy(objectOnGrid);
		}

		ObjectCreationManager.instance.customObstaclesObjects = new List<GameObject>();
		
		for (int i = 0, size = customUnwalkablesObjects.Count; i < size; i++)
		{
			GameObject go = customUnwalkablesObjects[i];

			Destroy(go);
		}
		for (int i = 0, size = ObjectCreationManager.instance.slotsObjects.Count; i < size; i++)
		{
			GameObject go = ObjectCreationManager.instance.slotsObjects[i];

			Destroy(go);
		}

		// Slot GameObjects are destroyed, but slotWidthAndHeightIDs is kept, because the rebuild
		// below recreates the slots from it.
		ObjectCreationManager.instance.ResetSlots();
		
		customUnwalkablesObjects = new List<GameObject>();
		ObjectCreationManager.ALL_OBJECTS_ON_GRID = new List<GameObject>();

		bool hasPlacedDoors = false;

		// In PvP, the first row in column 8 where a slot starts gets a new slot entry six rows
		// before it, with size values 15 and 6. For example, a first slot at z 20 adds an entry at
		// (8, 14).
		if (!isDefenseEditor && MegaManagerBattle.instance.isPvP)
		{
			//We try to find the slot 8, at many rows as possible to make it more centered
			for (int z = 0; z < WORLD_HEIGHT; z++)
				if (slotWidthAndHeightIDs[8, z, 0] != 0)
				{
					slotWidthAndHeightIDs[8, z - 6, 0] = 15;
					slotWidthAndHeightIDs[8, z - 6, 1] = 6;
					break;
				}
		}

		// Each refId is looked up as refId + "_data" for the titan JSON and refId + "_ref" for its
		// owner. The part of the ref before the first '_' is compared with the local user id to
		// set isMine.
		foreach (object[] data in titansToCreate)
		{
			int x = (int)data[0];
			int z = (int)data[1];
			int refId = (int)data[2];

			if (MegaManagerAllianceDefense.titansFromMap.ContainsKey(refId + "_data"))
			{
				//We search the serialized data for the der id

				string[] split = MegaManagerAllianceDefense.titansFromMap[refId + "_ref"].Value.Split('_');

				CreateTitianAlliance(MegaManagerAllianceDefense.titansFromMap[refId + "_data"].AsObject, x, z, split[0] == ConnectionManager.userID);
			}
		}

		//Next order layers and objects
		for (int i = 0; i < WORLD_WIDTH; i++)
		{
			for (int j = 0; j < WORLD_HEIGHT; j++)
			{
				// Slots are created only from tiles where a slot starts, and each one registers
				// itself and rebuilds its border unwalkables.
				if (slotWidthAndHeightIDs[i, j, 0] != 0)
				{
					//I only have to create a slot at the top left position of the slot!
					GameObject newSlot = ObjectCreationManager.instance.CreateSlot(slotWidthAndHeightIDs[i, j, 0], slotWidthAndHeightIDs[i, j, 1], i, j, false);
					
					newSlot.GetComponent<SlotControl>().registerSlot();
					newSlot.GetComponent<SlotControl>().unregisterAllUnwakalblesBeneathAndRegisterOnBordersNewUnwakabless();
				}

				int intForLayer = gridIDs[GridLayers.LAYER_NORMAL, i, j];

				switch (intForLayer)
				{
					//verify cases:
					//empty space
						case 0:
						// 0 and 779 need no object, and 777 only gets its owner reset to this
						// GridControl.
						case 779:
							break;
					//black background
						case 777:
							gridGameObjects[GridLayers.LAYER_NORMAL, i, j] = gameObject;
							break;
					//unwalkables
						case 778:

							GameObject newUnw = ObjectsInstantiator.LoadObject(UIAndCreationControl.instance.unwalkablePrefab, new Vector3(i, 0, j), UIAndCreationControl.instance.unwalkablePrefab.transform.rotation);
							customUnwalkablesObjects.Add(newUnw);
							break;
					//doors
						case 7:

							// Any number of 7 tiles produce at most one door, placed at
							// DOORS_POSITION rather than at (i, j), and only if no door already
							// exists.
							if(!hasPlacedDoors && doorObject == null)
							{
								int maxDoorArmor = 0;
								
								if (GlobalVariables.Defense.GO_TO_ALLIANCES || GlobalVariables.PvP.EXIT_TARGET == PvPExitTarget.ALLIANCE)
								{
									int defenseLevel = 1;
									if (MegaManagerAllianceDefense.allianceInfo != null)
									{
										defenseLevel = MegaManagerAllianceDefense.allianceInfo["level"].AsInt;
									}
									if (defenseLevel == 0)
									{
										defenseLevel = MegaManagerAllianceDefense.allianceInfo["alliance"].AsObject["level"].AsInt;
									}
									maxDoorArmor = GameDataManager.Instance.allianceData.defenseBuildingData[defenseLevel].doorArmor;
								}
								else if (instance.isDefenseEditor)
								{
									maxDoorArmor = GameDataManager.Instance.defenseBuildingData[PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.DEFENSE).currentLevel].doorArmor;
								}
								else if (MegaManagerBattle.instance.isPvP)
								{
									maxDoorArmor = GameDataManager.Instance.defenseBuildingData[GlobalVariables.PvP.LEVEL].doorArmor;
								}
								else
								{
									maxDoorArmor = (int) GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][MegaManagerBattle.LEVEL_TYPE].doorArmor;
								}

								doorObject = ObjectCreationManager.instance.createObject(ObjectCreationManager.instance.objects[7], 7, DOORS_POSITION[0], DOORS_POSITION[1], true, true, "-1", maxDoorArmor);
								hasPlacedDoors = true;
							}
							break;
						default:

							// Ids 100000–999999 are PvE defending titans whose data key is the id
							// minus 100000; for example, 100003 looks for key 3. They are skipped
							// in PvP.
							if (intForLayer >= 100000 && intForLayer < 1000000)
							{
								if (!MegaManagerBattle.instance.isPvP)
								{
									foreach (KeyValuePair<int, JSONClass> line in GameDataManager.Instance.titansDefending)
									{
										if (line.Key.ToString() == (intForLayer - 100000).ToString())
										{
											CreateTitianPve(line.Value, i, j, intForLayer);
											break;
										}
									}
								}
							}
							else if (intForLayer >= 10000 && intForLayer < 1000000)
							{
								// The editor and self-test use the player's own titans, while PvP
								// uses the enemy's titans.
								if (isDefenseEditor || MegaManagerBattle.instance.isSelfDefenseTest)//they want this on defense editor and on the self test
								{
									foreach (KeyValuePair<string,Titan> line in PlayerManager.Instance.player.completedTitans)
									{
										if (line.Key == (intForLayer - 10000).ToString())
										{
											if (line.Value.defender)
											{
												CreateTitian(line, i, j);
											}
											else
											{
												gridIDs[GridLayers.LAYER_NORMAL, i, j] = 0;
											}
											break;
										}
									}
								}
								else if (MegaManagerBattle.instance.isPvP)
								{
									foreach (KeyValuePair<string, Titan> line in GlobalVariables.PvP.ENEMY_PLAYER.titans)
									{
										if (line.Key == (intForLayer - 10000).ToString())
										{
											if (line.Value.defender)
											{
												// Armor is refilled from the titan's stats before it
												// spawns in PvP.
												line.Value.armor = line.Value.stats.armor;
												CreateTitian(line, i, j, true);
											}
											else
											{
												gridIDs[GridLayers.LAYER_NORMAL, i, j] = 0;
											}
											break;
										}
									}
								}
							}
							else if (!(intForLayer == 5 || intForLayer == 11 || intForLayer == 12)) // NOT TITAN
							{
								//If greater than 1000000  -> bigdif turret, we find first the correct titanId 
								if (intForLayer > 1000000)
								{
									int idTitan = TitansAsBossesPveManager.GetBossTitanIdBasedOnBigTurretId(intForLayer);
									CreateTitian(new KeyValuePair<string, Titan>("1",  MegaManagerBattle.instance.titansBossesManger.bossesTitanes[idTitan]), i, j, false, true);
								}
								else
								{
									// Defenses are created with armor argument 1, and their prefab
									// comes from GetDefensePrefab.
									ObjectCreationManager.instance.createObject(GetDefensePrefab(intForLayer), intForLayer, i, j, true, true, "-1", 1);
								}

							}
						break;
				}
			}
		}

		if(!isDefenseEditor)
		{
			bool createTank = false;
			bool createRanged = false;
			bool createSupport = false;
			bool createHealer = false;

			// Tutorial, PvE events and PvP allow every attacker class. Other battles take the
			// allowed classes from the NORMAL level generator entry for the current level type.
			if (TutorialManager.instance.active || MegaManagerBattle.instance.isPveEvent || MegaManagerBattle.instance.isPvP)
			{
				createTank = true;
				createRanged = true;
				createSupport = true;
				createHealer = true;
			}
			else
			{
				foreach (TitanClass titanClass in GameDataManager.Instance.levelGeneratorData[PVEMode.NORMAL][MegaManagerBattle.LEVEL_TYPE].allowedClasses)
				{
					switch (titanClass)
					{
						case TitanClass.TANK: createTank = true; break;
						case TitanClass.RANGED: createRanged = true; break;
						case TitanClass.SUPPORT: createSupport = true; break;
						case TitanClass.HEALER: createHealer = true; break;
					}
				}
			}

			CreateTitians(createTank, createRanged, createSupport, createHealer);
		}

		// ADD_ALL_SKILLS is reset only after every titan and defense has been created.
		SetStatsManager.ADD_ALL_SKILLS = false;
		
		// If no 7 tile produced a door, one is still placed at DOORS_POSITION, so every rebuild
		// ends with a door.
		if (doorObject == null)
		{
			int maxDoorArmor = 0;
			
			if (GlobalVariables.Defense.GO_TO_ALLIANCES || GlobalVariables.PvP.EXIT_TARGET == PvPExitTarget.ALLIANCE)
			{
				int defenseLevel = 1;
				if (MegaManagerAllianceDefense.allianceInfo != null)
				{
					defenseLevel = MegaManagerAllianceDefense.allianceInfo["level"].AsInt;
				}
				if (defenseLevel == 0)
				{
					defenseLevel = MegaManagerAllianceDefense.allianceInfo["alliance"].AsObject["level"].AsInt;
				}
				maxDoorArmor = GameDataManager.Instance.allianceData.defenseBuildingData[defenseLevel].doorArmor;
			}
			else if (instance.isDefenseEditor)
			{
				maxDoorArmor = GameDataManager.Instance.defenseBuildingData[PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.DEFENSE).currentLevel].doorArmor;
			}
			else if (MegaManagerBattle.instance.isPvP)
			{
				maxDoorArmor = GameDataManager.Instance.defenseBuildingData[GlobalVariables.PvP.LEVEL].doorArmor;
			}
			else
			{
				maxDoorArmor = (int) GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][MegaManagerBattle.LEVEL_TYPE].doorArmor;
			}

			doorObject = ObjectCreationManager.instance.createObject(ObjectCreationManager.instance.objects[7], 7, DOORS_POSITION[0], DOORS_POSITION[1], true, true, "-1", maxDoorArmor);
			hasPlacedDoors = true;
		}
	}
	
	public GameObject GetDefensePrefab(int id)
	{
		// A defense whose name is not among the turret model ids uses the stored prefab at index
		// id. Otherwise a model is loaded from "turrets/models/" plus the data prefab name plus a
		// suffix.
		string defenseName = DefenseEditorManager.getDefenseNameBasedOnID(id);
		
		if (!defensesModelsIds.Contains(defenseName))
		{
			return ObjectCreationManager.instance.objects[id];
		}
		else
		{
			// The editor uses the player's model suffix. If the suffixed path loads nothing, the
			// bare prefab path is tried: prefab P with suffix S tries turrets/models/PS, then
			// turrets/models/P.
			if (isDefenseEditor)
			{
				string modelToLoad = GameDataManager.Instance.defensesData[defenseName].prefab + PlayerManager.Instance.player.GetModelSuffix(defenseName);
				 GameObject model =  GenericSingleton<CachingLoader>.Instance.Load<GameObject>("turrets/models/" + modelToLoad);

				if (model == null)
				{
					model = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("turrets/models/" + GameDataManager.Instance.defensesData[defenseName].prefab);
				}

				return model;
			}
			else if (MegaManagerBattle.instance.isPvP)
			{
				string modelToLoad = String.Empty;

				// Alliance war and self-test show the local player's model suffix, while other PvP
				// battles use the enemy player's suffix.
				if (GlobalVariables.PvP.ALLIANCE_WAR_BATTLE)
				{
					modelToLoad = GameDataManager.Instance.defensesData[defenseName].prefab + PlayerManager.Instance.player.GetModelSuffix(defenseName);
				}
				else if (MegaManagerBattle.instance.isSelfDefenseTest)
				{
					modelToLoad = GameDataManager.Instance.defensesData[defenseName].prefab + PlayerManager.Instance.player.GetModelSuffix(defenseName);
				}
				else
				{
					modelToLoad = GameDataManager.Instance.defensesData[defenseName].prefab + GlobalVariables.PvP.ENEMY_PLAYER.GetModelSuffix(defenseName);
				}

				GameObject model =  GenericSingleton<CachingLoader>.Instance.Load<GameObject>("turrets/models/" + modelToLoad);

				if (model == null)
				{
					model = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("turrets/models/" + GameDataManager.Instance.defensesData[defenseName].prefab);
				}

				return model;
			}
			else
			{
				// PvE picks the suffix from the level and level type, and falls back to the
				// unsuffixed model in the same way.
				string modelToLoad = GameDataManager.Instance.defensesData[defenseName].prefab + GameDataManager.Instance.GetPVEModelSuffix(defenseName, MegaManagerBattle.LEVEL, MegaManagerBattle.LEVEL_TYPE);
				GameObject model =  GenericSingleton<CachingLoader>.Instance.Load<GameObject>("turrets/models/" + modelToLoad);

				if (model == null)
				{
					model = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("turrets/models/" + GameDataManager.Instance.defensesData[defenseName].prefab);
				}

				return model;
			}
		}
	}

	internal void CheckLastPVPTitan(string uid)
	{
		// A uid not in the list is ignored, so a repeated call for the same titan cannot trigger
		// the immunity change twice. Removing the last uid ends the door's boss immunity.
		if (defendingTitans.Contains(uid))
		{
			instance.defendingTitans.Remove (uid);
			if(instance.defendingTitans.Count == 0)
			{
				doorObject.GetComponent<DoorsControl>().EndBossImunity();
			}
		}
	}
	
	//this is the call from creatte scenario 'cause you dont know for sure if you have the titan or not
	public void CreateTitians(bool tankAllowed = true, bool rangedAllowed = true, bool supportAllowed = true, bool healerAllowed = true)
	{
		// Spawns each selected titan at (0, 0) with class id 5 for tank, 11 for ranged and 12 for
		// support and healer. A class that is not allowed leaves the object null, which logs an
		// error and skips the titan.
		if (GlobalVariables.SELECTED_TITANS != null)
		{
			foreach (Titan titan in GlobalVariables.SELECTED_TITANS)
			{
				if (titan != null)
				{
					GameObject newTitanObject = null;
					
					switch (titan.titanClass)
					{
						case TitanClass.TANK:
							
							if (tankAllowed)
							{
								newTitanObject = ObjectCreationManager.instance.CreateTitan(titan, 5, 0, 0, true, true, "-1", 1);
							}
							break;
						case TitanClass.RANGED:
							if (rangedAllowed)
							{
								newTitanObject = ObjectCreationManager.instance.CreateTitan(titan, 11, 0, 0, true, true, "-1", 1);
							}
							break;
						case TitanClass.SUPPORT:
							if (supportAllowed)
							{
								newTitanObject = ObjectCreationManager.instance.CreateTitan(titan, 12, 0, 0, true, true, "-1", 1);
							}
							break;
						case TitanClass.HEALER:
							if (healerAllowed)
							{
								newTitanObject = ObjectCreationManager.instance.CreateTitan(titan, 12, 0, 0, true, true, "-1", 1);
							}
							break;
					}

					if (newTitanObject == null)
					{
						Debug.LogError("You tried to instantiate the titan " + titan.titanData.name + " but the class " + titan.titanClass + " is not allowed!");
					}
					else
					{
						// Each spawned titan gets its Titan data, mech structure, arms, stats and
						// an empty skill object list, in that order.
						newTitanObject.GetComponent<ObjectID>().titanClass = titan;
                        
                        Mech mech = newTitanObject.GetComponent<Mech>();
                        mech.Generate_Mech_Structure(titan.titanClass);

						SetStatsManager.instance.prepareArmsForTitan(newTitanObject, titan);
                        SetStatsManager.instance.setStatsToThisTitan(newTitanObject.GetComponent<StatsControl>(), titan);
						SkillsManager.instance.skillsObjects.Add(newTitanObject, new List<GameObject>());
					}
				}
			}
		}
	}


	public GameObject CreateTitianAlliance(JSONClass tObj, int x, int z, bool isMine)
	{
		Titan titan = Titan.CreateForAlliance(tObj);
		
		GameObject newTitanObject = null;
		// The class string picks the id as in CreateTitians, and each of these spawns at (x, z)
		// with key "1".
		switch (tObj["class"].Value)
		{
			case "tank":
				newTitanObject = ObjectCreationManager.instance.CreateTitan(titan, 5, x, z, true, true, "1");
				break;
			case "ranged":
				newTitanObject = ObjectCreationManager.instance.CreateTitan(titan, 11, x, z, true, true, "1");
				break;
			case "support":
				newTitanObject = ObjectCreationManager.instance.CreateTitan(titan, 12, x, z, true, true, "1");
				break;
			case "healer":
				newTitanObject = ObjectCreationManager.instance.CreateTitan(titan, 12, x, z, true, true, "1");
				break;
			default:
			break;
		}

		// The pilot whose name equals pilot.id is cloned with every other key of the pilot object
		// as a skill level and linked to this titan. pilotsCloned is created if it does not exist
		// yet.
		foreach ( KeyValuePair<string, PilotData> pilot in GameDataManager.Instance.pilots)
		{
			if ( tObj["pilot"].AsObject["id"].Value == pilot.Value.name )
			{
				PlayerPilot pp = new PlayerPilot(pilot.Value);
				pp.skills =  new ObmelorDictionary<string, int>();

			    foreach(var skill in tObj["pilot"].AsObject)
				{
					if(skill.Key == "id")
						continue;
					pp.skills.Add(skill.Key, skill.Value.AsInt);
				}

				pp.bossTitan = titan;

				if (MegaManagerBattle.pilotsCloned == null)
				{
					MegaManagerBattle.pilotsCloned = new List<PlayerPilot>();
				}
				
				MegaManagerBattle.pilotsCloned.Add(pp);
				break;
			}
		} 
		
		// AI registration and stats use the titan's own pilot, not the clone made above.
		PlayerPilot playerPilot = titan.pilot;

		if (!isDefenseEditor)
		{
			TitanAIHelper.AddTitanAI(playerPilot.name, newTitanObject);
		}

		newTitanObject.GetComponent<ObjectID>().titanClass = titan;
		// isMine comes from comparing the owner part of the ref with the local user id in
		// recreateScenario.
		newTitanObject.GetComponent<ObjectID>().isMine = isMine;
        
        Mech mech = newTitanObject.GetComponent<Mech>();
        mech.Generate_Mech_Structure(titan.titanClass);

		SetStatsManager.instance.prepareArmsForTitan(newTitanObject, titan);
		
		SetStatsManager.instance.setStatsToThisTitan(newTitanObject.GetComponent<StatsControl>(), titan, true, playerPilot);
		
		return newTitanObject;
	}
	
	public GameObject CreateTitian(KeyValuePair<string, Titan> t, int x, int z, bool isPvp = false, bool isPve = false, int aiId = -1)
	{
		Titan titanObj = t.Value;
		
		if (titanObj != null)
		{
			GameObject newTitanObject = null;
			
			switch (titanObj.titanClass)
			{
				// Support and healer share id 12, and the pair's key is passed through to
				// CreateTitan.
				case TitanClass.TANK: newTitanObject = ObjectCreationManager.instance.CreateTitan(titanObj, 5, x, z, true, true, t.Key); break;
				case TitanClass.RANGED: newTitanObject = ObjectCreationManager.instance.CreateTitan(titanObj, 11, x, z, true, true, t.Key); break;
				case TitanClass.SUPPORT: newTitanObject = ObjectCreationManager.instance.CreateTitan(titanObj, 12, x, z, true, true, t.Key); break;
				case TitanClass.HEALER: newTitanObject = ObjectCreationManager.instance.CreateTitan(titanObj, 12, x, z, true, true, t.Key); break;
			}
			
			// Boss titans from recreateScenario are scaled up by 1.4.
			if (isPve)
				newTitanObject.transform.localScale *= 1.4f;

			PlayerPilot playerPilot = null;

			playerPilot = titanObj.pilot;


			// PvP titans and self-test titans are counted in defendingTitans, which
			// CheckLastPVPTitan later counts down.
			if (isPvp || (MegaManagerBattle.instance != null && MegaManagerBattle.instance.isSelfDefenseTest))
			{
				defendingTitans.Add(titanObj.uid);
			}

			if (!isDefenseEditor)
			{
				TitanAIHelper.AddTitanAI(playerPilot.name, newTitanObject);
			}

			if (isDefenseEditor)
			{
				DefenseEditorManager.instance.defendingTitans.Add(t.Value);
			}
			
			newTitanObject.GetComponent<ObjectID>().titanClass = titanObj;
            
            Mech mech = newTitanObject.GetComponent<Mech>();
            mech.Generate_Mech_Structure(titanObj.titanClass);

			SetStatsManager.instance.prepareArmsForTitan(newTitanObject, titanObj);
			SetStatsManager.instance.setStatsToThisTitan(newTitanObject.GetComponent<StatsControl>(), titanObj, true, playerPilot);

			// The stored id is overwritten only outside play mode, so a titan placed in the editor
			// keeps its layout id.
			if (aiId != -1 && !GlobalVariables.IN_PLAY_MODE)
			{
				//Essential for siege
				newTitanObject.GetComponent<ObjectID>().myID = aiId;
			}
			
			Debug.Log(aiId + " | " + !GlobalVariables.IN_PLAY_MODE);
			return newTitanObject;
		}
		// A pair with a null Titan creates nothing and returns null.
		return null;
	}

	public GameObject CreateTitianPve(JSONClass tObj, int x, int z, int id)
	{
		// Titan data comes from PvE JSON, and null data returns null without spawning.
		Titan titan = Titan.CreateForPve(tObj);

		if (titan != null)
		{
			GameObject newTitanObject = null;
			
			switch (titan.titanClass)
			{
				case TitanClass.TANK: newTitanObject = ObjectCreationManager.instance.CreateTitan(titan, 5, x, z, true, true, "1"); break;
				case TitanClass.RANGED: newTitanObject = ObjectCreationManager.instance.CreateTitan(titan, 11, x, z, true, true, "1"); break;
				case TitanClass.SUPPORT: newTitanObject = ObjectCreationManager.instance.CreateTitan(titan, 12, x, z, true, true, "1"); break;
				case TitanClass.HEALER: newTitanObject = ObjectCreationManager.instance.CreateTitan(titan, 12, x, z, true, true, "1"); break;
			}
			
			foreach ( KeyValuePair<string, PilotData> pilot in GameDataManager.Instance.pilots)
			{
				// The pilot is matched by the plain "pilot" string, and its skills come from the
				// separate "skills" object. MegaManagerBattle.pilotsCloned must already exist
				// here.
				if ( tObj["pilot"].Value == pilot.Value.name )
				{
					PlayerPilot pp = new PlayerPilot(pilot.Value);
					pp.bossTitan = titan;
					pp.skills =  new ObmelorDictionary<string, int>();

					foreach(var skill in tObj["skills"].AsObject)
					{
						pp.skills.Add(skill.Key, skill.Value.AsInt);
					}
					
					MegaManagerBattle.pilotsCloned.Add(pp);
					break;
				}
			}
			
			PlayerPilot playerPilot = titan.pilot;

			if(!isDefenseEditor)
				TitanAIHelper.AddTitanAI(playerPilot.name, newTitanObject);

			newTitanObject.GetComponent<ObjectID>().titanClass = titan;
            
            Mech mech = newTitanObject.GetComponent<Mech>();
            mech.Generate_Mech_Structure(titan.titanClass);

			SetStatsManager.instance.prepareArmsForTitan(newTitanObject, titan);
			
			SetStatsManager.instance.setStatsToThisTitan(newTitanObject.GetComponent<StatsControl>(), titan, true, playerPilot);

			// Outside play mode the titan keeps its grid id, for example 100003, so the editor can
			// map it back to its tile.
			if(!GlobalVariables.IN_PLAY_MODE)
				newTitanObject.GetComponent<ObjectID>().myID = id;
			
			Debug.Log(id);

			// PvE defending titans are shrunk to 0.7 of their spawned size.
			newTitanObject.transform.localScale *= 0.7f;
			return newTitanObject;
		}
		return null;
	}
	
	public static class GridLayers
	{
		/// <summary>
		/// NUMBER_OF_LAYERS sizes the first dimension of gridIDs, gridUniqueIDs and
		/// gridGameObjects, so it must stay one above the highest layer index.
		/// </summary>
		public const int 
			LAYER_NORMAL = 0,
			LAYER_BAD_EFFECT = 1,
			LAYER_MINE = 2,
			LAYER_MODULAR_AREA = 3,
			LAYER_TITANS_AREA = 4,
			LAYER_TO_DELETE = 5,
			NUMBER_OF_LAYERS = 6;
	}

	/// <summary>
	/// Writes any layer directly, with no occupancy rule and no range check, unlike
	/// registerMeOnGrid.
	/// </summary>
	public void putToLayerGrid(int layerID, int objectID, GameObject objectToPut, int x, int z)
	{
		gridIDs[layerID, x, z] = objectID;
		gridGameObjects[layerID, x, z] = objectToPut;
	}

	public bool registerMeOnGrid(int ID, GameObject objectToRegister, int x, int z, bool justCheck = false, StatsControl stats = null, bool passThrough = false)
	{
		// Returns whether (x, z) may be claimed and writes the claim unless justCheck is set. The
		// shared rule is that the tile is in range and either 0 or already owned by
		// objectToRegister. Ids 100000 and below that match no case return true without writing
		// anything.
		if (ID > 100000)
		{
			if (Tools.CheckIfTileInRange(x, z))
			{
				if (gridIDs[GridLayers.LAYER_NORMAL, x, z] == 0 || objectToRegister == gridGameObjects[GridLayers.LAYER_NORMAL, x, z])
				{
					//pass
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
			//all the conditions are ok - the object is being created
			if(!justCheck)
			{
				gridIDs[GridLayers.LAYER_NORMAL, x, z] = ID;
				gridGameObjects[GridLayers.LAYER_NORMAL, x, z] = objectToRegister;
			}
			return true;
		}

		switch (ID)
		{
			//EMPTY SPACE - change to the emtpyspaceIds
			case 777:

				// This case writes whenever the tile passes, whatever justCheck says. A tile
				// holding a door (7) returns false without being changed.
				if (Tools.CheckIfTileInRange(x, z))
				{
					if (gridIDs[GridLayers.LAYER_NORMAL, x, z] == 0 || objectToRegister == gridGameObjects[GridLayers.LAYER_NORMAL, x, z])
					{
						//pass
					}
					else
					{
						return false;
					}
						
					//dont replace doors
					if (gridIDs[GridLayers.LAYER_NORMAL, x, z] != 7)
					{
						gridIDs[GridLayers.LAYER_NORMAL, x, z] = ID;
						gridGameObjects[GridLayers.LAYER_NORMAL, x, z] = objectToRegister;
						return true;
					}
				}
				return false;

			case 779:
				//Tower layer ID, only updates the id if some object exists or the empty space tile ID
				if (Tools.CheckIfTileInRange(x, z))
				{
					if (gridIDs[GridLayers.LAYER_NORMAL, x, z] == 0 || objectToRegister == gridGameObjects[GridLayers.LAYER_NORMAL, x, z])
					{
						//pass
					}
					else
					{
						return false;
					}
				}
				else
				{
					return false;
				}

				//all the conditions are ok - the object is being created
				if(!justCheck)
				{
					gridIDs[GridLayers.LAYER_NORMAL, x, z] = ID;
					gridGameObjects[GridLayers.LAYER_NORMAL, x, z] = objectToRegister;
				}
				break;

			//Unwalkables -> they only can be built on top of the empty spaces or
			case 778:
				if (Tools.CheckIfTileInRange(x, z))
				{
					if (gridIDs[GridLayers.LAYER_NORMAL, x, z] == 0 || objectToRegister == gridGameObjects[GridLayers.LAYER_NORMAL, x, z])
					{
						//pass
					}
					else
					{
						return false;
					}
				}
				else
				{
					return false;
				}

				//all the conditions are ok - the object is being created
				if(!justCheck)
				{
					gridIDs[GridLayers.LAYER_NORMAL, x, z] = ID;
					gridGameObjects[GridLayers.LAYER_NORMAL, x, z] = objectToRegister;
				}
				break;

			//The only object that passes titans on air are the titans, titans can only be build on empty spaces
			//Except when the other object gameobject reference is the same - it happens when the titans are moving
			case 5:
			case 11:
			case 12:

				// A titan may enter a tile that is 0 or that it already owns, which is what
				// happens while it moves.
				if (!Tools.CheckIfTileInRange(x, z))
				{
					return false;
				}

				//can go through solid objects (not unwalkables and not obstacles)
				GameObject otherObjectOnTile = gridGameObjects[GridLayers.LAYER_NORMAL, x, z];
				int idVerify = gridIDs[GridLayers.LAYER_NORMAL, x, z];

				if (idVerify != 0 && objectToRegister != otherObjectOnTile)
				{
					// With passThrough, a tile held by another titan is allowed only when both
					// titans have the same AI status, and nothing is written. For example, two AI
					// titans return true, while an AI titan and a player titan return false.
					if(passThrough)
					{
						//Defenses and Units
						if (idVerify == 11 || idVerify == 12 || idVerify == 5)
						{
							return IsTitanAIControlled(objectToRegister) == IsTitanAIControlled(otherObjectOnTile);
						}
					}

					return false;
				}

				//all the conditions are ok - the object is being created
				if(!justCheck)
				{
					gridIDs[GridLayers.LAYER_NORMAL, x, z] = ID;
					gridGameObjects[GridLayers.LAYER_NORMAL, x, z] = objectToRegister;
				}
				break;


			//The objects whose tile ID do not pass itself, each object must be in one tile only (cannot pass itself)
			//Since it does not checks itself, only the titans can be built on top of those objects
			//Examples of objects: door, obstacles, Cannon, Ice Cannon, etc etc etc.
			case 1:
			case 2:
			case 3:
			case 4:
			case 8:
			case 9:
			case 10:
			case 13:
			case 14:
			case 15:
			case 16:
			case 23:
				//id of of doors and objectson grid

				if (Tools.CheckIfTileInRange(x, z))
				{
					if (gridIDs[GridLayers.LAYER_NORMAL, x, z] == 0 || objectToRegister == gridGameObjects[GridLayers.LAYER_NORMAL, x, z])
					{
						//pass
					}
					else
					{
						return false;
					}
				}
				else
				{
					return false;
				}
				//all the conditions are ok - the object is being created
				if(!justCheck)
				{
					gridIDs[GridLayers.LAYER_NORMAL, x, z] = ID;
					gridGameObjects[GridLayers.LAYER_NORMAL, x, z] = objectToRegister;
				}

				break;
				//Special object - like the mines, trees and the big drills, objects that create area where the turrets cannot be built
			case 17:
			case 18:
			case 19:
			case 20:
			case 21:
			case 22:
				//id of of doors and objectson grid

				if(!GlobalVariables.IN_PLAY_MODE)
				{
					if (Tools.CheckIfTileInRange(x, z))
					{
						if (gridIDs[GridLayers.LAYER_NORMAL, x, z] == 0 || objectToRegister == gridGameObjects[GridLayers.LAYER_NORMAL, x, z])
						{
							//pass
						}
						else
						{
							return false;
						}
					}
					else
					{
						return false;
					}
					//all the conditions are ok - the object is being created
					if(!justCheck)
					{
						gridIDs[GridLayers.LAYER_NORMAL, x, z] = ID;
						gridGameObjects[GridLayers.LAYER_NORMAL, x, z] = objectToRegister;
					}
				}
				else
				{
					for (int k = -1; k <=1; k++)
					{
						for (int l = -1; l <=1; l++)
						{
							if (Tools.CheckIfTileInRange(x + k, z + l))
							{
								if (Tools.CheckIfTileInRange(x+k, z+l))
								{
									// Tiles are checked and written one at a time from (x - 1, z -
									// 1). A blocked tile returns false after the tiles before it
									// have already been claimed when justCheck is false.
									if (gridIDs[GridLayers.LAYER_NORMAL, x+k, z+l] == 0 || objectToRegister == gridGameObjects[GridLayers.LAYER_NORMAL, x + k, z + l])
									{
										//pass
									}
									else
									{
										return false;
									}
								}
								else
								{
									return false;
								}

								//all the conditions are ok - the object is being created

								if (!justCheck)
								{
									gridIDs[GridLayers.LAYER_NORMAL, x + k, z + l] = ID;
									gridGameObjects[GridLayers.LAYER_NORMAL, x + k, z + l] = objectToRegister;
								}
							}
						}
					}
				}
				break;
		}
		return true;
	}

	public void unregisterMeFromGrid(int ID, int x, int z, StatsControl stats = null)
	{
		// Tiles outside the board are ignored, and ids that match no case change nothing.
		if (!Tools.CheckIfTileInRange(x, z))
		{
			return;
		}

		// Ids above 100000 clear the tile without checking who owns it.
		if (ID > 100000)
		{
			//all the conditions are ok - the object is being removed
			gridIDs[GridLayers.LAYER_NORMAL, x, z] = 0;
			gridGameObjects[GridLayers.LAYER_NORMAL, x, z] = null;
			return;
		}

		switch (ID)
		{
			//Tower layer ID, only updates the id if some object exists or the empty space tile ID
			case 779:
				// These marker ids clear the tile only when it still holds the same id, so they
				// never remove another object.
				if (gridIDs[GridLayers.LAYER_NORMAL, x, z] == 779)
				{
					gridIDs[GridLayers.LAYER_NORMAL, x, z] = 0;
					gridGameObjects[GridLayers.LAYER_NORMAL, x, z] = null;
				}
				break;
				
			//Unwalkables -> they only can be built on top of the empty spaces
			case 778:
				if (gridIDs[GridLayers.LAYER_NORMAL, x, z] == 778)
				{
					gridIDs[GridLayers.LAYER_NORMAL, x, z] = 0;
					gridGameObjects[GridLayers.LAYER_NORMAL, x, z] = null;
				}
				break;
				
			//when u remove an unwalkable you return to space
			case 777:
				if (gridIDs[GridLayers.LAYER_NORMAL, x, z] == 777)
				{
					gridIDs[GridLayers.LAYER_NORMAL, x, z] = 0;
					gridGameObjects[GridLayers.LAYER_NORMAL, x, z] = null;
				}
				break;
			
			//The only object that passes titans on air are the titans, titans can only be build on empty spaces
			case 5:
			case 11:
			case 12:

				// stats must not be null here. The tile is cleared only if the titan itself still
				// owns it, so a titan leaving a tile it shared does not erase the other occupant.
				if (gridGameObjects[GridLayers.LAYER_NORMAL, x, z] == stats.gameObject) ///Prevents unregistering the body of the object, which is normal when you bulid one object on top of the other
				{
					//all the conditions are ok - the object is being removed
					gridIDs[GridLayers.LAYER_NORMAL, x, z] = 0;
					gridGameObjects[GridLayers.LAYER_NORMAL, x, z] = null;
				}

				break;

			//The objects whose tile ID do not pass itself, each object must be in one tile only (cannot pass itself)
			//Since it does not checks itself, only the titans can be built on top of those objects
			//Examples of objects: door, obstacles, Cannon, Ice Cannon, etc etc etc.
			case 1:
			case 2:
			case 3:
			case 4:
			case 8:
			case 9:
			case 10:
			case 13:
			case 14:
			case 15:
			case 16:
			case 23:
				//all the conditions are ok - the object is being removed
				gridIDs[GridLayers.LAYER_NORMAL, x, z] = 0;
				gridGameObjects[GridLayers.LAYER_NORMAL, x, z] = null;
				break;
				
				//Special object - like the mines, trees and the big drills, objects that create area where the turrets cannot be built
			case 17:
			case 18:
			case 19:
			case 20:
			case 21:
			case 22:

				if(!GlobalVariables.IN_PLAY_MODE)
				{
					//all the conditions are ok - the object is being removed
					gridIDs[GridLayers.LAYER_NORMAL, x, z] = 0;
					gridGameObjects[GridLayers.LAYER_NORMAL, x, z] = null;
				}
				else
				{
					// In play mode the whole 3 × 3 block is cleared, including tiles that another
					// object has claimed since.
					for (int k = -1; k <=1; k++)
					{
						for (int l = -1; l <=1; l++)
						{
							if (Tools.CheckIfTileInRange(x + k, z + l))
							{
								//all the conditions are ok - the object is being removed
								gridIDs[GridLayers.LAYER_NORMAL, x+k, z+l] = 0;
								gridGameObjects[GridLayers.LAYER_NORMAL, x+k, z+l] = null;
							}
						}
					}
				}
				break;
		}
	}
}
