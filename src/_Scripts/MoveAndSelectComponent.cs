/*
 * Drives grid-based movement, facing and click selection for one unit. InitMove checks the unit
 * can act, finds or takes an AStar path, reserves the first step's tile through GridControl and
 * starts _linearMovement toward it. Update advances the tween and calls FinishedMove when a step
 * ends; FinishedMove searches again from the reached tile and starts the next step until the path
 * runs out or _stop is set, and StopMoving then frees nearby tiles and registers the current one.
 * LateUpdate eases the body or turret toward _lookAtTarget and, every 0.4 seconds, retries a
 * blocked path. OnMouseUp uses the static SELECTED_OBJECT, shared by all instances, either to
 * select this unit or to send the selected one to attack it.
 */
using UnityEngine;

public class MoveAndSelectComponent : MonoBehaviour {

	/// <summary>
	/// Static flag shared by all instances; while true, a click on an attacker unit is handled as
	/// an attack order rather than a selection, and OnMouseUp clears it once that order is taken.
	/// </summary>
	public static bool NEXT_ATTACK_FROM_AI_TITAN = false;

	/// <summary>
	/// The single selected unit across all instances; OnMouseUp and OnMouseUpForDefenceObjects
	/// replace it, and a null value or a null obj means nothing is selected.
	/// </summary>
	public static SelectedTitan SELECTED_OBJECT = null;
	
	/// <summary>
	/// Per-step tween: each InitMove, FinishedMove or door exit restarts it toward one point, and
	/// IsMoving turning false is what ends a step in Update.
	/// </summary>
	private LinearMovementComponent _linearMovement = new LinearMovementComponent();
	
	/// <summary>
	/// Percent bonus on movement speed; charging sets it to 200, which triples speed, and unit ID 5
	/// resets it to 0 on an ordinary move.
	/// </summary>
	public float currentIncreaseSpeedValue = 0f;
	
	public UITitanButton myTitanButton;
	
	/// <summary>
	/// True from the start of a step until StopMoving; OnMouseUp reads it on the selected unit when
	/// deciding whether to send a new move.
	/// </summary>
	public bool moving = false;

	private Transform _turret;
	
	/// <summary>
	/// Goal tile of the current order, kept so FinishedMove and the retry in LateUpdate can search
	/// again from wherever the unit stands.
	/// </summary>
	private int[] _currenttTarget;

	/// <summary>
	/// Tile reserved for the step in progress; {-1,-1} from Awake means none, and InitMove releases
	/// the old one before reserving the next.
	/// </summary>
	private int[] _currentReservedTile;

	private bool _currentOmmitLastNode;

	private bool _currentGoBeyondDoors;
	
	private GameObject _mySelectionPlane;
	
	public Collider myCollider;

	private bool __stop;

	/// <summary>
	/// True when the path has more than one step beyond the current tile; passed to the first
	/// registerMeOnGrid check for the next tile.
	/// </summary>
	private bool _passThrough = true;

	/// <summary>
	/// _lookAtPosition is the point actually faced, and LateUpdate moves it a tenth of the way
	/// toward _lookAtTarget each frame.
	/// </summary>
	private Vector3 __lookAtPosition;
	
	private Vector3 _lookAtTarget;
	
	private GameObject _go;
	private Transform _transform;
	private StatsControl _statsControl;
	private BattleComponent _battleComponent;
	private DefensesBehaviour _defensesBehaviour;
	private TitanTankAnimationControl _tankAnimationControl;
	private TitanRangedAnimationControl _rangedAnimationControl;
	private TitanSupportAnimationControl _supportAnimationControl;
	private DragControl _dragControl;
	private ParticleSystem _myWalkDust;
	private ObjectID _objectID;
	
	/// <summary>
	/// Countdown for the periodic work in LateUpdate, reloaded to 0.4 seconds each time it runs.
	/// </summary>
	private float _countTimeToUpdate;
	
	/// <summary>
	/// Set when a step could not claim its next tile, so LateUpdate keeps retrying the path search.
	/// </summary>
	private bool _checkForPath;
	
	/// <summary>
	/// Pending skill order carried by a move; FinishedMove asks TaskManager after each step whether
	/// it can run and drops it once it does, and StopMoving drops it as well.
	/// </summary>
	private TaskManager.MoveToRangePositionAndApplySkillToTargetClass _travelingTitanSkillClass;

	/// <summary>
	/// Percent change from the modular area under the unit, written in CheckForModularArea and
	/// applied on top of currentIncreaseSpeedValue.
	/// </summary>
	private float _currentIncreaseSpeedValueFromModularArea;

	private bool _skipTheFrame;

	private bool _stop
	{
		get { return __stop; }
		set { __stop = value; }
	}
	
	private Vector3 _lookAtPosition
	{
		get { return __lookAtPosition; }
		set { __lookAtPosition = value; }
	}

	/// <summary>
	/// Set only by StopMoving when the order asked to go beyond the doors; it keeps Update from
	/// finishing the move, turns facing toward the door and silences footsteps.
	/// </summary>
	private bool _goesBeyondDoor = false;

	/// <summary>
	/// Optional listener that StopMoving notifies when the unit stops, unless it is walking out
	/// past the doors.
	/// </summary>
	private IMovable _movable;
	
