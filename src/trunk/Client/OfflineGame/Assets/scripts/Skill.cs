/*
 * Init binds the skill to a pilot component and clears its counters and flags. InitCountDown loads
 * duration and cooldown into the counters, and SetActivated(true) restarts only the cooldown.
 * RemoveThisSkill hands the skill to the pilot component when one is bound, and otherwise clears
 * the skill itself. Clone copies every field shallowly but drops the finish callback.
 */
using System;
using UnityEngine;

// A titan's skill: its academy parameters (SkillsManager.GetTheSkill) and its state in a battle.
public class Skill {
	/// <summary>
	/// Type codes; numbers without a constant here, such as 5 or 11, are not named.
	/// </summary>
	public const int TYPE_MY_STATUS_SHIELD = 2, TYPE_CHARGE = 3, TYPE_MISSILE_RAIN = 4, TYPE_INDIVIDUAL_SWORD = 6, TYPE_FRENZY = 7,
		TYPE_LASER_BEAM = 8, TYPE_INDIVIDUAL_COMBAT_TRAINING = 9, TYPE_REPAIR_UNIT = 10, TYPE_IMMUNITY = 12, TYPE_INDIVIDUAL_HIGH_ENERGY = 13,
		TYPE_SHIELD_FRIENDLY_UNIT = 15, TYPE_PROTECION = 16, TYPE_TELEPORT = 17, TYPE_HERMIT_TITAN = 18, TYPE_LAST_STAND_TITAN = 19,
		TYPE_INVISIBILITY_TITAN = 20, TYPE_GRACE_SHOT = 22, TYPE_VIBRETION = 23, TYPE_TRUMBLE = 24, TYPE_INDIVIDUAL_HUNGRINESS = 25,
		TYPE_LEECH_TITAN = 26, TYPE_STEALTH_TITAN = 28, TYPE_REAPAIR_ARMOR = 29, TYPE_USE_MY_ENERGY_TO_REPAIR_IN_COMBAT = 30;

	public string name;
	public int type;
	public int effectType;
	public string affects;
	public float duration, coolDown, range, value;
	/// <summary>
	/// The remaining duration and cooldown, filled by InitCountDown.
	/// </summary>
	public float countDuration, countCooldown;
	public bool Active, WaitingForTarget, wasActivated, blocked, withInitialEffectOnButton, senderSetHimSelfAsTarget;
	public GameObject sender;
	public TitansPilotComponent myTitanPilotComponent;
	public UITitanSkillButton MyButtonControl;
	public Action callBackWhenFinished;

	public void Init(TitansPilotComponent pilot) {
		myTitanPilotComponent = pilot;
		countDuration = countCooldown = 0f;
		Active = WaitingForTarget = wasActivated = blocked = false;
	}

	public void InitCountDown() {
		countDuration = duration;
		countCooldown = coolDown;
	}

	public void SetActivated(bool activated) {
		wasActivated = activated;
		if (activated) countCooldown = coolDown;
	}

	// the skill was not used after all: no duration, no cooldown
	public void RemoveThisSkill() {
		if (myTitanPilotComponent != null) myTitanPilotComponent.RemoveSkill(this);
		else {
			Active = false;
			countDuration = countCooldown = 0f;
		}
	}

	public Skill Clone() {
		// The copy shares sender, pilot component and button with the original.
		Skill s = (Skill)MemberwiseClone();
		s.callBackWhenFinished = null;
		return s;
	}
}
