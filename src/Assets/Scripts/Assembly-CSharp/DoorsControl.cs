/*
 * Marks the door's tiles on the shared GridControl grid at Start and shows three damage stages
 * through switchStep. A normal door gives its own tile and the tiles on each side ID 7, pointing
 * at itself, and gives the tiles two away ID 778, pointing at the grid object. A door flagged
 * wonder claims just its own tile. It registers as a defense unless it is immune. InitForBoss
 * shows the shield, sets immunity and turns off the collider, and EndBossImunity undoes those
 * steps and registers the defense at that point. unregisterTheDoorForEndSequence clears the ID 7
 * tiles and leaves the 778 ones in place.
 */
using UnityEngine;


public class DoorsControl : MonoBehaviour
{
    public MeshRenderer step01;
    public MeshRenderer step02;
    public MeshRenderer step03;
    public GameObject shield;
    
	public bool wonder;
    private bool _step02Switched;
    private bool _step03Switched;
    private StatsControl _myStatsControl;

    private void OnDestroy()
    {
        step01 = null;
        step02 = null;
        step03 = null;
        shield = null;
        _myStatsControl = null;
    }

    private void Awake ()
	{

		// This runs in Awake, so GridControl.instance must already exist when the door is created.
		GridControl.instance.doorObject = this.gameObject;
		_myStatsControl = GetComponent<StatsControl>();
	}

	#region Use this for initialization

	private void Start ()
	{
		if(!_myStatsControl.currentImmunity)
		{
			ObjectCreationManager.AddDefense(new BattleObject(this.gameObject), true);
		}
		int x = Mathf.RoundToInt(transform.position.x);
		int z = Mathf.RoundToInt(transform.position.z);
		GridControl.instance.gridIDs[0, x,z] = 7;
		GridControl.instance.gridGameObjects[0, x,z] = this.gameObject;
		
		if(!wonder)
		{
			GridControl.instance.gridIDs[0, x-1 ,z] = 7;
            GridControl.instance.gridIDs[0, x + 1, z] = 7;
            
			GridControl.instance.gridGameObjects[0, x-1,z] = this.gameObject;
			GridControl.instance.gridGameObjects[0, x+1,z] = this.gameObject;
		
			GridControl.instance.gridIDs[0, x-2 ,z] = 778;
			GridControl.instance.gridIDs[0, x+2 ,z] = 778;
			
			GridControl.instance.gridGameObjects[0, x-2,z] = GridControl.instance.gameObject;
			GridControl.instance.gridGameObjects[0, x+2,z] = GridControl.instance.gameObject;
		}
	}

	#endregion Use this for initialization

	#region Other functions

	/// <summary>
	/// percentage is on a 0–100 scale. Example: 50 switches to step02 and returns true; a later
	/// call with 20 switches to step03. Each stage fires at most once, and the method returns true
	/// only on the call that switched. A drop from above 66 straight to 30 goes directly to step03.
	/// </summary>
	public bool switchStep (float percentage)
	{
		if (percentage > 33 && percentage <= 66 && !_step02Switched)
		{
			_step02Switched = true;
            SoundManager.instance.playSound(Sounds.SID_BIG_DOOR_BREAK01, false);
			step01.enabled = false;
			step02.enabled = true;
			step03.enabled = false;
			return true;
		} 
		if (percentage <= 33 && !_step03Switched)
		{
			_step03Switched = true;
			SoundManager.instance.playSound(Sounds.SID_BIG_DOOR_BREAK02, false);
			step01.enabled = false;
			step02.enabled = false;
			step03.enabled = true;
			return true;
		}
		return false;
	}
	public void InitForBoss()
	{
		shield.SetActive(true);
		_myStatsControl.currentImmunity = true;
		GetComponent<MoveAndSelectComponent>().myCollider.enabled = false;
	}
	public void EndBossImunity()
	{
		_myStatsControl.currentImmunity = false;
		iTween.FadeTo(shield, 0f, 1f);
		GetComponent<MoveAndSelectComponent>().myCollider.enabled = true; 
		ObjectCreationManager.AddDefense(new BattleObject(this.gameObject), true);
	}
	public void unregisterTheDoorForEndSequence()
	{
		int x = Mathf.RoundToInt(transform.position.x);
		int z = Mathf.RoundToInt(transform.position.z);
		GridControl.instance.gridIDs[0, x,z] = 0;
		GridControl.instance.gridGameObjects[0, x,z] = null;
		if(!wonder)
		{
			GridControl.instance.gridIDs[0, x-1 ,z] = 0;
			GridControl.instance.gridIDs[0, x+1 ,z] = 0;
			
			GridControl.instance.gridGameObjects[0, x-1,z] = null;
			GridControl.instance.gridGameObjects[0, x+1,z] = null;
		}
	}
	#endregion Other functions
}
