/*
 * Writes ID (778 by default) on layer 0 of GridControl's grid at the object's rounded tile,
 * pointing at the grid object. Outside play mode it follows the object as it moves.
 */
using UnityEngine;


public class UnwalkableControl : MonoBehaviour {

	public int ID = 778;
    	
	private int[] _lastTile;
    void Awake()
    {
        _lastTile = new int[2];
    }


	void Start ()
    {
        int x = Mathf.RoundToInt(transform.position.x);
        int z = Mathf.RoundToInt(transform.position.z);

        // For an out-of-range start position nothing is written, and _lastTile stays at {0,0} from
        // Awake.
        if(Tools.CheckIfTileInRange(x,z))
		{
			GridControl.instance.gridIDs[0, x,z] = ID;
			GridControl.instance.gridGameObjects[0, x,z] = GridControl.instance.gameObject;

            _lastTile[0] = x;
            _lastTile[1] = z;
        }
	}
	void Update()
	{
		if(GlobalVariables.IN_PLAY_MODE)
		{
			return;
		}
        int x = Mathf.RoundToInt(transform.position.x);
        int z = Mathf.RoundToInt(transform.position.z);
		if(Tools.CheckIfTileInRange(x,z))
		{
            // On a tile change the old tile is cleared. The new tile is claimed only when it holds
            // 0 or 777; otherwise _lastTile keeps the old tile, so the clearing repeats each frame
            // until the object reaches a free tile.
            if (x != _lastTile[0] || z != _lastTile[1])  
			{
				GridControl.instance.gridIDs[0, _lastTile[0],_lastTile[1]] = 0;
				GridControl.instance.gridGameObjects[0, _lastTile[0],_lastTile[1]] = null;

                if (GridControl.instance.gridIDs[0, x, z] == 0 || GridControl.instance.gridIDs[0, x, z] == 777) 
                {

                    GridControl.instance.gridIDs[0, x, z] = ID;
                    GridControl.instance.gridGameObjects[0, x, z] = GridControl.instance.gameObject;
                    _lastTile[0] = x;
                    _lastTile[1] = z;
                }
			}
		}

	}
}
