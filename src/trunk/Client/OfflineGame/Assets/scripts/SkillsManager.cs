/*
 * Turns a chosen target into a skill effect for the titan whose BattleComponent sits in the static
 * CURRNET_BATTLE_COMPONENT_FOR_SKILL. Awake builds a table pairing skill type ids with apply
 * methods, GetActionBySkillId looks one up, and the caller invokes it with a target object. Each
 * apply method takes one of three paths: it queues the skill through TaskManager when a loaded
 * battle is paused, fires it at once when the target is in range, or queues travel into range when
 * it is not. Every path ends by setting the static component back to null, either directly or
 * through ClearAllSkillsInits, so it must be set before any apply method runs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SkillsManager : MonoBehaviour {
		/// <summary>
		/// Static lookup table rebuilt by every Awake. Its delegates are bound to that instance's
		/// methods, so lookups dispatch to the manager that woke most recently. The array stays
		/// null until the first Awake, so GetActionBySkillId must not run before then.
		/// </summary>
		static SkillActionToId[] skillsActionsToIds;
		/// <summary>
		/// Shared by every apply method and test here: it holds the titan whose skill is being
		/// aimed. It is read without its own null check once obj checks pass, and it is cleared
		/// whenever a skill is fired, queued or cancelled.
		/// </summary>
		public static BattleComponent CURRNET_BATTLE_COMPONENT_FOR_SKILL;

		
		
		public GameObject skillIconPrefab;
		
		/// <summary>
		/// Keyed by the selected titan's object. While the game is paused, the tile-based apply
		/// methods append the ground markers they spawn to that titan's list.
		/// </summary>
		public ObmelorDictionary<GameObject, List<GameObject>> skillsObjects;
		
		/// <summary>
		/// Assigned in Awake and cleared in OnDestroy. Static callers elsewhere and the paused
		/// branches below reach the manager through it.
		/// </summary>
		public static SkillsManager instance;
		
		void OnDestroy(){
			skillIconPrefab = null;
			// Only clears the static reference if it still points here, so a manager that woke
			// later keeps its registration when an older one is destroyed.
			if(instance == this){
				instance = null;
			}
		}
		
		
		void Awake(){	
			// Tremble, MissileRain and Vibration receive a GameObject but only use its rounded
			// position as a tile. LaserBeam, Repair, FriendlyShield and Charge use the object
			// itself as the target. Types missing from this list make GetActionBySkillId return
			// null.
			skillsActionsToIds = new SkillActionToId[]{
					new SkillActionToId(SkillType.LaserBeam, ApplyLaserBeamSkillToThisObject),
					new SkillActionToId(SkillType.Tremble, ApplyTrembleSkillToGameObject),
					new SkillActionToId(SkillType.MissileRain, ApplyMissileRainSkillToGameObject),
					new SkillActionToId(SkillType.Vibration, ApplyVibrationSkillToGameObject),
					new SkillActionToId(SkillType.Repair, ApplyRepairSkillToThisObject),
					new SkillActionToId(SkillType.FriendlyShield, ApplyFriendlyShieldSkillToThisObject),
					new SkillActionToId(SkillType.Charge, ApplyChargeSkillToThisObject)
			};
			
			// Set after the table is built, so anything reaching the manager through instance
			// finds both the table and a fresh dictionary.
			instance = this;
			skillsObjects = new ObmelorDictionary<GameObject, List<GameObject>>();
		}
		
		
		/// <summary>
		/// Pairs one numeric skill type with the method that applies it; the constructor takes an
		/// int because the SkillType values passed in Awake are used as ints.
		/// </summary>
		private class SkillActionToId{
			public int typeId;
			/// <summary>
			/// The bool argument is passed through as the apply methods' ai flag; of the shown
			/// methods only ApplyChargeSkillToThisObject reads it.
			/// </summary>
			public Action<GameObject, bool> action;

			
			public SkillActionToId(int inTypeId, Action<GameObject, bool> inAction){
				this.typeId = inTypeId;
				action = inAction;
			}
			
		}


		/// <summary>
		/// Returns the type id stored in the game data skill entry for this name.
		/// </summary>
		public static int GetSkillIDBasedOnName(string name){
				return GameDataManager.Instance.skills[name].type;
			}
			


		/// <summary>
		/// Builds a new Skill for the given level from the named data entry. Duration, cooldown,
		/// range and effect value each come from the entry's level-based getters, so the same name
		/// at two levels can give two different Skills.
		/// </summary>
		public static Skill GetTheSkill(string name, int level) {
					Skill skill = new Skill();
					SkillsParams skillPar = GameDataManager.Instance.skills[name];
		
					skill.type = skillPar.type;
					skill.name = name;
					skill.duration = skillPar.GetDuration(level);
					skill.coolDown = skillPar.GetCoolDown(level);
					skill.range = skillPar.GetRange(level);
					skill.value = skillPar.GetEffect(level);
					// Type 21 always gets effect type 3, overriding the data entry; every other
					// type takes type_effect from the data.
					if(skill.type==21){
						skill.effectType = 3;
					}else{
						skill.effectType = skillPar.type_effect;
					}
					
					skill.affects = skillPar.affects;
		
					// Init runs only after every field has been filled in, and with a null
					// argument.
					skill.Init(null);
					return skill;
				}

				

		/// <summary>
		/// Linear scan that returns the first entry whose id matches, or null when none does. For
		/// example, SkillType.Slip has no entry in the Awake table, so it yields null and the
		/// caller must check before invoking.
		/// </summary>
		public static Action<GameObject, bool> GetActionBySkillId(int typeId) {
					for(int i=0, ilen = skillsActionsToIds.Length; i<ilen; i++){
						SkillActionToId skillActToId = skillsActionsToIds[i];
						if(skillActToId.typeId == typeId){
							return skillActToId.action;
						}
					}
					return null;
				}


		
		/// <summary>
		/// True only when all of these hold: a component is aiming, it is flagged as attacker, its
		/// current skill has exactly this type, and its object is the currently selected object. An
		/// aiming titan that is not the selection gives false.
		/// </summary>
		public static bool TestIfSkillActive(int skillID){
			if(CURRNET_BATTLE_COMPONENT_FOR_SKILL!=null && CURRNET_BATTLE_COMPONENT_FOR_SKILL.attacker && 
			   CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill!=null && CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.type == skillID
			   && MoveAndSelectComponent.SELECTED_OBJECT!=null && MoveAndSelectComponent.SELECTED_OBJECT.obj!=null && CURRNET_BATTLE_COMPONENT_FOR_SKILL.gameObject == MoveAndSelectComponent.SELECTED_OBJECT.obj){
				
				return true;
			}
			return false;
		}

		
		/// <summary>
		/// Looser than TestIfSkillActive: it ignores the skill type and the selection and only asks
		/// whether an attacker is aiming some skill.
		/// </summary>
		public static bool TestIfAnySkillActive(){
			if(CURRNET_BATTLE_COMPONENT_FOR_SKILL!=null && CURRNET_BATTLE_COMPONENT_FOR_SKILL.attacker && 
			   CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill!=null){
				
				return true;
			}
			return false;
		}
		
		
		public GameObject TestIfDefenseHitBelowTitan(Vector2 tapPoint){
			// The tap's screen point is cast from the scene camera up to 100 units.
			Ray r = CameraManager.Instance.sceneCamera.ScreenPointToRay((Vector3)tapPoint );
			foreach(RaycastHit ray in Physics.RaycastAll(r, 100)){
			// Takes the first layer 11 hit in the array RaycastAll returns, which Unity does not
			// sort by distance. The hit point is rounded to grid indices, so x 3.6 and z -0.4 read
			// gridGameObjects[0, 4, 0]. With no such hit the method returns null.
			if(ray.collider.gameObject.layer == 11){
					int x = Mathf.RoundToInt(ray.point.x);
					int z = Mathf.RoundToInt(ray.point.z);
					return GridControl.instance.gridGameObjects[0, x, z];
				}
			}
			return null;
			
		}
		
		
		/// <summary>
		/// Cancels whatever skill is being aimed: it clears the attack arrows, resets the skill
		/// button, destroys the aura and lets the component reset its skill state. The apply
		/// methods also call it after queuing work, to end targeting mode.
		/// </summary>
		public void ClearAllSkillsInits(bool fromSkillButton = false){
			UIManager.instance.ClearAttackArrows();
			TitansPilotComponent.ResetCurrentSkillButton();
			
			// Without an aiming component or a current skill, only the UI resets above run and the
			// static is still nulled.
			if(CURRNET_BATTLE_COMPONENT_FOR_SKILL!=null && CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill !=null){
				if(CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkillAura!=null){
					Destroy(CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkillAura);
				}
				switch(CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.type){
				
					case SkillType.WeaponsSystemsCG:
						CURRNET_BATTLE_COMPONENT_FOR_SKILL.ResetSkill();
						
					break;
					case SkillType.MissileRain:
						CURRNET_BATTLE_COMPONENT_FOR_SKILL.ResetSkill();
						
					break;
					case SkillType.Vibration:
					case SkillType.Tremble:
						CURRNET_BATTLE_COMPONENT_FOR_SKILL.ResetSkill();
						
					break;
					// Charge also turns off Charging. It keeps CurrentSkill unless the cancel came
					// from the skill button, in which case the skill is dropped entirely.
					case SkillType.Charge:
						CURRNET_BATTLE_COMPONENT_FOR_SKILL.Charging = false;
						CURRNET_BATTLE_COMPONENT_FOR_SKILL.ResetSkill();
						if(fromSkillButton){
							CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill = null;
						}
						
						
					break;
					case SkillType.LaserBeam:
						CURRNET_BATTLE_COMPONENT_FOR_SKILL.ResetSkill();
						
					break;
					case SkillType.Repair:
						CURRNET_BATTLE_COMPONENT_FOR_SKILL.ResetSkill();
						
					break;
					case SkillType.Slip:
						CURRNET_BATTLE_COMPONENT_FOR_SKILL.ResetSkill();
					break;
					
					
					// FriendlyShield, DEFFAULT and GenericLeaderAura keep their skill state
					// untouched. Types not listed here also fall through with nothing done.
					case SkillType.FriendlyShield:
						
					break;
					case SkillType.DEFFAULT:
			
					break;
					case SkillType.GenericLeaderAura:
						
					break;
				}
			}
			// Runs on every call, even when no skill was active.
			CURRNET_BATTLE_COMPONENT_FOR_SKILL = null;
		}
		
		
		
		/// <summary>
		/// Asks the aiming component to refresh target search and range display for its current
		/// skill type. Types not listed leave the display as it is.
		/// </summary>
		public void UpdateSkillsRangeAndTargets(){
			if(CURRNET_BATTLE_COMPONENT_FOR_SKILL!=null && CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill !=null){
				switch(CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.type){
					case SkillType.Charge:
						CURRNET_BATTLE_COMPONENT_FOR_SKILL.initFindTargetForCharge();
					break;
					case SkillType.LaserBeam:
						CURRNET_BATTLE_COMPONENT_FOR_SKILL.initFindTargetForLaserBeam();
					break;
					case SkillType.Repair:
						CURRNET_BATTLE_COMPONENT_FOR_SKILL.initRapirSkill();
					break;
					case 15:
						CURRNET_BATTLE_COMPONENT_FOR_SKILL.initShieldFriendlySkill();
						
						
					break;
					
				}
			}
		}

		
		/// <summary>
		/// Rounds the object's position to a tile and delegates. Mathf.RoundToInt rounds halves to
		/// even, so a position of (2.5, y, 3.49) becomes tile (2, 3).
		/// </summary>
		public void ApplyTrembleSkillToGameObject(GameObject go, bool ai = false){
			Vector3 go_pos = go.transform.position;
			int x = Mathf.RoundToInt(go_pos.x);
			int z = Mathf.RoundToInt(go_pos.z);
			
			ApplyTrembleSkillToThisTile(x, z);
		}
		
		
		/// <summary>
		/// Takes one of three branches: paused loaded battle queues the skill, in range fires it,
		/// and out of range queues travel first. Each one leaves CURRNET_BATTLE_COMPONENT_FOR_SKILL
		/// null.
		/// </summary>
		public void ApplyTrembleSkillToThisTile(int x, int z){
			if(GlobalVariables.CURRENT_BATTLE_MODE == BattleModeID.LOADED_BATTLE && GlobalVariables.PAUSE){
					// Queued as a USE_SKILL action with the tile and the skill object, to run once
					// the battle resumes.
					TaskManager.instance.addAction(TaskManager.TitanActionType.USE_SKILL, CURRNET_BATTLE_COMPONENT_FOR_SKILL.gameObject, null, new int[]{x,z}, CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill);
					// Ground marker spawned slightly above the floor at y 0.05 so the queued
					// target stays visible, and it is recorded under the selected titan so it can
					// be found later.
					GameObject pref = ObjectsInstantiator.LoadObject(EffectsManager.instance.missileRainPlanePrefab, new Vector3(x, 0.05f, z), EffectsManager.instance.missileRainPlanePrefab.transform.rotation);

					if(GlobalVariables.PAUSE){
						instance.skillsObjects[MoveAndSelectComponent.SELECTED_OBJECT.obj].Add(pref);
					}
					
					// Clearing comes after the queue call, because the queue reads the static
					// component and ClearAllSkillsInits nulls it.
					ClearAllSkillsInits();
					return;
			}
			
			// The comparison is inclusive: a tile distance of 3 with range 3 fires at once.
			float dist = Tools.GetTileBasedDistance(CURRNET_BATTLE_COMPONENT_FOR_SKILL.transform.position, new Vector3(x,0,z));
			if(dist<= CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.range){

				// In battle mode 3, firing a skill also toggles the pause button state.
				if(GlobalVariables.CURRENT_BATTLE_MODE == 3){
					UIBattlePauseButtonControl.instance.startStopPause();
				}
				CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.WaitingForTarget = false;
				if(CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.MyButtonControl!=null){
					CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.MyButtonControl.mySellectTargetTextObject.SetActive(false);
				}

				// Targeting flags are turned off before the effect starts.
				CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.Active = false;

				CURRNET_BATTLE_COMPONENT_FOR_SKILL.startTrumble(x, z);
				// CurrentSkill is checked again after startTrumble before the cooldown is added,
				// and cooldown only applies when the skill has a pilot component.
				if(CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill!=null && CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.myTitanPilotComponent != null){
					CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.myTitanPilotComponent.AddToCoolingDown(CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill);
				}
				CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.wasActivated = true;
				

				if(CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkillAura != null){
					Destroy(CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkillAura);
				}
				CURRNET_BATTLE_COMPONENT_FOR_SKILL = null;
			}else{
				// Out of range: TaskManager is given the range so the titan can move until the
				// tile is within reach and then use the skill.
				TaskManager.instance.addTravelingToSkillRangeTitan(CURRNET_BATTLE_COMPONENT_FOR_SKILL.gameObject, new int[]{x,z}, CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.range, CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill);
				GameObject pref = ObjectsInstantiator.LoadObject(EffectsManager.instance.missileRainPlanePrefab, new Vector3(x, 0.05f, z), EffectsManager.instance.missileRainPlanePrefab.transform.rotation);
				if(GlobalVariables.PAUSE){
						instance.skillsObjects[MoveAndSelectComponent.SELECTED_OBJECT.obj].Add(pref);
					}
				// Here ClearAllSkillsInits also calls ResetSkill for this skill type, after travel
				// has already been queued with the skill object.
				ClearAllSkillsInits();
			}
		}
		
		
		
		/// <summary>
		/// Same tile rounding as the Tremble wrapper, half values going to the even tile.
		/// </summary>
		public void ApplyVibrationSkillToGameObject(GameObject go, bool ai = false){
			Vector3 go_pos = go.transform.position;
			int x = Mathf.RoundToInt(go_pos.x);
			int z = Mathf.RoundToInt(go_pos.z);
			
			ApplyVibrationSkillToThisTile(x, z);
		}
			
		
		/// <summary>
		/// Follows the same three-branch flow as ApplyTrembleSkillToThisTile, with startVibration
		/// as the effect.
		/// </summary>
		public void ApplyVibrationSkillToThisTile(int x, int z){
			

			if(GlobalVariables.CURRENT_BATTLE_MODE == BattleModeID.LOADED_BATTLE && GlobalVariables.PAUSE){
					TaskManager.instance.addAction(TaskManager.TitanActionType.USE_SKILL, CURRNET_BATTLE_COMPONENT_FOR_SKILL.gameObject, null, new int[]{x,z}, CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill);
					GameObject pref = ObjectsInstantiator.LoadObject(EffectsManager.instance.missileRainPlanePrefab, new Vector3(x, 0.05f, z), EffectsManager.instance.missileRainPlanePrefab.transform.rotation);
					if(GlobalVariables.PAUSE){
						instance.skillsObjects[MoveAndSelectComponent.SELECTED_OBJECT.obj].Add(pref);
					}
					ClearAllSkillsInits();
					return;
			}
			
			// The skill range is compared against a tile-based distance, not a raw world distance.
			float dist = Tools.GetTileBasedDistance(CURRNET_BATTLE_COMPONENT_FOR_SKILL.transform.position, new Vector3(x,0,z));
			
			if(dist<= CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.range){			
				if(GlobalVariables.CURRENT_BATTLE_MODE == 3){
					UIBattlePauseButtonControl.instance.startStopPause();
				}
				CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.WaitingForTarget = false;
				if(CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.MyButtonControl){
					CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.MyButtonControl.mySellectTargetTextObject.SetActive(false);
				}
				CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.Active = false;
				// Flags are cleared before the vibration starts; cooldown and wasActivated follow.
				CURRNET_BATTLE_COMPONENT_FOR_SKILL.startVibration(x, z);
				
				
				if(CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill!=null && CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.myTitanPilotComponent != null){
					CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.myTitanPilotComponent.AddToCoolingDown(CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill);
				}
				CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.wasActivated = true;
				

				if(CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkillAura != null){
					Destroy(CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkillAura);
				}
				CURRNET_BATTLE_COMPONENT_FOR_SKILL = null;
				
			}else{
				// The marker is spawned at the target tile even though the titan has not reached
				// it yet.
				TaskManager.instance.addTravelingToSkillRangeTitan(CURRNET_BATTLE_COMPONENT_FOR_SKILL.gameObject, new int[]{x,z}, CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.range, CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill);
				GameObject pref = ObjectsInstantiator.LoadObject(EffectsManager.instance.missileRainPlanePrefab, new Vector3(x, 0.05f, z), EffectsManager.instance.missileRainPlanePrefab.transform.rotation);
				if(GlobalVariables.PAUSE){
						instance.skillsObjects[MoveAndSelectComponent.SELECTED_OBJECT.obj].Add(pref);
				}
				ClearAllSkillsInits();
			}
			
			
		}
		
		
		
		/// <summary>
		/// Returns false only when the titan cannot be registered on the grid at (x, z); in that
		/// case targeting is cancelled. Every other path returns true, including paused queuing and
		/// travel, so true does not mean the titan has teleported yet.
		/// </summary>
		public bool ApplyTeleportSkillToThisTile(int x, int z){
			// Grid registration is attempted before any other check, so a refused tile stops the
			// skill in every battle mode.
			if(!GridControl.instance.registerMeOnGrid(CURRNET_BATTLE_COMPONENT_FOR_SKILL.GetComponent<ObjectID>().myID, CURRNET_BATTLE_COMPONENT_FOR_SKILL.gameObject, x,z, true, CURRNET_BATTLE_COMPONENT_FOR_SKILL.GetComponent<StatsControl>(), false)){
				ClearAllSkillsInits();
				return false;
			}

			if(GlobalVariables.CURRENT_BATTLE_MODE == BattleModeID.LOADED_BATTLE && GlobalVariables.PAUSE){
					TaskManager.instance.addAction(TaskManager.TitanActionType.USE_SKILL, CURRNET_BATTLE_COMPONENT_FOR_SKILL.gameObject, null, new int[]{x,z}, CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill);
					GameObject pref = ObjectsInstantiator.LoadObject(EffectsManager.instance.missileRainPlanePrefab, new Vector3(x, 0.05f, z), EffectsManager.instance.missileRainPlanePrefab.transform.rotation);
					if(GlobalVariables.PAUSE){
						instance.skillsObjects[MoveAndSelectComponent.SELECTED_OBJECT.obj].Add(pref);
					}
					ClearAllSkillsInits();
					return true;
			}

			float dist = Tools.GetTileBasedDistance(CURRNET_BATTLE_COMPONENT_FOR_SKILL.transform.position, new Vector3(x,0,z));
			// In range, teleportHere moves the titan, then cooldown and activation follow the
			// usual order.
			if(dist<= CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.range){
				if(GlobalVariables.CURRENT_BATTLE_MODE == 3){
					UIBattlePauseButtonControl.instance.startStopPause();
				}
				CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.WaitingForTarget = false;
				// Unlike the other apply methods, this one does not check MyButtonControl before
				// hiding the prompt.
				CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.MyButtonControl.mySellectTargetTextObject.SetActive(false);

				CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.Active = false;
				CURRNET_BATTLE_COMPONENT_FOR_SKILL.teleportHere(x, z);
				if(CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill!=null && CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.myTitanPilotComponent != null){
					CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.myTitanPilotComponent.AddToCoolingDown(CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill);
				}
				CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.wasActivated = true;				
				
				if(CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkillAura != null){
					Destroy(CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkillAura);
				}
				CURRNET_BATTLE_COMPONENT_FOR_SKILL = null;
				
			}else{
				// Too far: the teleport is queued behind travel toward the tile within the skill's
				// range.
				TaskManager.instance.addTravelingToSkillRangeTitan(CURRNET_BATTLE_COMPONENT_FOR_SKILL.gameObject, new int[]{x,z}, CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.range, CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill);
				GameObject pref = ObjectsInstantiator.LoadObject(EffectsManager.instance.missileRainPlanePrefab, new Vector3(x, 0.05f, z), EffectsManager.instance.missileRainPlanePrefab.transform.rotation);
				if(GlobalVariables.PAUSE){
						instance.skillsObjects[MoveAndSelectComponent.SELECTED_OBJECT.obj].Add(pref);
				}
				ClearAllSkillsInits();
			}
			
			
			return true;
			
		}


		
		/// <summary>
		/// Rounds the object's position to a tile and delegates to the tile version.
		/// </summary>
		public void ApplyMissileRainSkillToGameObject(GameObject go, bool ai = false){
			Vector3 go_pos = go.transform.position;
			int x = Mathf.RoundToInt(go_pos.x);
			int z = Mathf.RoundToInt(go_pos.z);
			
			ApplyMissileRainSkillToThisTile(x, z);
		}
		
		
		
		/// <summary>
		/// Follows the three-branch flow of the tile skills, with createMissleRainIntoTile as the
		/// effect and a couple of differences noted below.
		/// </summary>
		public void ApplyMissileRainSkillToThisTile(int x, int z){
			

			if(GlobalVariables.CURRENT_BATTLE_MODE == BattleModeID.LOADED_BATTLE && GlobalVariables.PAUSE){
					TaskManager.instance.addAction(TaskManager.TitanActionType.USE_SKILL, CURRNET_BATTLE_COMPONENT_FOR_SKILL.gameObject, null, new int[]{x,z}, CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill);
					GameObject pref = ObjectsInstantiator.LoadObject(EffectsManager.instance.missileRainPlanePrefab, new Vector3(x, 0.05f, z), EffectsManager.instance.missileRainPlanePrefab.transform.rotation);
					if(GlobalVariables.PAUSE){
						instance.skillsObjects[MoveAndSelectComponent.SELECTED_OBJECT.obj].Add(pref);
					}
					ClearAllSkillsInits();
					return;
			}
			
			// The distance is measured before the tutorial override below but compared after it,
			// so the override still applies to this call.
			float dist = Tools.GetTileBasedDistance(CURRNET_BATTLE_COMPONENT_FOR_SKILL.transform.position, new Vector3(x,0,z));
			
			if(TutorialManager.instance.active){
				// During the tutorial the range of this Skill instance is overwritten with 10, and
				// it stays 10 on that object for later uses as well.
				CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.range = 10;
			}
			
			if(dist<= CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.range){
				if(GlobalVariables.CURRENT_BATTLE_MODE == 3){
					UIBattlePauseButtonControl.instance.startStopPause();
				}
				CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.WaitingForTarget = false;
				if(CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.MyButtonControl){
					CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.MyButtonControl.mySellectTargetTextObject.SetActive(false);
				}
				CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.Active = false;
				CURRNET_BATTLE_COMPONENT_FOR_SKILL.createMissleRainIntoTile(x, z);
				if(CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill!=null){
					if( CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.myTitanPilotComponent != null){
						// This path passes false as AddToCoolingDown's second argument, where the
						// other skills use the one-argument call.
						CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.myTitanPilotComponent.AddToCoolingDown(CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill, false);
					}
				}
				
				
				if(CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkillAura != null){
					Destroy(CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkillAura);
				}
				CURRNET_BATTLE_COMPONENT_FOR_SKILL = null;
				
			}else{
				// The skill is cached in a local so travel is queued with the same object that
				// ClearAllSkillsInits may reset right after.
				Skill currSkill = CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill;
				TaskManager.instance.addTravelingToSkillRangeTitan(CURRNET_BATTLE_COMPONENT_FOR_SKILL.gameObject, new int[]{x,z}, currSkill.range, currSkill);
				GameObject pref = ObjectsInstantiator.LoadObject(EffectsManager.instance.missileRainPlanePrefab, new Vector3(x, 0.05f, z), EffectsManager.instance.missileRainPlanePrefab.transform.rotation);
				if(GlobalVariables.PAUSE){
						instance.skillsObjects[MoveAndSelectComponent.SELECTED_OBJECT.obj].Add(pref);
				}
				ClearAllSkillsInits();
			}
			
			
		}

		
	
		/// <summary>
		/// A null target just cancels targeting. Otherwise the skill is queued if paused, applied
		/// to the target titan if in range, or queued behind travel. The target needs a
		/// TitansPilotComponent for the in-range path.
		/// </summary>
		public void ApplyRepairSkillToThisObject(GameObject obj, bool ai = false){
		

			if(obj == null){
				ClearAllSkillsInits();
				return;
			}

			
			if(GlobalVariables.CURRENT_BATTLE_MODE == BattleModeID.LOADED_BATTLE && GlobalVariables.PAUSE){
				// In a paused loaded battle, an icon marks the target and the action is queued
				// with the object rather than a tile.
				UIManager.instance.createIconToThisDefenseTarget(obj, SkillType.Repair);
				TaskManager.instance.addAction(TaskManager.TitanActionType.USE_SKILL, CURRNET_BATTLE_COMPONENT_FOR_SKILL.gameObject, obj, null, CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill);
				ClearAllSkillsInits();
				return;
			}
			
			// Flags self-targeting. The in-range path clears the flag again, so it stays set only
			// on the travel path.
			if(obj == CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.sender){
				CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.senderSetHimSelfAsTarget = true;
			}

			
			float dist = Tools.GetTileBasedDistance(CURRNET_BATTLE_COMPONENT_FOR_SKILL.transform.position, obj.transform.position);
			
			
			if(dist<= CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.range){
					// The target runs its own clone, so its later changes to duration or state do
					// not touch the caster's CurrentSkill.
					Skill skill = CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.Clone();

				obj.GetComponent<TitansPilotComponent>().executeSkillFromExternal(skill);
				UIManager.instance.CreateIconToThisTitan(obj, skill);
				if(GlobalVariables.CURRENT_BATTLE_MODE == 3){
					UIBattlePauseButtonControl.instance.startStopPause();
				}
			    
			    
			    // The repair effect is placed 0.9 above the target and parented to it so it
			    // follows the target as it moves.
			    GameObject repeEff = ObjectsInstantiator.LoadObject(EffectsManager.instance.repairEffect, obj.transform.position + Vector3.up * 0.9f, EffectsManager.instance.repairEffect.transform.rotation);
			    repeEff.transform.SetParent(obj.transform);
			    
			    
				CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.WaitingForTarget = false;
				// A skill without a button control skips the range-plane and arrow cleanup further
				// down, leaving both in place.
				bool skillDestoyedRange = false;
				if(CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.MyButtonControl){
					CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.MyButtonControl.mySellectTargetTextObject.SetActive(false);
				}else{
					skillDestoyedRange = true;
				}
				CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.senderSetHimSelfAsTarget = false;
				CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.Active = false;
				// The caster's duration counter restarts at zero as the skill is spent.
				CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.countDuration = 0;
				
				if(CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill!=null && CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.myTitanPilotComponent != null){
					CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.myTitanPilotComponent.AddToCoolingDown(CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill);
				}
				
				// The repair animation plays on the caster, not the target.
				CURRNET_BATTLE_COMPONENT_FOR_SKILL.playRapairAnim();
				if(CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill!=null){
					CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.wasActivated = true;
				}
				if(CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkillAura != null){
					Destroy(CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkillAura);
				}
				
				if(! skillDestoyedRange){
					Destroy(BattleComponent.MY_RANGE_PLANE);
				}
				
				if(! skillDestoyedRange){
					UIManager.instance.ClearAttackArrows();
				}
								
				CURRNET_BATTLE_COMPONENT_FOR_SKILL = null;
				
			}else{
				// Out of range: the target gets an icon and travel is queued with the object as
				// destination.
				UIManager.instance.createIconToThisDefenseTarget(obj, SkillType.Repair);
				TaskManager.instance.addTravelingToSkillRangeTitan(CURRNET_BATTLE_COMPONENT_FOR_SKILL.gameObject, obj, CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.range,
				                 CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill);
				ClearAllSkillsInits();
			}
			

			
		}
		
		
		/// <summary>
		/// Mirrors ApplyRepairSkillToThisObject, with these differences: the in-range path spawns
		/// no target icon, and the pause-queue and travel icons use id 15.
		/// </summary>
		public void ApplyFriendlyShieldSkillToThisObject(GameObject obj, bool ai = false){
			

			if(obj == null){
				ClearAllSkillsInits();
				return;
			}
			

			
			if(GlobalVariables.CURRENT_BATTLE_MODE == BattleModeID.LOADED_BATTLE && GlobalVariables.PAUSE){
				UIManager.instance.createIconToThisDefenseTarget(obj, 15);
				TaskManager.instance.addAction(TaskManager.TitanActionType.USE_SKILL, CURRNET_BATTLE_COMPONENT_FOR_SKILL.gameObject, obj, null, CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill);
				ClearAllSkillsInits();
				return;
			}
			
			
			// Self-target flag, set here and cleared again on the in-range path as in Repair.
			if(obj == CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.sender){
				CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.senderSetHimSelfAsTarget = true;
			}
			float dist = Tools.GetTileBasedDistance(CURRNET_BATTLE_COMPONENT_FOR_SKILL.transform.position, obj.transform.position);
			
			
			if(dist<= CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.range){
					if(GlobalVariables.CURRENT_BATTLE_MODE == 3){
						UIBattlePauseButtonControl.instance.startStopPause();
					}
					
			    // Reuses the repair effect prefab, positioned and parented the same way.
			    GameObject repeEff = ObjectsInstantiator.LoadObject(EffectsManager.instance.repairEffect, obj.transform.position + Vector3.up * 0.9f, EffectsManager.instance.repairEffect.transform.rotation);
			    repeEff.transform.SetParent(obj.transform);
			    
					CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.WaitingForTarget = false;
					bool skillDestoyedRange = false;
					if(CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.MyButtonControl){
						CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.MyButtonControl.mySellectTargetTextObject.SetActive(false);
					}else{
						skillDestoyedRange = true;
					}
			    
    				// The clone is handed over after the prompt is hidden but before the caster's
    				// skill flags are reset.
    				obj.GetComponent<TitansPilotComponent>().executeSkillFromExternal(CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.Clone());
			    
					CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.senderSetHimSelfAsTarget = false;
					CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.Active = false;
					CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.countDuration = 0;
					

					if(CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill!=null && CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.myTitanPilotComponent != null){
						CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.myTitanPilotComponent.AddToCoolingDown(CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill);
					}
					
					CURRNET_BATTLE_COMPONENT_FOR_SKILL.playRapairAnim();
					
					// Checks the static component again before setting wasActivated.
					if(CURRNET_BATTLE_COMPONENT_FOR_SKILL!=null && CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill!=null){
						CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.wasActivated = true;
					}
					
					
					if(CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkillAura != null){
						Destroy(CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkillAura);
					}
					if(! skillDestoyedRange){
					Destroy(BattleComponent.MY_RANGE_PLANE);
					}
					
					if(! skillDestoyedRange){
					UIManager.instance.ClearAttackArrows();
					}
					
					CURRNET_BATTLE_COMPONENT_FOR_SKILL = null;
				
			}else{
				// Icon id 15 is passed as a literal, the same value used in the paused branch
				// above.
				UIManager.instance.createIconToThisDefenseTarget(obj, 15);
				TaskManager.instance.addTravelingToSkillRangeTitan(CURRNET_BATTLE_COMPONENT_FOR_SKILL.gameObject, obj,
				                  CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.range, CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill);
				ClearAllSkillsInits();
			}
			

			
		}
		
		
		
		/// <summary>
		/// A null target cancels targeting. The laser fires only when the target is both within
		/// range and has no obstacle in between; the obstacle test is given a value of 0.2.
		/// </summary>
		public void ApplyLaserBeamSkillToThisObject(GameObject obj, bool ai = false){
				

			
			if(obj == null){
				ClearAllSkillsInits();
				return;
			}
			
			if(GlobalVariables.CURRENT_BATTLE_MODE == BattleModeID.LOADED_BATTLE && GlobalVariables.PAUSE){
				// Paused loaded battle: an icon is placed and the shot is queued against the
				// object.
				UIManager.instance.createIconToThisDefenseTarget(obj, SkillType.LaserBeam);
				TaskManager.instance.addAction(TaskManager.TitanActionType.USE_SKILL, CURRNET_BATTLE_COMPONENT_FOR_SKILL.gameObject, obj, null, CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill);
				ClearAllSkillsInits();
				return;
			}
			
			float dist = Tools.GetTileBasedDistance(CURRNET_BATTLE_COMPONENT_FOR_SKILL.transform.position, obj.transform.position);
			
			
			// The obstacle check only runs if the range check passed.
			if(dist<= CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.range && !Tools.FindIfObstaclesBeetweenObjects(CURRNET_BATTLE_COMPONENT_FOR_SKILL.transform.position, obj.transform, 0.2f)){
				UIManager.instance.createIconToThisDefenseTarget(obj, SkillType.LaserBeam);
				if(GlobalVariables.CURRENT_BATTLE_MODE == 3){
					UIBattlePauseButtonControl.instance.startStopPause();
				}
				
				// Active and WaitingForTarget are cleared and cooldown added before the shot
				// animation starts.
				CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.Active = false;
				
				CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.WaitingForTarget = false;
				
				if(CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill!=null && CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.myTitanPilotComponent != null){
					CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.myTitanPilotComponent.AddToCoolingDown(CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill);
				}
				bool skillDestoyedRange = false;
				if(CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.MyButtonControl){
					CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.MyButtonControl.mySellectTargetTextObject.SetActive(false);
				}else{
					skillDestoyedRange = true;
				}
				// The shot plays as an animation aimed at the target's transform.
				CURRNET_BATTLE_COMPONENT_FOR_SKILL.playAnimtionShootLaserBeam(obj.transform);
				if(CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkillAura != null){
					Destroy(CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkillAura);
				}
				
				if(! skillDestoyedRange){
				Destroy(BattleComponent.MY_RANGE_PLANE);
				}
				
				if(! skillDestoyedRange){
				UIManager.instance.ClearAttackArrows();
				}
								
				CURRNET_BATTLE_COMPONENT_FOR_SKILL = null;
				
			}else{
				// Both a target that is too far and a blocked line of sight land here:
				// WaitingForTarget is set true and travel is queued, so the shot is attempted
				// again from a closer position.
				CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.WaitingForTarget = true;
				UIManager.instance.createIconToThisDefenseTarget(obj, SkillType.LaserBeam);
				TaskManager.instance.addTravelingToSkillRangeTitan(CURRNET_BATTLE_COMPONENT_FOR_SKILL.gameObject, obj, CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.range,
				                 CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill);
				
				
				ClearAllSkillsInits();
			}
			

			
		}
		
		
		
		/// <summary>
		/// Charge can target an object from the AI: with ai set, the target is pushed into the
		/// component before any other branch, so even the paused queue path stores it.
		/// </summary>
		public void ApplyChargeSkillToThisObject(GameObject obj, bool ai = false){
		

			if(obj == null){
				ClearAllSkillsInits();
				return;
			}

			if(ai){
				CURRNET_BATTLE_COMPONENT_FOR_SKILL.externalySetTheTargetForChargeSkill(obj);
			}
			
			if(GlobalVariables.CURRENT_BATTLE_MODE == BattleModeID.LOADED_BATTLE && GlobalVariables.PAUSE){
				UIManager.instance.createIconToThisDefenseTarget(obj, SkillType.Charge);
				TaskManager.instance.addAction(TaskManager.TitanActionType.USE_SKILL, CURRNET_BATTLE_COMPONENT_FOR_SKILL.gameObject, obj, null, CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill);
				ClearAllSkillsInits();
				return;
			}
			
			float dist = Tools.GetTileBasedDistance(CURRNET_BATTLE_COMPONENT_FOR_SKILL.transform.position, obj.transform.position);
			
			
			if(dist<= CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.range){

				UIManager.instance.createIconToThisDefenseTarget(obj, SkillType.Charge);
				// The target is recorded before the melee check so the finishing animation and
				// later charge logic can both read it.
				CURRNET_BATTLE_COMPONENT_FOR_SKILL.reallyLastTargetForCharge = obj.transform;

				bool meleeCharge = false;
				// A target already in melee range skips the charge run and goes straight to the
				// finishing animation.
				if(CURRNET_BATTLE_COMPONENT_FOR_SKILL.checkIfTargetInMeleeRange(obj.transform)){
					meleeCharge = true;
					CURRNET_BATTLE_COMPONENT_FOR_SKILL.startFinishChargeAnimation(obj.transform);
				}

				if(GlobalVariables.CURRENT_BATTLE_MODE == 3){
					UIBattlePauseButtonControl.instance.startStopPause();
				}
				CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.WaitingForTarget = false;
				if(CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.MyButtonControl!=null){
					CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.MyButtonControl.mySellectTargetTextObject.SetActive(false);
				}
				// Charging is switched on before ResetSkill, the reverse of the cancel order in
				// ClearAllSkillsInits.
				CURRNET_BATTLE_COMPONENT_FOR_SKILL.Charging = true;
				CURRNET_BATTLE_COMPONENT_FOR_SKILL.ResetSkill();
				
				if(CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill!=null && CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.myTitanPilotComponent != null){
					CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.myTitanPilotComponent.AddToCoolingDown(CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill);
				}
				CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.wasActivated = true;



				// The selection is swapped to the charging titan for the OnMouseUp message, so the
				// target's click handler sees this titan as selected.
				SelectedTitan prevSelected = MoveAndSelectComponent.SELECTED_OBJECT;
				GameObject selObj = prevSelected != null ? prevSelected.obj : null;
				MoveAndSelectComponent.SELECTED_OBJECT = new SelectedTitan(CURRNET_BATTLE_COMPONENT_FOR_SKILL.gameObject);
				if(!meleeCharge){
					// SendMessage with DontRequireReceiver does nothing if the target has no
					// OnMouseUp handler, and the message is skipped for a melee charge.
					obj.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
				}
				// Restores the previous selection as a new wrapper around the same object, or null
				// when nothing was selected before.
				MoveAndSelectComponent.SELECTED_OBJECT = prevSelected != null ? new SelectedTitan(selObj) : null;


				// The static component is checked again after OnMouseUp before the aura is
				// destroyed.
				if(CURRNET_BATTLE_COMPONENT_FOR_SKILL != null && CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkillAura != null){
					Destroy(CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkillAura);
				}

				CURRNET_BATTLE_COMPONENT_FOR_SKILL = null;
				
			}else{
				// Out of range: an icon marks the target and travel is queued toward it with the
				// charge range.
				UIManager.instance.createIconToThisDefenseTarget(obj, SkillType.Charge);
				TaskManager.instance.addTravelingToSkillRangeTitan(CURRNET_BATTLE_COMPONENT_FOR_SKILL.gameObject, obj, CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill.range,
				                 CURRNET_BATTLE_COMPONENT_FOR_SKILL.CurrentSkill);
				
				
				ClearAllSkillsInits();
			}
			

			
		}
		
}
