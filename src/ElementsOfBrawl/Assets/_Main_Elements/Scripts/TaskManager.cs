/*
 * Queues per-titan orders, either moves or skill uses, and runs them one at a time per titan; it
 * also keeps on-screen route markers per titan ID. addAction appends to a titan's queue,
 * executeActions starts the head of every queue, and callFinishAction removes a finished action
 * and starts the next. Each action is stamped with the current
 * UIBattlePauseButtonControl.PAUSE_ID, so orders issued under another ID replace a titan's queue
 * instead of extending it. A separate move-then-cast path hands MoveAndSelectComponent a request
 * object, and checkIfInSkillRangeAndExecuteSkill fires the skill once the titan is in range.
 */
using UnityEngine;
using System.Collections.Generic;

public class TaskManager : MonoBehaviour {

	/// <summary>
	/// Marker sets currently shown, at most one per titan ID, because addTheTitanMarker clears the
	/// old set first.
	/// </summary>
	private List<TitansMarkes> _currentMarkers;
	/// <summary>
	/// Per-titan action queue: index 0 is the running or next action, and a key is removed once its
	/// list empties.
	/// </summary>
	private ObmelorDictionary<GameObject, List<ActionTitan>> _actions;

	/// <summary>
	/// Each new TaskManager overwrites this in Awake; OnDestroy clears it only if it still points
	/// here.
	/// </summary>
	public static TaskManager instance;

    public enum TitanActionType
    {
        MOVE_TO_TILE,
        USE_SKILL
    }
	/// <summary>
	/// One queued order. target or targetTile is used depending on the type and skill, and pauseID
	/// is the PAUSE_ID value at the time it was added.
	/// </summary>
	public class ActionTitan
	{
		public TitanActionType type;
		public GameObject titan;
		public GameObject target;
		public int[] targetTile;
		public Skill skill;
	    public uint pauseID;
	}

	/// <summary>
	/// Move-then-cast request; each addTravelingToSkillRangeTitan overload fills only one of target
	/// or targetTile. target wins when choosing the destination, but targetTile wins in the range
	/// check.
	/// </summary>
	public class MoveToRangePositionAndApplySkillToTargetClass
	{
		public GameObject titan;
		public float range;
		public Skill skill;
		public GameObject target;
		public int[] targetTile;
	}

	void OnDestroy(){
        CleanUpUtils.CleanUp(ref _currentMarkers);
        CleanUpUtils.CleanUp(ref _actions);
        if (instance==this){
            instance = null;
        }
	}


	void Awake () {

		instance = this;
		_currentMarkers = new List<TitansMarkes> ();
		_actions = new ObmelorDictionary<GameObject, List<ActionTitan>> ();
	}


	/// <summary>
	/// Drops the titan's whole queue and unblocks any queued skills, removing their initial button
	/// effect. If a skill was cancelled and a two-element tile is given, a "tid_commands_canceled"
	/// text floats at that tile and the titan's skill text objects are destroyed and replaced with
	/// an empty list. A null titan or one with no queue is ignored.
	/// </summary>
	public void removeActionsForThisTitan(GameObject titan,int[] targetTile = null)
	{
		if (titan != null && _actions.ContainsKey (titan)) {
			var canceled = false;
			foreach (var a in _actions[titan]) {
				if (a.type == TitanActionType.USE_SKILL) {
					a.skill.withInitialEffectOnButton = false;
					a.skill.blocked = false;
					canceled = true;
				}
			}
			if (canceled && targetTile != null && targetTile.Length == 2) {
				// The tile's x and y become world x and z at height 0.
				UIManager.instance.CreateFloatingTextAboveTarget(new Vector3(targetTile[0],0.0f,targetTile[1]),"tid_commands_canceled" );
				foreach(var skillText in SkillsManager.instance.skillsObjects[titan]){
					Destroy(skillText);
				}
				SkillsManager.instance.skillsObjects[titan] = new List<GameObject>();
			}

			_actions.Remove (titan);
		}
	}