	/// <summary>
	/// Caches components; a child named "mesh" with a DragControl is required, since its collider
	/// becomes myCollider, while a missing "Turret" child just leaves _turret null.
	/// </summary>
	void Awake () {
		_go = gameObject;
		_transform = transform;
		_statsControl = GetComponent<StatsControl>();
		_battleComponent = GetComponent<BattleComponent>();
		_defensesBehaviour = GetComponent<DefensesBehaviour>();
		_tankAnimationControl = GetComponent<TitanTankAnimationControl>();
		_rangedAnimationControl = GetComponent<TitanRangedAnimationControl>();
		_supportAnimationControl = GetComponent<TitanSupportAnimationControl>();
		_dragControl = this.transform.Find("mesh").GetComponent<DragControl>();
		myCollider = _dragControl.GetComponent<Collider>();
		_currentReservedTile = new int[]{-1, -1};
		_objectID = GetComponent<ObjectID>();
		_turret = this.transform.Find("Turret");
	}
	
	// Use this for initialization
	public void Start () {

		// Only IDs 5, 11 and 12 look up the dust child; for other IDs _myWalkDust stays null, and
		// the animation helpers check it before use.
		switch (_objectID.myID) {
		case 5:
		case 11:
		case 12:
			_myWalkDust = this.transform.Find("Pfb_FX_Dust_Loop").GetComponent<ParticleSystem>();
			break;
		}
		switch (_objectID.myID) {
		case 5:
		case 11:
		case 12:
			// Start facing one unit along +z for attackers and along -z otherwise, with both look
			// points equal so LateUpdate has nothing to turn at first.
			if (_battleComponent.attacker) {
				Vector3 v = new Vector3(transform.position.x,0,transform.position.z + 1);
				_lookAtPosition = v;
				_lookAtTarget = v;
			} else {
				Vector3 v = new Vector3(transform.position.x,0,transform.position.z - 1);
				_lookAtPosition = v;
				_lookAtTarget = v;
			}
			break;
		case 7: //doors - no turret, no rotation
			break;
		default:
			if (_turret != null) {
				if (_objectID.myID == 4) { //RANGED TOWER
					Vector3 v = new Vector3(_turret.position.x,0,_turret.position.z - 1);
					_lookAtPosition = v;
					_lookAtTarget = v;
				} else {
					Vector3 v = new Vector3(_turret.position.x,0,_turret.position.z - 1);
					_lookAtPosition = v;
					_lookAtTarget = v;
				}
			} else {
				Vector3 v = new Vector3(transform.position.x,0,transform.position.z - 1);
				_lookAtPosition = v;
				_lookAtTarget = v;
			}
			break;
		}
	}

	//this method is called when the tank enters the area of the hopper
	public void SetLookAtForTitans () {
		// Faces one unit toward +z at once: both look points are set and LookAt is called
		// directly, skipping the easing in LateUpdate.
		Vector3 v = new Vector3(transform.position.x, transform.position.y, transform.position.z + 1);
		_lookAtPosition = v;
		_lookAtTarget = v;
		_transform.LookAt(_lookAtPosition);
	}

	public void SetTargetToLookAt (Vector3 target) {
		if (_objectID.myID == 7) return;
		// Height is dropped here; LateUpdate substitutes the turret or body height before turning.
		_lookAtTarget = new Vector3(target.x, 0, target.z);
	}

	void Update () {
		// Nothing runs while idle; _skipTheFrame, when set, costs exactly one frame and is cleared
		// here.
		if (!_linearMovement.IsMoving() || _skipTheFrame) {
			_skipTheFrame = false;
			return;
		}
		
		// A stop request ends the tween at once and plays idle; the check below then calls
		// FinishedMove, which sees _stop and calls StopMoving.
		if (_stop) {
			_linearMovement.Stop();
			PlayIdleAnim();
		} else {
			_linearMovement.Update(Time.deltaTime, _transform);
		}	

		//finish the moving
		if (!_linearMovement.IsMoving() && !_goesBeyondDoor) {
            // While walking out past the doors, the end of the tween does not finish the move, so
            // no new path is searched.
            FinishedMove();
		}
	}
	
