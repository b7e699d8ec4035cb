/*
 * Treats a slot as a width×height rectangle on the grid, anchored at its rounded position. Outside
 * play mode, Update keeps the slot's size written into GridControl.slotWidthAndHeightIDs at its
 * current tile. The register methods also unregister ID 777 from the tiles under the slot and
 * register it again on tiles the slot has left. In play, testForHavingDefensesAndUpdate collects
 * counted defenses standing in a band of tiles around the slot and links each one back to the
 * slot. When any are found, or in the defense editor, a barrier row is added to AStar.MAX_Z and
 * the barrier is shown. removeDefenseAndTestToDestroyBarier takes the barrier down when the last
 * listed defense is removed.
 */
using System.Collections.Generic;
using UnityEngine;

public class SlotControl : MonoBehaviour
{

	public int width;
	public int height;
	

    /// <summary>
    /// These bounds are set by Init; maxX and maxZ are the minimum values plus width and height.
    /// </summary>
    private int minX;
	private int minZ;
	private int maxX;
	private int maxZ;

	/// <summary>
	/// Tile where the size was last written; it stays {-1,-1} until registerSlot first runs.
	/// </summary>
	private int[] _lastrRegisteredTile;
	/// <summary>
	/// Tiles that were unregistered from ID 777 under the slot on the last call. They are
	/// registered again when the slot moves or is removed.
	/// </summary>
	private List<int[]> _lastUnRegisteredTiles;

  
    public GameObject barrierRoot;
    public GameObject barrier;
    private List<GameObject> _myDefenses;
	/// <summary>
	/// Z of the barrier row added to AStar.MAX_Z. It is set in testForHavingDefensesAndUpdate and
	/// taken out in destroyBarier.
	/// </summary>
	private int _myBarrierZ;

	
	private bool _showWindow;
	private Rect _windowRect = new Rect(410, 50, 300, 200);
	private string _slotName = "SomeSlot";

    private void OnDestroy()
    {
        barrierRoot = null;
        barrier = null;
        _lastUnRegisteredTiles.Clear();
        _lastUnRegisteredTiles = null;
        CleanUpUtils.CleanUp(ref _myDefenses);
    }


    void Awake()    
    {
     
        _lastrRegisteredTile = new[]{-1, -1};
		_lastUnRegisteredTiles = new List<int[]>();
		_myDefenses = new List<GameObject>();
        
       
        
    }

	/// <summary>
	/// Example: at position (10.4, 0, 5.6) with width 3 and height 2, the bounds are minX 10, minZ
	/// 6, maxX 13, maxZ 8.
	/// </summary>
	public void Init (int inWidth, int inHeight)
	{
		width = inWidth;
		height = inHeight;
        
		Vector3 pos = transform.position;

        minX = Mathf.RoundToInt(pos.x);
        minZ = Mathf.RoundToInt(pos.z);

        maxX = minX + width;
        maxZ = minZ + height;
	}

    public bool IsInSlot(int x, int z)
    {
        // Both bounds are inclusive, so a width-3 slot at x 10 accepts x from 10 through 13.
        return x >= minX && x <= minX + width && z >= minZ && z <= minZ + height;
    }

    /// <summary>
    /// For each axis, picks whichever bound lies farther from the point. Example: minX 10, maxX 13
    /// and x 11 give 13. A tie also gives the max bound.
    /// </summary>
    public int[] GetTheMostDistantPointForCoordinates(int x, int z)
    {
        return new int[]{GetDistantValue(x, minX, maxX), GetDistantValue(z, minZ, maxZ)};
    }

    private static int GetDistantValue(int value, int min, int max)
    {
        int dif1 = Abs(value - min);
        int dif2 = Abs(value - max);
        return dif1 > dif2 ? min : max;
    }

    private static int Abs(int value)
    {
        return value < 0 ? -value : value;
    }