	/// <summary>
	/// A queue from a different PAUSE_ID is discarded first. A move then clears whatever remains,
	/// with the cancel text shown at its target tile, and starts a new queue, so the titan is left
	/// with just that move. A skill use is appended after the remaining actions, and its skill
	/// stays blocked until it runs or is cancelled.
	/// </summary>
	public void addAction(TitanActionType type,GameObject titan, GameObject target,int[] targetTile, Skill skill)
	{
        ActionTitan a = new ActionTitan();
        a.type = type;
        a.titan = titan;    
        a.target = target;
        a.targetTile = targetTile;
        a.skill = skill;
        a.pauseID = UIBattlePauseButtonControl.PAUSE_ID;
		//if we are doing something with this titan, we should clean it if we are uing the idle preview action
		if (_actions.ContainsKey (titan) && _actions [titan] [0].pauseID != UIBattlePauseButtonControl.PAUSE_ID) {
			removeActionsForThisTitan(titan);
		}
		if (a.type == TitanActionType.MOVE_TO_TILE) {
			removeActionsForThisTitan(titan,targetTile);
			// For a non-null titan the removal just above has already deleted the key, so this
			// always creates a fresh list.
			if (_actions.ContainsKey (titan)) {
					_actions [titan].Add (a);
			} else {
					_actions.Add (titan, new List<ActionTitan> () { a });
			}
		} else {//not moving..
            //block the button
            a.skill.blocked = true;
            if (_actions.ContainsKey(titan))
            {
                _actions[titan].Add(a);
            }
            else
            {
                _actions.Add(titan, new List<ActionTitan>() { a });
            }
        }
    }

    /// <summary>
    /// Starts only the head of each queue; the rest run one by one as callFinishAction advances.
    /// </summary>
    public void executeActions()
    {
        foreach(var actionQueue in _actions)
        {
            executeAction(actionQueue.Value[0]);
        }
    }

    /// <summary>
    /// Returns false if the titan has no queue, or if the action is not in it, in which case the
    /// whole queue is dropped. Otherwise it unblocks a skill, removes the action, clears the
    /// titan's currentAction, deletes an emptied queue and starts the new head, so one finish
    /// chains straight into the next order.
    /// </summary>
    public bool callFinishAction(ActionTitan a)
    {
        if(!_actions.ContainsKey(a.titan))
        {
            return false;

        }
        if(!_actions[a.titan].Contains(a))
        {
            _actions.Remove(a.titan);
            return false;
        }

        if(a.type==TitanActionType.USE_SKILL)
        {
            a.skill.blocked = false;
			a.skill.withInitialEffectOnButton = false;
		}
        _actions[a.titan].Remove(a);
        a.titan.GetComponent<ObjectID>().currentAction = null;
        if (_actions[a.titan].Count == 0)
        {
            _actions.Remove(a.titan);
        }
        if (_actions.ContainsKey(a.titan) && _actions[a.titan].Count>0)
        {
            executeAction(_actions[a.titan][0]);
        }
        a = null;
        return true;
    }
    
    private void executeAction(ActionTitan a)
    {
        // Recorded on the titan's ObjectID; callFinishAction clears it again.
        a.titan.GetComponent<ObjectID>().currentAction = a;
        switch (a.type)
        {
            case TitanActionType.MOVE_TO_TILE:
                // The start tile is the titan's position rounded to grid x and z, e.g. (3.6, 0,
                // 1.2) → [4, 1].
                int[] firstTileb = { Mathf.RoundToInt(a.titan.transform.position.x), Mathf.RoundToInt(a.titan.transform.position.z) };
                a.titan.GetComponent<MoveAndSelectComponent>().InitMove(firstTileb, a.targetTile, false);
                break;
            case TitanActionType.USE_SKILL:
                // The skill is unblocked as soon as it starts, not when it finishes.
                a.skill.blocked = false;
                // Type codes with a SkillsManager handler first run applySkill and then call the
                // matching handler. Object handlers get a.target, and tile handlers get
                // targetTile[0] and targetTile[1]. One listed code runs only applySkill. Any other
                // code goes straight to TitansPilotComponent.ExecuteSkill, without setting
                // SkillsManager's current battle component.
                switch(a.skill.type)
                {
                    case 3:
                        applySkill(a);
                        SkillsManager.instance.ApplyChargeSkillToThisObject(a.target);
                    break;
                    case 8:
                        applySkill(a);
                        SkillsManager.instance.ApplyLaserBeamSkillToThisObject(a.target);
                        break;
                    case 4:
                        applySkill(a);
                        SkillsManager.instance.ApplyMissileRainSkillToThisTile(a.targetTile[0],a.targetTile[1]);
                        break;
					case 24:
						applySkill(a);
						SkillsManager.instance.ApplyTrembleSkillToThisTile(a.targetTile[0],a.targetTile[1]);
						break;
					case 23:
						applySkill(a);
						SkillsManager.instance.ApplyVibrationSkillToThisTile(a.targetTile[0],a.targetTile[1]);
						break;
                    case 17:
                        applySkill(a);
                        SkillsManager.instance.ApplyTeleportSkillToThisTile(a.targetTile[0], a.targetTile[1]);
                        break;
                    case 10:
                        applySkill(a);
                        SkillsManager.instance.ApplyRepairSkillToThisObject(a.target);
                        break;
                    case 15:
                        applySkill(a);
                        SkillsManager.instance.ApplyFriendlyShieldSkillToThisObject(a.target);
                        break;
                    case 2:
                        applySkill(a);
                        break;
                    default:
                        a.titan.GetComponent<TitansPilotComponent>().ExecuteSkill(a.skill);
                        break;
                }
                break;
        }
    }