	void LateUpdate () {
		// IDs 7 and 1 never turn and never run the periodic checks.
		if (_objectID.myID == 7) return;
		if (_objectID.myID == 1) return;

		//titan hopper
		if (_objectID.myID == 13 ||_objectID.myID == 14 || _objectID.myID == 23) {
				// These IDs only spin the turret about its local z at 75 degrees per second while
				// activateLights is active, so _turret must exist for them.
				if (_defensesBehaviour != null && _defensesBehaviour.activateLights != null && _defensesBehaviour.activateLights.activeSelf) {
					_turret.Rotate(0, 0, 75 * Time.deltaTime);
				}
			return;
		} 
		//titan mine
		if (_objectID.myID == 15) {
			return;
		}

		// In the defense editor the target is reset every frame to one unit -z of the turret or
		// body, so any earlier target is ignored and the piece settles facing -z.
		if (GridControl.instance.isDefenseEditor) {
			if (_turret != null) {
				_lookAtPosition = new Vector3(_turret.position.x, 0, _turret.position.z - 1);
				_lookAtTarget = _lookAtPosition;
			} else {
				_lookAtPosition = new Vector3(transform.position.x, 0, transform.position.z - 1);
				_lookAtTarget = _lookAtPosition;
			}

			if (_turret != null) {
				// Moving 0.1 of the remaining gap each frame gives easing; with a 10 unit gap the
				// faced point moves 1 unit this frame and 0.9 the next.
				_lookAtPosition = Vector3.Lerp(new Vector3(_lookAtPosition.x, _turret.position.y ,_lookAtPosition.z),new Vector3(_lookAtTarget.x,_turret.position.y,_lookAtTarget.z), 0.1f);
				_turret.LookAt(_lookAtPosition);
			} else {
				_lookAtPosition = Vector3.Lerp(new Vector3(_lookAtPosition.x, transform.position.y ,_lookAtPosition.z),new Vector3(_lookAtTarget.x,transform.position.y,_lookAtTarget.z), 0.1f);
				transform.LookAt(_lookAtPosition);
			}

			return;
		}
		
		// Dead units and units with an EMP charge skill in progress keep their current facing.
		if (_statsControl.isDead) return;
		if (_battleComponent.currentEMPChargeSkill != null) return;
		
		if (_turret != null) {			
			_lookAtPosition = Vector3.Lerp(new Vector3(_lookAtPosition.x, _turret.position.y ,_lookAtPosition.z),new Vector3(_lookAtTarget.x,_turret.position.y,_lookAtTarget.z), 0.1f);
			_turret.LookAt(_lookAtPosition);
		} else {
			if (_goesBeyondDoor) {
				// When walking out, the body eases toward a point 3 units in +z from the door
				// object instead of toward _lookAtTarget.
				Vector3 vectorToMove = GridControl.instance.doorObject.transform.position + Vector3.forward * 3;
				_lookAtPosition = Vector3.Lerp(new Vector3(_lookAtPosition.x, transform.position.y ,_lookAtPosition.z),new Vector3(vectorToMove.x, transform.position.y, vectorToMove.z) ,0.1f);
				transform.LookAt(_lookAtPosition);
				return;
			}
			
			_lookAtPosition = Vector3.Lerp(new Vector3(_lookAtPosition.x, transform.position.y ,_lookAtPosition.z),new Vector3(_lookAtTarget.x,transform.position.y,_lookAtTarget.z), 0.1f);
			transform.LookAt(_lookAtPosition);
		}
		
		// Turning goes on after the game ends, but the grid checks and path retries below stop.
		if (GlobalVariables.GAME_FINISHED) return;
		
		_countTimeToUpdate -= Time.deltaTime;
		if (_countTimeToUpdate <= 0) {
			// Tile work runs at most once every 0.4 seconds, using the position rounded to the
			// nearest tile.
			_countTimeToUpdate = 0.4f;
			
			int _x = Mathf.RoundToInt(transform.position.x);
			int _z = Mathf.RoundToInt(transform.position.z);
			
			switch (_objectID.myID) {
			case 5:
			case 11:
			case 12:
				CheckForModularArea(_x, _z);
				break;
			}
			
			// Retry after a blocked step: the path must start on the current tile and have a next
			// tile that passes the registerMeOnGrid check before InitMove restarts the order; a
			// failed check clears the flag, while a missing or mismatched path leaves it set for
			// the next tick.
			if (_checkForPath) {
				int[][] _tempPath = AStar.Search(new int[]{_x,_z},_currenttTarget,_currentOmmitLastNode,_objectID.myID, _go, null);
				if (_tempPath != null && _tempPath.Length > 1 && _tempPath[0][0] == _x && _tempPath[0][1] == _z && _tempPath[1] != null) {
					_passThrough = _tempPath != null && _tempPath.Length > 2;
					if (GridControl.instance.registerMeOnGrid(_objectID.myID, _go, _tempPath[1][0],_tempPath[1][1], true, _statsControl, _passThrough)) {
						InitMove(new int[2]{_x,_z},_currenttTarget,_currentOmmitLastNode);
						_checkForPath = false;
					} else {
						_checkForPath = false;
					}
				} else {
					_checkForPath = true;
				}
			}
		}
	}

	/// <summary>
	/// Off-grid tiles keep the previous value; layer 3 ID 0 clears the modifier, ID 16 sets it to
	/// the negated bonus of that tile's ModularAreaControl, so a bonus of 20 gives speed times 0.8,
	/// and any other ID leaves it unchanged.
	/// </summary>
	void CheckForModularArea (int x, int z) {
		if (!Tools.CheckIfTileInRange(x,z)) {
			return;
		}

		switch (GridControl.instance.gridIDs[3,x,z]) {
		case 0:
			_currentIncreaseSpeedValueFromModularArea = 0f;
			break;
		case 16:
			_currentIncreaseSpeedValueFromModularArea = -GridControl.instance.gridGameObjects[3,x,z].GetComponent<ModularAreaControl>().bonus;
			break;
		}
	}

	/// <summary>
	/// Layer 2 ID 10 is told by message to explode when an attacker steps toward its tile; no range
	/// check is made here, so callers pass tiles taken from a path.
	/// </summary>
	void CheckForMines (int x, int z) {
		switch (GridControl.instance.gridIDs[2,x,z]) {
		case 10: //mines
			GridControl.instance.gridGameObjects[2,x,z].SendMessage("explode");
			break;
		}
	}

