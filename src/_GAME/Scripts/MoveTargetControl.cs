/*
 * Turns a single-finger tap on the battle scene into a game action. LateUpdate drops frames where
 * taps must not count, then, on a touch release with little camera drag, raycasts from the scene
 * camera and takes a tile from the first hit once SortHits has moved layer 14 to the front.
 * UpdateTap then applies tutorial gates and tile skills, and either acts on the object at that
 * tile or tries to move the selected unit there. Handled taps set the static
 * GlobalVariables.IGNORE_NEXT_TAP_ON_GRID, which stops LateUpdate until
 * waitBeforeTurnOffBlockGridTap clears it. instance and CURRENT_DRAG_CONTROL are static handles
 * released in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MoveTargetControl : TimeScaleIndependentComponent
{
	/// <summary>
	/// Resolved to a layer index in Awake. IsOverUI ignores UI on that layer during tutorials.
	/// </summary>
	private const string BlockerLayerName = "TutorialBlock";

	/// <summary>
	/// Read only in battle modes 4 and 5, to create attacks and move lines.
	/// </summary>
	public static DragControl CURRENT_DRAG_CONTROL;
	/// <summary>
	/// Read by UpdateTap (shifts x by one) and cleared after each qualifying touch release, so it
	/// affects a single tap.
	/// </summary>
	public bool moveAfterDragging;
	/// <summary>
	/// Counted down every LateUpdate, even outside play mode. While it is above zero, UpdateTap
	/// ignores taps. It is set to 0.1 after a repair or shield skill is applied.
	/// </summary>
	public float countTimeAfterTitanSelected;

	public bool someoneMoved;
	public bool someoneMoved2;
	public bool doorsAttacked;
	public bool turretAttacked;
	public bool turretAttacked2;

	/// <summary>
	/// Set by Awake, so the last instance to wake wins. OnDestroy clears it only if it still points
	/// here.
	/// </summary>
	public static MoveTargetControl instance;

	private float _countTime = 777;
	/// <summary>
	/// Vector2.zero means no tutorial target. Otherwise only taps near this point pass, and they
	/// are snapped to it.
	/// </summary>
	public Vector2 dontBlockThisPosition = Vector2.zero;

	/// <summary>
	/// LayerMask.NameToLayer returns -1 for an unknown name, which makes IsOverUI skip no layer.
	/// </summary>
	private int _tutorialBlockLayer;

	private void OnDestroy()
	{
		if (CURRENT_DRAG_CONTROL == this)
		{
			CURRENT_DRAG_CONTROL = null;
		}
		if (instance == this)
		{
			instance = null;
		}
	}

	protected override void Awake()
	{
		base.Awake();

		instance = this;

		_tutorialBlockLayer = LayerMask.NameToLayer(BlockerLayerName);
	}

	/// <summary>
	/// Comparer that moves layer-14 hits ahead of the rest. For example, hit1 on layer 14 gives -1,
	/// and hit2 on layer 14 with hit1 elsewhere gives 1. Every other pair compares equal.
	/// </summary>
	private int SortHits(RaycastHit hit1, RaycastHit hit2)
	{
		if (hit1.collider.gameObject.layer == 14)
		{
			return -1;
		}

		if (hit2.collider.gameObject.layer == 14)
		{
			return 1;
		}

		return 0;
	}

	/// <summary>
	/// Raycasts the EventSystem at the mouse position. Any UI hit counts as "over UI", except when
	/// a hit lies on skipLayer, which makes the whole check false so the tap reaches the world.
	/// </summary>
	private static bool IsOverUI(int skipLayer = -1)
	{
		PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
		List<RaycastResult> results = new List<RaycastResult>();
		EventSystem.current.RaycastAll(eventDataCurrentPosition, results);

		if (skipLayer >= 0)
		{
			for (int i = 0, max = results.Count; i < max; i++)
			{
				if (skipLayer == results[i].gameObject.layer)
				{
					return false;
				}
			}
		}

		return results.Count > 0;
	}

	void LateUpdate()
	{
		if (ConnectionManager.Instance == null || ConnectionManager.reloading)
		{
			return;
		}

		if (ConnectionManager.Instance.commandErrorPanel.activeInHierarchy)
		{
			return;
		}

		// These countdowns run before the play-mode checks, so they keep running while input is
		// ignored.
		_countTime -= deltaTime;
		countTimeAfterTitanSelected -= deltaTime;

		if (!GlobalVariables.IN_PLAY_MODE)
		{
			return;
		}

		if (GlobalVariables.GAME_FINISHED)
		{
			return;
		}

		// Handled taps set this flag. The first blocked frame starts the single 0.1-second unblock
		// coroutine, and ALREADY_UNBLOCKING_TAP_BLOCK stops later frames from starting a second
		// one.
		if (GlobalVariables.IGNORE_NEXT_TAP_ON_GRID)
		{
			if (!GlobalVariables.ALREADY_UNBLOCKING_TAP_BLOCK)
			{
				GlobalVariables.ALREADY_UNBLOCKING_TAP_BLOCK = true;
				StartCoroutine("waitBeforeTurnOffBlockGridTap");
			}
			return;
		}

		// Mode 4 lets taps through only while paused.
		if (!GlobalVariables.PAUSE && GlobalVariables.CURRENT_BATTLE_MODE == 4)
		{
			return;
		}

		if (ChatManager.Instance != null && ChatManager.Instance.chatController.opened)
		{
			return;
		}

		if (Input.touchCount >= 2)
		{
			return;
		}

		if (Input.touchCount == 1)
		{
			// A tap must be a lifted single touch with at most 22 units of camera drag and no
			// zoom. It also needs battle mode 4 or 5, moveAfterDragging, or a pending skill
			// component.
			if (Input.GetTouch(0).phase == TouchPhase.Ended && Mathf.Abs(CameraControl.DELTA_MOVE) <= 22 && !CameraControl.ZOOMING && (GlobalVariables.CURRENT_BATTLE_MODE == 4 || GlobalVariables.CURRENT_BATTLE_MODE == 5 || this.moveAfterDragging || SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL != null))
			{
				Ray ray = CameraManager.Instance.sceneCamera.ScreenPointToRay(Input.GetTouch(0).position);

				// During any tutorial, UI on the tutorial block layer does not swallow the tap.
				if (IsOverUI(TutorialManager.instance.active || TutorialManager.instance.IsAnyTutorial() ? _tutorialBlockLayer : -1))
				{
					return;
				}

				int mask = 19200;

				// Tutorial state and skill 4 take priority over the defense-editor mask.
				if (TutorialManager.instance.active || (TutorialManager.instance.activeContextTutorial != ContextTutorials.COUNT && TutorialManager.instance.activeContextTutorial != ContextTutorials.NEWBIE_BATTLE_REMINDER_7) || SkillsManager.TestIfSkillActive(4))
				{
					mask = 16896;
				}
				else if (GridControl.instance.isDefenseEditor)
				{
					mask = 512;
				}

				// -1 means no tile was found. These values still reach UpdateTap when no hit sets
				// them.
				int x = -1;
				int z = -1;

				RaycastHit[] hits = Physics.RaycastAll(ray, 100, mask);

				if (TutorialManager.instance.active || (TutorialManager.instance.activeContextTutorial != ContextTutorials.COUNT && TutorialManager.instance.activeContextTutorial != ContextTutorials.NEWBIE_BATTLE_REMINDER_7))
				{
					if (hits.Length > 0)
					{
						List<RaycastHit> hitList = new List<RaycastHit>();

						for (int i = 0; i < hits.Length; ++i)
						{
							RaycastHit hit = hits[i];

							hitList.Add(hit);
						}

						hitList.Sort(SortHits);

						hits = hitList.ToArray();
					}
				}

				System.Array.Sort(hits, SortHits);

				// Every branch ends in break or return, so only the first sorted hit decides the
				// tap.
				for (int i = 0, max = hits.Length; i < max; ++i)
				{
					RaycastHit hit = hits[i];

					if (hit.collider.gameObject.layer == 8 && !TutorialManager.instance.active && (TutorialManager.instance.activeContextTutorial == ContextTutorials.COUNT || TutorialManager.instance.activeContextTutorial == ContextTutorials.NEWBIE_BATTLE_REMINDER_7) && !TitanSelectButtonsManager.instance.deployingTitan)
					{
						// In tactical mode without pause, a tap shows the "tid_enter_pause" hint
						// and is dropped.
						if (!GlobalVariables.PAUSE && MegaManagerBattle.instance != null && MegaManagerBattle.instance.tacticalMode && !IntroControl.instance.active && !TitanSelectButtonsManager.instance.deployingTitan)
						{
							UIManager.instance.CreateFloatingUIElementInMousePosition(UIManager.instance.invalidDestinationPrefab, "tid_enter_pause");
							return;
						}

						// Layers 8 and 11 take the tile from the collider's parent, rounded. For
						// example, x 3.6 becomes 4, and 2.5 becomes 2 under RoundToInt's
						// round-half-to-even.
						x = Mathf.RoundToInt(hit.collider.transform.parent.position.x);
						z = Mathf.RoundToInt(hit.collider.transform.parent.position.z);
						break;
					}

					if (hit.collider.gameObject.layer == 11 && !TutorialManager.instance.active && (TutorialManager.instance.activeContextTutorial == ContextTutorials.COUNT || TutorialManager.instance.activeContextTutorial == ContextTutorials.NEWBIE_BATTLE_REMINDER_7 ))
					{
						if (!GlobalVariables.PAUSE && MegaManagerBattle.instance != null && MegaManagerBattle.instance.tacticalMode && !IntroControl.instance.active && !TitanSelectButtonsManager.instance.deployingTitan)
						{
							UIManager.instance.CreateFloatingUIElementInMousePosition(UIManager.instance.invalidDestinationPrefab, "tid_enter_pause");
							return;
						}

						x = Mathf.RoundToInt(hit.collider.transform.parent.position.x);
						z = Mathf.RoundToInt(hit.collider.transform.parent.position.z);
						break;
					}

					//Grid
					if (hit.collider.gameObject.layer == 9 && !TutorialManager.instance.active && (TutorialManager.instance.activeContextTutorial == ContextTutorials.COUNT || TutorialManager.instance.activeContextTutorial == ContextTutorials.NEWBIE_BATTLE_REMINDER_7))
					{
						if (!GlobalVariables.PAUSE && MegaManagerBattle.instance != null && MegaManagerBattle.instance.tacticalMode && !IntroControl.instance.active && !TitanSelectButtonsManager.instance.deployingTitan)
						{
							UIManager.instance.CreateFloatingUIElementInMousePosition(UIManager.instance.invalidDestinationPrefab, "tid_enter_pause");
							return;
						}

						// Layer 9 uses the exact hit point, rounded to the nearest tile.
						x = Mathf.RoundToInt(hit.point.x);
						z = Mathf.RoundToInt(hit.point.z);

						break;
					}

					// With no tutorial target, a layer-14 hit swallows the tap. Otherwise a second
					// raycast with mask 512 looks for the layer-9 point under it. If that misses,
					// x and z stay -1.
					if (hit.collider.gameObject.layer == 14)
					{
						if (dontBlockThisPosition == Vector2.zero)
						{
							return;
						}

						mask = 512;

						RaycastHit spriteHit;
						if (Physics.Raycast(ray, out spriteHit, 100, mask) && spriteHit.collider.gameObject.layer == 9)
						{
							x = Mathf.RoundToInt(spriteHit.point.x);
							z = Mathf.RoundToInt(spriteHit.point.z);
						}
						break;
					}

					break;
				}

				if(!TutorialManager.instance.active || !TitanSelectButtonsManager.instance.deployingTitan)
				{
					if (x != -2)
					{
						UpdateTap(x, z);
					}
				}
				moveAfterDragging = false;
			}
		}
	}

	/// <summary>
	/// Callers may pass clickedObject to bypass the grid lookup. Any early return leaves the tap
	/// with no effect.
	/// </summary>
	public void UpdateTap(int x, int z, GameObject clickedObject = null)
	{
		// This is the same tactical-mode block as in LateUpdate, but it shows no hint.
		if (!GlobalVariables.PAUSE && MegaManagerBattle.instance != null && MegaManagerBattle.instance.tacticalMode)
		{
			return;
		}

		if (GlobalVariables.GAME_FINISHED)
		{
			return;
		}

		if (InfoBattlePanelManager.INFO_POPUP_ON)
		{
			return;
		}

		if (TutorialManager.instance.active && TutorialManager.instance.finger.activeSelf)
		{
			return;
		}

		// Blocks taps within 1.45 of any block tile in the XZ plane, which covers the tile and its
		// eight neighbours. For example, block (3,3) rejects (4,4) at distance about 1.414, but
		// allows (5,3) at distance 2.
		if (TutorialManager.instance.activeBattleTutorial != 0)
		{
			foreach (var block_position in TutorialManager.instance.blockTiles)
			{
				if (Vector3.Distance(new Vector3(block_position[0], 0, block_position[1]), new Vector3(x, 0, z)) <= 1.45F)
				{
					return;
				}
			}
		}

		if (countTimeAfterTitanSelected > 0)
		{
			return;
		}

		// The tutorial target is single-use. The tap snaps to its x and y (y used as z), the
		// target is cleared, and the tutorial advances after lastOneWaitStep is marked
		// doNotSetCondition.
		if (dontBlockThisPosition != Vector2.zero)
		{
			if (!Tools.CheckIfTouchAroundVector2(dontBlockThisPosition, new Vector3(x, 0, z)))
			{
				return;
			}

			x = Mathf.RoundToInt(dontBlockThisPosition.x);
			z = Mathf.RoundToInt(dontBlockThisPosition.y);

			this.dontBlockThisPosition = Vector2.zero;

			if (TutorialManager.instance.active || TutorialManager.instance.activeBattleTutorial != 0 || (TutorialManager.instance.activeContextTutorial != ContextTutorials.COUNT && TutorialManager.instance.activeContextTutorial != ContextTutorials.NEWBIE_BATTLE_REMINDER_7))
			{
				if (TutorialStepPilotDialog.lastOneWaitStep != null)
				{
					TutorialStepPilotDialog.lastOneWaitStep.doNotSetCondition = true;
				}
				TutorialManager.instance.GoToNextStep();
			}
		}

		if (moveAfterDragging)
		{
			x--;
		}

		// Tile skills 4, 23 and 24 use up the tap. Skill 17 uses it only when
		// ApplyTeleportSkillToThisTile returns true. Otherwise normal handling goes on, with the
		// ignore flag already set.
		if (SkillsManager.TestIfSkillActive(4))
		{
			SkillsManager.instance.ApplyMissileRainSkillToThisTile(x, z);
			GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
			return;
		}
		else if (SkillsManager.TestIfSkillActive(23))
		{
			SkillsManager.instance.ApplyVibrationSkillToThisTile(x, z);
			GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
			return;
		}
		else if (SkillsManager.TestIfSkillActive(24))
		{
			SkillsManager.instance.ApplyTrembleSkillToThisTile(x, z);
			GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
			return;
		}
		else if (SkillsManager.TestIfSkillActive(17))
		{
			GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
			if (SkillsManager.instance.ApplyTeleportSkillToThisTile(x, z))
			{
				return;
			}
		}

		GameObject obj = null;

		// With no clickedObject and an in-range tile, the object comes from grid layer 0.
		// Otherwise clickedObject is used, and it may be null.
		if (clickedObject == null && Tools.CheckIfTileInRange(x, z))
		{
			obj = GridControl.instance.gridGameObjects[0, x, z];
		} else {
			obj = clickedObject;
		}

		DefensesBehaviour defensesBehaviour = null;

		if (obj != null)
		{
			defensesBehaviour = obj.GetComponent<DefensesBehaviour>();
		}
		// Hidden defenses, and immune objects with ID 7, count as an empty tile and go to the move
		// branch.
		if (defensesBehaviour != null && !defensesBehaviour.visible)
		{
			obj = null;
		}

		if (obj != null && obj.GetComponent<StatsControl>() != null && obj.GetComponent<StatsControl>().currentImmunity && obj.GetComponent<StatsControl>().myBattleComponent._myObjectID.myID == 7)
		{
			obj = null;
		}

		// Objects whose name contains "Grid" also go to the move branch.
		if (obj != null && !obj.name.Contains("Grid"))
		{
			BattleComponent battleComponent = obj.GetComponent<BattleComponent>();

			if (battleComponent._myObjectID.myID == 7)
			{
				doorsAttacked = true;
			}

			// Tapping another attacker while something is selected applies skill 10 or 15, or
			// forwards OnMouseUp. This branch does not set the ignore flag.
			if (MoveAndSelectComponent.SELECTED_OBJECT != null && obj != MoveAndSelectComponent.SELECTED_OBJECT.obj && battleComponent.attacker)
			{
				if (SkillsManager.TestIfSkillActive(10))
				{
					SkillsManager.instance.ApplyRepairSkillToThisObject(obj);
					instance.countTimeAfterTitanSelected = 0.1f;
					return;
				}
				if (SkillsManager.TestIfSkillActive(15))
				{
					SkillsManager.instance.ApplyFriendlyShieldSkillToThisObject(obj);
					instance.countTimeAfterTitanSelected = 0.1f;
					return;
				}
				obj.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
				return;
			}
			else
			{
				if (SkillsManager.TestIfSkillActive(10) && battleComponent.attacker)
				{
					SkillsManager.instance.ApplyRepairSkillToThisObject(obj);
					GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
					instance.countTimeAfterTitanSelected = 0.1f;
					return;
				}

				if (SkillsManager.TestIfSkillActive(15) && battleComponent.attacker)
				{
					SkillsManager.instance.ApplyFriendlyShieldSkillToThisObject(obj);
					GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
					instance.countTimeAfterTitanSelected = 0.1f;
					return;
				}
			}

			if (!battleComponent.attacker && battleComponent.Invisible)
			{
				return;
			}

			// Skips the popup for the door object and while a defense editor exists.
			if (battleComponent.attacker == false && obj != GridControl.instance.doorObject && DefenseEditorManager.instance == null)
			{
				EffectsManager.instance.popupThisObject(obj, obj.GetComponent<ObjectID>().initialScale);
			}

			if (SkillsManager.TestIfSkillActive(3) && !battleComponent.attacker)
			{
				SkillsManager.instance.ApplyChargeSkillToThisObject(obj);
				GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
				return;
			}

			if (SkillsManager.TestIfSkillActive(8) && !battleComponent.attacker)
			{
				SkillsManager.instance.ApplyLaserBeamSkillToThisObject(obj);
				GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
				return;
			}

			// Every remaining path past here blocks further taps until the unblock coroutine runs.
			GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;

			if (GlobalVariables.CURRENT_BATTLE_MODE == 4 || GlobalVariables.CURRENT_BATTLE_MODE == 5)
			{
				// OnMouseUp fires only when a drag control exists, the target is not an attacker,
				// and createAttackInTile returns false.
				if (CURRENT_DRAG_CONTROL != null && battleComponent.attacker == false && !CURRENT_DRAG_CONTROL.createAttackInTile(x, z, obj.transform))
				{
					obj.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
				}
			}
			else
			{
				obj.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{
			// A pending skill of type 15, 10, 8 or 3 stops an empty-tile tap from moving the
			// selected attacker.
			bool objectSkillActive = SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL != null && SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill != null && (SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.type == 15 || SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.type == 10 || SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.type == 8 || SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.type == 3);

			if (!objectSkillActive && MoveAndSelectComponent.SELECTED_OBJECT != null && MoveAndSelectComponent.SELECTED_OBJECT.obj != null && MoveAndSelectComponent.SELECTED_OBJECT.battleComponent.attacker)
			{
				// Registration happens before movement. On success, the unit's current rounded
				// position becomes the start tile. Outside modes 4 and 5, moveLine stays null, so
				// no InitMove is issued here.
				if (MoveAndSelectComponent.SELECTED_OBJECT != null && MoveAndSelectComponent.SELECTED_OBJECT.obj != null && GridControl.instance.registerMeOnGrid(MoveAndSelectComponent.SELECTED_OBJECT.objectId.myID, MoveAndSelectComponent.SELECTED_OBJECT.obj, x, z, true, MoveAndSelectComponent.SELECTED_OBJECT.statsControl))
				{
					int selX = Mathf.RoundToInt(MoveAndSelectComponent.SELECTED_OBJECT.transform.position.x);
					int selZ = Mathf.RoundToInt(MoveAndSelectComponent.SELECTED_OBJECT.transform.position.z);

					int[][] moveLine = null;
					if (GlobalVariables.CURRENT_BATTLE_MODE == 4 || GlobalVariables.CURRENT_BATTLE_MODE == 5)
					{
						if (CURRENT_DRAG_CONTROL != null)
						{
							moveLine = CURRENT_DRAG_CONTROL.createMoveLineToTile(x, z);
						}
						// someoneMoved2 becomes true on the second successful move in modes 4 or
						// 5.
						if (this.someoneMoved == true)
						{
							this.someoneMoved2 = true;
						}
						this.someoneMoved = true;
					}

					// In mode 5 while paused, the move is queued in TaskManager instead of
					// starting.
					if (GlobalVariables.CURRENT_BATTLE_MODE == 5 && GlobalVariables.PAUSE)
					{
						TaskManager.instance.addAction(TaskManager.TitanActionType.MOVE_TO_TILE, MoveAndSelectComponent.SELECTED_OBJECT.obj, null, new int[] { x, z }, null);
					}
					else if (moveLine != null)
					{
						MoveAndSelectComponent.SELECTED_OBJECT.moveAndSelectComponent.InitMove(new int[] { selX, selZ }, new int[] { x, z }, false, moveLine); ;
					}
				}
				else
				{
					UIManager.instance.CreateFloatingUIElementInMousePosition(TitanSelectButtonsManager.instance.titansInvalidDestinationPanelPrefab, "tid_invalid_destination");
				}
			}
			else if (MoveAndSelectComponent.SELECTED_OBJECT != null && MoveAndSelectComponent.SELECTED_OBJECT.obj != null)
			{
				if (!GridControl.instance.registerMeOnGrid(MoveAndSelectComponent.SELECTED_OBJECT.objectId.myID, MoveAndSelectComponent.SELECTED_OBJECT.obj, x, z, true, MoveAndSelectComponent.SELECTED_OBJECT.statsControl))
				{
					UIManager.instance.CreateFloatingUIElementInMousePosition(TitanSelectButtonsManager.instance.titansInvalidDestinationPanelPrefab, "tid_invalid_destination");
				}
			}
		}

		// In mode 5 while unpaused, queued actions for the selection are dropped. Early returns
		// above skip this step.
		if (GlobalVariables.CURRENT_BATTLE_MODE == 5 && !GlobalVariables.PAUSE)
		{
			TaskManager.instance.removeActionsForThisTitan(MoveAndSelectComponent.SELECTED_OBJECT != null && MoveAndSelectComponent.SELECTED_OBJECT.obj != null ? MoveAndSelectComponent.SELECTED_OBJECT.obj : null);
		}
	}

	/// <summary>
	/// Cancels a pending unblock but leaves IGNORE_NEXT_TAP_ON_GRID set, so the next LateUpdate
	/// starts a fresh 0.1-second wait. The string form of StopCoroutine matches the string-started
	/// coroutine.
	/// </summary>
	public void resetTurnOffBlockGrid()
	{
		GlobalVariables.ALREADY_UNBLOCKING_TAP_BLOCK = false;
		StopCoroutine("waitBeforeTurnOffBlockGridTap");
	}

	private IEnumerator waitBeforeTurnOffBlockGridTap()
	{
		// Only after Tools.WaitForRealSeconds(0.1F) completes are both tap-block flags cleared.
		yield return StartCoroutine(Tools.WaitForRealSeconds(0.1F));

		GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = false;
		GlobalVariables.ALREADY_UNBLOCKING_TAP_BLOCK = false;
	}
}