	/// <summary>
	/// Object-targeted variant: the destination is the target's rounded position when this is
	/// called, not where the target later moves.
	/// </summary>
	public void addTravelingToSkillRangeTitan(GameObject titan, GameObject traget, float range, Skill skill)
	{
		MoveToRangePositionAndApplySkillToTargetClass m = new MoveToRangePositionAndApplySkillToTargetClass ();
		m.titan = titan;
		m.target = traget;
		m.range = range;
		m.skill = skill;

		executeTravelingTitan (m);
	}

	/// <summary>
	/// Tile-targeted variant; calls RemoveThisSkill on the skill before the move starts.
	/// </summary>
	public void addTravelingToSkillRangeTitan(GameObject titan, int[] targetTile, float range, Skill skill)
	{
		MoveToRangePositionAndApplySkillToTargetClass m = new MoveToRangePositionAndApplySkillToTargetClass ();
		m.titan = titan;
		m.targetTile = targetTile;
		m.range = range;
		m.skill = skill;
		skill.RemoveThisSkill ();
		executeTravelingTitan (m);
	}

	/// <summary>
	/// Sends the titan from its rounded tile to the destination tile and passes m to InitMove. The
	/// move flag here is true, while executeAction's plain move passes false.
	/// </summary>
	private void executeTravelingTitan(MoveToRangePositionAndApplySkillToTargetClass m)
	{
		int[] firstTileb = { Mathf.RoundToInt(m.titan.transform.position.x), Mathf.RoundToInt(m.titan.transform.position.z) };
		int[] lastTileb;
		if (m.target != null) {
			lastTileb = new int[]{ Mathf.RoundToInt(m.target.transform.position.x), Mathf.RoundToInt(m.target.transform.position.z) };
		} else {
			lastTileb = new int[]{m.targetTile[0],m.targetTile[1]};
		}


		m.titan.GetComponent<MoveAndSelectComponent>().InitMove(firstTileb, lastTileb, true, null, m,false);
	}

	/// <summary>
	/// Returns true when the request is finished: either the skill fired, or the titan, the skill
	/// or both targets are missing. Returns false when the titan is out of range, when something
	/// blocks the line between titan and target, or when the skill type has no case here.
	/// </summary>
	public bool checkIfInSkillRangeAndExecuteSkill(MoveToRangePositionAndApplySkillToTargetClass m)
	{
		if (m.titan == null || (m.target == null && m.targetTile == null) || m.skill == null) {
			return true;
		}
		// Measures to targetTile when it is set, as a point at y = 0, and to the target object's
		// position otherwise.
		float distToCheck = Tools.GetTileBasedDistance ( m.titan.transform.position, m.targetTile != null ? new Vector3( m.targetTile[0],0.0f,m.targetTile[1]): m.target.transform.position);

		if (distToCheck <= m.range) {
			switch (m.skill.type) {
				case 3: 
					applySkill (m);
					SkillsManager.instance.ApplyChargeSkillToThisObject (m.target);
					return true;
				case 10: 
					applySkill (m);
					SkillsManager.instance.ApplyRepairSkillToThisObject (m.target);
					return true;
				case 15: 
					applySkill (m);
					SkillsManager.instance.ApplyFriendlyShieldSkillToThisObject (m.target);
					return true;
				case 8: 
					//do some check first, if obstacle in the way...
					if (!Tools.FindIfObstaclesBeetweenObjects (m.titan.transform.position, m.target.transform)) {
						applySkill (m);
						SkillsManager.instance.ApplyLaserBeamSkillToThisObject (m.target);
						return true;
					} else {
						return false;
					}
				case 4: 
					applySkill (m);
					SkillsManager.instance.ApplyMissileRainSkillToThisTile (m.targetTile[0],m.targetTile[1]);
					return true;
				case 24:
					applySkill(m);
					SkillsManager.instance.ApplyTrembleSkillToThisTile(m.targetTile[0],m.targetTile[1]);
					return true;
				case 23:
					applySkill(m);
					SkillsManager.instance.ApplyVibrationSkillToThisTile(m.targetTile[0],m.targetTile[1]);
					return true;
				case 17: 
					applySkill (m);
					SkillsManager.instance.ApplyTeleportSkillToThisTile (m.targetTile[0],m.targetTile[1]);
					return true;
			}
		} else {
			return false;
		}
		return false;
	}

