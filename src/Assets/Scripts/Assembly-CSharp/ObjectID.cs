/*
 * Holds per-object identity and state for a battle unit and links it to the TaskManager action it
 * is running. finishAction ends that action, and CallFinishVictory passes control to the end
 * sequence once the game is finished.
 */
using UnityEngine;

public class ObjectID : MonoBehaviour {
	
	public BattleObject	myBattleObject;
	public int 			uniqueId;
	public bool 		isMine;
	public int 			myID;
	public Titan		titanClass;
	public string 		defenseName;
	private bool 		_blocked;
	public bool 		blocked
	{
		get
		{
			return _blocked;
		}
		set
		{
			// Releasing a block also clears the MoveAndSelectComponent's moving flag. That
			// component is fetched in Start, so before Start this step is skipped.
			if(value == false && _blocked && _myMoveAndSelectControl != null)
			{
				_myMoveAndSelectControl.moving = false;
			}
			_blocked = value;
			
			
		}
	}
	
	public Vector3 	initialScale;

	
	private TaskManager.ActionTitan _currentAction;
	
	public TaskManager.ActionTitan currentAction
	{
		get{return _currentAction;}
		set{_currentAction = value;}
	}
	
	private MoveAndSelectComponent _myMoveAndSelectControl;

	// Use this for initialization
	void Start () 
	{
		initialScale = transform.localScale;
		_myMoveAndSelectControl = GetComponent<MoveAndSelectComponent>();
		
	}

	/// <summary>
	/// With a skill given, the action is finished only if it belongs to that skill; otherwise the
	/// call does nothing. The action reference is dropped when callFinishAction returns false and
	/// kept when it returns true.
	/// </summary>
	public void finishAction(Skill skill = null)
	{
		if(currentAction != null)
		{
			if(skill != null)
			{
				if(currentAction.skill == skill)
				{
					if(!TaskManager.instance.callFinishAction(currentAction))
					{
						currentAction = null;
					}
				}
				else
				{
					return;
				}
			}
			else
			{
				if(!TaskManager.instance.callFinishAction(currentAction))
				{
					currentAction = null;
				}
			}
		}
	}

	public void CallFinishVictory()
	{
		if(EndSequenceManager.instance != null && GlobalVariables.GAME_FINISHED)
		{
			EndSequenceManager.instance.CallAfterVictoryAnim();
		}
	}

}
