/*
 * Handles taps on one titan's skill button in battle. OnClick first rejects the tap in these
 * cases: the game is over, auto mode is paused, tactical mode is on while the game isn't paused,
 * or the titan is dead or not deployed. Otherwise it refuses a blocked skill, shows the locked
 * notice, starts a ready skill, or cancels a skill that is waiting for a target. All the component
 * fields are read during a click, so they must be set beforehand.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;
using UnityEngine.UI;


public class UITitanSkillButton : MonoBehaviour
{
	public GameObject lockedInfo;
	public Text lockedText;
	public Text myCoolDownText;
	public GameObject mySellectTargetTextObject;
	public Button myButton;
	public Image myCoolDownImage, mySkillImageMain, mySkillImageCoolDown;
	public GameObject locked;

	public Skill skill;
	public TitansPilotComponent myTitansPilotComponent;
	public StatsControl myStatsControl;
	public MoveAndSelectComponent myMoveControl;
	public BattleComponent myBattleComponent;
	public ObjectID myObjectID;
	
	public bool blocked;
	
	void Awake()
	{
		
	}

	public void OnPointerDown()
	{
	}
	public void OnClick()
	{
		if (GlobalVariables.GAME_FINISHED)
			return;
		if (GlobalVariables.CURRENT_BATTLE_MODE == BattleEditorMode.AUTO && GlobalVariables.PAUSE)
			return;
		if (!GlobalVariables.PAUSE && MegaManagerBattle.instance.tacticalMode)
			return;
		if (myStatsControl.isDead)
			return;
		if(!myTitansPilotComponent.myTitanButton.titanDeployed)
			return;
		GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
		
		
		// Links the skill back to this button before any branch runs, so refused or cancelled
		// clicks also leave it pointing here.
		skill.MyButtonControl = this;

		// In tactical mode while the game is running, tasks already queued for this titan are
		// removed before the skill is handled.
		if (GlobalVariables.CURRENT_BATTLE_MODE == BattleEditorMode.TACTICAL && !GlobalVariables.PAUSE) // if we re in tacticall mode remove all tasks for this titan
			TaskManager.instance.removeActionsForThisTitan(myBattleComponent.gameObject);

		// A blocked skill, or any AOE skill while the static blockSkill01 flag is set, only plays
		// the error sound.
		if (skill.blocked || (TitansPilotComponent.blockSkill01 && skill.type == TitansPilotComponent.SkillType.AOE))
		{
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			return;
		}
		
		if (locked.activeSelf)
		{
			lockedInfo.SetActive(true);
			StopCoroutine(TurnOffLocked());
			StartCoroutine(TurnOffLocked());

			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
		} else
		if (!skill.Active && !skill.WaitingForTarget && skill.countCooldown <= 0)
		{
			// Reached when the skill is ready: not active, not waiting for a target, and with a
			// cooldown at or below zero. A click on a skill that is active or cooling down, and
			// not waiting, does nothing.
			StartCoroutine(TitansPilotComponent.ResetThePopingButton());
			
			SkillsManager.instance.ClearAllSkillsInits(false);
			// Spawns a skill aura 0.14 units above the titan, parents it to the titan and adds a
			// DestroyAfterSeconds set to 1.5.
			myBattleComponent.currentSkillAura = ObjectsInstantiator.LoadObject(EffectsManager.instance.skillAura, myTitansPilotComponent.transform.position + Vector3.up * 0.14f, EffectsManager.instance.skillAura.transform.rotation);
			myBattleComponent.currentSkillAura.transform.parent = myTitansPilotComponent.transform;
			myBattleComponent.currentSkillAura.AddComponent<DestroyAfterSeconds>().destroyAfterSeconds = 1.5f;
			
			
			// Targeted types wait for a target and stop the titan. While the game is paused, every
			// other type is queued as a USE_SKILL task and returns. The marked, timed and flame
			// types also stop movement when they run; NUKE and the default case don't.
			switch (skill.type)
			{
				case TitansPilotComponent.SkillType.AOE:
				case TitansPilotComponent.SkillType.DRIVE_BY_BEAM:
				case TitansPilotComponent.SkillType.DRIVE_PAST:
				case TitansPilotComponent.SkillType.AOE_TARGET:
				case TitansPilotComponent.SkillType.CONE_TARGET:
				case TitansPilotComponent.SkillType.AOE_CONE:
				case TitansPilotComponent.SkillType.DRIVE_PAST_BEAM:
				case TitansPilotComponent.SkillType.TIME_WARP_STOP:
					skill.WaitingForTarget = true;
					myMoveControl.StopMoving();
					break;
				
				case TitansPilotComponent.SkillType.MARKED_METEOR:
				case TitansPilotComponent.SkillType.MARKED_HEALING_CLOUD:
				case TitansPilotComponent.SkillType.TIMED_NUKE:
				case TitansPilotComponent.SkillType.FLAME_STUN:
					if (GlobalVariables.PAUSE)
					{
						TaskManager.instance.addAction(TaskManager.TitanActionType.USE_SKILL, myTitansPilotComponent.gameObject, null, null, skill);
						return;
					}
					myMoveControl.StopMoving();
					skill.WaitingForTarget = false;
					break;
				case TitansPilotComponent.SkillType.NUKE:
					if (GlobalVariables.PAUSE)
					{
						TaskManager.instance.addAction(TaskManager.TitanActionType.USE_SKILL, myTitansPilotComponent.gameObject, null, null, skill);
						return;
					}
					skill.WaitingForTarget = false;
					break;
				default:
					if (GlobalVariables.PAUSE)
					{
						TaskManager.instance.addAction(TaskManager.TitanActionType.USE_SKILL, myTitansPilotComponent.gameObject, null, null, skill);
						return;
					}
					skill.WaitingForTarget = false;
					break;
			}
			// Also reached for the targeted types, with WaitingForTarget left true.
			myTitansPilotComponent.ExecuteSkill(skill);
		} else if (skill.WaitingForTarget)
		{
			// A second click while waiting cancels the skill. In MANUAL mode the targeted types
			// toggle pause through startStopPause, and then the skill button and skill inits are
			// reset. DRIVE_PAST_BEAM is missing from this list, so cancelling it leaves pause
			// unchanged.
			SoundManager.instance.PlayClick(ButtonClicks.BACK);
			switch (skill.type)
			{
				case TitansPilotComponent.SkillType.AOE:
				case TitansPilotComponent.SkillType.DRIVE_BY_BEAM:
				case TitansPilotComponent.SkillType.DRIVE_PAST:
				case TitansPilotComponent.SkillType.AOE_TARGET:
				case TitansPilotComponent.SkillType.CONE_TARGET:
				case TitansPilotComponent.SkillType.AOE_CONE:
				case TitansPilotComponent.SkillType.TIME_WARP_STOP:
					if (GlobalVariables.CURRENT_BATTLE_MODE == BattleEditorMode.MANUAL)
						UIBattlePauseButtonControl.instance.startStopPause();
					break;
			}
			TitansPilotComponent.ResetCurrentSkillButton();
			SkillsManager.instance.ClearAllSkillsInits(true);
		}
	}
	/// <summary>
	/// Hides the locked notice after 1.5 seconds, timed by Tools.WaitForRealSeconds.
	/// </summary>
	IEnumerator TurnOffLocked()
	{
		yield return StartCoroutine(Tools.WaitForRealSeconds(1.5f));
		lockedInfo.SetActive(false);
	}

	public void BlinkTwice()
	{
		// Ping-pongs the button's scale toward 1.2 with 0.15 s per leg and a loop count of 4.
		LeanTween.scale(gameObject, Vector3.one * 1.2f, 0.15f).setLoopCount(4).setLoopPingPong();
	}
}
