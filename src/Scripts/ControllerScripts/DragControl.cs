/*
 * Lets the player drag a grid object (defense, slot, obstacle or titan) by touch, and previews
 * where it would land or what it would attack. In the editor and in normal levels, a press starts
 * the initDrag coroutine. Update then moves the parent object to the ground tile under the finger
 * each frame and swaps in an invisibility material when the spot is rejected. OnFinishDrag then
 * snaps the object back or re-registers it on the grid. In play mode, a press on an attacker arms
 * a movement check; past the threshold, Update draws path lines, tile markers and attack arrows
 * through createMoveLineToTile or notRegisterMeOnGrid, and on release hands them to TaskManager or
 * clears them. The static TITAN_DRAGING, DEFENSE_DRAGING_T and OMMIT_NEXT_TAP are shared by every
 * instance, so all instances see one current drag owner.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;
/// <summary>
///This class is for defense objects that can be draged
/// </summary>
public class DragControl : MonoBehaviour {
	/// <summary>
	/// Set true in Update once a titan press passes the movement threshold, and cleared on release
	/// and in CancelDragging; being static, every instance reads the same value.
	/// </summary>
	public static bool TITAN_DRAGING = false;
	/// <summary>
	/// Transform of the DragControl that currently owns the drag, assigned at the end of initDrag
	/// and nulled whenever a drag finishes or is cancelled; Update uses it to cancel the owner when
	/// a second finger lands in the editor.
	/// </summary>
	public static Transform DEFENSE_DRAGING_T;
	
	/// <summary>
	/// When true the object follows the finger freely, skips grid registration and the editor slot
	/// checks, and deleteMe removes it from the custom obstacle list instead of the grid.
	/// </summary>
	public bool obstacle;
	/// <summary>
	/// In the editor, presses and releases on such objects return early; while dragging, a failed
	/// grid registration still counts as a valid spot, and Update stops the drag when ground slots
	/// are locked.
	/// </summary>
	public bool unwalkable;
	/// <summary>
	/// Slots take presses only outside play mode and the defense editor (see Start), and while
	/// dragged their x is pinned to 8.
	/// </summary>
	public bool slot;
	/// <summary>
	/// Only read for obstacles: true snaps the position to the rounded hit tile, false uses the
	/// exact hit point.
	/// </summary>
	public bool tilePerfect = true;
	public int myID;
	/// <summary>
	/// While true, OnMouseDown returns at once and OnMouseUp stops before any tap handling.
	/// </summary>
	public static bool OMMIT_NEXT_TAP = false;

	/// <summary>
	/// True from the end of initDrag until release or cancel; every per-frame drag step in Update
	/// is gated on it.
	/// </summary>
	private bool _dragging;
	/// <summary>
	/// World position captured in initDrag; OnFinishDrag restores its x and z when snapping back,
	/// with y recomputed from the object id.
	/// </summary>
	private Vector3 _initialPosition;
	/// <summary>
	/// Last tile handled during a play-mode drag, so the path search runs only when the finger
	/// enters a new tile; reset to {-1,-1} on release so the first tile of the next drag always
	/// counts as new.
	/// </summary>
	private int[] _lastDragTile = new int[]{-1,-1};
	/// <summary>
	/// Rounded cell at drag start; OnFinishDrag unregisters from this cell when the object is
	/// accepted at a new one. deleteMe overwrites it with the current cell.
	/// </summary>
	private int _initialX;
	private int _initialZ;
	/// <summary>
	/// Created in Start only for object ids 5, 11 and 12; for every other object it stays null,
	/// which keeps the play-mode drag branch in Update from running.
	/// </summary>
	private LineRenderer _myLineInWorld;
	private StatsControl _myStatsControl;
	private BattleComponent _myBattleComponent;
	private MoveAndSelectComponent _myMoveComponent;
	/// <summary>
	/// Tile marker plane, created lazily at (-100, 0.01, -100) so it starts off the grid, then
	/// moved to the hovered tile; destroyed when an arrow replaces it and in clearDrag.
	/// </summary>
	private GameObject _currentTileObject;
	private GameObject _rootGameObject;
	/// <summary>
	/// Screen position of the touch that armed the titan drag check; Update measures finger travel
	/// from here.
	/// </summary>
	private Vector2 _initialTapPosition;
	/// <summary>
	/// True between a titan press and whichever comes first: the drag threshold, a touch count
	/// other than one, or the release in OnMouseUp.
	/// </summary>
	private bool _checkIfDraggingTitan;
	private ObjectID _myObjectID;
	private DefensesBehaviour _myDefensesBehaviour;
	/// <summary>
	/// UI arrows created in Start alongside the line; the drawing methods show at most one of them
	/// at a time.
	/// </summary>
	private GameObject _myAttackArrow;
	private GameObject _myMeleeArrow;
	/// <summary>
	/// Editor arrow effect spawned under this transform on each editor press.
	/// </summary>
	private GameObject _dragArrows;
	/// <summary>
	/// Copies of every mesh's materials, taken on the first call to setTheInvisibleShader and put
	/// back when the effect is turned off.
	/// </summary>
	private ObmelorDictionary<MeshRenderer, Material[]> _myOldMaterials;
	/// <summary>
	/// Small tile markers laid along the path beyond the firing tile; passed to TaskManager in
	/// addObjectsToTaskManager and destroyed in clearDrag.
	/// </summary>
	private List<GameObject> dots = new List<GameObject>();
	/// <summary>
	/// Distance from the object's centre at which the red straight line starts; for a target at
	/// (3,4) from (0,0) the start point is 1.24 along (0.6,0.8), i.e. (0.744, 0.992).
	/// </summary>
	private float _radius = 1.24f;



	/// <summary>
	/// Every component is read from the parent, so this script must sit on a child of the object it
	/// drags; _rootGameObject and transform.parent are the same object throughout.
	/// </summary>
	void Awake(){
		_rootGameObject = this.transform.parent.gameObject;
		_myObjectID = _rootGameObject.GetComponent<ObjectID>();

		_myStatsControl = this.transform.parent.GetComponent<StatsControl>();
		_myBattleComponent = this.transform.parent.GetComponent<BattleComponent>();
		_myMoveComponent = this.transform.parent.GetComponent<MoveAndSelectComponent>();
		_myDefensesBehaviour = this.transform.parent.GetComponent<DefensesBehaviour>();
	}

	// Use this for initialization
	void Start () {
		// Slots accept presses only when neither play mode nor the defense editor is active.
		if(slot){
			if(GlobalVariables.IN_PLAY_MODE || GridControl.instance.isDefenseEditor){
				this.GetComponent<Collider>().enabled = false;
			}else{
				this.GetComponent<Collider>().enabled = true;
			}
		}else if(!obstacle){		
			// For non-obstacles the collider state depends on the object id; obstacles keep
			// whatever collider state they already had.
			switch(_myObjectID.myID){
				case 5://Machine gun
				case 11://Mini tesla
				case 12://Frag
					// Only these three ids get the path line and both arrows, so only they can
					// show play-mode move and attack previews.
					GameObject lineInWorld = ObjectsInstantiator.LoadObject(EffectsManager.instance.lineForDragging,Vector3.zero,Quaternion.identity);
					_myLineInWorld = lineInWorld.GetComponent<LineRenderer>();
					_myAttackArrow = UIManager.instance.createArrow(UIManager.instance.attackArrow);
					_myMeleeArrow = UIManager.instance.createArrow(UIManager.instance.attackMeeleArrow);
				break;
				// Id 10 can be pressed only outside play mode.
				case 10: 
					if(GlobalVariables.IN_PLAY_MODE){
						this.GetComponent<Collider>().enabled = false;
					}else{
						this.GetComponent<Collider>().enabled = true;
					}
				break;
				case 7:
					//Doors can't be dragged
					this.GetComponent<Collider>().enabled = false;
				break;
				// Any other non-obstacle id keeps an enabled collider.
				default: 
					this.GetComponent<Collider>().enabled = true;
				break;
			}
		}
	
	}

	/// <summary>
	/// On the first call, snapshots the materials of every MeshRenderer under the parent, skipping
	/// any whose first material uses the "Unlit/Transparent" shader. With isOn true it replaces all
	/// materials of those meshes with the editor invisibility material; with false it reassigns the
	/// snapshot. The snapshot is taken only once, so every later restore returns the materials as
	/// they were on that first call.
	/// </summary>
	private void setTheInvisibleShader(bool isOn){
		if(_myOldMaterials == null){
			//If me dictionary is not set, set it
			MeshRenderer[] meshes = this.transform.parent.GetComponentsInChildren<MeshRenderer>();
			_myOldMaterials = new ObmelorDictionary<MeshRenderer,Material[]>();
			foreach(MeshRenderer mesh in meshes){
				// Meshes already on the transparent shader are left out of both the snapshot and
				// the swap, so they keep their look in either state.
				if(mesh.material.shader.name == "Unlit/Transparent")continue;
				_myOldMaterials.Add(mesh,new Material[mesh.materials.Length]);
				for(int i=0;i<mesh.materials.Length;i++){
					// Each saved entry is a new Material built from the current one, so swapping
					// the renderer's materials later leaves the saved set untouched.
					_myOldMaterials[mesh][i] = new Material(mesh.materials[i]);
				}
			}
		}
		
		if(isOn){
			//If ir is on, set the invisible shader
			MeshRenderer[] meshes = this.transform.parent.GetComponentsInChildren<MeshRenderer>();
			foreach(MeshRenderer mesh in meshes){
				if(mesh.material.shader.name == "Unlit/Transparent")continue;
				// One slot per existing material keeps the submesh count, so every submesh gets
				// the invisibility material.
				Material[] invisibita = new Material[mesh.materials.Length];
				for(int i=0;i<mesh.materials.Length;i++){
					invisibita[i] = EffectsManager.instance.invisibilityMaterialDefenseEditor;
				}
				mesh.materials = invisibita;
			}
		}else{
			//If not, return to it's old reg shaders
			foreach(KeyValuePair<MeshRenderer,Material[]> mesh in (IEnumerable<KeyValuePair<MeshRenderer, Material[]>>)_myOldMaterials){
				// Renderers destroyed since the snapshot compare equal to null in Unity and are
				// skipped.
				if(mesh.Key != null){
					mesh.Key.materials = mesh.Value;
				}
			}
		}
	}

	/* Shows lines and tile selector and changes if to red if tile is not avaible*/
	
	private void noPathButSuccessOnRegisterMeOnGrid(int x, int z){
		// Draws a red two-point line toward (x,z) and a red tile marker on it, hiding both arrows;
		// createMoveLineToTile uses this when A* gives no path that starts at the object. Example:
		// from (0,0) to (3,4), the offset normalises to (0.6,0.8) and scales to (0.744,0.992); the
		// line runs from (0.744,0,0.992) to (3-0.465, 0, 4-0.62) = (2.535,0,3.38).
		float targetX = x - _rootGameObject.transform.position.x;
		float targetZ = z - _rootGameObject.transform.position.z;
		Vector2 relativeTarget = new Vector2(targetX,targetZ);
		relativeTarget.Normalize();
		targetX = relativeTarget.x * _radius;
		targetZ = relativeTarget.y * _radius;
		// SetVertexCount sets the number of line points before the positions are written.
		_myLineInWorld.SetVertexCount(2);
		_myLineInWorld.SetPosition(0,new Vector3(_rootGameObject.transform.position.x + targetX,0,_rootGameObject.transform.position.z + targetZ));
		// The end point stops short of the target by the offset divided by 1.6, so the line ends
		// before the tile centre.
		_myLineInWorld.SetPosition(1,new Vector3(x - targetX / 1.6f,0,z - targetZ / 1.6f));
		_myMeleeArrow.SetActive(false);
		_myAttackArrow.SetActive(false);
		
		_myLineInWorld.enabled = true;
		_myLineInWorld.material.color = Color.red;
		if(_currentTileObject == null){
			_currentTileObject = ObjectsInstantiator.LoadObject(UIAndCreationControl.instance.tileDragAndDropPlanePrefab,new Vector3(-100,0.01f,-100),UIAndCreationControl.instance.tileDragAndDropPlanePrefab.transform.rotation);
			_currentTileObject.name = "__tileForDragging";
		}
						
								
		_currentTileObject.transform.position = new Vector3(x,0.01f,z);
		_currentTileObject.GetComponent<Renderer>().material.color = Color.red;
		
		// The shared range plane and attack arrows are torn down only when the last energy target
		// was stored as a two-element coordinate, and that target is then cleared.
		if(_myBattleComponent.lastTargetForEnergyRangePlane != null && _myBattleComponent.lastTargetForEnergyRangePlane.Length == 2){
			MonoBehaviour.Destroy(BattleComponent.MY_RANGE_PLANE);
			UIManager.instance.ClearAttackArrows();
			_myBattleComponent.lastTargetForEnergyRangePlane = null;
		}
	}

	/* Shows lines and tile selector without the tile being registered*/	
	private int[] notRegisterMeOnGrid(int x, int z, bool forceAttackRange){		
		// Previews a move toward a tile the grid rejected, usually one holding another object. It
		// runs A* with the boolean argument true (createMoveLineToTile passes false) and asks
		// Tools for the last usable tile of that path. It returns that tile only in the melee
		// branch, where callers use it as the move destination; every other branch returns null.
		int myX = Mathf.RoundToInt(_rootGameObject.transform.position.x);
		int myZ = Mathf.RoundToInt(_rootGameObject.transform.position.z);
		int[][] currentPath = AStar.Search(new int[]{myX,myZ},new int[]{x,z},true,_myObjectID.myID,_rootGameObject,null);
		// Whether the id on the target tile counts as a big defense is passed to the last-tile
		// search.
		int[] tileID = Tools.FindLastTileInPath(currentPath,Tools.IsTheIdDefenseBig(GridControl.instance.gridIDs[0,x,z]));

		// With a usable end tile the preview depends on what stands at (x,z); without one, only
		// targets that Tools reports in range are drawn.
		if(tileID != null){				
			if(GridControl.instance.gridGameObjects[0,x,z] != null){
				// The listed ids are drawn as attack targets; any other occupant falls to the red
				// invalid-destination preview.
				switch(GridControl.instance.gridIDs[0,x,z]){
					case 1:
					case 2:
					case 3:
					case 4:
					case 5:
					case 7:
					case 8:
					case 9:
					case 11:
					case 12:
					case 13:
					case 14:
					case 15:
					case 17:
					case 18:
					case 19:
					case 20:
					case 21:
					case 22:
					case 23:
						// Melee is chosen when range is not forced and the object has explosion
						// damage; createAttackInTile passes false for melee-only units,
						// attackRangeSelected passes true.
						if(!forceAttackRange && _myStatsControl.explosionDPS > 0){
							/*******************************************
							~~~~~~~ Attack in meele range ~~~~~~~~~~~~~
							*******************************************/
							MonoBehaviour.Destroy(_currentTileObject);
							_myMeleeArrow.SetActive(true);
							_myMeleeArrow.GetComponent<UIAttackMeeleArrowControl>().setTheArrowToTheClossestDefenseWithHeighestDPS(tileID,new int[]{x,z});
							UIManager.instance.PutAttackMeeleArrowForTheObject(tileID[0],tileID[1],_myMeleeArrow);
						
							// Sets the melee target now and turns off forced range, so the battle
							// component attacks in melee once it arrives.
							_myBattleComponent.PrimaryMeeleTransformIfInMeeleRange = GridControl.instance.gridGameObjects[0,x,z];
							_myBattleComponent.ForceRangeAttack = false;
							if(_myBattleComponent.lastTargetForEnergyRangePlane != null && _myBattleComponent.lastTargetForEnergyRangePlane.Length == 2){
								MonoBehaviour.Destroy(BattleComponent.MY_RANGE_PLANE);
								UIManager.instance.ClearAttackArrows();
								_myBattleComponent.lastTargetForEnergyRangePlane = null;
							}

							_myLineInWorld.enabled = true;
							
							// Path entries are turned into ground points until the first null
							// entry, so a null-padded path array still gives a line of only the
							// real nodes.
							List<Vector3> pathNodes = new List<Vector3>();
							for(int i=0;i<currentPath.Length;i++){
								if(currentPath[i] == null)
									break;
								pathNodes.Add(new Vector3(
									currentPath[i][0],
									0,
									currentPath[i][1]
								));
							}
					        _myLineInWorld.SetVertexCount(pathNodes.Count);
					        for (int i = 0; i < pathNodes.Count; i++)
					            _myLineInWorld.SetPosition(i,pathNodes[i]);
					        _myLineInWorld.material.color = Color.white;
					        // The end tile is returned so the caller can move the object there.
					        return tileID;
						}else{
							// Range branch: looks for the farthest tile along the path still
							// within energy range of the target; the search runs only for paths
							// with at least two real nodes.
							_myLineInWorld.enabled = true;
							int attackerID = _myObjectID.myID;
							StatsControl attackerStatsControl = _myStatsControl;

							int[] farestTile = null;
							// The line-of-sight flag passed is the negation of
							// canAttackThroughObstacles.
							if(currentPath != null && currentPath.Length > 1 && currentPath[1] != null)
								farestTile = Tools.FindFarestTileInRangeInPath(
									currentPath,
									_myBattleComponent.getCurrentEnergyRange(),
									GridControl.instance.gridGameObjects[0,x,z].transform.position,
									!attackerStatsControl.canAttackThroughObstacles,
									_rootGameObject.transform,
									attackerID,
									attackerStatsControl);

							if(farestTile != null){
								/*******************************************
								~~~~~~~Attack in range from distance~~~~~~~~
								*******************************************/
								List<Vector3> pathNodes = new List<Vector3>();
								// counter records where the farthest in-range tile sits in the
								// path; the line is cut there and the dots start there.
								int counter = 0;
								for(int i=0;i<currentPath.Length;i++){
									if(currentPath[i] == null)
										break;
									pathNodes.Add(new Vector3(
										currentPath[i][0],
										0,
										currentPath[i][1]
									));
									// Example: path (0,0),(1,0),(2,0),(3,0) with farthest tile
									// (1,0) gives a line of two points, counter 1, and dots on
									// (1,0),(2,0),(3,0).
									if(currentPath[i][0] == farestTile[0] && currentPath[i][1] == farestTile[1]){
										counter = i;
										break;
									}
								}
								
						        _myLineInWorld.SetVertexCount(pathNodes.Count);
						        for (int i = 0; i < pathNodes.Count; i++)
						            _myLineInWorld.SetPosition(i,pathNodes[i]);
						        _myLineInWorld.material.color = Color.white;
						        
								_myMeleeArrow.SetActive(false);
								_myAttackArrow.SetActive(true);
								_myAttackArrow.GetComponent<UIAttackArrowControl>().target =GridControl.instance.gridGameObjects[0,x,z].transform.Find("mesh").GetComponent<Collider>();
								_myAttackArrow.GetComponent<Image>().color = Color.red;
								
								GameObject.Destroy(_currentTileObject);
								if(_myBattleComponent.lastTargetForEnergyRangePlane != null && _myBattleComponent.lastTargetForEnergyRangePlane.Length == 2){
									MonoBehaviour.Destroy(BattleComponent.MY_RANGE_PLANE);
									UIManager.instance.ClearAttackArrows();
									_myBattleComponent.lastTargetForEnergyRangePlane = null;
								}
								// Dots are 0.35-scale copies of the tile marker on every remaining
								// path tile from the firing tile onward, collected in dots for
								// later hand-off or removal.
								for (int i = counter; i < currentPath.Length; i++){
									if(currentPath[i] == null)
										break;
									GameObject myDot = ObjectsInstantiator.LoadObject
										(UIAndCreationControl.instance.tileDragAndDropPlanePrefab,
										new Vector3(
											currentPath[i][0],
											0.01f,
											currentPath[i][1]
										),
										UIAndCreationControl.instance.tileDragAndDropPlanePrefab.transform.rotation);
									myDot.transform.localScale *= 0.35f;
									myDot.name = "dota";
									dots.Add(myDot);
								}
						        // Null tells the callers there is no melee tile to move to.
						        return null;//No point in returning something
							}else{
								/*******************************************
								~~~~~~~Attack in range from the center~~~~~~
								*******************************************/
								List<Vector3> pathNodes = new List<Vector3>();
								for(int i=0;i<currentPath.Length;i++){
									if(currentPath[i] == null)
										break;
									pathNodes.Add(new Vector3(
										currentPath[i][0],
										0,
										currentPath[i][1]
									));
								}
								//We add where we want to arrive
								pathNodes.Add(new Vector3(
									x,
									0,
									z
								));
		
						        _myLineInWorld.SetVertexCount(pathNodes.Count);
						        for (int i = 0; i < pathNodes.Count; i++)
						            _myLineInWorld.SetPosition(i,pathNodes[i]);
						        _myLineInWorld.material.color = Color.white;

								_myMeleeArrow.SetActive(false);
								_myAttackArrow.SetActive(true);
								
								_myAttackArrow.GetComponent<UIAttackArrowControl>().target =GridControl.instance.gridGameObjects[0,x,z].transform.Find("mesh").GetComponent<Collider>();
								_myAttackArrow.GetComponent<Image>().color = Color.red;
								
								GameObject.Destroy(_currentTileObject);
								if(_myBattleComponent.lastTargetForEnergyRangePlane != null && _myBattleComponent.lastTargetForEnergyRangePlane.Length == 2){
									MonoBehaviour.Destroy(BattleComponent.MY_RANGE_PLANE);
									UIManager.instance.ClearAttackArrows();
									_myBattleComponent.lastTargetForEnergyRangePlane = null;
								}
						        return null;//No point in returning something
							}				
						}
					default:
						/***************************************************************
						~~~~~~~~Where the target is unwakable, true or false~~~~~~~~~~
						***************************************************************/
						float targetX = x - _rootGameObject.transform.position.x;
						float targetZ = z - _rootGameObject.transform.position.z;
						Vector2 relativeTarget = new Vector2(targetX,targetZ);
						relativeTarget.Normalize();
						targetX = relativeTarget.x * _radius;
						targetZ = relativeTarget.y * _radius;
						_myLineInWorld.SetVertexCount(2);
						_myLineInWorld.SetPosition(0,new Vector3(_rootGameObject.transform.position.x + targetX,0,_rootGameObject.transform.position.z + targetZ));
						_myLineInWorld.SetPosition(1,new Vector3(x - targetX / 1.6f,0,z - targetZ / 1.6f));
						_myMeleeArrow.SetActive(false);
						_myAttackArrow.SetActive(false);
						
						_myLineInWorld.enabled = true;
						_myLineInWorld.material.color = Color.red;
						if(_currentTileObject == null){
							_currentTileObject = ObjectsInstantiator.LoadObject(UIAndCreationControl.instance.tileDragAndDropPlanePrefab,new Vector3(-100,0.01f,-100),UIAndCreationControl.instance.tileDragAndDropPlanePrefab.transform.rotation);
							_currentTileObject.name = "__tileForDragging";
						}
						
												
						_currentTileObject.transform.position = new Vector3(x,0.01f,z);
						_currentTileObject.GetComponent<Renderer>().material.color = Color.red;
						
						if(_myBattleComponent.lastTargetForEnergyRangePlane != null && _myBattleComponent.lastTargetForEnergyRangePlane.Length == 2){
							MonoBehaviour.Destroy(BattleComponent.MY_RANGE_PLANE);
							UIManager.instance.ClearAttackArrows();
							_myBattleComponent.lastTargetForEnergyRangePlane = null;
						}
					break;
				}						
			}
		}else if(Tools.CheckIfTileInRange(x,z)){			
			// Reached when A* gave no usable end tile but Tools accepts (x,z) as in range.
			if(GridControl.instance.gridGameObjects[0,x,z] != null){
				switch(GridControl.instance.gridIDs[0,x,z]){
					case 1:
					case 2:
					case 3:
					case 4:
					case 5:
					case 7:
					case 8:
					case 9:
					case 11:
					case 12:
					case 13:
					case 14:
					case 15:
					case 17:
					case 18:
					case 19:
					case 20:
					case 21:
					case 22:
					case 23:
						// The melee target is recorded only if the target is already within melee
						// range; either way the red line and red attack arrow are shown.
						if(_myStatsControl.explosionDPS > 0 && _myBattleComponent.checkIfTargetInMeleeRange(GridControl.instance.gridGameObjects[0,x,z].transform)){
							_myBattleComponent.PrimaryMeeleTransformIfInMeeleRange = GridControl.instance.gridGameObjects[0,x,z];
							_myBattleComponent.ForceRangeAttack = false;
						}
						// Same straight-line geometry as the other red previews, measured from the
						// parent, which is the root object.
						float targetX = x - base.transform.parent.position.x;
						float targetZ = z - base.transform.parent.position.z;
						Vector2 relativeTarget = new Vector2(targetX,targetZ);
						relativeTarget.Normalize();
						targetX = relativeTarget.x * _radius;
						targetZ = relativeTarget.y * _radius;
						
						_myLineInWorld.SetVertexCount(2);
						_myLineInWorld.SetPosition(0,new Vector3(base.transform.parent.position.x + targetX,0,base.transform.parent.position.z + targetZ));
						_myLineInWorld.SetPosition(1,new Vector3(x - targetX / 1.6f,0,z - targetZ / 1.6f));
						_myLineInWorld.enabled = true;
						_myLineInWorld.material.color = Color.red;
						
						
						_myMeleeArrow.SetActive(false);
						_myAttackArrow.SetActive(true);
						
						_myAttackArrow.GetComponent<UIAttackArrowControl>().target =GridControl.instance.gridGameObjects[0,x,z].transform.Find("mesh").GetComponent<Collider>();
						_myAttackArrow.GetComponent<Image>().color = Color.red;
						GameObject.Destroy(_currentTileObject);
						if(_myBattleComponent.lastTargetForEnergyRangePlane != null && _myBattleComponent.lastTargetForEnergyRangePlane.Length == 2){
							MonoBehaviour.Destroy(BattleComponent.MY_RANGE_PLANE);
							UIManager.instance.ClearAttackArrows();
							_myBattleComponent.lastTargetForEnergyRangePlane = null;
						}
						break;
					default:
						// Non-target occupant in range: red line and red tile marker, no arrows,
						// and the range plane is left as it is.
						float targetX2	 = x - base.transform.parent.position.x;
						float targetZ2 = z - base.transform.parent.position.z;
						Vector2 relativeTarget2 = new Vector2(targetX2,targetZ2);
						relativeTarget2.Normalize();
						targetX2 = relativeTarget2.x * _radius;
						targetZ2 = relativeTarget2.y * _radius;
						_myLineInWorld.SetVertexCount(2);
						_myLineInWorld.SetPosition(0,new Vector3(base.transform.parent.position.x + targetX2,0,base.transform.parent.position.z + targetZ2));
						_myLineInWorld.SetPosition(1,new Vector3(x - targetX2 / 1.6f,0,z - targetZ2 / 1.6f));
						_myMeleeArrow.SetActive(false);
						_myAttackArrow.SetActive(false);
						
						_myLineInWorld.enabled = true;
						_myLineInWorld.material.color = Color.red;
						if(_currentTileObject == null){
							_currentTileObject = ObjectsInstantiator.LoadObject(UIAndCreationControl.instance.tileDragAndDropPlanePrefab,new Vector3(-100,0.01f,-100),UIAndCreationControl.instance.tileDragAndDropPlanePrefab.transform.rotation);
							_currentTileObject.name = "__tileForDragging";
						}
						
												
						_currentTileObject.transform.position = new Vector3(x,0.01f,z);
						_currentTileObject.GetComponent<Renderer>().material.color = Color.red;
						break;

				}
			}
		}
		// Every branch that does not return earlier, including a missing path out of range or an
		// empty tile, yields null.
		return null;
	}
	

	/* Updates dragging */
	public void CancelDragging(){
		// Clears both drag flags, then OnFinishDrag(true) snaps the object back and sets
		// IGNORE_NEXT_TAP_ON_GRID.
		TITAN_DRAGING = _dragging = false;
		DEFENSE_DRAGING_T = null;
		OnFinishDrag(true);
	}
	void Update () {
		// In the editor a second finger during a drag cancels it: the owner is cancelled directly,
		// and if the owner is another instance this one is also sent back.
		if(_dragging && GridControl.instance.isDefenseEditor && Input.touchCount > 1){
			if(DEFENSE_DRAGING_T == transform){
				CancelDragging();
			}else{
				DEFENSE_DRAGING_T.GetComponent<DragControl>().CancelDragging();
				OnFinishDrag(true);
			}
			return;
		}
		// Play mode only handles titan-style drags; the editor and normal levels use the branch
		// further down.
		if(GlobalVariables.IN_PLAY_MODE){
			/*******************************************
			~~~~~~~~ Update in play mode~ ~~~~~~~~~~~~~~
			*******************************************/
			if(_checkIfDraggingTitan){
				/*******************************************
				~~~~~~~ Check if dragging an titan~~~~~~~~~~
				*******************************************/
				if(Input.touchCount == 1){
					// The drag starts once the finger has moved more than 5% of the screen width
					// from the press, e.g. over 54 pixels on a 1080-wide screen; initDrag(true)
					// skips its delay.
					if(Vector2.Distance(_initialTapPosition,Input.GetTouch(0).position) / Screen.width > 0.05f){
						_checkIfDraggingTitan = false;
						TITAN_DRAGING = true;
						StartCoroutine(initDrag(true));
					}
				}else{
					// Any touch count other than one ends the check without starting a drag.
					_checkIfDraggingTitan = false;
				}
			}
			/*******************************************
			~~~~~~~~ If is dragging the titan~~~~~~~~~~~~
			*******************************************/
			if(_dragging && _myLineInWorld != null){
				Ray cameraRay = CameraManager.Instance.sceneCamera.ScreenPointToRay(Input.GetTouch(0).position); 
				RaycastHit[] hits;
				hits = Physics.RaycastAll (cameraRay, 100.0f);
				/*******************************************
				~~~~~~~~For each object it is hitting~~~~~~~
				*******************************************/
				SkillsManager.instance.ClearAllSkillsInits(false);
				for (int i = 0; i < hits.Length; i++){
					RaycastHit hit = hits[i];
					// Only colliders on layer 9 count as ground hits.
					if(hit.collider.gameObject.layer == 9){
						int hitX = Mathf.RoundToInt(hit.point.x);
						int hitZ = Mathf.RoundToInt(hit.point.z);
						hitX -= 1;
						// Path work runs only when the hovered tile changes, not every frame.
						if(_lastDragTile[0] != hitX || _lastDragTile[1] != hitZ){
							_lastDragTile[0] = hitX;
							_lastDragTile[1] = hitZ;
							/*******************************************
							~~~~~~~~If tile is valid~~~~~~~~~~~~~~~~~~~
							*******************************************/
							if(GridControl.instance.registerMeOnGrid(_myObjectID.myID,_rootGameObject,hitX,hitZ,true,_myStatsControl)){
								createMoveLineToTile(hitX,hitZ);
							}else{
								/*******************************************
								~~~~~~~~~~Tile not avaible~~~~~~~~~~~~~~~~
								*******************************************/
								notRegisterMeOnGrid(hitX,hitZ,false);
							}
						}
					}
				}
				/*******************************************
				~~~~~~~~When finger is released~~~~~~~~~~~~~~
				*******************************************/
				if(Input.touchCount == 1){
					if(Input.GetTouch(0).phase == TouchPhase.Ended){
						// On release in some battle modes the previews are handed to TaskManager
						// as markers or the pause is lifted, then the drag state is reset and all
						// previews are cleared.
						if(GlobalVariables.PAUSE && GlobalVariables.CURRENT_BATTLE_MODE == 2){
							addObjectsToTaskManager();
						}
						if(GlobalVariables.CURRENT_BATTLE_MODE == 3){
							UIBattlePauseButtonControl.instance.startStopPause(false);
						}
						_lastDragTile = new int[]{-1,-1};
						TITAN_DRAGING = _dragging = false;
						DEFENSE_DRAGING_T = null;
						_checkIfDraggingTitan = false;
						// moveAfterDragging is set before clearDrag removes the previews.
						MoveTargetControl.instance.moveAfterDragging = true;
						clearDrag();
					}
				}
			}
			
		}else{		
			/*******************************************
			~~~~~~~~Defense editor/Normal levels~~~~~~~~~
			*******************************************/
			if(_dragging){
				// With ground slots locked, dragging an unwalkable object does nothing, including
				// the release check.
				if(unwalkable && UIAndCreationControl.instance.lockGroundSlots)
					return;
				bool invalidPosition = false;
				
				Ray cameraRay = CameraManager.Instance.sceneCamera.ScreenPointToRay(Input.GetTouch(0).position); 
				RaycastHit[] hits;
			    hits = Physics.RaycastAll (cameraRay, 100.0f);	  
				// A dragged slot is unregistered and re-registered every frame, and nothing moves
				// while ground slots are locked.
				SlotControl mySlotControl =  this.transform.parent.GetComponent<SlotControl>();   
				
				if(mySlotControl != null){
					if(UIAndCreationControl.instance.lockGroundSlots)
						return;
					mySlotControl.unregisterAllUnwakalblesBeneathAndRegisterOnBordersNewUnwakabless();
					mySlotControl.registerSlot();
				}
				// Each ground hit moves the object, so with several ground hits the last one wins.
				for (int i = 0; i < hits.Length; i++){
					 RaycastHit hit = hits[i];
					if(hit.collider.gameObject.layer == 9){
						int hitX = Mathf.RoundToInt(hit.point.x);
						int hitZ = Mathf.RoundToInt(hit.point.z);
						/*******************************************
						~~~~~~~If is dragging a slot~~~~~~~~~~~~~~
						*******************************************/
						//slots define x, we check always for 8
						if(slot)
							hitX = 8;
						if(!obstacle){
							// Both branches set the same position; only the StatsControl passed to
							// registration differs, and it can be null.
							StatsControl myStatsControl = _rootGameObject.GetComponent<StatsControl>();
							if(myStatsControl != null){
								this.transform.parent.position = new Vector3(
									hitX,
									_myObjectID.myID == 0 ? 0.005f : 0,
									hitZ);
							}else{							
								this.transform.parent.position = new Vector3(hitX,_myObjectID.myID == 0 ? 0.005f : 0,hitZ);
							}
							/*******************************************
							~~~~~~~If is a valid slot~~~~~~~~~~~~~~~~~~
							*******************************************/
							if(GridControl.instance.registerMeOnGrid(_myObjectID.myID,_rootGameObject,hitX,hitZ,true,myStatsControl) ||  unwalkable){
								/*******************************************
								~~~~~~~The color that remains~~~~~~~~~~~~~~
								*******************************************/
								if(GridControl.instance.isDefenseEditor){
									//If I'm on the defense editor, check if the defense is not exceeding the maximum amount possible
									if(DefenseEditorManager.instance != null && DefenseEditorManager.instance.CheckIfCanPlaceDefenseOnThisSlot(hitZ)){
										setTheInvisibleShader(false);
									}else if(AllianceDefenseEditorManager.instance != null && AllianceDefenseEditorManager.instance.CheckIfCanPlaceDefenseOnThisSlot(hitZ,_myObjectID.defenseName)){
										setTheInvisibleShader(false);
									}else{
										// If it does exceed, put it red
										if(_myObjectID.myID != 5 && _myObjectID.myID != 11 && _myObjectID.myID != 12){
											invalidPosition = true;
											setTheInvisibleShader(true);
										}else{
											//machine gun exception since it has attack range
											setTheInvisibleShader(false);
										}
									}
								}else{
									setTheInvisibleShader(false);
								}
							}else{
								// invalidPosition makes the release snap the object back to where
								// the drag began.
								invalidPosition = true;
								setTheInvisibleShader(true);
							}
						}else{
							// Obstacles only move and are never checked.
							if(tilePerfect){
							this.transform.parent.position = new Vector3(hitX,0,hitZ);
							}else{
								this.transform.parent.position = new Vector3(hit.point.x,0,hit.point.z);
							}
						}
					}
				}
				/*******************************************
				~~~~~~~~When finger is released~~~~~~~~~~~~~~
				*******************************************/
				if(Input.touchCount == 1){
					if(Input.GetTouch(0).phase == TouchPhase.Ended){
						// Release ends the drag, snapping back when the last checked spot was
						// invalid.
						OnFinishDrag(invalidPosition);
					}
				}
			}
		}	
	}
	/// <summary>
	/// Settles the object after a drag or cancel. For non-obstacles it reads the rounded cell,
	/// works out editor validity, snaps back when asked or when the editor refuses the spot,
	/// adjusts the editor counts, restores materials, and finally re-registers the object at its
	/// final cell. Every call ends by setting IGNORE_NEXT_TAP_ON_GRID and clearing _dragging and
	/// DEFENSE_DRAGING_T.
	/// </summary>
	private void OnFinishDrag(bool returnToInitalPosition){
		if(!obstacle){
			int newX = Mathf.RoundToInt(_rootGameObject.transform.position.x);
			int newZ = Mathf.RoundToInt(_rootGameObject.transform.position.z);

			// Outside the editor this is false before the special-id check below.
			bool isEditorAndValid = GridControl.instance.isDefenseEditor && 
				(
					(DefenseEditorManager.instance != null && DefenseEditorManager.instance.CheckIfCanPlaceDefenseOnThisSlot(newZ)) 
					||
					(AllianceDefenseEditorManager.instance != null && AllianceDefenseEditorManager.instance.CheckIfCanPlaceDefenseOnThisSlot(newZ,_myObjectID.defenseName))
				);
			if(!isEditorAndValid){
				//Check for the special cases, the ones that can be placed everywhere
				isEditorAndValid = _myObjectID.myID == 5 || _myObjectID.myID == 11 || _myObjectID.myID == 12;
			}

			/*******************************************
			~~~~~~~~If finger released, return to initial position~~~~~~~~~~~~~~~~~~~
			*******************************************/
			if(returnToInitalPosition || (GridControl.instance.isDefenseEditor && !isEditorAndValid)){
				this.transform.parent.position = new Vector3(
					_initialPosition.x,
					_myObjectID.myID == 0 ? 0.005f : 0,
					_initialPosition.z
				);
				// The cell is read again after snapping, so registration below uses the initial
				// cell.
				newZ = Mathf.RoundToInt(_rootGameObject.transform.position.z);
				newX = Mathf.RoundToInt(_rootGameObject.transform.position.x);
				//We skip this condition for titans
				if(_myObjectID.titanClass != null){
					//Not for titans
				}else if(GridControl.instance.isDefenseEditor){
					// RemoveDefense and UpdateSlots(z,-1) undo the AddDefense and UpdateSlots(z,1)
					// done in initDrag; both editor branches do this, so the counts balance
					// whichever branch runs.
					DefensesBottomPanel.instance.RemoveDefense(_myObjectID.defenseName);
					//Update Slots
					if(DefenseEditorManager.instance != null){
						DefenseEditorManager.instance.UpdateSlots(newZ,-1);
					}else if (AllianceDefenseEditorManager.instance != null){
						AllianceDefenseEditorManager.instance.UpdateSlots(newZ,-1);
					}
				}
				
				setTheInvisibleShader(false);
				
			/* If it's defense editor and is releassing on availabe tile */
			}else if(GridControl.instance.isDefenseEditor && isEditorAndValid){
				newZ = Mathf.RoundToInt(this.transform.parent.position.z);
				//We skip this condition for titans
				if(_myObjectID.titanClass != null){
					//Not for titans
				}else{
					DefensesBottomPanel.instance.RemoveDefense(_myObjectID.defenseName);
					//Update Slots
					if(DefenseEditorManager.instance != null){
						DefenseEditorManager.instance.UpdateSlots(newZ,-1);
					}else if (AllianceDefenseEditorManager.instance != null){
						AllianceDefenseEditorManager.instance.UpdateSlots(newZ,-1);
					}
				}
				
				setTheInvisibleShader(false);
			}
			/*******************************************
			~~~~~~~~If new position, register and unregister~~~~~
			*******************************************/
			if(GridControl.instance.registerMeOnGrid(_myObjectID.myID,_rootGameObject,newX,newZ,true,_myStatsControl)){
				GridControl.instance.unregisterMeFromGrid(_myObjectID.myID,_initialX,_initialZ,_myStatsControl);
				GridControl.instance.registerMeOnGrid(_myObjectID.myID,_rootGameObject,newX,newZ,false,_myStatsControl);
				
			}
		}
		// Keeps the grid from also treating the release as a tap.
		GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
		_dragging = false;
		DEFENSE_DRAGING_T = null;
		
	}
	/* Method used to add to the creation queue an titan position, lines, etc*/
	private void addObjectsToTaskManager(){
		// Hands the visible previews to TaskManager under the key "x_z" of the object's rounded
		// cell; at (3.4, 7.6) that is "3_8". The arrow slot takes the melee arrow, else the attack
		// arrow, else the tile marker, else null.
		GameObject myLine = _myLineInWorld.gameObject.activeSelf ? _myLineInWorld.gameObject : null ;
		GameObject myArrow = (_myMeleeArrow.activeSelf ? _myMeleeArrow : _myAttackArrow.activeSelf ? _myAttackArrow : (_currentTileObject != null ? _currentTileObject : null)) ;
		GameObject myRange = BattleComponent.MY_RANGE_PLANE; 
		GameObject myTargetIcon = UIManager.instance.GetCurrentTargetIcon();
		int myX = Mathf.RoundToInt(_rootGameObject.transform.position.x);
		int myZ = Mathf.RoundToInt(_rootGameObject.transform.position.z);
		// The current dots list is passed on; clearDrag later starts a fresh list.
		TaskManager.instance.addTheTitanMarker(myX + "_" + myZ ,myLine,myArrow,myRange,myTargetIcon,dots);
	}

	public void attackRangeSelected(int x, int z){
		// Popup callback for a ranged attack: forces range, draws the range preview, queues and
		// clears it in modes 4 and 5, then removes markers under the object's key after 0.3 s.
		_myBattleComponent.ForceRangeAttack = true;
		notRegisterMeOnGrid(x,z,true);
		if(GlobalVariables.CURRENT_BATTLE_MODE == 4 || GlobalVariables.CURRENT_BATTLE_MODE == 5){
			addObjectsToTaskManager();
			clearDrag();
		}
		int myX = Mathf.RoundToInt(_rootGameObject.transform.position.x);
		int myZ = Mathf.RoundToInt(_rootGameObject.transform.position.z);
		StartCoroutine(cleanDragsAfterSomeTime(myX + "_" + myZ));
	}
	public void attackMeleeSelected(int x, int z){
		// Popup callback for a melee attack. When no melee tile comes back, the previews are
		// cleared and nothing is moved or scheduled; otherwise the object moves to that tile and
		// the target at (x,z) becomes its melee target.
		_myBattleComponent.ForceRangeAttack = false;
		int[] meeleTile = notRegisterMeOnGrid(x,z,false);
		int myX = Mathf.RoundToInt(_rootGameObject.transform.position.x);
		int myZ = Mathf.RoundToInt(_rootGameObject.transform.position.z);
		if(meeleTile == null){
			clearDrag();
			return;
		}
		if(GlobalVariables.CURRENT_BATTLE_MODE == 4 || GlobalVariables.CURRENT_BATTLE_MODE == 5){
			addObjectsToTaskManager();
			clearDrag();
		}
		if(meeleTile != null)
			_myMoveComponent.moveToPosition(meeleTile[0],meeleTile[1]);
		_myBattleComponent.PrimaryMeeleTransformIfInMeeleRange = GridControl.instance.gridGameObjects[0,x,z];		
		StartCoroutine(cleanDragsAfterSomeTime(myX + "_" + myZ));

	}


	/// <summary>
	/// Starts an attack on target at (x,z) according to which damage types the object has. Returns
	/// true when the choice popup is open or a melee move was issued. Returns false for an immune
	/// target whose id is 7, for range-only objects, and when neither damage value is positive.
	/// </summary>
	public bool createAttackInTile(int x, int z, Transform target){
		/*******************************************
		~~~~~~~~Get distance where the arrow comes from~~~~~
		*******************************************/
		int myX = Mathf.RoundToInt(_rootGameObject.transform.position.x);
		int myZ = Mathf.RoundToInt(_rootGameObject.transform.position.z);
		// In modes 4 and 5 any markers already queued for this object are cleared first.
		if(GlobalVariables.CURRENT_BATTLE_MODE == 4 || GlobalVariables.CURRENT_BATTLE_MODE == 5){
			TaskManager.instance.cleanPreviousMarkersIfExists(myX + "_" + myZ);
		}
		StatsControl myTargetStatsControl = target.GetComponent<StatsControl>();
		if(myTargetStatsControl.currentImmunity && myTargetStatsControl.myBattleComponent._myObjectID.myID == 7){
			return false;
		}else

		// if I can attack in meele and energy range
		if(_myStatsControl.explosionDPS > 0 && _myStatsControl.energyDPS > 0){
			// show attack selector, and save arrow
			if(UIManager.instance.chooseAttackType.activeSelf)
				return true;
			UIManager.instance.chooseAttackType.SetActive(true);
			UIManager.instance.chooseAttackType.transform.SetAsLastSibling();
			UIChooseAttackTypeControl.instance.ommitNextClick = true;
			iTween.Stop(UIManager.instance.chooseAttackType);
			// The popup scales from zero to one over 0.5 s with an elastic ease; ignoretimescale
			// lets it play while the game is paused.
			UIManager.instance.chooseAttackType.transform.localScale = Vector3.zero;
			iTween.ScaleTo(UIManager.instance.chooseAttackType,iTween.Hash(
				"scale",Vector3.one,
				"time",.5f,
				"easetype",iTween.EaseType.easeOutElastic,
				"ignoretimescale",true
				));
			
			UIChooseAttackTypeControl.instance.target = target;
			UIChooseAttackTypeControl.instance.targetX = x;
			UIChooseAttackTypeControl.instance.targetZ = z;
			// The popup keeps the target and tile and later calls attackRangeSelected or
			// attackMeleeSelected on this instance.
			UIChooseAttackTypeControl.instance.rangeAttackSlecetdCallback = attackRangeSelected;
			UIChooseAttackTypeControl.instance.meleeAttackSlecetdCallback = attackMeleeSelected;

			UIChooseAttackTypeControl.instance.updatePosition();
			
			return true;
		}else

		if(_myStatsControl.explosionDPS > 0 && _myStatsControl.energyDPS <= 0){
			/*******************************************
			~~~~~~~ If my attack is only on meele range~~~~~~~~~~~~
			*******************************************/
			
			int[] tile = notRegisterMeOnGrid(x,z,false);
			if(GlobalVariables.CURRENT_BATTLE_MODE == 4 || GlobalVariables.CURRENT_BATTLE_MODE == 5){
				addObjectsToTaskManager();
				clearDrag();
			}
			if(tile != null)
				_myMoveComponent.moveToPosition(tile[0],tile[1]);
			_myBattleComponent.PrimaryMeeleTransformIfInMeeleRange = target.gameObject;
			
			StartCoroutine(cleanDragsAfterSomeTime(myX + "_" + myZ));
			return true;
		}else
		if(_myStatsControl.explosionDPS <= 0 && _myStatsControl.energyDPS > 0){
			/*******************************************
			~~~~~~~ If my attack is only on energy range~~~~~~
			*******************************************/
			
			notRegisterMeOnGrid(x,z,true);
			if(GlobalVariables.CURRENT_BATTLE_MODE == 4 || GlobalVariables.CURRENT_BATTLE_MODE == 5){
				addObjectsToTaskManager();
				clearDrag();
			}
			
			StartCoroutine(cleanDragsAfterSomeTime(myX + "_" + myZ));
			return false;
		}
		return false;
	}
	/* Creates move and attack lines and tiles */
	public int[][] createMoveLineToTile(int x, int z){
		// Draws the move preview to a tile the grid accepted and returns the A* path, possibly
		// null. A path counts only if its first node is the object's own cell; otherwise the red
		// no-path preview is drawn. In modes 4 and 5 the result is queued at once and cleared, and
		// every call schedules marker cleanup after 0.3 s.
		int myX = Mathf.RoundToInt(_rootGameObject.transform.position.x);
		int myZ = Mathf.RoundToInt(_rootGameObject.transform.position.z);
		if(GlobalVariables.CURRENT_BATTLE_MODE == 4 || GlobalVariables.CURRENT_BATTLE_MODE == 5){
			TaskManager.instance.cleanPreviousMarkersIfExists(myX + "_" + myZ);
		}
		/*******************************************
		~~~~~~~~Get A* path~~~~~~~~~~~~~~~~~~~~~~~
		*******************************************/
		int[][] currentPath = AStar.Search(new int[]{myX,myZ},new int[]{x,z},false,_myObjectID.myID,_rootGameObject,null);
		if(currentPath != null && currentPath[0][0] == myX && currentPath[0][1] == myZ){			
			//If object can move, line is white
			_myLineInWorld.material.color = Color.white;
			_myLineInWorld.enabled = true;
			/*******************************************
			~~~~~~~~Create path~~~~~~~~~~~~~~~~~~~~~~~
			*******************************************/
			List<Vector3> pathNodes = new List<Vector3>();
			for(int i=0;i<currentPath.Length;i++){
				if(currentPath[i] == null)
					break;
				pathNodes.Add(new Vector3(
					currentPath[i][0],
					0,
					currentPath[i][1]
				));
			}
			_myLineInWorld.SetVertexCount(pathNodes.Count);
	        for (int i = 0; i < pathNodes.Count; i++)
	            _myLineInWorld.SetPosition(i,pathNodes[i]);

			_myAttackArrow.SetActive(false);
					
			// Looks for the nearest tile with the highest-DPS defense around the destination; -1
			// in the first slot means none was found.
			int[] clossestDefense = Tools.GetClossestTileWithDefenseWithHeighestDPS(new int[]{x,z});
			/*******************************************
			~~~~~~~~If can attack~~~~~~~~~~~~~~~~~~~~~
			*******************************************/
			if(_myStatsControl.explosionDPS > 0 && clossestDefense[0] != -1){
						
				/*******************************************
				~~~~~~~~Meele selection and energy~~~~~~~~~
				*******************************************/
				GameObject.Destroy(_currentTileObject);
				_myMeleeArrow.SetActive(true);
				_myMeleeArrow.GetComponent<UIAttackMeeleArrowControl>().setTheArrowToTheClossestDefenseWithHeighestDPS(new int[]{x,z},clossestDefense);
				UIManager.instance.PutAttackMeeleArrowForTheObject(x,z,_myMeleeArrow);
				
				_myBattleComponent.PrimaryMeeleTransformIfInMeeleRange = GridControl.instance.gridGameObjects[0,clossestDefense[0],clossestDefense[1]];
				if(GridControl.instance.gridIDs[0,clossestDefense[0],clossestDefense[1]] == 7)
					MoveTargetControl.instance.doorsAttacked = true;
				if(_myBattleComponent.lastTargetForEnergyRangePlane != null && _myBattleComponent.lastTargetForEnergyRangePlane.Length == 2){
					MonoBehaviour.Destroy(BattleComponent.MY_RANGE_PLANE);
					UIManager.instance.ClearAttackArrows();
					_myBattleComponent.lastTargetForEnergyRangePlane = null;
				}
				
			}else{
			/*******************************************
			~~~~~~~~Only energy selection~~~~~~~~~~~~~~
			*******************************************/
				_myMeleeArrow.SetActive(false);
				
				if(_currentTileObject == null){
					_currentTileObject = ObjectsInstantiator.LoadObject(UIAndCreationControl.instance.tileDragAndDropPlanePrefab,new Vector3(-100,0.01f,-100),UIAndCreationControl.instance.tileDragAndDropPlanePrefab.transform.rotation);
					_currentTileObject.name = "__tileForDragging";
				}
				_currentTileObject.GetComponent<Renderer>().material.color = Color.white;
				_currentTileObject.transform.position = new Vector3(x,0.01f,z);
				if(_myStatsControl.energyDPS != -1){	
					if(_myBattleComponent.attackWithRightRange || _myBattleComponent.attackWithLeftRange){
						_myBattleComponent.showEnergyRangePlaneWithAvailableTargtes(x,z);
					}
				}
				
			}
			if(GlobalVariables.CURRENT_BATTLE_MODE == 4 || GlobalVariables.CURRENT_BATTLE_MODE == 5){
				addObjectsToTaskManager();
				clearDrag();
			}
				
			
		}else{
		/*******************************************
		~~~~~~~~No avaible path, but can be registered~~~~~
		*******************************************/
			noPathButSuccessOnRegisterMeOnGrid(x,z);
			if(GlobalVariables.CURRENT_BATTLE_MODE == 4 || GlobalVariables.CURRENT_BATTLE_MODE == 5){
				addObjectsToTaskManager();
				clearDrag();
			}
		}
		StartCoroutine(cleanDragsAfterSomeTime(myX + "_" + myZ));
		return currentPath;
	}

	/// <summary>
	/// WaitForSeconds uses scaled time, so while Time.timeScale is zero the cleanup waits until
	/// time runs again.
	/// </summary>
	private IEnumerator cleanDragsAfterSomeTime(string id){
		yield return new WaitForSeconds(.3f);
		TaskManager.instance.cleanPreviousMarkersIfExists(id);
	}

	/// <summary>
	/// Hides both arrows and the line, destroys the dots only when a line exists, destroys the tile
	/// marker, and clears the stored energy target with the same two-element rule used elsewhere.
	/// </summary>
	private void clearDrag(){
		if(_myMeleeArrow != null)
			_myMeleeArrow.SetActive(false);
		if(_myAttackArrow != null){	
			_myAttackArrow.SetActive(false);
		}
		if(_myLineInWorld != null){	
			_myLineInWorld.enabled = false;
			foreach(GameObject dot in dots){
				MonoBehaviour.Destroy(dot);
			}
			dots = new List<GameObject>();
		}
		
		GameObject.Destroy(_currentTileObject);
		if(_myBattleComponent != null){
			if(_myBattleComponent.lastTargetForEnergyRangePlane != null && _myBattleComponent.lastTargetForEnergyRangePlane.Length == 2){
				MonoBehaviour.Destroy(BattleComponent.MY_RANGE_PLANE);
				UIManager.instance.ClearAttackArrows();
				_myBattleComponent.lastTargetForEnergyRangePlane = null;
			}
		}
		
	}


		
	/* Get the possible dragging information, when i release the duplicate finger, the spawn object goes where it's suppose to, when i release the spawner, he spawns the duplicate */
	
	public IEnumerator initDrag(bool ommitDelay=false){
		// Starts a drag; returns early on multi-touch, for id 7, and in play mode for battle modes
		// 4 and 5. Unless ommitDelay is set it waits 0.22 s, using Tools.WaitForRealSeconds when
		// paused outside mode 1. OnMouseDown starts it by name, so a release inside that wait
		// stops it through StopCoroutine("initDrag") before _dragging is set.
		if(Input.touchCount > 1)
			yield break;
		if(_myObjectID != null && _myObjectID.myID == 7)
			yield break;
		/* Not if tacting */
		if(GlobalVariables.IN_PLAY_MODE){
			if(GlobalVariables.CURRENT_BATTLE_MODE == 4 || GlobalVariables.CURRENT_BATTLE_MODE == 5){
				yield break;
			}
		}
		if(!ommitDelay){
			if(GlobalVariables.PAUSE && GlobalVariables.CURRENT_BATTLE_MODE != 1){
				yield return StartCoroutine(Tools.WaitForRealSeconds(.22f));
			}else{
				yield return new WaitForSeconds(.22f);
			}
		}
		int myX = Mathf.RoundToInt(_rootGameObject.transform.position.x);
		int myZ = Mathf.RoundToInt(_rootGameObject.transform.position.z);
		if(GlobalVariables.CURRENT_BATTLE_MODE == 2){
			TaskManager.instance.cleanPreviousMarkersIfExists(myX + "_" + myZ);
		}
		if(GlobalVariables.IN_PLAY_MODE && GlobalVariables.CURRENT_BATTLE_MODE == 3){
			UIBattlePauseButtonControl.instance.startStopPause(true);
		}
		// In play mode the root also receives OnMouseUp, with no receiver required.
		if(GlobalVariables.IN_PLAY_MODE)
			_rootGameObject.SendMessage("OnMouseUp",SendMessageOptions.DontRequireReceiver);
		UIManager.instance.CheckForBubbleAndCleanUp();
		UIManager.instance.CheckForRepairTooltip();
		_initialX = Mathf.RoundToInt(_rootGameObject.transform.position.x);
		_initialZ = Mathf.RoundToInt(_rootGameObject.transform.position.z);
		if(!obstacle){
			// The object is registered on its start cell with false before the drag begins.
			GridControl.instance.registerMeOnGrid(_myObjectID.myID,_rootGameObject,_initialX,_initialZ,false,_rootGameObject.GetComponent<StatsControl>());
		}
		// Captured after registration; OnFinishDrag returns here on a snap back.
		_initialPosition = _rootGameObject.transform.position;
		if(_currentTileObject == null){
			_currentTileObject = ObjectsInstantiator.LoadObject(UIAndCreationControl.instance.tileDragAndDropPlanePrefab,new Vector3(-100,0.01f,-100),UIAndCreationControl.instance.tileDragAndDropPlanePrefab.transform.rotation);
			_currentTileObject.name = "__tileForDragging";
			_currentTileObject.GetComponent<Renderer>().material.color = Color.white;
		}
		_dragging = true;
		if(GridControl.instance.isDefenseEditor){//If is a defense editor object and it's not a titan
			if(_myObjectID.titanClass == null){
				// These editor counts are undone in OnFinishDrag, so each drag adds one and
				// removes one.
				DefensesBottomPanel.instance.AddDefense(_myObjectID.defenseName);
				//Update Slots
				if(DefenseEditorManager.instance != null){
					DefenseEditorManager.instance.UpdateSlots(myZ,1);
				}else if (AllianceDefenseEditorManager.instance != null){
					AllianceDefenseEditorManager.instance.UpdateSlots(myZ,1);
				}
			}
		}

		// next drag is the excat drag i want
		DEFENSE_DRAGING_T = this.transform;

	}

	/// <summary>
	/// Arms the titan drag check with the current touch position; Update starts the real drag once
	/// the finger travels far enough. Needs at least one active touch, and does nothing in play
	/// mode for battle modes 4 and 5.
	/// </summary>
	public void initDragForTitans(){
		//Not if tacting
		if(GlobalVariables.IN_PLAY_MODE){
			if(GlobalVariables.CURRENT_BATTLE_MODE == 4 || GlobalVariables.CURRENT_BATTLE_MODE == 5){
				return;
			}
		}

		_initialTapPosition = Input.GetTouch(0).position;
		_checkIfDraggingTitan = true;
	}
	
	public void deleteMe(){
		// Non-obstacles leave the grid at their current cell and the object list; obstacles leave
		// the custom obstacle list. Both destroy the root, and with it this child.
		_initialX = Mathf.RoundToInt(base.transform.parent.position.x);
		_initialZ = Mathf.RoundToInt(base.transform.parent.position.z);
		
		if(!obstacle){
			GridControl.instance.unregisterMeFromGrid(_myObjectID.myID,_initialX,_initialZ,_rootGameObject.GetComponent<StatsControl>());
			
			ObjectCreationManager.ALL_OBJECTS_ON_GRID.Remove(_rootGameObject);
			MonoBehaviour.Destroy(_rootGameObject);
		}else{
			ObjectCreationManager.instance.customObstaclesObjects.Remove(_rootGameObject);
			MonoBehaviour.Destroy(_rootGameObject);
		}
	}
	
	
	void OnMouseDown(){
		// Presses are ignored on multi-touch, without a grid, during a context tutorial, in chat,
		// after the game ends, while zooming, or while OMMIT_NEXT_TAP is set.
		if(Input.touchCount >= 2)
			return;
		if(GridControl.instance == null)
			return;
		if(TutorialManager.instance.activeContextTutorial != ContextTutorials.COUNT){
			return;
		}
		/* At alliance mode's we can't drag*/

		if(GridControl.instance.isDefenseEditor && GridControl.instance.isAllianceEditor && MegaManagerAllianceDefense.INITIAL_EDITING){
			if(_myObjectID.titanClass != null){
				if(!_myObjectID.isMine){
					SoundManager.instance.PlayClick(ButtonClicks.ERROR);
					return;
				}
			}else if(!GameDataManager.Instance.allianceData.ranks[MegaManagerAllianceDefense.myRank].defenses){
				SoundManager.instance.PlayClick(ButtonClicks.ERROR);
				return;
			}
		}
		
		// In tactical mode without pause, presses are ignored unless the intro is active or a
		// titan is being deployed.
		if(!GlobalVariables.PAUSE){
			if(MegaManagerBattle.instance != null && MegaManagerBattle.instance.tacticalMode && !IntroControl.instance.active && !TitanSelectButtonsManager.instance.deployingTitan){
				return;
			}
		}
		if(ChatManager.Instance.chatController.opened){
			return;
		}
		if(GlobalVariables.GAME_FINISHED)
			return;
		if(CameraControl.ZOOMING)
			return;
		if(OMMIT_NEXT_TAP)
			return;

		// cancel last defense action when touching a defense
		if(GridControl.instance.isDefenseEditor){
			if(unwalkable)
				return;
			if(DefenseEditorManager.instance != null && DefenseEditorManager.instance.deployingDefense){
				if(DefenseIconControl.CURRENT_DEFENSE_ICON != null)
					DefenseIconControl.CURRENT_DEFENSE_ICON.CancelAction();
			}else if(AllianceDefenseEditorManager.instance != null && AllianceDefenseEditorManager.instance.deployingDefense && DefenseIconControl.CURRENT_DEFENSE_ICON != null){
				DefenseIconControl.CURRENT_DEFENSE_ICON.CancelAction();
			}
		}
		
		
		CameraControl.DELTA_MOVE = 0;
		/*******************************************
		~~~~~~~~If battle mode~~~~~~~~~~~~~~~~~~~~~
		*******************************************/
		if (GlobalVariables.IN_PLAY_MODE)
	    {
			if(_myStatsControl != null && _myStatsControl.isDead){
				return;
			}
			if(TitanSelectButtonsManager.instance.deployingTitan)
				return;
			if(!slot){
				if(_myBattleComponent != null && _myBattleComponent.attacker){

					if(GlobalVariables.CURRENT_BATTLE_MODE == 4 || GlobalVariables.CURRENT_BATTLE_MODE == 5){
						if(!GridControl.instance.isDefenseEditor && !SkillsManager.TestIfSkillActive(4)){
							CameraControl.DRAGGING = false;
							GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
						}
					}else{
						initDragForTitans();
					}
				}
			}
			// Non-obstacle, non-slot attackers again reset DELTA_MOVE and suppress the next grid
			// tap, unless in the editor or skill 4 is active.
			if(!obstacle)
				if(!slot){
					if(_myBattleComponent != null && _myBattleComponent.attacker){
						if(!GridControl.instance.isDefenseEditor && !SkillsManager.TestIfSkillActive(4)){
							CameraControl.DELTA_MOVE = 0;
							GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
						}
					}
				}
			
	    	return;
	    }

	    /*******************************************
		~~~~~~~~Or if tactical and defense editor~~~~~~~~
		*******************************************/
	    if(GridControl.instance.isDefenseEditor && DefenseEditorManager.instance != null && DefenseEditorManager.instance.newDefensesPopupControl.gameObject.activeSelf){
	    	return;
	    }
	    
		// Editor arrows are added only where editing is allowed: outside alliance editing, or
		// during its initial phase.
		if(GridControl.instance.isDefenseEditor){
			if(!GridControl.instance.isAllianceEditor || MegaManagerAllianceDefense.INITIAL_EDITING){	
				CameraControl.instance.tapedOnDefense = true;
				//Defense arrows
				_dragArrows = ObjectsInstantiator.LoadObject(EffectsManager.instance.arrowsDefenseEditor,_rootGameObject.transform.position + Vector3.up * 0.01f,Quaternion.identity);
				_dragArrows.transform.parent = this.transform;
				_dragArrows.name = "dragArrows";
			}
			
		}
		_rootGameObject.SendMessage("OnMouseUpForDefenceObjects",SendMessageOptions.DontRequireReceiver);
		if(_myBattleComponent){
			_myBattleComponent.showRange();
		}
		

		// initDrag is started by name so OnMouseUp and Update can stop it with
		// StopCoroutine("initDrag").
		if(GridControl.instance.isDefenseEditor){
			//We don't let dragging on alliance mode
			if(!GridControl.instance.isAllianceEditor || MegaManagerAllianceDefense.INITIAL_EDITING)
				StartCoroutine("initDrag", false);
		}
		if(!GridControl.instance.isDefenseEditor && !GlobalVariables.IN_PLAY_MODE){
			StartCoroutine("initDrag", false);
		}
		
	}
	
	/// <summary>
	/// A release runs the same early checks as a press; in unpaused tactical mode it also shows a
	/// floating hint at the touch point.
	/// </summary>
	void OnMouseUp(){
		if(Input.touchCount >= 2)
			return;
		if(GridControl.instance == null)
			return;
		if(TutorialManager.instance.activeContextTutorial != ContextTutorials.COUNT){
			return;
		}

		if(GridControl.instance.isDefenseEditor && GridControl.instance.isAllianceEditor && MegaManagerAllianceDefense.INITIAL_EDITING){
			if(_myObjectID.titanClass != null){
				if(!_myObjectID.isMine){
					SoundManager.instance.PlayClick(ButtonClicks.ERROR);
					return;
				}
			}else if(!GameDataManager.Instance.allianceData.ranks[MegaManagerAllianceDefense.myRank].defenses){
				SoundManager.instance.PlayClick(ButtonClicks.ERROR);
				return;
			}
		}
		
		if(!GlobalVariables.PAUSE){
			if(MegaManagerBattle.instance != null && MegaManagerBattle.instance.tacticalMode && !IntroControl.instance.active && !TitanSelectButtonsManager.instance.deployingTitan){
				UIManager.instance.CreateFloatingUIElementInMousePosition(UIManager.instance.invalidDestinationPrefab,"tid_enter_pause");

				return;
			}
		}
		if(ChatManager.Instance != null && ChatManager.Instance.chatController.opened){
			return;
		}
		// cancel last defense action when touching a defense
		if(GridControl.instance.isDefenseEditor){
			if(unwalkable)
				return;
			if(DefenseEditorManager.instance != null && DefenseEditorManager.instance.deployingDefense){
				if(DefenseIconControl.CURRENT_DEFENSE_ICON != null)
					DefenseIconControl.CURRENT_DEFENSE_ICON.CancelAction();
			}else if(AllianceDefenseEditorManager.instance != null && AllianceDefenseEditorManager.instance.deployingDefense && DefenseIconControl.CURRENT_DEFENSE_ICON != null){
				DefenseIconControl.CURRENT_DEFENSE_ICON.CancelAction();
			}
		}

	   
    	if(GridControl.instance.isDefenseEditor && DefenseEditorManager.instance != null && DefenseEditorManager.instance.newDefensesPopupControl.gameObject.activeSelf){
	    	return;
	    }

		// Any release ends the titan drag check.
		_checkIfDraggingTitan = false;
		/*******************************************
		~~~~~~~~If in edit mode~~~~~~~~~~~~~~~~~~~~~
		*******************************************/
		if( GridControl.instance.isDefenseEditor && _myObjectID.myID != 7){
			if(!GridControl.instance.isAllianceEditor || MegaManagerAllianceDefense.INITIAL_EDITING){
				UIManager.instance.CreateDeleteBubbleForThisDefense(_rootGameObject,_myObjectID.defenseName);
			}
		}
    	CameraControl.instance.tapedOnDefense = false;
	    
	    
	    if(GlobalVariables.GAME_FINISHED)
			return;
		if(OMMIT_NEXT_TAP)
			return;
	    // Nothing further happens while a drag is active, so ending a drag never counts as a tap.
	    if(_dragging)
	    	return;

		/*******************************************
		~~~~~~~~Check closest object to touch preferences~~
		*******************************************/
	    GameObject closestObject = null;
	    // If another object is closer to the touch point, outside the editor and with skill 4
	    // inactive, the tap goes to that object's cell instead.
	    if (Input.touchCount == 1)
	    	closestObject = EventBattleManager.instance.getTheClossetsObjectInThisScreenPosition(Input.GetTouch(0).position,this.gameObject);
	    if(closestObject != null && closestObject != this.gameObject && !GridControl.instance.isDefenseEditor && !GridControl.instance.isDefenseEditor && !SkillsManager.TestIfSkillActive(4)){
	    	int closeTargetZ = Mathf.RoundToInt(closestObject.transform.position.z);
	    	
	    	MoveTargetControl.instance.UpdateTap(Mathf.RoundToInt(closestObject.transform.position.x),closeTargetZ, null);
	    	return;
	    }
	    
	    if(CameraControl.ZOOMING){
	    	return;
	    }
	    /*******************************************
		~~~~~~~~If dragging~~~~~~~~~~~~~~~~~~~~~~~~~
		*******************************************/
		if(CameraControl.DRAGGING){
			if(Mathf.Abs(CameraControl.DELTA_MOVE) <= 22){
				if(_myBattleComponent != null && !GridControl.instance.isDefenseEditor && !TitanSelectButtonsManager.instance.firstTitanDeployed){
					if(_myObjectID.titanClass != null && _myObjectID.titanClass.defender){
						_myBattleComponent.showRange();
						_myStatsControl.ShowTitanStats();
					}else if(!_myBattleComponent.attacker){
						_myBattleComponent.showRange();
						_myStatsControl.showDefenseStats();
					}
				}
			}else{
				StopCoroutine("initDrag");
				return;
			}
		}
		
		if(GlobalVariables.IN_PLAY_MODE){
		/*******************************************
		~~~~~~~~If in battle mode~~~~~~~~~~~~~~~~~~~
		*******************************************/
			if(_myStatsControl != null && _myStatsControl.isDead){
				return;
			}
			if(TitanSelectButtonsManager.instance.deployingTitan)
				return;
			// In play mode a release always cancels any pending initDrag.
			StopCoroutine("initDrag");
			// For defense ids the next grid tap is suppressed only while an attacker is selected
			// outside modes 4 and 5; for other ids it always is, both outside the editor and with
			// skill 4 inactive.
			if(_myObjectID != null && Tools.IsTheIdDefense(_myObjectID.myID)){
				if(MoveAndSelectComponent.SELECTED_OBJECT != null && MoveAndSelectComponent.SELECTED_OBJECT.battleComponent.attacker && GlobalVariables.CURRENT_BATTLE_MODE != 4 && GlobalVariables.CURRENT_BATTLE_MODE != 5 && !GridControl.instance.isDefenseEditor && !SkillsManager.TestIfSkillActive(4)){
					GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
				}
			}else{
				if(!GridControl.instance.isDefenseEditor && !SkillsManager.TestIfSkillActive(4)){
					GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
				}
			}
			
			// Attackers and other battle objects pass the tap on their own cell to
			// MoveTargetControl; in mode 4 an attacker's tap also sets the pause first.
			if(_myBattleComponent != null && _myBattleComponent.attacker){
				if(GlobalVariables.CURRENT_BATTLE_MODE == 4){
					UIBattlePauseButtonControl.instance.startStopPause(true);
				}
				int myObjectX = Mathf.RoundToInt(_rootGameObject.transform.position.x);
				int myObjectZ = Mathf.RoundToInt(_rootGameObject.transform.position.z);
				if(!GridControl.instance.isDefenseEditor && !SkillsManager.TestIfSkillActive(4)){
					MoveTargetControl.instance.UpdateTap(myObjectX,myObjectZ,_rootGameObject);
				}
				
			} else if(_myBattleComponent != null){
				int myObjectX = Mathf.RoundToInt(_rootGameObject.transform.position.x);
				int myObjectZ = Mathf.RoundToInt(_rootGameObject.transform.position.z);
				if(!GridControl.instance.isDefenseEditor && !SkillsManager.TestIfSkillActive(4)){
					MoveTargetControl.instance.UpdateTap(myObjectX,myObjectZ,_rootGameObject);
				}
				
			}
		}else{
		/*******************************************
		~~~~~~~~If is a slot, pass mouse message~~~~~~~~~~
		*******************************************/
			if(slot && !GridControl.instance.isDefenseEditor){
				// This SendMessage uses the default options, which require a receiver on the root.
				_rootGameObject.SendMessage("OnMouseUp");
			}
			StopCoroutine("initDrag");
		}
	}
	/// <summary>
	/// Clears the drag only if the object selected is the one i had tapped
	/// </summary>
	public void clearDragObjects(){
		// Clears the previews only when this object is the currently selected one.
		if(MoveAndSelectComponent.SELECTED_OBJECT != null && MoveAndSelectComponent.SELECTED_OBJECT.obj == _rootGameObject){
			clearDrag();
		}
	}

	
}
