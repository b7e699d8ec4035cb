/*
 * Control surface for driving a unit. It exposes the unit's stats, battle and movement components,
 * tracks the last enemy and the last hitter, issues movement commands, and picks and uses skills
 * by category.
 */
using UnityEngine;

public interface IControllable
{
	StatsControl GetStatsControl();
	BattleComponent GetBattleComponent();
	MoveAndSelectComponent GetMovementComponent();

	Transform GetTransform();

	bool IsPlayerTitan();
	bool IsIdle();

	void SetLastEnemy(GameObject enemy);
	GameObject GetLastEnemy();
	void SetLastHitter(GameObject hitter);
	GameObject GetLastHitter();

	void MoveRandomly(bool insideSlot = false);
	void GoToEnemy(Transform enemy);
	void StopMovement();
	
	void SetTitanIsPlayerTitan(bool isOn);
	void SetEnabled(bool inEnabled);
	
	Skill AnyDefensiveSkillsToUse();
	Skill AnyOffensiveSkillsToUse(GameObject go);
	Skill AnyDamageBoostSkillsToUse();
	Skill AnyMovementBoostSkillsToUse();
	void UseSkill(Skill skill, GameObject go);
	bool ShouldUseDefensiveSkill();

	int GetSpawnSlotId();
}
