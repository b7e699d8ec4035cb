/*
 * Builds and tracks what sits on the battle grid. Titans, defenses, doors, obstacles and slots are
 * instantiated, positioned, registered with GridControl and sorted into shared static lists that
 * other code reads. Awake publishes the instance and recreates those lists; OnDestroy empties them
 * and releases titans loaded through CachingLoader. GetEnviroType picks an environment from the
 * current mode, and that value selects three obstacle prefabs and one ground texture pair per
 * environment when slots and obstacles are swapped. Slots are also kept in a private list whose
 * indices act as slot ids.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

/// <summary>
/// Records a titan instantiated by CreateTitan together with the uri and key it was loaded under,
/// so OnDestroy can hand it back to CachingLoader.
/// </summary>
public class TitanUriSubKey {
    public GameObject go;
    public string uri;
    public string key;
}

public class ObjectCreationManager : MonoBehaviour {

    public GameObject mainRoot;
    public const int DefaultSlotId = -1;

    public const int EMPTY_ID = 0;
    public const int WALL_ID = 1;
    public const int MORTAR_ID = 2;
    public const int MISSILE_ID = 3;
    public const int CANNON_ID = 4;
    public const int INVISIBLE_TOWER_ID = 8;
    public const int ENERGY_TOWER_ID = 9;
    public const int MINE_HEAVY_ID = 10;
    public const int POWER_BUILDING_EXTRA_DPS_ID = 13;
    public const int POWER_BUILDING_EXTRA_SHIELD_ID = 14;
    public const int LASER_WALL_ID = 15;
    public const int MODULAR_AREA_SLOW_DOWN_ID = 16;
    public const int MORTAR_BIG_ID = 17;
    public const int MISSILE_BIG_ID = 18;
    public const int CANNON_BIG_ID = 19;
    public const int INVISIBLE_TOWER_BIG_ID = 20;
    public const int ENERGY_TOWER_BIG_ID = 21;
    public const int ENERGY_TOWER_BIG_ID_02 = 22;
    public const int ENERGY_GENERATOR_ID = 23;

    public const int TITAN_TANK_ID = 5;
    public const int TITAN_RANGE_ID = 11;
    public const int TITAN_SUPPORT_ID = 12;

    public const int DOOR_ID = 7;
    public const int UNWALKABLE_ID = 777;
    public const int UNWALKABLE_CUSTOM_ID = 778;
    public const int TOWERS_AREA_ID = 779;

    /// <summary>
    /// These static lists are shared by every instance. Awake replaces them with fresh lists and
    /// OnDestroy clears and cleans them, so any reference held elsewhere goes stale across that
    /// cycle.
    /// </summary>
    public static List<GameObject> ALL_OBJECTS_ON_GRID;
    public static List<BattleObject> ALL_TITANS_ON_GRID;
    public static List<GameObject> ALL_DESTROYED_TITANS;
    public static List<BattleObject> ALL_DEFENSES;
    public static List<BattleObject> ALL_LASER_WALLS;
    public static List<GameObject> ALL_MINES;
    public static List<BattleObject> ALL_INVISIBLE_TOWERS;
    public List<TitanUriSubKey> listTitans = new List<TitanUriSubKey>();
    public List<string> listTitansUri = new List<string>();

    public TextureHolder[] groundTexturesHolder;
    public TextureHolder[] groundTexturesNormalHolder;
    public GameObject[] obstaclesPrefabs;
    public GameObject[] objects;
    public GameObject[] doors;
    public List<GameObject> slotsObjects;
    public List<GameObject> customObstaclesObjects;
    public static ObjectCreationManager instance;

    /// <summary>
    /// Filled only through AddSlot; a slot's position in this list is the id returned by
    /// GetSlotIdForTransform and accepted by GetSlotById.
    /// </summary>
    private List<SlotControl> _slots;

    /// <summary>
    /// Clears every list before handing it to CleanUpUtils, so objects still holding a reference to
    /// a list see it empty.
    /// </summary>
    void OnDestroy() {
        mainRoot = null;

        if (ALL_OBJECTS_ON_GRID != null) { ALL_OBJECTS_ON_GRID.Clear(); }
        if (ALL_TITANS_ON_GRID != null) { ALL_TITANS_ON_GRID.Clear(); }
        if (ALL_DESTROYED_TITANS != null) { ALL_DESTROYED_TITANS.Clear(); }
        if (ALL_LASER_WALLS != null) { ALL_LASER_WALLS.Clear(); }
        if (ALL_DEFENSES != null) { ALL_DEFENSES.Clear(); }
        if (ALL_MINES != null) { ALL_MINES.Clear(); }
        if (ALL_INVISIBLE_TOWERS != null) { ALL_INVISIBLE_TOWERS.Clear(); }
        if (ALL_INVISIBLE_TOWERS != null) { ALL_INVISIBLE_TOWERS.Clear(); }
        if (customObstaclesObjects != null) { customObstaclesObjects.Clear(); }
        if (slotsObjects != null) { slotsObjects.Clear(); }

        CleanUpUtils.CleanUp(ref objects);
        CleanUpUtils.CleanUp(ref obstaclesPrefabs);
        CleanUpUtils.CleanUp(ref groundTexturesHolder);
        CleanUpUtils.CleanUp(ref groundTexturesNormalHolder);
        CleanUpUtils.CleanUp(ref doors);
        CleanUpUtils.CleanUp(ref slotsObjects);
        CleanUpUtils.CleanUp(ref customObstaclesObjects);

        CleanUpUtils.CleanUp(ref ALL_OBJECTS_ON_GRID);
        CleanUpUtils.CleanUp(ref ALL_TITANS_ON_GRID);
        CleanUpUtils.CleanUp(ref ALL_DESTROYED_TITANS);
        CleanUpUtils.CleanUp(ref ALL_DEFENSES);
        CleanUpUtils.CleanUp(ref ALL_LASER_WALLS);
        CleanUpUtils.CleanUp(ref ALL_MINES);
        CleanUpUtils.CleanUp(ref ALL_INVISIBLE_TOWERS);

        // Only clears the singleton if it still points here, so a newer instance whose Awake
        // already ran keeps its registration.
        if (instance == this)
        {
            instance = null;
        }

        // Each titan from CreateTitan is released through CachingLoader under its uri and key.
        // Keys built by CreateTitan are never empty, so the last argument is true for them.
        for (int i = 0, c = listTitans.Count; i < c; i++)
        {
            TitanUriSubKey titanUriSubKey = listTitans[i];
            if (titanUriSubKey != null && titanUriSubKey.go != null)
            {
                if (GenericSingleton<CachingLoader>.Instance != null)
                {
                    GenericSingleton<CachingLoader>.Instance.Destroy(titanUriSubKey.uri, titanUriSubKey.key, null, false, false, !string.IsNullOrEmpty(titanUriSubKey.key));
                }

                titanUriSubKey.go = null;
            }
        }

        listTitans.Clear();
    }

    /// <summary>
    /// Any lists left from an earlier instance are cleared first and then replaced, so old holders
    /// of those lists stop seeing stale entries.
    /// </summary>
    void Awake() {
        instance = this;
        if (ALL_OBJECTS_ON_GRID != null) { ALL_OBJECTS_ON_GRID.Clear(); }
        if (ALL_TITANS_ON_GRID != null) { ALL_TITANS_ON_GRID.Clear(); }
        if (ALL_DESTROYED_TITANS != null) { ALL_DESTROYED_TITANS.Clear(); }
        if (ALL_LASER_WALLS != null) { ALL_LASER_WALLS.Clear(); }
        if (ALL_DEFENSES != null) { ALL_DEFENSES.Clear(); }
        if (ALL_MINES != null) { ALL_MINES.Clear(); }
        if (ALL_INVISIBLE_TOWERS != null) { ALL_INVISIBLE_TOWERS.Clear(); }
        if (ALL_INVISIBLE_TOWERS != null) { ALL_INVISIBLE_TOWERS.Clear(); }
        if (customObstaclesObjects != null) { customObstaclesObjects.Clear(); }
        if (slotsObjects != null) { slotsObjects.Clear(); }

        ALL_OBJECTS_ON_GRID = new List<GameObject>();
        ALL_TITANS_ON_GRID = new List<BattleObject>();
        ALL_DESTROYED_TITANS = new List<GameObject>();
        ALL_LASER_WALLS = new List<BattleObject>();
        ALL_DEFENSES = new List<BattleObject>();
        ALL_MINES = new List<GameObject>();
        ALL_INVISIBLE_TOWERS = new List<BattleObject>();
        customObstaclesObjects = new List<GameObject>();
        ResetSlots();
    }

    /// <summary>
    /// Replaces both slot lists instead of clearing them, so lists already handed out keep their
    /// old contents.
    /// </summary>
    public void ResetSlots() {
        slotsObjects = new List<GameObject>();
        _slots = new List<SlotControl>();
    }

    /// <summary>
    /// Counts defenses whose GameObject is still alive and whose ID is ENERGY_GENERATOR_ID. A
    /// destroyed GameObject compares equal to null in Unity, so destroyed generators still listed
    /// in ALL_DEFENSES are not counted.
    /// </summary>
    public int GetNumberOfRemaningEnergyGeneratorsBlehYupii() {
        int result = 0;

        for (var i = 0; i < ALL_DEFENSES.Count; i++) {
            var currentDefense = ALL_DEFENSES[i];
            if (currentDefense != null && currentDefense.obj != null) {
                if (currentDefense.objectId.myID == ENERGY_GENERATOR_ID) {
                    result++;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Instantiates a titan model through Utils.InstantiateTitan and then runs the same placement,
    /// grid registration and list sorting as createObject. One difference: objects that are not
    /// attackers go straight into ALL_DEFENSES, and mines are not added to ALL_MINES.
    /// </summary>
    public GameObject CreateTitan(Titan t, int ID, int x, int z, bool putIntoAllObjectsArray, bool registerOnGridGameObject, string aiTitanId = "-1", int armorDoor = 1)
    {
        GameObject temp;
        string uri;
        // The key is derived from the cell, so x=3, z=7 gives "createTitancreateTitan3_7". It is
        // stored with the uri so OnDestroy can release the same cached instance.
        string key = "createTitancreateTitan" + x + "_" + z;
        Utils.InstantiateTitan(null, t.titanData, out temp, out uri, key);
        var titanSubKey = new TitanUriSubKey();
        titanSubKey.go = temp;
        titanSubKey.uri = uri;
        titanSubKey.key = key;
        listTitans.Add(titanSubKey);
        temp.transform.position = new Vector3(x, 0, z);
        temp.GetComponent<ObjectID>().myID = ID;
        // The unique id is read from GridControl's grid at layer 0, so x and z must be inside that
        // grid.
        temp.GetComponent<ObjectID>().uniqueId = GridControl.instance.gridUniqueIDs[0, x, z];

        temp.GetComponent<ObjectID>().titanClass = t.Clone();

        // A non-default aiTitanId marks an AI-placed object. It becomes a non-attacker, so it
        // lands in the defense list below, and its mesh collider is shrunk to 60%.
        if (aiTitanId != "-1") {
            temp.GetComponent<BattleComponent>().attacker = false;
            temp.transform.Find("mesh").GetComponent<BoxCollider>().size *= 0.6f;
        }
        //in the defense editor we deactivate the attack of the object when we create it
        //so when we pick it up we dont enable the ai for it, that was the problem
        //we also do that here, since we are loading saved defenses that dont get activated/unactivated

        MonoBehaviour[] temp2 = temp.GetComponents<MonoBehaviour>();

        foreach (var j in temp2) {
            j.enabled = true;
        }

        // In the defense editor, or outside play mode, defenses keep their scripts enabled but
        // their Animator is turned off.
        if (GridControl.instance.isDefenseEditor || !GlobalVariables.IN_PLAY_MODE)
        {
            if (Tools.IsTheIdDefense(ID) && temp.GetComponent<Animator>() != null)
            {
                temp.GetComponent<Animator>().enabled = false;

            }
        }

        // For player-placed objects in the defense editor, the collider depth is flattened to 0.01
        // while keeping x and y.
        if (GridControl.instance.isDefenseEditor && aiTitanId == "-1") {
            temp.GetComponent<ObjectID>().defenseName = DefenseEditorManager.getDefenseNameBasedOnID(ID);
            Vector3 size = temp.transform.Find("mesh").GetComponent<BoxCollider>().size;
            temp.transform.Find("mesh").GetComponent<BoxCollider>().size = new Vector3(size.x, size.y, 0.01f);

        }

        if (putIntoAllObjectsArray)
        {
            ALL_OBJECTS_ON_GRID.Add(temp);
        }

        if (registerOnGridGameObject)
        {
            GridControl.instance.registerMeOnGrid(ID, temp, x, z);
            GridControl.instance.gridGameObjects[0, x, z] = temp;
            // The grid ID cell is written here only for AI-placed objects; otherwise it is left to
            // registerMeOnGrid.
            if (aiTitanId != "-1") {
                GridControl.instance.gridIDs[0, x, z] = ID;
            }
        }

        // Attackers become titans. Any other object, except heavy mines and slow-down areas, is
        // wrapped as a defense and counted in the turret statistics if GameDataManager reports its
        // ID as used in PvE.
        if (ID != MINE_HEAVY_ID && ID != MODULAR_AREA_SLOW_DOWN_ID && temp.GetComponent<BattleComponent>().attacker)
        {
            Debug.LogFormat("<color=cyan>Creamos!</color>");
            ALL_TITANS_ON_GRID.Add(new BattleObject(temp));
        }
        else if (ID != MINE_HEAVY_ID && ID != MODULAR_AREA_SLOW_DOWN_ID)
        {
            ALL_DEFENSES.Add(new BattleObject(temp));
            if (GameDataManager.Instance.TurretUsedInPve(temp.GetComponent<ObjectID>().myID))
            {
                GlobalVariables.Statistics.ALL_TURRETS++;
            }
        }

        return temp;
    }

    /// <summary>
    /// Adds the defense and, when checkPve is set, counts it in the turret total if its ID is used
    /// in PvE.
    /// </summary>
    public static void AddDefense(BattleObject obj, bool checkPve = true) {
        ALL_DEFENSES.Add(obj);

        if (checkPve && GameDataManager.Instance.TurretUsedInPve(obj.objectId.myID)) {
            GlobalVariables.Statistics.ALL_TURRETS++;
        }
    }

    /// <summary>
    /// List removal compares references, because BattleObject does not override Equals, so the same
    /// wrapper instance that was added must be passed. The destroyed-turret count still increases
    /// even when nothing was removed.
    /// </summary>
    public static void RemoveDefense(BattleObject obj, bool checkPve = true) {
        ALL_DEFENSES.Remove(obj);

        if (checkPve) {
            //If the object is null or the object ID is null, we consider that building was a PvE cost building
            if (obj == null || obj.objectId == null || GameDataManager.Instance.TurretUsedInPve(obj.objectId.myID)) {
                GlobalVariables.Statistics.DESTROYED_TURRETS++;
            }
        }
    }

    /// <summary>
    /// Instantiates a grid object from a prefab and follows the same steps as CreateTitan. Door
    /// prefabs are picked by mode and armor, and the result is sorted into the titan, defense,
    /// mine, invisible tower and laser wall lists.
    /// </summary>
    public GameObject createObject(GameObject prefab, int ID, int x, int z, bool putIntoAllObjectsArray, bool registerOnGridGameObject, string aiTitanId = "-1", int armorDoor = 1)
    {

        if (GridControl.instance.isDefenseEditor && GlobalVariables.Defense.GO_TO_ALLIANCES && ID == 7) // for alliances, when we are building door always put the purple (allyBase/tower) one
        {

            prefab = doors[3];
        }
        else if (GlobalVariables.PvP.ALLIANCE_WAR_BATTLE && ID == 7) // during ally battle, when we are building door always put the purple (allyBase/tower) one
        {

            prefab = doors[3];
        }
        else if (ID == 7)
        {
            // Picks the door prefab by armor. The loop counts leading thresholds not above
            // armorDoor, stopping at the first larger one. Example: thresholds 100, 200, 300, 400
            // and armorDoor 250 give level 2, so doors[1] is used. Level 0 or 1 gives doors[0],
            // and levels of 4 or more are capped at 3, giving doors[2]. doors[3] is reached only
            // through the two branches above.
            List<int> doorArmors = GameDataManager.Instance.turretModels["door"].values;
            int mySavedDoorArmor = 0;
            mySavedDoorArmor = armorDoor;


            int selectedDDoorLevel = 0;
            foreach (int aux in doorArmors) {

                if (mySavedDoorArmor < aux) {
                    break;
                }
                selectedDDoorLevel++;

            }

            if (selectedDDoorLevel < 2) {

                prefab = doors[0];

            }
            else {
                if (selectedDDoorLevel >= 4) {

                    selectedDDoorLevel = 3;
                }
                prefab = doors[selectedDDoorLevel - 1];
            }

        }

        GameObject temp = ObjectsInstantiator.LoadObject(prefab, new Vector3(x, 0, z), prefab.transform.rotation);

        temp.GetComponent<ObjectID>().myID = ID;
        temp.GetComponent<ObjectID>().uniqueId = GridControl.instance.gridUniqueIDs[0, x, z];

        // AI-placed objects are turned into non-attackers with a collider shrunk to 60%, as in
        // CreateTitan.
        if (aiTitanId != "-1") {
            temp.GetComponent<BattleComponent>().attacker = false;
            temp.transform.Find("mesh").GetComponent<BoxCollider>().size *= 0.6f;
        }

        //in the defense editor we deactivate the attack of the object when we create it
        //so when we pick it up we dont enable the ai for it, that was the problem
        //we also do that here, since we are loading saved defenses that dont get activated/unactivated

        MonoBehaviour[] temp2 = temp.GetComponents<MonoBehaviour>();

        foreach (var j in temp2) {
            j.enabled = true;
        }

        if (GridControl.instance.isDefenseEditor || !GlobalVariables.IN_PLAY_MODE)
        {
            if (Tools.IsTheIdDefense(ID) && temp.GetComponent<Animator>() != null)
            {
                temp.GetComponent<Animator>().enabled = false;

            }
        }

        // In the defense editor, door colliders are switched off. Outside alliances, the
        // "AddtitionalColliders" child is also deactivated, and that child must exist on the
        // prefab.
        if (GridControl.instance.isDefenseEditor && GlobalVariables.Defense.GO_TO_ALLIANCES && ID == 7) // for alliances, when we are building door disable the mesh collider of the door
        {
            temp.transform.Find("mesh").GetComponent<Collider>().enabled = false;
        }
        else if (ID == 7 && GridControl.instance.isDefenseEditor)
        {
            temp.transform.Find("AddtitionalColliders").gameObject.SetActive(false);
            temp.transform.Find("mesh").GetComponent<Collider>().enabled = false;

        }

        if (GridControl.instance.isDefenseEditor && aiTitanId == "-1") {
            temp.GetComponent<ObjectID>().defenseName = DefenseEditorManager.getDefenseNameBasedOnID(ID);
            Vector3 size = temp.transform.Find("mesh").GetComponent<BoxCollider>().size;
            temp.transform.Find("mesh").GetComponent<BoxCollider>().size = new Vector3(size.x, size.y, 0.01f);
        }


        if (putIntoAllObjectsArray) {
            ALL_OBJECTS_ON_GRID.Add(temp);
        }

        if (registerOnGridGameObject) {
            GridControl.instance.registerMeOnGrid(ID, temp, x, z);
            GridControl.instance.gridGameObjects[0, x, z] = temp;
            if (aiTitanId != "-1") {
                GridControl.instance.gridIDs[0, x, z] = ID;
            }
        }

        // After the split into titans, defenses and mines, slow-down areas go into none of these
        // lists. Invisible towers and laser walls get another, separate BattleObject in their own
        // lists. Because the BattleObject constructor rewrites ObjectID.myBattleObject, that
        // back-link ends up on the later wrapper.
        if (ID != MINE_HEAVY_ID && ID != MODULAR_AREA_SLOW_DOWN_ID && temp.GetComponent<BattleComponent>().attacker) {
            ALL_TITANS_ON_GRID.Add(new BattleObject(temp));
        }
        else if (ID != MINE_HEAVY_ID && ID != MODULAR_AREA_SLOW_DOWN_ID) {
            AddDefense(new BattleObject(temp));
        }
        else if (ID == MINE_HEAVY_ID) {
            ALL_MINES.Add(temp);
        }

        if (ID == INVISIBLE_TOWER_ID || ID == INVISIBLE_TOWER_BIG_ID) {
            ALL_INVISIBLE_TOWERS.Add(new BattleObject(temp));
        }

        if (ID == LASER_WALL_ID) {
            ALL_LASER_WALLS.Add(new BattleObject(temp));
        }

        return temp;
    }

    /// <summary>
    /// Places a custom obstacle with the given transform and adds it to customObstaclesObjects.
    /// </summary>
    public GameObject CreateObstacle(int ID, float posX, float posZ, float rotX, float rotY, float rotZ, float scaleX, float scaleY, float scaleZ) {
        // Obstacle prefabs come in groups of three per environment, and obstacle IDs start at 5.
        // Example: ID 6 with an environment that casts to 2 uses index 6 - 5 + 6 = 7. The GRASS
        // case keeps index ID - 5.
        GameObject prefab = obstaclesPrefabs[ID - 5];           //the -5 is so I don't have to change the ID number. The obstaclesPrefabs start in 5
        EnviroTypes currentEnviro = GetEnviroType();
        switch (currentEnviro) {
            case EnviroTypes.GRASS:
                break;
            case EnviroTypes.CRYSTAL:
                prefab = obstaclesPrefabs[ID - 5 + ((int)currentEnviro * 3)];
                break;
            case EnviroTypes.CRYSTAL_EVO_1:
                prefab = obstaclesPrefabs[ID - 5 + ((int)currentEnviro * 3)];
                break;
            case EnviroTypes.GRASS_EVO_1:
                prefab = obstaclesPrefabs[ID - 5 + ((int)currentEnviro * 3)];
                break;
            case EnviroTypes.ALLIANCE:
                prefab = obstaclesPrefabs[ID - 5 + ((int)currentEnviro * 3)];
                break;
            case EnviroTypes.LAVA:
                prefab = obstaclesPrefabs[ID - 5 + ((int)currentEnviro * 3)];
                break;
            case EnviroTypes.THUNDRA:
                prefab = obstaclesPrefabs[ID - 5 + ((int)currentEnviro * 3)];
                break;

        }

        GameObject temp = ObjectsInstantiator.LoadObject(prefab, new Vector3(posX, 0, posZ), prefab.transform.rotation);
        if (GridControl.instance.isDefenseEditor) {
            temp.transform.SetParent(mainRoot.transform);
        }

        // The saved rotation replaces the prefab rotation applied at instantiation.
        temp.transform.rotation = Quaternion.Euler(new Vector3(rotX, rotY, rotZ));
        temp.transform.localScale = new Vector3(scaleX, scaleY, scaleZ);

        // Scaling a multi-cell obstacle shifts its mesh by a quarter of the extra scale on x and
        // z. Scale 3 gives 0.25 * 2 = 0.5. Other children are moved to the mesh's shifted spot
        // before the mesh itself moves, because they read its old local position.
        foreach (Transform child in temp.transform) {
            if (child.name == "mesh")
                continue;

            child.localPosition = new Vector3(temp.transform.Find("mesh").localPosition.x + 0.25f * (scaleX - 1), temp.transform.Find("mesh").localPosition.y, temp.transform.Find("mesh").localPosition.z + 0.25f * (scaleZ - 1));
        }

        temp.transform.Find("mesh").localPosition = new Vector3(temp.transform.Find("mesh").localPosition.x + 0.25f * (scaleX - 1), temp.transform.Find("mesh").localPosition.y, temp.transform.Find("mesh").localPosition.z + 0.25f * (scaleZ - 1));
        customObstaclesObjects.Add(temp);

        // In play mode the mesh loses its DragControl so it cannot be moved. In the defense editor
        // its collider is disabled instead.
        if (GlobalVariables.IN_PLAY_MODE || GridControl.instance.isDefenseEditor) {
            if (!GridControl.instance.isDefenseEditor) {
                Destroy(temp.transform.Find("mesh").GetComponent<DragControl>());
            }
            else {
                temp.transform.Find("mesh").GetComponent<Collider>().enabled = false;
            }
        }

        return temp;
    }

    /// <summary>
    /// Retextures slots and replaces obstacles under the scene's "Pfb_Background_Objects" and its
    /// "Bottom" child with the current environment's versions. Nothing happens for GRASS.
    /// </summary>
    public void CheckStaticObjectsAndSwap() {
        EnviroTypes currentEnviro = GetEnviroType();
        if (currentEnviro != EnviroTypes.GRASS) {
            GameObject bg = GameObject.Find("Pfb_Background_Objects");
            // Matches are collected first, so the swaps, which add new children to the same
            // parents, do not run while those children are being enumerated.
            List<GameObject> stuffToSwap = new List<GameObject>();
            List<GameObject> obstaclesToSwap = new List<GameObject>();
            foreach (Transform child in bg.transform) {
                if (child.name.Contains("Slot")) {
                    stuffToSwap.Add(child.gameObject);
                }
                if (child.name.Contains("Obstacle")) {
                    obstaclesToSwap.Add(child.gameObject);
                }
            }

            foreach (Transform child in bg.transform.Find("Bottom")) {
                if (child.name.Contains("Slot")) {
                    stuffToSwap.Add(child.gameObject);
                }
                if (child.name.Contains("Obstacle")) {
                    obstaclesToSwap.Add(child.gameObject);
                }
            }

            

            for (int i = 0; i < stuffToSwap.Count; i++) {
                ConvertThisSlot(stuffToSwap[i], currentEnviro);
            }

            for (int i = 0; i < obstaclesToSwap.Count; i++) {
                SwapThisObstacle(obstaclesToSwap[i], currentEnviro, true);
            }
        }
    }

    /// <summary>
    /// Does the same swap for the slots and obstacles under mainRoot, with no GRASS check.
    /// Obstacles are swapped as non-static, so they keep their drag behaviour and stay tracked in
    /// customObstaclesObjects.
    /// </summary>
    public void CheckObstaclesAndSlotsAndSwap() {
        EnviroTypes currentEnviro = GetEnviroType();
        List<GameObject> stuffToSwap = new List<GameObject>();
        List<GameObject> obstaclesToSwap = new List<GameObject>();
        foreach (Transform child in mainRoot.transform) {
            if (child.name.Contains("Slot")) {
                stuffToSwap.Add(child.gameObject);
            }
            if (child.name.Contains("Obstacle")) {
                obstaclesToSwap.Add(child.gameObject);
            }
        }



        for (int i = 0; i < stuffToSwap.Count; i++) {
            ConvertThisSlot(stuffToSwap[i], currentEnviro);
        }
        
        for (int i = 0; i < obstaclesToSwap.Count; i++) {
            SwapThisObstacle(obstaclesToSwap[i], currentEnviro, false);
        }
    }

    /// <summary>
    /// Swaps only the obstacles directly under one slot. They are treated as static, so they lose
    /// their collider and drag control.
    /// </summary>
    public void ConvertThisSlotsObstacles(GameObject slot) {
        EnviroTypes currentEnviro = GetEnviroType();
        List<GameObject> obstaclesToSwap = new List<GameObject>();
        foreach (Transform child in slot.transform) {
            if (child.name.Contains("Obstacle")) {
                obstaclesToSwap.Add(child.gameObject);
            }
        }

        for (int i = 0; i < obstaclesToSwap.Count; i++) {
            SwapThisObstacle(obstaclesToSwap[i], currentEnviro);
        }
    }

    /// <summary>
    /// Replaces an obstacle with the matching size prefab for the environment and copies its
    /// parent, local transform and sibling order. The name must contain "1x1", "2x1" or "2x2";
    /// otherwise instantiated stays null and the next line throws.
    /// </summary>
    private void SwapThisObstacle(GameObject obst, EnviroTypes currentEnviro, bool isStatic = true) {
        GameObject instantiated = null;
        if (obst.name.Contains("1x1")) {
            instantiated = Instantiate(obstaclesPrefabs[(int)currentEnviro * 3]);
            
            
        }
        else if (obst.name.Contains("2x1")) {
            instantiated = Instantiate(obstaclesPrefabs[1 + (int)currentEnviro * 3]);
        }
        else if (obst.name.Contains("2x2")) {
            instantiated = Instantiate(obstaclesPrefabs[2 + (int)currentEnviro * 3]);
        }

        instantiated.transform.SetParent(obst.transform.parent);
        // The copy is lowered by 0.005 per unit of x scale. Example: scale 2 lowers it by 0.01.
        instantiated.transform.localPosition = obst.transform.localPosition - new Vector3(0, obst.transform.localScale.x * 0.005f, 0);
        instantiated.transform.localRotation = obst.transform.localRotation;
        instantiated.transform.localScale = obst.transform.localScale;
        instantiated.transform.SetSiblingIndex(obst.transform.GetSiblingIndex());

        // Non-static copies get the same mesh offset as CreateObstacle and take the old object's
        // place in customObstaclesObjects. Static copies lose both collider and DragControl.
        if (!isStatic) {
            Destroy(instantiated.transform.Find("mesh").GetComponent<Collider>());
            foreach (Transform child in instantiated.transform) {
                if (child.name == "mesh")
                    continue;

                child.localPosition = new Vector3(instantiated.transform.Find("mesh").localPosition.x + 0.25f * (instantiated.transform.localScale.x - 1), instantiated.transform.Find("mesh").localPosition.y, instantiated.transform.Find("mesh").localPosition.z + 0.25f * (instantiated.transform.localScale.z - 1));
            }
            customObstaclesObjects.Remove(obst);
            customObstaclesObjects.Add(instantiated);

            instantiated.transform.Find("mesh").localPosition = new Vector3(instantiated.transform.Find("mesh").localPosition.x + 0.25f * (instantiated.transform.localScale.x - 1), instantiated.transform.Find("mesh").localPosition.y, instantiated.transform.Find("mesh").localPosition.z + 0.25f * (instantiated.transform.localScale.z - 1));
        }
        else {
            Destroy(instantiated.transform.Find("mesh").GetComponent<Collider>());
            Destroy(instantiated.transform.Find("mesh").GetComponent<DragControl>());
        }
        // Destroy is deferred by Unity to the end of the frame, so the old object still exists for
        // the rest of this frame.
        Destroy(obst);
    }

    /// <summary>
    /// Ground textures are indexed directly by the environment value, so both holder arrays need
    /// one entry per environment. Reading .material gives the renderer its own material instance.
    /// </summary>
    public void ConvertThisSlot(GameObject slot, EnviroTypes currentEnviro) {
        int index = (int)currentEnviro;
        slot.transform.Find("mesh02").GetComponent<MeshRenderer>().material.mainTexture = groundTexturesHolder[index].Texture;
        slot.transform.Find("mesh02").GetComponent<MeshRenderer>().material.SetTexture("Bumpmap", groundTexturesNormalHolder[index].Texture);
    }

    /// <summary>
    /// Checks the modes in order: PvE event, PvP, defense editor, then ruin generation. The
    /// pvpEnviro and obstaclesType values are shifted down by one before the cast; the PvE event
    /// value is cast as is. An active tutorial always forces GRASS.
    /// </summary>
    public EnviroTypes GetEnviroType()
    {

        EnviroTypes currentEnviro = EnviroTypes.GRASS;

        if (MegaManagerBattle.instance != null && MegaManagerBattle.instance.isPveEvent) {
            currentEnviro = (EnviroTypes)GlobalVariables.PveEvents.SelectedEvent.Obstacles;
        }
        else if (MegaManagerBattle.instance != null && MegaManagerBattle.instance.isPvP) {
            currentEnviro = (EnviroTypes)(GameDataManager.Instance.pvpEnviro[GlobalVariables.PvP.LEVEL] - 1);
        }
        else if (GridControl.instance.isDefenseEditor) {
            currentEnviro = (EnviroTypes)(GameDataManager.Instance.pvpEnviro[PlayerManager.Instance.player.GetBuildingLevelByBuildingType(BuildingType.DEFENSE)] - 1);
        }
        else {
            currentEnviro = (EnviroTypes)(GlobalVariables.ruinLevelGenerationData.obstaclesType - 1);
        }

        if (TutorialManager.instance.active) {
            currentEnviro = EnviroTypes.GRASS;
        }

        return currentEnviro;
    }

    public void AddSlot(SlotControl slot)
    {
        _slots.Add(slot);
    }

    /// <summary>
    /// The id is a list index with no range check, so an unknown id throws instead of returning
    /// null.
    /// </summary>
    public SlotControl GetSlotById(int id)
    {
        return _slots[id];
    }

    /// <summary>
    /// Rounds the position to the nearest cell and returns the index of the first slot containing
    /// it, or -1 if none does. Example: x 7.6 and z 3.4 test cell (8, 3).
    /// </summary>
    public int GetSlotIdForTransform(Transform transform)
    {
        Vector3 pos = transform.position;

        int x = Mathf.RoundToInt(pos.x);
        int z = Mathf.RoundToInt(pos.z);

        for (int i = 0, c = _slots.Count; i < c; i++)
        {
            SlotControl slot = _slots[i];
            if (slot.IsInSlot(x, z))
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Instantiates a slot just above the ground and initializes it. It is registered in both slot
    /// lists unless doNotPutIntoArray is set, retextured for non-grass environments, and its width
    /// and height are recorded in GridControl.
    /// </summary>
    public GameObject CreateSlot(int width, int height, int x, int z, bool doNotPutIntoArray = false) {
        x = 8;
        width = 15;
        height = 6;
        GameObject tempSlot = ObjectsInstantiator.LoadObject(UIAndCreationControl.instance.slotPrefab, new Vector3(x, 0.005f, z), UIAndCreationControl.instance.slotPrefab.transform.rotation);
        if (!doNotPutIntoArray)
        {
            instance.slotsObjects.Add(tempSlot);
            instance.AddSlot(tempSlot.GetComponent<SlotControl>());
        }

        if (GetEnviroType() != EnviroTypes.GRASS) {
            ConvertThisSlot(tempSlot, GetEnviroType());
        }

        tempSlot.GetComponent<SlotControl>().Init(width, height);
        GridControl.instance.slotWidthAndHeightIDs[x, z, 0] = width;
        GridControl.instance.slotWidthAndHeightIDs[x, z, 1] = height;

        // In the defense editor, registered slots also get a turret UI above them, which is added
        // to the alliance or normal editor's draft list to match the current mode.
        if (GridControl.instance.isDefenseEditor && !doNotPutIntoArray)
        {
            UISlotTurretsControl temp = UIManager.instance.CreateSlotTurretsAboveThisSlot(tempSlot);
            if (GlobalVariables.Defense.GO_TO_ALLIANCES) {
                AllianceDefenseEditorManager.instance.draftControlsOfUiSlots.Add(temp);
            }
            else {
                DefenseEditorManager.instance.draftControlsOfUiSlots.Add(temp);
            }
        }


        if (GridControl.instance.isDefenseEditor) {
            tempSlot.transform.SetParent(mainRoot.transform);
        }

        return tempSlot;
    }
}