	/// <summary>
	/// Returns IDs 5, 11 and 12 to animation 0 at speed 1 on their own animation control with dust
	/// emission off; other IDs are left alone.
	/// </summary>
	private void PlayIdleAnim () {
		switch (_objectID.myID) {
		case 5:
			if (_myWalkDust) ParticlesHelper.SetEmissionEnabled(_myWalkDust, false);
			_tankAnimationControl.playAnimation(0,1f);
			break;
		case 11:
			if (_myWalkDust) ParticlesHelper.SetEmissionEnabled(_myWalkDust, false);
			_rangedAnimationControl.playAnimation(0,1f);
			break;
		case 12:
			if (_myWalkDust) ParticlesHelper.SetEmissionEnabled(_myWalkDust, false);
			_supportAnimationControl.playAnimation(0,1f);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Plays animation 1 at 30 divided by the applied movement speed, so a speed of 15 gives 2.
	/// </summary>
	private void PlayMoveAnim (float rSpeed) {
		switch (_objectID.myID) {
		case 5:
			if (_myWalkDust) ParticlesHelper.SetEmissionEnabled(_myWalkDust, false);
			_tankAnimationControl.playAnimation(1,30f/rSpeed);
			break;
		case 11:
			if (_myWalkDust) ParticlesHelper.SetEmissionEnabled(_myWalkDust, false);
			_rangedAnimationControl.playAnimation(1,30f/rSpeed);
			break;
		case 12:
			if (_myWalkDust) ParticlesHelper.SetEmissionEnabled(_myWalkDust, false);
			_supportAnimationControl.playAnimation(1,30f/rSpeed);
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Starts an order from startPosition to endPosition. Returns false when the unit is dead,
	/// blocked or busy with a lifeform titan skill, or when no path exists; a path that is found
	/// but cannot be entered still returns true after StopMoving. Supplying pathGiven skips AStar,
	/// and ommitLastNode is kept for later searches.
	/// </summary>
	public bool InitMove (int[] startPosition, int[] endPosition, bool ommitLastNode, int[][] pathGiven = null, TaskManager.MoveToRangePositionAndApplySkillToTargetClass c = null, bool goBeyondDoor = false, IMovable movable = null) {
		_currentGoBeyondDoors = goBeyondDoor;
		if (_statsControl.isDead) {
			return false;
		}

		if (_objectID.blocked) {
			return false;
		}
		
		if (_battleComponent.lifeformTitanSkill != null) {
			return false;
		}

		_currentGoBeyondDoors = goBeyondDoor;

		_movable = movable;
		 
		_travelingTitanSkillClass = c;

		// When the goal holds a big defense it is pulled one tile back toward the start on each
		// axis: (2,2) to (5,2) becomes (4,2), and (5,5) to (3,7) becomes (4,6). The caller's
		// endPosition array is changed in place.
		if (Tools.IsTheIdDefenseBig(GridControl.instance.gridIDs[0,endPosition[0],endPosition[1]])) {
			int xx = 0;
			if (endPosition[0] - startPosition[0] < 0) {
				xx = 1;
			} else if (endPosition[0] - startPosition[0] > 0) {
				xx = -1;
			}

			int yy = 0;
			if (endPosition[1] - startPosition[1] < 0) {
				yy = 1;
			} else if (endPosition[1] - startPosition[1] > 0) {
				yy = -1;
			}

			endPosition[0] += xx;
			endPosition[1] += yy;
		}

		_currenttTarget = endPosition;
		_currentOmmitLastNode = ommitLastNode;
		// A new order clears any pending retry and any earlier stop request.
		_checkForPath = false;
		_stop = false;
		
		int[][] _path = null;
		if (pathGiven == null) {
			_path = AStar.Search(startPosition,endPosition,ommitLastNode,_objectID.myID, _go, null);
		} else {
			_path = pathGiven;
		}

		// The path is used only if it begins on startPosition and has a second node, which is the
		// single tile this step walks to.
		if (_path != null && _path.Length > 1 && _path[0][0] == startPosition[0] && _path[0][1] == startPosition[1] && _path[1] != null) {
			_passThrough = _path != null && _path.Length > 2;

			// The call with the flag true gates the step; if it fails, StopMoving runs with
			// forceResetCharge and LateUpdate is asked to retry.
			if (GridControl.instance.registerMeOnGrid(_objectID.myID, _go, _path[1][0],_path[1][1], true, _statsControl, _passThrough)) {
				
				//play sound
				switch (_objectID.myID) {
				case 12: //support
					SoundManager.instance.playSound(Sounds.SID_TITAN_SUPPORT_FLY);
					break;
				default:
					break;
				}
				
				Vector3 _targetVec = new Vector3(_path[1][0],0,_path[1][1]);
				
				int diffX = _path[1][0] - startPosition[0];
				int diffZ = _path[1][1] - startPosition[1];
				
				// Faces two tiles beyond the next tile along the step; stepping from (2,2) to
				// (3,2) gives a look target of (5,0,2).
				_lookAtTarget = new Vector3(_path[1][0] + (diffX*2), 0,_path[1][1] + (diffZ*2));
				
				bool animationCharge = false;
				if (_battleComponent.attacker) {
					CheckForMines(_path[1][0], _path[1][1]);
				}
				// Charging uses a 200 percent bonus and plays animation 10 when the next tile is
				// within 1.5 of the goal (2.5 for a big defense), otherwise animation 9 with
				// blocked set, which makes later InitMove calls return false until an ordinary
				// StopMoving clears it.
				if (_battleComponent.Charging) {
					currentIncreaseSpeedValue = 200f;
					float totalDist = 1.5f;
					if (Tools.IsTheIdDefenseBig(GridControl.instance.gridIDs[0, _currenttTarget[0], _currenttTarget[1]])) {
						totalDist = 2.5f;
					}
					if (Vector3.Distance(new Vector3(_path[1][0],0,_path[1][1]), new Vector3(_currenttTarget[0], 0, _currenttTarget[1])) <= totalDist) {
						if (_tankAnimationControl != null) {
							animationCharge = true;
							_tankAnimationControl.playAnimation(10,1f);
						}
					} else {
						if (_tankAnimationControl != null) {
							animationCharge = true;
							_tankAnimationControl.playAnimation(9,1f);
							_objectID.blocked = true;
						}
					}
				} else {
					if (_objectID.myID == 5) {
						if (_battleComponent.CurrentSkill != null && _battleComponent.CurrentSkill.type == 3) {
							_battleComponent.CurrentSkill = null;
						}

						currentIncreaseSpeedValue = 0;	
					}	
				}
			
				// Speed is movementSpeed scaled by both percent modifiers, and the tween gets 30
				// over that speed times the step length; movementSpeed 10 with a 50 percent bonus
				// and no area modifier gives 15, and a diagonal step gives 2 times 1.414, about
				// 2.83.
				float _currentMovementSpeedApplied = _statsControl.movementSpeed * (1f + (currentIncreaseSpeedValue/100f));
				_currentMovementSpeedApplied *= (1f + (_currentIncreaseSpeedValueFromModularArea/100f));
				float _animationSpeedSyncronization = 30f / _currentMovementSpeedApplied;
				
				_animationSpeedSyncronization *= Vector3.Distance(new Vector3(startPosition[0],0,startPosition[1]), new Vector3(_path[1][0],0,_path[1][1]));
	
				_linearMovement.Init(_animationSpeedSyncronization,_transform.position,_targetVec);

				// The previous reservation is released, the 3x3 block around the current tile and
				// the start tile are cleared, then the next tile is registered with the flag false
				// and recorded as reserved.
				if (_currentReservedTile[0] != -1) {
					GridControl.instance.unregisterMeFromGrid(_objectID.myID, _currentReservedTile[0], _currentReservedTile[1], _statsControl);
				}

				int _x = Mathf.RoundToInt(transform.position.x);
				int _z = Mathf.RoundToInt(transform.position.z);
				
				CleanAdjustedTiles(_x, _z);

				GridControl.instance.unregisterMeFromGrid(_objectID.myID,startPosition[0],startPosition[1], _statsControl);
				GridControl.instance.registerMeOnGrid(_objectID.myID, _go, _path[1][0],_path[1][1], false, _statsControl, false);
				_currentReservedTile[0] = _path[1][0];
				_currentReservedTile[1] = _path[1][1];
	
				moving = true;

				// Skills are reset on moving unless any current skill is still waiting for a
				// target.
				bool _skillNotWaitingForTarget = true;
				for (int i = 0, l = _battleComponent.currentSkills.Count; i < l; i++) {
					Skill _s = _battleComponent.currentSkills[i];
					if (_s.WaitingForTarget) {
						_skillNotWaitingForTarget = false;
						break;
					}
				}

				if (_skillNotWaitingForTarget) _battleComponent.ResetSkill();

				if (!animationCharge) PlayMoveAnim(_currentMovementSpeedApplied);
            } else {
                StopMoving(true, true);
				_checkForPath = true;
            }
		} else {
			// No usable path: stop without forcing a charge reset.
			StopMoving(true, false);
		}

		if (_path == null) return false;

		return true;
	}

	/// <summary>
	/// Unregisters this unit from every in-range tile of the 3x3 block centred on (x,z), clearing
	/// stale registrations next to it after a step.
	/// </summary>
	public void CleanAdjustedTiles (int x, int z) {
		for (int i = -1; i <= 1; i++) {
			for (int j = -1; j <= 1; j++) {
				if (Tools.CheckIfTileInRange(x + i, z + j))
					GridControl.instance.unregisterMeFromGrid(_objectID.myID, x + i, z + j, _statsControl);
			}
		}
	}

	/// <summary>
	/// Same as the overload above, centred on the rounded current position.
	/// </summary>
	public void CleanAdjustedTiles () {
		int _x = Mathf.RoundToInt(transform.position.x);
		int _z = Mathf.RoundToInt(transform.position.z);

		for (int i = -1; i <= 1; i++) {
			for (int j = -1; j <= 1; j++) {
				if (Tools.CheckIfTileInRange(_x + i, _z + j))
					GridControl.instance.unregisterMeFromGrid(_objectID.myID, _x + i, _z + j, _statsControl);
			}
		}
	}

	/// <summary>
	/// Runs when a step's tween ends. It completes a MOVE action whose target tile is the one
	/// reached, then, unless a stop was requested, searches again to _currenttTarget and starts the
	/// next step as InitMove does, or stops when no further tile exists or the next one is refused.
	/// </summary>
	private void FinishedMove () {
		int _x = Mathf.RoundToInt(transform.position.x);
		int _z = Mathf.RoundToInt(transform.position.z);
		
		if (_objectID.currentAction != null && _objectID.currentAction.type == ActionType.MOVE) {
			if (_objectID.currentAction.targetTile[0] == _x && _objectID.currentAction.targetTile[1] == _z) {
				_objectID.finishAction();
			}
		}
		
		if (!_stop) {
			int[][] _path = AStar.Search(new int[]{_x,_z},_currenttTarget,_currentOmmitLastNode,_objectID.myID, _go, null);
			_passThrough = _path != null && _path.Length > 2;

			if (_path != null && _path.Length > 1 && _path[1] != null && _path[0][0] == _x && _path[0][1] == _z) {
				if (GridControl.instance.registerMeOnGrid(_objectID.myID, _go, _path[1][0],_path[1][1], true, _statsControl, _passThrough)) {
					// The travelling skill is checked once the next tile is accepted; after it
					// executes it is dropped and the walk continues.
					if (_travelingTitanSkillClass != null) {
						if (TaskManager.instance.checkIfInSkillRangeAndExecuteSkill(_travelingTitanSkillClass)) {
							_travelingTitanSkillClass = null;
						}
					}

					Vector3 _targetVec = new Vector3(_path[1][0],0,_path[1][1]);

					int diffX = _path[1][0] - _x;
					int diffZ = _path[1][1] - _z;

					_lookAtTarget = new Vector3(_path[1][0] + (diffX*2), 0,_path[1][1] + (diffZ*2));
					
					if (_battleComponent.attacker) {
						CheckForMines(_path[1][0], _path[1][1]);
					}

					// Within 1.5 of the goal (2.5 for a big defense) a charging tank plays
					// animation 10; farther away it plays animation 9 and is marked blocked.
					float totalDist = 1.5f;
					if (Tools.IsTheIdDefenseBig(GridControl.instance.gridIDs[0, _currenttTarget[0], _currenttTarget[1]])) {
						totalDist = 2.5f;
					}

					if (Vector3.Distance(new Vector3(_path[1][0],0,_path[1][1]), new Vector3(_currenttTarget[0], 0, _currenttTarget[1])) <= totalDist) {
						_checkForPath = false;
						
						float _currentMovementSpeedApplied = _statsControl.movementSpeed * (1f + (currentIncreaseSpeedValue/100f));
						_currentMovementSpeedApplied *= (1f + (_currentIncreaseSpeedValueFromModularArea/100f));
						float _animationSpeedSyncronization = 30f / _currentMovementSpeedApplied;
						
						_animationSpeedSyncronization *= Vector3.Distance(new Vector3(_x,0,_z), new Vector3(_path[1][0],0,_path[1][1]));

						_linearMovement.Init(_animationSpeedSyncronization, _transform.position, _targetVec);

						moving = true;

						bool animationCharge = false;
						if (_battleComponent.Charging) {
							if (_tankAnimationControl != null) {
								animationCharge = true;
								_tankAnimationControl.playAnimation(10,1f);
							}
						}
						
						if (!animationCharge) PlayMoveAnim(_currentMovementSpeedApplied);
					} else {
						
						float _currentMovementSpeedApplied = _statsControl.movementSpeed * (1f + (currentIncreaseSpeedValue/100f));
						_currentMovementSpeedApplied *= (1f + (_currentIncreaseSpeedValueFromModularArea/100f));
						float _animationSpeedSyncronization = 30f / _currentMovementSpeedApplied;
						
						_animationSpeedSyncronization *= Vector3.Distance(new Vector3(_x,0,_z), new Vector3(_path[1][0],0,_path[1][1]));

						_linearMovement.Init(_animationSpeedSyncronization,_transform.position,_targetVec);

						moving = true;

						bool animationCharge = false;
						if (_battleComponent.Charging) {
							if(_tankAnimationControl != null) {
								animationCharge = true;
								_tankAnimationControl.playAnimation(9,1f);
								_objectID.blocked = true;
							}
						}
               
						if (!animationCharge) PlayMoveAnim(_currentMovementSpeedApplied);
					}

					//STOPED - DO NOT UPDATE GRIDS
					if (!_stop) {
						CleanAdjustedTiles(_x, _z);
						GridControl.instance.registerMeOnGrid(_objectID.myID, _go, _path[1][0], _path[1][1], false, _statsControl, false);
						_currentReservedTile[0] = _path[1][0];
						_currentReservedTile[1] = _path[1][1];
					}
				} else {
					//NEXT TILE NOT AVAILABLE
					_objectID.finishAction();
					// Forcing the charge reset and setting _checkForPath lets LateUpdate retry the
					// path every 0.4 seconds.
					StopMoving(true, true);
					_checkForPath = true;
				}
			} else {
				//NO NEXT TILE AVAILABLE OR HAS REACHED THE DESTINATION
				StopMoving();
			}
		} else {
			//STOPED FIRST
			StopMoving();
			// Clearing the flag after StopMoving leaves the unit ready for a new order.
			_stop = false;
		}
	}

	/// <summary>
	/// With a beyond-doors order this does not stop: it starts one tween to 8 units in +z from the
	/// door object, sets _goesBeyondDoor and returns, leaving grid and skills untouched. Otherwise
	/// it sets _stop, drops the travelling skill, clears the 3x3 tiles, registers the current tile
	/// and may reset skills.
	/// </summary>
	public void StopMoving (bool resetSkills = true, bool forceResetCharge = false) {
		if (_currentGoBeyondDoors) {
			_goesBeyondDoor = true;
			float _currentMovementSpeedApplied = _statsControl.movementSpeed * (1f + (currentIncreaseSpeedValue/100f));
			_currentMovementSpeedApplied *= (1f + (_currentIncreaseSpeedValueFromModularArea/100f));
			float _animationSpeedSyncronization = 30f / _currentMovementSpeedApplied;
			PlayMoveAnim(_currentMovementSpeedApplied);
			Vector3 vectorToMove = GridControl.instance.doorObject.transform.position;
			Vector3 vectorToMove2 = vectorToMove + Vector3.forward * 8;
			_animationSpeedSyncronization *= Vector3.Distance(transform.position, vectorToMove2);
			_linearMovement.Init(_animationSpeedSyncronization, _transform.position, vectorToMove2);
			return;
		} else {
			if (_movable != null) _movable.StopedMoving();
		}
		
		_stop = true;
		_travelingTitanSkillClass = null;
		int _x = Mathf.RoundToInt(transform.position.x);
		int _z = Mathf.RoundToInt(transform.position.z);

		CleanAdjustedTiles(_x, _z);
		GridControl.instance.registerMeOnGrid(_objectID.myID, _go, _x, _z, false, _statsControl, false);
		moving = false;
		// A skill waiting for a target overrides resetSkills, but Charging can still trigger the
		// reset below.
		foreach (Skill _s in _battleComponent.currentSkills) {
			if (_s.WaitingForTarget) {
				resetSkills = false;
				break;
			}
		}

		if(resetSkills || _battleComponent.Charging) {
			if (_battleComponent.CurrentSkill == null || _battleComponent.CurrentSkill.type != 3 || forceResetCharge) { //IF THERE IS A CHARGE SKILL CURRENT DO NOT RESET IT BECAUSE IT WILL FIRE WHEN STOPED
				_battleComponent.Charging = false;
				_battleComponent.ResetSkill();
			} 
		}
		// Every ordinary stop clears blocked, ending the block set by a charge step.
		_objectID.blocked = false;

		PlayIdleAnim();
	}

	/// <summary>
	/// _willBeRange is set here and consumed by the next attack order in OnMouseUp, which copies it
	/// into ForceRangeAttack and clears it.
	/// </summary>
	private void OnMouseUpWillBeRangeAttack () {
		_willBeRange = true;
	}

	private void OnMouseUpWill_NOT_BeRangeAttack () {
		_willBeRange = false;
	}

	private bool _willBeRange;

	/// <summary>
	/// Ignored outside play mode or for a dead unit. When another unit is selected and this one is
	/// not an attacker, or NEXT_ATTACK_FROM_AI_TITAN is set, the click becomes an attack order for
	/// the selected unit; otherwise the click selects this unit.
	/// </summary>
	public void OnMouseUp () {
		if (!GlobalVariables.IN_PLAY_MODE) return;
		if (_statsControl.isDead) return;
		if (SELECTED_OBJECT != null && SELECTED_OBJECT.obj != null && SELECTED_OBJECT.obj != _go) {
			BattleComponent _otherBattleComponent = SELECTED_OBJECT.battleComponent;
			//if is the same team - select the object
			if (_battleComponent.attacker && !NEXT_ATTACK_FROM_AI_TITAN) {
				SELECTED_OBJECT.moveAndSelectComponent.destroySelectionPlane();
			} else {
				//clicked on enemy unit
				
				//turn off ai titan attack
				NEXT_ATTACK_FROM_AI_TITAN = false;
				
				int _x = Mathf.RoundToInt(transform.position.x);
				int _z = Mathf.RoundToInt(transform.position.z);
				
				int _otherId = SELECTED_OBJECT.objectId.myID;
				
				int[] _startPosition = new int[2] {_x,_z};
				
				int _currX = Mathf.RoundToInt(SELECTED_OBJECT.transform.position.x);
				int _currZ = Mathf.RoundToInt(SELECTED_OBJECT.transform.position.z);
				
				int[] _endPosition = new int[2] {_currX, _currZ};
				
				// The path runs from the selected unit to this one with the last node omitted;
				// only the out-of-range branch below uses it.
				int[][] path = AStar.Search(_endPosition, _startPosition, true, _otherId, SELECTED_OBJECT.obj, null);

				// With skill 3 active the charge target becomes this unit and the selected unit
				// walks straight at it.
				if (SkillsManager.TestIfSkillActive(3)) {
					SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL.externalySetTheTargetForChargeSkill(gameObject);
					SELECTED_OBJECT.moveAndSelectComponent.InitMove (_endPosition, _startPosition, true);
					return;
				}
				
				_otherBattleComponent.PrimaryTarget = transform;
				_otherBattleComponent.ForceRangeAttack = _willBeRange;
				_willBeRange = false;
				
				bool _targetInRange = _otherBattleComponent.checkIfTargetInRange(transform);
				bool _obsBeetBool = false;
                StatsControl _statsControlOther = SELECTED_OBJECT.statsControl;

                if (!_statsControlOther.canAttackThroughObstacles)
                    _obsBeetBool = Tools.FindIfObstaclesBeetweenObjects(SELECTED_OBJECT.transform.position, transform, 0.2f);

                //force battle component for not select after the attack is finished
                _otherBattleComponent.resetTimeToUpdate();
				
				// The selected unit moves only if this target is out of range, behind obstacles,
				// or it is already moving; it then goes to the tile FindFarestTileInRangeInPath
				// picks along the path, or straight at the target when none is found.
				if (!_targetInRange || _obsBeetBool || SELECTED_OBJECT.moveAndSelectComponent.moving) {
					int[] closestResult = null;
					if (path != null && path.Length > 1 && path[1] != null) {
						closestResult  = Tools.FindFarestTileInRangeInPath(path,_otherBattleComponent.getCurrentEnergyRange(),transform.position, !_statsControlOther.canAttackThroughObstacles,
						                                                             SELECTED_OBJECT.transform, _otherId, _statsControlOther);
					}
					
					if (closestResult != null) {
						SELECTED_OBJECT.moveAndSelectComponent.InitMove (_endPosition, closestResult, false);
					} else {
						SELECTED_OBJECT.moveAndSelectComponent.InitMove (_endPosition, _startPosition, true);
					}
				}
				return;
			}
		}

		// Reached when the click selects: pending skill inits are cleared, and only deployed
		// attacker units go on to be selected.
		SkillsManager.instance.ClearAllSkillsInits(false);

		//not a titan - return
		if (!_battleComponent.attacker) return;
		if (!myTitanButton.titanDeployed) return;

		// The previous selection's collider is re-enabled and this unit's is disabled, so a
		// selected unit takes no clicks on its own collider.
		if (SELECTED_OBJECT != null && SELECTED_OBJECT.obj != null) {
			SELECTED_OBJECT.moveAndSelectComponent.myCollider.enabled = true;
		}
		
		SELECTED_OBJECT = new SelectedTitan(_go);

		if (!SkillsManager.TestIfAnySkillActive()) {
			MoveTargetControl.instance.countTimeAfterTitanSelected = 0.1f; 
		}
		
		myCollider.enabled = false;
		
		MoveTargetControl.CURRENT_DRAG_CONTROL = _dragControl;
		
		//if the selection plane does not exist, initialize it
		if (_mySelectionPlane == null) {
			// The selection plane is created once, slightly above the unit, and parented to it so
			// it follows.
			_mySelectionPlane = ObjectsInstantiator.LoadObject(UIAndCreationControl.instance.selectionPlanePrefab, transform.position + Vector3.up * 0.05f, UIAndCreationControl.instance.selectionPlanePrefab.transform.rotation);
			_mySelectionPlane.transform.parent = transform;
		}
		
		//Init the skills
		if (!TitanSelectButtonsManager.instance.skillPanelShown) {
			TitanSelectButtonsManager.instance.initPanelSkills();	
		}

		Destroy(BattleComponent.MY_RANGE_PLANE);

		// Only one titan button shows its select image at a time.
		if (UITitanButton.CURRENT_CLICKED_TITAN_BUTTON) UITitanButton.CURRENT_CLICKED_TITAN_BUTTON.sellectImageObject.SetActive(false);
		UITitanButton.CURRENT_CLICKED_TITAN_BUTTON = myTitanButton;
		myTitanButton.sellectImageObject.SetActive(true);
	}

	/// <summary>
	/// Moves from the rounded current tile to (x,z), keeping the last node.
	/// </summary>
	public void moveToPosition (int x, int z) {
		int _x = Mathf.RoundToInt(transform.position.x);
		int _z = Mathf.RoundToInt(transform.position.z);
		
		InitMove (new int[]{_x,_z}, new int[]{x,z}, false);
	}
	
	/// <summary>
	/// Selects this object without the attacker and deployment checks and points the camera at it.
	/// </summary>
	private void OnMouseUpForDefenceObjects () {
		if (SELECTED_OBJECT != null && SELECTED_OBJECT.obj != null && SELECTED_OBJECT.obj != _go) {
			SELECTED_OBJECT.moveAndSelectComponent.destroySelectionPlane();
		}
		
		SELECTED_OBJECT = new SelectedTitan(_go);

		CameraControl.instance.target = transform;
	}

	/// <summary>
	/// The plane is detached while scaled so its size is set in world units, then reattached; an
	/// energyRange of 10 gives 2.1 on x and z.
	/// </summary>
	public void updateRangePlane () {
		if (_mySelectionPlane != null) {
			StatsControl sc = GetComponent<StatsControl>();
			_mySelectionPlane.transform.parent = null;
			_mySelectionPlane.transform.localScale = new Vector3(sc.energyRange*0.21f,1f,sc.energyRange*0.21f);
			_mySelectionPlane.transform.parent = transform;
		}
	}
	
	public void destroySelectionPlane () {
		Destroy(_mySelectionPlane);
	}

	//STOP
	public void stop () {
		// Only raises the request; Update ends the tween on its next frame and FinishedMove then
		// calls StopMoving.
		_stop = true;
	}

	public void unBlockStopped () {
		// Clears a stop request that has not yet been acted on.
		_stop = false;
	}

	/// <summary>
	/// Footstep sounds for IDs 5 and 11, each picking from two step sounds; none while walking out
	/// past the doors.
	/// </summary>
	public void createRightFootPrint () {
		if (_goesBeyondDoor) return;
		switch (_objectID.myID) {
		case 5:
			SoundManager.instance.playSound(new Sounds[]{Sounds.SID_TITAN_TANK_STEP01, Sounds.SID_TITAN_TANK_STEP02}, false);
			break;
		case 11:
			SoundManager.instance.playSound(new Sounds[]{Sounds.SID_TITAN_RANGED_STEP01, Sounds.SID_TITAN_RANGED_STEP02}, false);
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Plays the same sounds as the right foot, with the same door check.
	/// </summary>
	public void createLeftFootPrint () {
		if (_goesBeyondDoor) return;
		switch (_objectID.myID) {
		case 5:
			SoundManager.instance.playSound(new Sounds[]{Sounds.SID_TITAN_TANK_STEP01, Sounds.SID_TITAN_TANK_STEP02}, false);
			break;
		case 11:
			SoundManager.instance.playSound(new Sounds[]{Sounds.SID_TITAN_RANGED_STEP01, Sounds.SID_TITAN_RANGED_STEP02}, false);
			break;
		default:
			break;
		}
	}
}
