/*
 * Drives a scene camera that follows a target Transform from a fixed offset. It handles touch drag
 * and pinch zoom in play mode and the defense editor, automatic tutorial moves, a timed focus on a
 * point and a decaying shake. Update runs a chain of early exits, then picks one of four movement
 * branches; most of the time the last branch eases the camera toward the clamped target.
 * LateUpdate runs the focus sequence and the shake afterwards, so its changes win over Update's.
 * Dragging and pinching move a private pivot, _manuallTarget, which becomes the target, and the
 * zoom level widens or narrows the Z and X limits. Static flags share the drag, zoom and focus
 * state with other scripts.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using System;

public class CameraControl : MonoBehaviour
{
    /// <summary>
    /// Shared with other scripts: true while a one-finger camera drag is in progress. It is cleared
    /// when the touch ends and on every pinch-zoom frame.
    /// </summary>
    public static bool DRAGGING = false;

    /// <summary>
    /// True from the frame a second finger begins until fewer than two touches remain. While it is
    /// set, drag handling is skipped.
    /// </summary>
    public static bool ZOOMING;
    /// <summary>
    /// Total drag displacement in pixels since the touch began, along whichever screen axis moved
    /// more. It is measured as screen centre minus finger, so its sign is opposite to the finger's
    /// motion.
    /// </summary>
    public static float DELTA_MOVE;
    /// <summary>
    /// Raised as soon as focusInPosition is called and lowered by LateUpdate when the focus
    /// sequence ends.
    /// </summary>
    public static bool FOCUS_ON_DEPLOYED_TITAN = false;
    /// <summary>
    /// Offset added to the clamped target point to get the camera position; assigned in Awake.
    /// </summary>
    public Vector3 cameraDelta;

    private Transform _target;

    /// <summary>
    /// Target moved by the arrow keys outside play mode; setNewTarget also moves it.
    /// </summary>
    public Transform manualCameraTarget;

    /// <summary>
    /// While set and no defense is being dragged, Update leaves the camera where it is.
    /// </summary>
    public bool tapedOnDefense = false;

    /// <summary>
    /// Pivot created in Awake and moved by drag, pinch, edge-pan and MoveToTarget. It becomes the
    /// target whenever the user or MoveToTarget steers the camera.
    /// </summary>
    private GameObject _manuallTarget;

    /// <summary>
    /// _inintialDifferenceZ holds the horizontal screen offset (centre x minus finger x) from the
    /// previous drag frame, and _veryInintialDifferenceZ holds it from touch start. Horizontal
    /// finger motion moves the pivot along world Z.
    /// </summary>
    private float _inintialDifferenceZ;
    private float _veryInintialDifferenceZ;

    /// <summary>
    /// The same pair for the vertical offset (centre y minus finger y), which moves the pivot along
    /// world X.
    /// </summary>
    private float _inintialDifferenceX;
    private float _veryInintialDifferenceX;

    private bool _shaking;
    private bool _focusing;
    /// <summary>
    /// Finger distance in pixels from the previous zoom frame, so each frame applies only the
    /// change since the last one.
    /// </summary>
    private float _initialZoomDifference;


    /// <summary>
    /// Live pivot limits. They equal the _initial values at the widest field of view and widen as
    /// the view narrows.
    /// </summary>
    private float _minZ;
    private float _maxZ = 200;

    private float _initialMaxZ = 100;
    private float _initialMinZ;

    private float _maxX = 16.88956f;
    private float _minX = 16.88956f;

    private float _initialMaxX = 16.88956f;
    private float _initialMinX = 16.88956f;

    /// <summary>
    /// Field-of-view bounds in degrees. _maxZoom is the smallest field of view (closest zoom) and
    /// _minZoom the largest, which Awake applies at start.
    /// </summary>
    private float _maxZoom = 20;
    private float _minZoom = 32;


    public static CameraControl instance;

    private Action _callBackWhenFinishedMoveToTarget;

    /// <summary>
    /// Z that MoveToTarget waits for; the move ends once the camera z is within 3 units of it.
    /// </summary>
    private float _targetZ;

    /// <summary>
    /// _tutMove marks an automatic move in progress. _tutSpeed multiplies the follow lerp factor
    /// and goes back to 1 when the door-and-slot move ends.
    /// </summary>
    private bool _tutMove;
    private float _tutSpeed = 1;
    private Action _callbackTut;

    /// <summary>
    /// Tutorial move phase: false while heading to the doors, true while heading to the last left
    /// slot.
    /// </summary>
    private bool _reachedDoors;

    /// <summary>
    /// Seconds left in the focus sequence. focusInPosition sets it to 2.5 and LateUpdate counts it
    /// down past zero to -1.2.
    /// </summary>
    private float _countTimeOfFocusing = 2;

    /// <summary>
    /// Camera pose captured by Shake; the rotation is restored from it when the shake fades.
    /// </summary>
    private Vector3 originPosition;
    private Quaternion originRotation;
    private float shake_decay;
    private float shake_intensity;

    private Vector3 _focusPoint;
    private bool _unFocusing;

    /// <summary>
    /// Makes the focus sequence fire its shake only once per focusInPosition call.
    /// </summary>
    private bool _shakeDoneInThisTitan;

    public Transform target
    {
        get
        {
            return _target;
        }
        set
        {
            _target = value;
        }
    }

    private void OnDestroy() {
        _manuallTarget = null;
        manualCameraTarget = null;
        _target = null;

        // Clears the static only if it still points here, so a newer camera that already set
        // itself in Awake keeps its reference.
        if (instance == this)
        {
            instance = null;
        }
    }

    private void Awake()
    {
        instance = this;
        _manuallTarget = new GameObject("__manuallTargetCamera");
        // Starts at the widest allowed field of view, where the zoom formula leaves the limits at
        // their initial values.
        GetComponent<Camera>().fieldOfView = _minZoom;

        cameraDelta = new Vector3(17.92553f, 15f, 0.06489896f);
    }

    /// <summary>
    /// Snaps instead of easing. It clamps only the target's z into [_minZ, _maxZ], places the
    /// camera at the offset and aims at the clamped point. It then overrides x with a fixed value
    /// after LookAt, so the rotation comes from the position before that override.
    /// </summary>
    public void setTheCamaeraPositionAndRotation()
    {
        Vector3 targetPos = new Vector3(target.position.x, target.position.y, target.position.z);
        if (target.position.z < _minZ)
        {
            targetPos = new Vector3(target.position.x, target.position.y, _minZ);
        } else if (target.position.z > _maxZ)
        {
            targetPos = new Vector3(target.position.x, target.position.y, _maxZ);
        }

        transform.position = targetPos + cameraDelta;
        transform.LookAt(targetPos);
        transform.position = new Vector3(35.44553f, transform.position.y, transform.position.z);
    }

    //DOES THE JOB, NOT UNDERSTOOD, NOT CLEAN
    public void setNewTarget(Transform targetNew)
    {
        // Snaps the camera to the new target with no clamping and moves manualCameraTarget there
        // too, so that field must be assigned. x is then replaced with the same fixed value as
        // above.
        transform.position = targetNew.position + cameraDelta;
        target = targetNew;
        manualCameraTarget.position = target.position;
        transform.position = new Vector3(35.44553f, transform.position.y, transform.position.z);
    }


    //DOES NOT DO THE JOB, SHOULD DO IT, BUT QUICK FIXES ON ZOOM
    //SETS THE LIMITS FROM THE CENTRE DOOR POSITION
    public void setLimitsToFreeCamera(float min, float max)
    {
        // Stores both the base limits and the live ones. The X bases stay at their field values
        // because only Z comes from the arguments.
        _initialMinZ = _minZ = min;
        _initialMaxZ = _maxZ = max;
        // On iPhone-sized screens outside the tutorial, the field of view is set to 24.5 and the
        // limits are widened by the pinch formula. Here 1 - 32/24.5 ≈ -0.306, so _minZ = min -
        // 1.53 and _maxZ = max + 1.53, _minX drops by about 2.76 and _maxX rises by about 1.22.
        if (Tools.Is_iPhoneScreenSize() && !TutorialManager.instance.active)
        {
            float newfov = 24.5f;
            GetComponent<Camera>().fieldOfView = newfov;

            _minZ = _initialMinZ + (1 - _minZoom / newfov) * 5;
            _maxZ = _initialMaxZ - (1 - _minZoom / newfov) * 5;
            _minX = _initialMinX + (1 - _minZoom / newfov) * 9;
            _maxX = _initialMaxX - (1 - _minZoom / newfov) * 4;

        }

        transform.position = new Vector3(35.44553f, transform.position.y, transform.position.z);
    }

    /// <summary>
    /// Tests whether the followed point lies within a margin below _maxZ. During a tutorial move it
    /// tests the camera itself with a 0.5 margin. Otherwise it tests the pivot with a margin of 4,
    /// or 0.5 when forcetutMove is set.
    /// </summary>
    public bool checkIfCameraAroundDoors(bool forcetutMove = false)
    {
        Transform activeTarget = _tutMove ? transform : _manuallTarget.transform;
        if (activeTarget.position.z > _maxZ - ((_tutMove || forcetutMove) ? 0.5f : 4))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True once the camera itself is less than 1 unit above _minZ, or below it.
    /// </summary>
    public bool checkIfCameraAroundLastLeftSlot()
    {
        if (transform.position.z < _minZ + 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Starts the two-phase move handled in Update: the camera follows the doors, then the last
    /// left slot. callback runs when that slot is reached or auto battle is on, and speed scales
    /// the follow lerp.
    /// </summary>
    public void SetTutorialValues(float speed, Action callback)
    {
        _callbackTut = callback;
        _reachedDoors = false;
        _tutSpeed = speed;
        _tutMove = true;
    }

    /// <summary>
    /// Puts the pivot at the given z with y set to 0 and makes it the target. Update calls the
    /// callback and stops once the camera z is within 3 units of z. With no callback, Update runs
    /// the door-then-slot sequence instead.
    /// </summary>
    public void MoveToTarget(float z, Action callbackWhenFinished = null)
    {
        target = _manuallTarget.transform;
        _manuallTarget.transform.position = new Vector3(_manuallTarget.transform.position.x, 0, z);
        _callBackWhenFinishedMoveToTarget = callbackWhenFinished;
        _targetZ = z;
        _tutMove = true;
    }

    /// <summary>
    /// Each frame a series of guards can end early. Otherwise one of four branches runs: game-over
    /// framing, a frozen camera, editor drag-follow, or the normal input-and-follow path.
    /// </summary>
    private void Update()
    {
        //if camera shaking due to rage, dont do anything that iterferes (change position, etc)
        if (_shaking && useShakePosition) {
            return;
        }

        // While focusing, LateUpdate alone moves and zooms the camera until the sequence ends.
        if (_focusing)
        {
            return;
        }

        //If is the defense editor initiate also
        if (GridControl.instance.isDefenseEditor && !DefenseEditorManager.SCENARIO_INITIATED)
        {
            return;
        }

        //If the tutorail is done and the game is finished you cant move de camera anymore
        if (TutorialManager.instance.active && GlobalVariables.GAME_FINISHED)
        {
            return;
        }

        //End the tap blocking
        if(GridControl.instance.isDefenseEditor && GlobalVariables.IGNORE_NEXT_TAP_ON_GRID)
        {
            // Starts the timed unblock once. The flag keeps later frames from stacking coroutines,
            // and the camera stays still until IGNORE_NEXT_TAP_ON_GRID clears.
            if(!GlobalVariables.ALREADY_UNBLOCKING_TAP_BLOCK)
            {
                GlobalVariables.ALREADY_UNBLOCKING_TAP_BLOCK = true;
                StartCoroutine("waitBeforeTurnOffBlockGridTap");
            }
            
            return;
        }
        //If have one touch and its point on anything from the UI
        if (TutorialManager.instance.activeBattleTutorial == 0 && Input.touchCount > 0)
        {
            // Only the first touch is tested, and only outside the battle tutorial.
            if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
            {
                return;
            }
        }

        //If the new defenses popup is open
        if(GridControl.instance.isDefenseEditor && DefenseEditorManager.instance != null && DefenseEditorManager.instance.newDefensesPopupControl.gameObject.activeSelf)
        {
            return;
        }



        //IF ITS A TUTORIAL STEP IN THE BATTLE TUTORIAL MOVE CAMERA AUTOMATIC TO DOOR OR THE FIRST ZERO ONE TILE, NO MATTER THE ZOOM LEVEL
        if (_tutMove)
        {
            // No MoveToTarget callback means the door-then-slot sequence. Otherwise the move ends
            // when the z distance is under 3, e.g. camera z 41 and target 43 ends it, or at once
            // under auto battle. This block only retargets; a later branch still moves the camera.
            if (_callBackWhenFinishedMoveToTarget == null)
            {
                if (!_reachedDoors)
                {
                    // Phase one follows the door object until checkIfCameraAroundDoors reports the
                    // camera near _maxZ.
                    target = GridControl.instance.doorObject.transform;
                    if (checkIfCameraAroundDoors())
                    {
                        _reachedDoors = true;
                    }
                } else
                {
                    target =  Tools.GetLastLeftSlot();
                    if (GlobalVariables.AUTOBATTLE || checkIfCameraAroundLastLeftSlot())
                    {
                        // State is reset before the callback runs, so the callback can start a new
                        // tutorial move.
                        _tutMove = false;
                        _tutSpeed = 1;
                        _reachedDoors = false;
                        _callbackTut();
                    }
                }
            } else if (GlobalVariables.AUTOBATTLE || Vector3.Distance(new Vector3(0, 0, transform.position.z), new Vector3(0, 0, _targetZ)) < 3)
            {
                _tutMove = false;
                _callBackWhenFinishedMoveToTarget();
                _callBackWhenFinishedMoveToTarget = null;
            }
        }

        //IF THE GAME ENDED FOCUS ON DOOR
        if (GlobalVariables.GAME_FINISHED && !GlobalVariables.AUTOBATTLE)
        {
            // Eases toward the target with z capped at _maxZ and no lower cap. y drops to 0 only
            // when the cap applies.
            Vector3 leDoor = target.position;
            if (leDoor.z > _maxZ)
            {
                leDoor = new Vector3(target.position.x, 0, _maxZ);
            }
            transform.position = Vector3.Lerp(transform.position, leDoor + cameraDelta, 0.15f);
        }

        //IF A TITAN IS BEING TAPED THEN DONT MOVE
        else if (tapedOnDefense && DragControl.DEFENSE_DRAGING_T == null)
        {
            
        }
        //IF DEFENSE EDITOR JUST DOT FOLLOW NIGHTMARE, GO TO THE TITAN BEING DRAGGED
        else if (GridControl.instance.isDefenseEditor && DragControl.DEFENSE_DRAGING_T != null)
        {
            // Pans only when the dragged object fails the on-screen check with a margin of an
            // eighth of the screen width. The point is clamped into the strict limits and eased at
            // 0.25 per frame, faster than the usual 0.15.
            if (!Tools.CheckIfPointIsOnScreen(Tools.GetScreenPositionFromWorldPosition(DragControl.DEFENSE_DRAGING_T.position), Screen.width / 8f, 0))
            {
                Vector3 newTarget = new Vector3(DragControl.DEFENSE_DRAGING_T.position.x, 0, DragControl.DEFENSE_DRAGING_T.position.z);
                if (newTarget.z < _minZ)
                {
                    if (newTarget.x < _minX)
                    {
                        newTarget = new Vector3(_minX, newTarget.y, _minZ);
                    } else if (newTarget.x > _maxX)
                    {
                        newTarget = new Vector3(_maxX, newTarget.y, _minZ);
                    } else
                    {
                        newTarget = new Vector3(newTarget.x, newTarget.y, _minZ);
                    }
                }
                else if (newTarget.z > _maxZ)
                {
                    if (newTarget.x < _minX)
                    {
                        newTarget = new Vector3(_minX, newTarget.y, _maxZ);
                    }
                    else if (newTarget.x > _maxX)
                    {
                        newTarget = new Vector3(_maxX, newTarget.y, _maxZ);
                    }
                    else
                    {
                        newTarget = new Vector3(newTarget.x, newTarget.y, _maxZ);
                    }
                } else if (newTarget.x < _minX)
                {
                    newTarget = new Vector3(_minX, newTarget.y, newTarget.z);
                } else if (newTarget.x > _maxX)
                {
                    newTarget = new Vector3(_maxX, newTarget.y, newTarget.z);
                } else
                {
                    newTarget = new Vector3(newTarget.x, newTarget.y, newTarget.z);
                }
                transform.position = Vector3.Lerp(transform.position, newTarget + cameraDelta, 0.25f);
            }
        }
        else
        {
            // Pinch start and end are tracked only outside both tutorials, and only in play mode
            // or the editor.
            if (!TutorialManager.instance.active && TutorialManager.instance.activeBattleTutorial == 0)
            {
                if (GlobalVariables.IN_PLAY_MODE || GridControl.instance.isDefenseEditor)
                {
                    if (Input.touchCount == 2)
                    {
                        // Either finger beginning resets the baseline distance, so adding a second
                        // finger causes no jump.
                        if (Input.GetTouch(0).phase == TouchPhase.Began || Input.touches[1].phase == TouchPhase.Began)
                        {
                            ZOOMING = true;
                            _initialZoomDifference = Vector2.Distance(Input.GetTouch(0).position, Input.touches[1].position);
                        }
                    } else
                    {
                        if (ZOOMING)
                        {
                            if (GlobalVariables.IN_PLAY_MODE || GridControl.instance.isDefenseEditor)
                            {
                                if (Input.touchCount < 2)
                                {
                                    // We just finish the zooming, we have to make sure the tap on grid deos not work on the next frame for intance in iphone X as the down is very close to screen lowe part!
                                    GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;

                                    ZOOMING = false;
                                }
                            }
                            
                        } 
                    }
                } 
            }


            if(ZOOMING)
            {
                // Pinching cancels any drag.
                Canvas.ForceUpdateCanvases();
                DRAGGING = false;

                float newDistance = Vector2.Distance(Input.GetTouch(0).position, Input.touches[1].position);
                float zoomDifference = newDistance - _initialZoomDifference;

                _initialZoomDifference = newDistance;

                // The field of view changes by 60 degrees per screen width of finger spread. For
                // example, on a 1080-wide screen, spreading 108 px more lowers it by 6. The result
                // is clamped to [20, 32].
                float newFieldOfView = GetComponent<Camera>().fieldOfView - zoomDifference / Screen.width * 60;
                if (newFieldOfView > _minZoom)
                {
                    newFieldOfView = _minZoom;
                } else if (newFieldOfView < _maxZoom)
                {
                    newFieldOfView = _maxZoom;
                } 

                // The limits below are rebuilt from the base values with factor 1 - 32/fov: it is
                // 0 at 32 and -0.6 at 20. At full zoom that makes _minZ 3 lower, _maxZ 3 higher,
                // _minX 5.4 lower and _maxX 2.4 higher, and the pivot is then clamped into them.
                GetComponent<Camera>().fieldOfView = newFieldOfView;

                //reset MinZ and MaxZ
                _minZ = _initialMinZ + (1 - _minZoom / newFieldOfView) * 5;
                _maxZ = _initialMaxZ - (1 - _minZoom / newFieldOfView) * 5;
                _minX = _initialMinX + (1 - _minZoom / newFieldOfView) * 9;
                _maxX = _initialMaxX - (1 - _minZoom / newFieldOfView) * 4;
                //Check to limit the movement of pivot target
                if (_manuallTarget.transform.position.z < _minZ)
                {
                    if (_manuallTarget.transform.position.x < _minX)
                    {
                        _manuallTarget.transform.position = new Vector3(_minX, _manuallTarget.transform.position.y, _minZ);
                    } else if (_manuallTarget.transform.position.x > _maxX)
                    {
                        _manuallTarget.transform.position = new Vector3(_maxX, _manuallTarget.transform.position.y, _minZ);
                    } else
                    {
                        _manuallTarget.transform.position = new Vector3(_manuallTarget.transform.position.x, _manuallTarget.transform.position.y, _minZ);
                    }
                }
                else if (_manuallTarget.transform.position.z > _maxZ)
                {
                    if (_manuallTarget.transform.position.x < _minX)
                    {
                        _manuallTarget.transform.position = new Vector3(_minX, _manuallTarget.transform.position.y, _maxZ);
                    }
                    else if (_manuallTarget.transform.position.x > _maxX)
                    {
                        _manuallTarget.transform.position = new Vector3(_maxX, _manuallTarget.transform.position.y, _maxZ);
                    }
                    else
                    {
                        _manuallTarget.transform.position = new Vector3(_manuallTarget.transform.position.x, _manuallTarget.transform.position.y, _maxZ);
                    }
                } else if(_manuallTarget.transform.position.x < _minX)
                {
                    _manuallTarget.transform.position = new Vector3(_minX, _manuallTarget.transform.position.y, _manuallTarget.transform.position.z);
                } else if (_manuallTarget.transform.position.x > _maxX)
                {
                    _manuallTarget.transform.position = new Vector3(_maxX, _manuallTarget.transform.position.y, _manuallTarget.transform.position.z);
                }
                else
                {
                    _manuallTarget.transform.position = new Vector3(_manuallTarget.transform.position.x, _manuallTarget.transform.position.y, _manuallTarget.transform.position.z);      
                }
            }

            //Drag to move camera
            if (!TutorialManager.instance.blockCameraDrag && !ZOOMING)
            {
                if (GlobalVariables.IN_PLAY_MODE || GridControl.instance.isDefenseEditor)
                {
                    if (Input.touchCount == 1)
                    {
                        // Lifting the single finger ends the drag. The pivot is reset to the
                        // current target, clamped into the strict limits without the drag margin,
                        // and made the target. The frame then ends before the follow step, which
                        // resumes next frame.
                        if (Input.GetTouch(0).phase == TouchPhase.Ended)
                        {
                            DRAGGING = false;
                            ZOOMING = false;
                            if(_manuallTarget != null)
                            {
                                _manuallTarget.transform.position = target.position;
                                if (_manuallTarget.transform.position.z < _minZ)
                                {
                                    if (_manuallTarget.transform.position.x < _minX)
                                    {
                                        _manuallTarget.transform.position = new Vector3(_minX, _manuallTarget.transform.position.y, _minZ);
                                    }
                                    else if (_manuallTarget.transform.position.x > _maxX)
                                    {
                                        _manuallTarget.transform.position = new Vector3(_maxX, _manuallTarget.transform.position.y, _minZ);
                                    }
                                    else
                                    {
                                        _manuallTarget.transform.position = new Vector3(_manuallTarget.transform.position.x, _manuallTarget.transform.position.y, _minZ);
                                    }
                                }
                                else if (_manuallTarget.transform.position.z > _maxZ)
                                {
                                    if (_manuallTarget.transform.position.x < _minX)
                                    {
                                        _manuallTarget.transform.position = new Vector3(_minX, _manuallTarget.transform.position.y, _maxZ);
                                    }
                                    else if (_manuallTarget.transform.position.x > _maxX)
                                    {
                                        _manuallTarget.transform.position = new Vector3(_maxX, _manuallTarget.transform.position.y, _maxZ);
                                    }
                                    else
                                    {
                                        _manuallTarget.transform.position = new Vector3(_manuallTarget.transform.position.x, _manuallTarget.transform.position.y, _maxZ);
                                    }
                                }
                                else if (_manuallTarget.transform.position.x < _minX)
                                {
                                    _manuallTarget.transform.position = new Vector3(_minX, _manuallTarget.transform.position.y, _manuallTarget.transform.position.z);
                                }
                                else if (_manuallTarget.transform.position.x > _maxX)
                                {
                                    _manuallTarget.transform.position = new Vector3(_maxX, _manuallTarget.transform.position.y, _manuallTarget.transform.position.z);
                                }
                                else
                                {
                                    _manuallTarget.transform.position = new Vector3(_manuallTarget.transform.position.x, _manuallTarget.transform.position.y, _manuallTarget.transform.position.z);
                                }

                                target = _manuallTarget.transform;
                                return;
                            }
                            
                        }
                    }
                }
            }

            if (!TutorialManager.instance.blockCameraDrag && !ZOOMING)
            {
                if (GlobalVariables.IN_PLAY_MODE || GridControl.instance.isDefenseEditor)
                {
                    if (Input.touchCount == 1)
                    {
                        // A drag starts only when the first touch begins on a hit on layer 9 whose
                        // rounded tile meets one of these cases: out of range, empty, holding an
                        // id that Tools.IsTheIdDefense accepts, or holding an object whose name
                        // contains Grid.
                        if (Input.GetTouch(0).phase == TouchPhase.Began)
                        {
                            Vector2 tapPos = Input.GetTouch(0).position;
                            Ray ray = Camera.main.ScreenPointToRay(tapPos);
                            RaycastHit[] hits = Physics.RaycastAll(ray, 100.0f);
                            foreach (RaycastHit hit in hits)
                            {
                                if (hit.collider.gameObject.layer == 9)
                                {
                                    int x = Mathf.RoundToInt(hit.point.x);
                                    int z = Mathf.RoundToInt(hit.point.z);

                                    GameObject iAmAgrid = null;

                                    if (Tools.CheckIfTileInRange(x, z))
                                    {
                                        iAmAgrid = GridControl.instance.gridGameObjects[0, x, z];
                                    }

                                    if (iAmAgrid == null || Tools.IsTheIdDefense(GridControl.instance.gridIDs[0, x, z], true) || iAmAgrid.name.Contains("Grid"))
                                    {
                                        // Both offset pairs start at the touch position, so the
                                        // first drag frame moves nothing. The pivot is placed on
                                        // the ground point under the screen centre, so switching
                                        // the target to it starts from what is already in view.
                                        _veryInintialDifferenceZ = _inintialDifferenceZ = new Vector2(Screen.width / 2f, Screen.height / 2f).x - Input.GetTouch(0).position.x;
                                        _veryInintialDifferenceX = _inintialDifferenceX = new Vector2(Screen.width / 2f, Screen.height / 2f).y - Input.GetTouch(0).position.y;
                                        DRAGGING = true;
                                        target = _manuallTarget.transform;
                                        Ray rayone = Camera.main.ScreenPointToRay(new Vector2(Screen.width / 2f, Screen.height / 2f));
                                        RaycastHit[] hitones = Physics.RaycastAll(rayone, 100.0f);
                                        foreach (RaycastHit hitone in hitones)
                                        {
                                            if (hitone.collider.gameObject.layer == 9)
                                            {
                                                _manuallTarget.transform.position = hitone.point;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            //IF DEFENSE IS SELECTED
            if (!ZOOMING && DragControl.TITAN_DRAGING)
            {
                // While an object is being dragged, a finger in the outer ninth of the screen on
                // either side pulls the pivot 2% per frame toward the ground point under it,
                // panning toward that edge.
                if(Input.GetTouch(0).position.x <= Screen.width / 9f || Input.GetTouch(0).position.x >= Screen.width - Screen.width / 9f)
                {
                    Vector2 tapPos = Input.GetTouch(0).position;
                    Ray ray = Camera.main.ScreenPointToRay(tapPos);
                    RaycastHit[] hits = Physics.RaycastAll(ray, 100.0f);
                    foreach (RaycastHit hit in hits)
                    {
                        if (hit.collider.gameObject.layer == 9)
                        {
                            target = _manuallTarget.transform; 
                            _manuallTarget.transform.position = Vector3.Lerp(_manuallTarget.transform.position, hit.point, 0.02f);
                            break;
                        }
                    }
                }

            }

            // deltaX and deltaZ are the frame-to-frame changes in the horizontal and vertical
            // offsets. Horizontal motion moves the pivot along Z by 30 units per screen width, and
            // vertical motion along X by 30 per screen height. E.g. on a 1080-wide screen a finger
            // moving 36 px left gives deltaX = 36, and Z rises by 1.
            if (!TutorialManager.instance.blockCameraDrag && !ZOOMING && !DragControl.TITAN_DRAGING && DRAGGING && Input.touchCount == 1)
            {
                float deltaX = (new Vector2(Screen.width / 2f, Screen.height / 2f).x - Input.GetTouch(0).position.x) - _inintialDifferenceZ;
                _inintialDifferenceZ = new Vector2(Screen.width / 2f, Screen.height / 2f).x - Input.GetTouch(0).position.x;

                float deltaZ = (new Vector2(Screen.width / 2f, Screen.height / 2f).y - Input.GetTouch(0).position.y) - _inintialDifferenceX;
                _inintialDifferenceX = new Vector2(Screen.width / 2f, Screen.height / 2f).y - Input.GetTouch(0).position.y;

                // Example: a finger 50 px left and 20 px up from its start gives x offset +50 and
                // y offset -20, so DELTA_MOVE = 50.
                if (Mathf.Abs(new Vector2(Screen.width / 2f, Screen.height / 2f).x - Input.GetTouch(0).position.x - _veryInintialDifferenceZ) > Mathf.Abs(new Vector2(Screen.width / 2f, Screen.height / 2f).y - Input.GetTouch(0).position.y - _veryInintialDifferenceX))
                {
                    DELTA_MOVE = new Vector2(Screen.width / 2f, Screen.height / 2f).x - Input.GetTouch(0).position.x - _veryInintialDifferenceZ;
                } else
                {
                    DELTA_MOVE = new Vector2(Screen.width / 2f, Screen.height / 2f).y - Input.GetTouch(0).position.y - _veryInintialDifferenceX;
                }

                // In the tutorial, a negative DELTA_MOVE is swallowed: the horizontal baseline is
                // reset and the frame ends before the camera moves. Past 10 px the pivot z is set
                // to _maxZ + 1 before the limit checks below.
                if (TutorialManager.instance.active)
                {
                    if (DELTA_MOVE < 0)
                    {
                        _inintialDifferenceZ = new Vector2(Screen.width / 2f, Screen.height / 2f).x - Input.GetTouch(0).position.x;
                        return;
                    } else
                    if (DELTA_MOVE > 10)
                    {
                        _manuallTarget.transform.position = new Vector3(_manuallTarget.transform.position.x - deltaZ / Screen.height * 30, _manuallTarget.transform.position.y, _maxZ + 1);
                    }
                }
                //Check to limit the movement of pivot target
                if (_manuallTarget.transform.position.z < _minZ - 1)
                {
                    // While dragging, the pivot may pass the limits by 1 unit on Z and below X,
                    // and by 0.5 above X. Once it is outside on Z, only X keeps moving, unless X
                    // is outside too. Once it is outside on X, only Z keeps moving.
                    if (_manuallTarget.transform.position.x < _minX - 1)
                    {
                        _manuallTarget.transform.position = new Vector3(_minX - 1, _manuallTarget.transform.position.y, _minZ - 1);
                    }
                    else if (_manuallTarget.transform.position.x > _maxX + 0.5f)
                    {
                        _manuallTarget.transform.position = new Vector3(_maxX  + 0.5f, _manuallTarget.transform.position.y, _minZ - 1);
                    }
                    else
                    {
                        _manuallTarget.transform.position = new Vector3(_manuallTarget.transform.position.x - deltaZ / Screen.height * 30, _manuallTarget.transform.position.y, _minZ - 1);
                    }
                }
                else if (_manuallTarget.transform.position.z > _maxZ + 1)
                {
                    if (_manuallTarget.transform.position.x < _minX - 1)
                    {
                        _manuallTarget.transform.position = new Vector3(_minX - 1, _manuallTarget.transform.position.y, _maxZ + 1);
                    }
                    else if (_manuallTarget.transform.position.x > _maxX + 0.5f)
                    {
                        _manuallTarget.transform.position = new Vector3(_maxX + 0.5f, _manuallTarget.transform.position.y, _maxZ + 1);
                    }
                    else
                    {
                        _manuallTarget.transform.position = new Vector3(_manuallTarget.transform.position.x - deltaZ / Screen.height * 30, _manuallTarget.transform.position.y, _maxZ + 1);
                    }
                }
                else if (_manuallTarget.transform.position.x < _minX - 1)
                {
                    _manuallTarget.transform.position = new Vector3(_minX - 1, _manuallTarget.transform.position.y, _manuallTarget.transform.position.z + deltaX / Screen.width * 30);
                }
                else if (_manuallTarget.transform.position.x > (_maxX + 0.5f))
                {
                    _manuallTarget.transform.position = new Vector3(_maxX + 0.5f, _manuallTarget.transform.position.y, _manuallTarget.transform.position.z + deltaX / Screen.width * 30);
                }
                else
                {
                    _manuallTarget.transform.position = new Vector3(_manuallTarget.transform.position.x - deltaZ / Screen.height * 30, _manuallTarget.transform.position.y, _manuallTarget.transform.position.z + deltaX / Screen.width * 30);      
                }
            }

            // Outside play mode and the editor, with manual movement on, arrow keys move
            // manualCameraTarget at 10 units per second along its local axes. One horizontal and
            // one vertical key can act together.
            if (!GlobalVariables.IN_PLAY_MODE && !GridControl.instance.isDefenseEditor && UIAndCreationControl.instance.manuallyMoveCamera)
            {
                target = manualCameraTarget;
                if (Input.GetKey(KeyCode.RightArrow))
                    manualCameraTarget.Translate(Vector3.right * Time.deltaTime * 10);
                else if (Input.GetKey(KeyCode.LeftArrow))
                    manualCameraTarget.Translate(Vector3.left * Time.deltaTime * 10);

                if (Input.GetKey(KeyCode.UpArrow))
                    manualCameraTarget.Translate(Vector3.forward * Time.deltaTime * 10);
                else if (Input.GetKey(KeyCode.DownArrow))
                    manualCameraTarget.Translate(Vector3.back * Time.deltaTime * 10);
            }

            // The fallback target below comes from the slots, so the follow step waits until at
            // least one exists.
            if (ObjectCreationManager.instance.slotsObjects.Count <= 0)
                return;

            if (target == null)
            {
                // Falls back to the child named "mesh" of the last right slot.
                target = Tools.GetLastRightSlot().Find("mesh");
            }

            // During the tutorial the framed point shifts 6 units along Z. While dragging, the
            // limits gain a 1 unit margin (0.5 above X), matching the drag clamp. The camera
            // covers 15% of the remaining distance each frame, times _tutSpeed.
            Vector3 newPosition = new Vector3(target.position.x, 0, target.position.z + ((TutorialManager.instance.active)? 6 : 0));
            float dragExtraMargin = DRAGGING ? 1.0f : 0f;

            //Check again to limit the movement of pivot target
            if (newPosition.z < _minZ - dragExtraMargin)
            {
                newPosition = new Vector3(target.position.x, 0, _minZ - dragExtraMargin);
            } 
            else if (newPosition.z > _maxZ + dragExtraMargin)
            {
                newPosition = new Vector3(target.position.x, 0, _maxZ + dragExtraMargin);
            } 

            if (newPosition.x < _minX - dragExtraMargin)
            {
                newPosition = new Vector3(_minX - dragExtraMargin, 0, newPosition.z);
            } else if (newPosition.x > (_maxX + (dragExtraMargin * 0.5f)))
            {
                newPosition = new Vector3((_maxX + (dragExtraMargin * 0.5f)), 0, newPosition.z);
            }

            transform.position = Vector3.Lerp(transform.position, newPosition + cameraDelta, 0.15f * _tutSpeed);
        }
    }

    /// <summary>
    /// Runs after Update, so the focus motion and the shake override any movement made this frame.
    /// </summary>
    void LateUpdate() {
        if (_focusing)
        {
            // Counting down from 2.5: until 0 the camera moves toward _focusPoint (unless shaking)
            // and the view narrows to _maxZoom. At 1 one short shake fires: intensity 0.03 losing
            // 0.001 per frame, about 30 frames. From 0 the camera eases back and the view widens
            // to _minZoom, and at -1.2 the sequence ends, 3.7 seconds in all.
            _countTimeOfFocusing -= Time.deltaTime;
            if (_countTimeOfFocusing <= 0)
            {
                _unFocusing = true;
            }


            if (!_unFocusing)
            {
                if (!_shaking)
                {
                    transform.position = Vector3.Lerp(transform.position, _focusPoint + cameraDelta, 0.1f);
                }

                GetComponent<Camera>().fieldOfView = Mathf.Lerp(GetComponent<Camera>().fieldOfView, _maxZoom, 0.1f);
            }
            else
            {
                if (!_shaking)
                {
                    // The return uses the target's x but _minZ for z rather than the target's z.
                    Vector3 leDoor = new Vector3(target.position.x, 0, _minZ);

                    transform.position = Vector3.Lerp(transform.position, leDoor + cameraDelta, 0.1f);

                    GetComponent<Camera>().fieldOfView = Mathf.Lerp(GetComponent<Camera>().fieldOfView, _minZoom, 0.1f);
                }
            }

            if(_countTimeOfFocusing <= 1f && !_shakeDoneInThisTitan)
            {
                _shakeDoneInThisTitan = true;
                Shake(0.001f, 0.03f);
            }

            if (_countTimeOfFocusing <= -1.2f)
            {
                FOCUS_ON_DEPLOYED_TITAN = false;
                _focusing = false;
            }
        }

        // Each frame the shake offsets the raw rotation components by up to a tenth of the
        // intensity, and the position around originPosition when useShakePosition is set.
        // Intensity falls by decay per frame, not per second, so the defaults (0.1, 0.006) last
        // about 17 frames. At zero only the rotation is restored.
        if (_shaking)
        {
            if (shake_intensity > 0) {
                //only if position shaking (put camera in taret if there is a target)
                if (useShakePosition) {
                    transform.position = originPosition + UnityEngine.Random.insideUnitSphere * shake_intensity;
                }
                transform.rotation = new Quaternion(
                originRotation.x + UnityEngine.Random.Range(-shake_intensity, shake_intensity) * .1f,
                originRotation.y + UnityEngine.Random.Range(-shake_intensity, shake_intensity) * .1f,
                originRotation.z + UnityEngine.Random.Range(-shake_intensity, shake_intensity) * .1f,
                originRotation.w + UnityEngine.Random.Range(-shake_intensity, shake_intensity) * .1f);
                shake_intensity -= shake_decay;
            } else {
                transform.rotation = originRotation;
                _shaking = false;
            }
        }
    }

    bool useShakePosition = false;

    /// <summary>
    /// Calls made during a running shake are ignored, so a shake is never extended. The current
    /// pose becomes the rest pose.
    /// </summary>
    public void Shake(float decay = 0.006f, float intensity = 0.1f, bool withPosition = true) {
        if(_shaking)
        {
            return;
        }

        _shaking = true;
        useShakePosition = false;

        originPosition = transform.position;
        originRotation = transform.rotation;
        shake_intensity = intensity;
        shake_decay = decay;
    }

    /// <summary>
    /// FOCUS_ON_DEPLOYED_TITAN rises at once, but the focus sequence starts only after delay
    /// seconds of scaled time. It then resets the countdown, the unfocus phase and the one-shot
    /// shake.
    /// </summary>
    public IEnumerator focusInPosition(Vector3 position, float delay) {
        FOCUS_ON_DEPLOYED_TITAN = true;
        yield return new WaitForSeconds(delay);
        _shakeDoneInThisTitan = false;
        _countTimeOfFocusing = 2.5f;
        _unFocusing = false;
        _focusing = true;
        _focusPoint = position;
    }

    /// <summary>
    /// Started by name from Update. After 0.1 s via Tools.WaitForRealSeconds, it lowers the tap
    /// block and the guard that keeps it from starting twice.
    /// </summary>
    private IEnumerator waitBeforeTurnOffBlockGridTap()
    {
        yield return StartCoroutine(Tools.WaitForRealSeconds(0.1f));
        GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = false;
        GlobalVariables.ALREADY_UNBLOCKING_TAP_BLOCK = false;
    }

}