    /// <summary>
    /// Replaces this titan ID's markers with copies of the given objects. Each copy except the line
    /// takes its source's parent and local scale, and null or empty arguments leave that slot null.
    /// The source objects are not changed.
    /// </summary>
    public void addTheTitanMarker(string titanID, GameObject line, GameObject finalIcon, GameObject rangePlane, GameObject targetIcon,List<GameObject> dots)
	{
		cleanPreviousMarkersIfExists (titanID);
		TitansMarkes t = new TitansMarkes ();
		t.titanID = titanID;
		if (line != null) {
			GameObject l = ObjectsInstantiator.LoadObject (line, line.transform.position, line.transform.rotation);
			t.line = l;
		}
		if (finalIcon != null) {
			GameObject l = ObjectsInstantiator.LoadObject (finalIcon, finalIcon.transform.position, finalIcon.transform.rotation);
			l.transform.SetParent(finalIcon.transform.parent);
			l.transform.localScale = finalIcon.transform.localScale;
			t.finalIcon = l;
		}	
		if (rangePlane != null) {
			GameObject l = ObjectsInstantiator.LoadObject (rangePlane, rangePlane.transform.position, rangePlane.transform.rotation);
			l.transform.SetParent(rangePlane.transform.parent);
			l.transform.localScale = rangePlane.transform.localScale;
			t.rangePlane = l;
		}
		if (targetIcon != null) {
			GameObject l = ObjectsInstantiator.LoadObject (targetIcon, targetIcon.transform.position, targetIcon.transform.rotation);
			l.transform.SetParent(targetIcon.transform.parent);
			l.transform.localScale = targetIcon.transform.localScale;
			t.targetIcon = l;
		}
		if (dots != null && dots.Count > 0) {
			List<GameObject> tempDots = new List<GameObject>();
			foreach(var dot in dots)
			{
				GameObject l = ObjectsInstantiator.LoadObject (dot, dot.transform.position, dot.transform.rotation);
				l.transform.SetParent(dot.transform.parent);
				l.transform.localScale = dot.transform.localScale;
				tempDots.Add(l);

			}
			t.dots = tempDots;
		}
		_currentMarkers.Add(t);
	}

    /// <summary>
    /// Destroys the first marker set with this titan ID and forgets it. Removal waits until after
    /// the loop, so the list is not changed while it is being enumerated.
    /// </summary>
    public void cleanPreviousMarkersIfExists(string titanID)
	{
		TitansMarkes t = null;
		foreach (var titan in _currentMarkers) {
			if (titan.titanID == titanID) {
				Destroy (titan.line);
				Destroy (titan.finalIcon);
				Destroy (titan.rangePlane);
				Destroy (titan.targetIcon);
				if (titan.dots != null) {
					foreach(GameObject obj in titan.dots){
						Destroy (obj);
					}
				}
				t = titan;
				break;
			}
		}
		if (t != null) {
			_currentMarkers.Remove (t);
		}
	}

	/// <summary>
	/// Destroys every marker set and then starts a fresh list instead of clearing the old one in
	/// place.
	/// </summary>
	public void cleanMarkers(){
			foreach (var t in _currentMarkers) {
				Destroy (t.line);
				Destroy (t.finalIcon);
				Destroy (t.rangePlane);
				Destroy (t.targetIcon);
				if (t.dots != null) {
					foreach(GameObject obj in t.dots){
						Destroy (obj);
					}
				}
			}
			_currentMarkers = new List<TitansMarkes>();
	}


	/// <summary>
	/// One titan's shown markers; any field stays null when its argument was null.
	/// </summary>
	private class TitansMarkes
	{
		public string titanID;
		public GameObject line;
		public GameObject finalIcon;
		public GameObject rangePlane;
		public GameObject targetIcon;
		public List<GameObject> dots;
	}

    /// <summary>
    /// Sets the static CURRNET_BATTLE_COMPONENT_FOR_SKILL and its CurrentSkill before ExecuteSkill,
    /// and leaves them set for the SkillsManager handler that executeAction calls next.
    /// </summary>
    private void applySkill(ActionTitan a)
    {
        SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL = a.titan.GetComponent<BattleComponent>();
        SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill = a.skill;
        SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL.GetComponent<TitansPilotComponent>().ExecuteSkill(a.skill);

    }
    /// <summary>
    /// Same steps for a move-then-cast request, used by checkIfInSkillRangeAndExecuteSkill.
    /// </summary>
    private void applySkill(MoveToRangePositionAndApplySkillToTargetClass c)
    {
        SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL = c.titan.GetComponent<BattleComponent>();
        SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill = c.skill;
        SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL.GetComponent<TitansPilotComponent>().ExecuteSkill(c.skill);

	}
}