    /// <summary>
    /// Scans width columns from the slot's x and 2×height rows starting height below its z,
    /// covering z−height through z+height−1. A defense counts when
    /// Tools.IsTheIdDefenseToCountForSlotBarier accepts its ID, or its ID is 5, 11 or 12, and its
    /// rounded position falls on a scanned tile. Each counted defense is appended to _myDefenses
    /// and given this slot as its myDefenseSlotControl.
    /// </summary>
    public bool testForHavingDefensesAndUpdate(bool justCheck = false)
    {
        int x = Mathf.RoundToInt(transform.position.x);
        int z = Mathf.RoundToInt(transform.position.z) - height;
        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height*2; j++)
            {
                foreach(BattleObject globalObject in ObjectCreationManager.ALL_DEFENSES)
                {
                    if(globalObject != null && globalObject.obj != null)
                    {
                        if(Tools.IsTheIdDefenseToCountForSlotBarier(globalObject.objectId.myID) || 
                           globalObject.objectId.myID == 5 || 
                           globalObject.objectId.myID == 11 || 
                           globalObject.objectId.myID == 12)
                        {
                            int globalX = Mathf.RoundToInt(globalObject.transform.position.x);
                            int globalZ = Mathf.RoundToInt(globalObject.transform.position.z);
                            if (x + i == globalX && z + j == globalZ)
                            {
                                _myDefenses.Add(globalObject.obj);
                                globalObject.statsControl.myDefenseSlotControl = this;
                            }
                        }
							
                    }
                }
            }
        }
        // The barrier sits on the last scanned row, which is the slot's z plus height minus 1.
        // Example: a slot at z 6 with height 2 gives 7.
        _myBarrierZ = z+height+height-1;
        // With justCheck set, defenses are collected and the barrier row is computed, but the
        // barrier and AStar are left untouched.
        if(!justCheck)
        {
            createBarier();
        }
        
        return _myDefenses.Count > 0;
    }


    /// <summary>
    /// Returns true when z lies in rows z−height through z+height−1 around the slot, width is above
    /// zero, and ALL_DEFENSES holds at least one live entry. Defense positions are not compared
    /// here.
    /// </summary>
    public bool TestForHavingTHISDefenses(int z)
    {
        int x = Mathf.RoundToInt(transform.position.x);
        int testZ = Mathf.RoundToInt(transform.position.z) - height;
        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height*2; j++)
            {
                foreach(BattleObject globalObject in ObjectCreationManager.ALL_DEFENSES)
                {
                    if(globalObject != null && globalObject.obj != null)
                    {
                        if(testZ + j == z)
                        {
                            return true;
                        }
                    }
                }
            }
        }
        
        return false;
    }
       

    private void createBarier()
    {
       
        // In the defense editor the barrier is raised even with no defenses. MAX_Z is sorted after
        // each add so it stays in order.
        if(_myDefenses.Count > 0 || GridControl.instance.isDefenseEditor)
        {
			AStar.MAX_Z.Add (_myBarrierZ);
			AStar.MAX_Z.Sort();

            barrierRoot.SetActive(true);
            barrier.SetActive(true);
        }
        else
        {
            // With no defenses the whole barrier root is hidden. destroyBarier, by contrast, hides
            // only the barrier itself.
            barrierRoot.SetActive(false);
        }
    }

    /// <summary>
    /// Removing a defense that is not in the list leaves the list as it is. The barrier is torn
    /// down whenever the count is zero after the removal.
    /// </summary>
    public void removeDefenseAndTestToDestroyBarier(GameObject defense)
    {
        _myDefenses.Remove(defense);

        if(_myDefenses.Count == 0)
        {
            destroyBarier();
        }
    }
    
    private void destroyBarier()
    {

		// List.Remove takes out one occurrence of the row, matching the single add made by
		// createBarier.
		AStar.MAX_Z.Remove(_myBarrierZ);
		AStar.MAX_Z.Sort();

        barrier.SetActive(false);
    }

    void Update()
    {
        // In the editor, outside the defense editor, the slot re-registers every frame, so a slot
        // being dragged keeps its grid entry on its current tile.
        if (GlobalVariables.IN_PLAY_MODE || GridControl.instance.isDefenseEditor)
        {
            return;
        }
        registerSlot();
    }

    void OnMouseUp()
    {
        if (GlobalVariables.IN_PLAY_MODE)
        {
            return;
        }
        _showWindow = true;
    }

    public void unregisterOfObstaclesAndSlot()
    {
        int x = Mathf.RoundToInt(transform.position.x);
        int z = Mathf.RoundToInt(transform.position.z);

        // Clears the size entry at the slot's current tile.
        GridControl.instance.slotWidthAndHeightIDs[x, z, 0] = 0;
        GridControl.instance.slotWidthAndHeightIDs[x, z, 1] = 0;


        // Each tile freed on the last unregister gets ID 777 registered again, unless it lies
        // inside the width×height rectangle of some slot in slotsObjects. This slot is checked too
        // if it is listed there.
        bool shouldUnregisterFromUnwakablesList = true;
        for (int c = 0; c < _lastUnRegisteredTiles.Count; c++)
        {
            int[] pair = _lastUnRegisteredTiles[c];
            shouldUnregisterFromUnwakablesList = true;
            for (int i = 0; i < ObjectCreationManager.instance.slotsObjects.Count; i++)
            {
                GameObject slotObject = ObjectCreationManager.instance.slotsObjects[i];
                if (slotObject != null)
                {
                    int slotX = Mathf.RoundToInt(slotObject.transform.position.x);
                    int slotZ = Mathf.RoundToInt(slotObject.transform.position.z);
                    SlotControl slotControl = slotObject.GetComponent<SlotControl>();
                    int slotWidth = slotControl.width;
                    int slotHeight = slotControl.height;
                    for (int j = 0; j < slotWidth; j++)
                    {
                        for (int k = 0; k < slotHeight; k++)
                        {
                            if (pair[0] == slotX + j && pair[1] == slotZ + k)
                            {
                                shouldUnregisterFromUnwakablesList = false;
                                break;
                            }
                        }
                        if (!shouldUnregisterFromUnwakablesList)
                        {
                            break;
                        }
                    }
                }
            }
            if (shouldUnregisterFromUnwakablesList)
            {
                GridControl.instance.registerMeOnGrid(777, GridControl.instance.gameObject, pair[0], pair[1], false);
            }
        }
    }

    public void registerSlot()
    {
        DebugUtils.Log(GetHashCode() + " here ", Color.green);
        int x = Mathf.RoundToInt(transform.position.x);
        int z = Mathf.RoundToInt(transform.position.z);
        // -1 means nothing has been written yet. Otherwise the previous tile's entry is cleared
        // first, so a moved slot leaves no stale size behind.
        if (_lastrRegisteredTile[0] != -1)
        {
            GridControl.instance.slotWidthAndHeightIDs[_lastrRegisteredTile[0], _lastrRegisteredTile[1], 0] = 0;
            GridControl.instance.slotWidthAndHeightIDs[_lastrRegisteredTile[0], _lastrRegisteredTile[1], 1] = 0;
        }
        _lastrRegisteredTile[0] = x;
        _lastrRegisteredTile[1] = z;
        GridControl.instance.slotWidthAndHeightIDs[x, z, 0] = width;
        GridControl.instance.slotWidthAndHeightIDs[x, z, 1] = height;
    }

    /// <summary>
    /// First gives back the tiles freed last time, using the same covered-by-a-slot check as
    /// unregisterOfObstaclesAndSlot. It then records every tile of the current rectangle and
    /// unregisters ID 777 from each. Example: at (10,6) with width 2 and height 1 it records {10,6}
    /// and {11,6}.
    /// </summary>
    public void unregisterAllUnwakalblesBeneathAndRegisterOnBordersNewUnwakabless()
    {
        int x = Mathf.RoundToInt(transform.position.x);
        int z = Mathf.RoundToInt(transform.position.z);


        bool shouldUnregisterFromUnwakablesList = true;
        foreach (int[] pair in _lastUnRegisteredTiles)
        {
            shouldUnregisterFromUnwakablesList = true;
            foreach (GameObject slotObject in ObjectCreationManager.instance.slotsObjects)
            {
                if (slotObject != null)
                {
                    int slotX = Mathf.RoundToInt(slotObject.transform.position.x);
                    int slotZ = Mathf.RoundToInt(slotObject.transform.position.z);
                    for (int i = 0; i < slotObject.GetComponent<SlotControl>().width; i++)
                    {
                        for (int j = 0; j < slotObject.GetComponent<SlotControl>().height; j++)
                        {
                            if (pair[0] == slotX + i && pair[1] == slotZ + j)
                            {
                                shouldUnregisterFromUnwakablesList = false;
                                break;
                            }
                        }
                        if (!shouldUnregisterFromUnwakablesList)
                        {
                            break;
                        }
                    }
                }
            }
            if (shouldUnregisterFromUnwakablesList)
            {
                GridControl.instance.registerMeOnGrid(777, GridControl.instance.gameObject, pair[0], pair[1], false);
            }
        }
      
        // The list is replaced, so the next call gives back exactly the tiles covered now.
        _lastUnRegisteredTiles = new List<int[]>();
        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                _lastUnRegisteredTiles.Add(new[]{x + i, z + j});
                GridControl.instance.unregisterMeFromGrid(777, x + i, z + j);
            }
        }
    }
}
