/*
 * Runs a decision step at most once a second. If armor is under half, it fires a ready defensive
 * skill. It then targets the last hitter, or else the nearest live enemy titan or defense, fires
 * an offensive or damage-boost skill at it, and paths toward it while out of range. Skill
 * cooldowns run every frame between steps. Awake gathers sibling components and Start builds the
 * pilot's skills. Hits reported through WasHit or SetLastHitter make that attacker the preferred
 * target, and with no target an idle titan wanders.
 */
using System.Collections.Generic;
using UnityEngine;

// Drives a titan nobody steers (defending titans, the player's titans on autofight): goes for the nearest enemy or the last hitter and uses the pilot's skills.
public class TitanAI : MonoBehaviour, IControllable, IDamageable
{
	/// <summary>
	/// _player marks a player's titan, which changes the wander radius and drops the
	/// target-distance limit; _on is the SetEnabled switch.
	/// </summary>
	bool _player, _on = true;
	GameObject _enemy, _hitter;
	/// <summary>
	/// _think counts down to the next decision step; _spawnZ is the z recorded in Start, which
	/// GetSpawnSlotId compares slots against.
	/// </summary>
	float _think, _spawnZ;
	StatsControl _sc;
	BattleComponent _bc;
	MoveAndSelectComponent _mv;
	TitansPilotComponent _pilot;
	List<Skill> _skills = new List<Skill>();

	void Awake()
	{
		_sc = GetComponent<StatsControl>();
		_bc = GetComponent<BattleComponent>();
		_mv = GetComponent<MoveAndSelectComponent>();
		_pilot = GetComponent<TitansPilotComponent>();
		// The battle component starts flagged as AI; SetTitanIsPlayerTitan(true) clears the flag
		// later.
		_bc.SetIsAI(true);
	}

	void Start()
	{
		_spawnZ = transform.position.z;
		PlayerPilot p = GetComponent<ObjectID>().titanClass.pilot;
		// A skill whose key is missing from GameDataManager's skills table is skipped, and a pilot
		// with no skills leaves the list empty, so the titan only moves.
		if (p != null && p.skills != null)
			foreach (KeyValuePair<string, int> s in p.skills)
				if (GameDataManager.Instance.skills.ContainsKey(s.Key))
				{
					Skill k = SkillsManager.GetTheSkill(s.Key, s.Value);
					k.Init(_pilot);
					_skills.Add(k);
				}
	}

	void Update()
	{
		// A paused, disabled or dead titan does nothing, and its cooldowns do not run.
		if (!_on || _sc.isDead || GlobalVariables.PAUSE) return;
		// Cooldowns fall every frame and may go below zero; Ready accepts any value at or under 0.
		foreach (Skill s in _skills) s.countCooldown -= Time.deltaTime;
		// With _think at 0.3, the frames of the next 0.3 s return here; then it resets to 1 and a
		// decision runs.
		if ((_think -= Time.deltaTime) > 0) return;
		_think = 1f;
		// The defensive check runs before targeting, so a shield or repair can fire even when no
		// enemy is found.
		if (ShouldUseDefensiveSkill())
		{
			Skill d = AnyDefensiveSkillsToUse();
			if (d != null) UseSkill(d, gameObject);
		}
		// A dead last hitter is forgotten so that Nearest takes over.
		if (_hitter != null && _hitter.GetComponent<StatsControl>().isDead) _hitter = null;
		GameObject e = _hitter != null ? _hitter : Nearest();
		// A non-player titan with no hitter ignores enemies farther than twice its energy range:
		// with energyRange 4, a target 9 units away is dropped and the titan wanders within 2
		// cells instead.
		if (e == null || (!_player && _hitter == null && Vector3.Distance(e.transform.position, transform.position) > _sc.energyRange * 2))
		{
			if (IsIdle()) MoveRandomly(!_player);
			return;
		}
		_enemy = e;
		// An offensive skill needs the target within the skill's range; failing that, any ready
		// damage boost fires, aimed at the target object.
		Skill o = AnyOffensiveSkillsToUse(e) ?? AnyDamageBoostSkillsToUse();
		if (o != null) UseSkill(o, e);
		// In range, the step ends: no movement skill is used and no path is started.
		if (_bc.checkIfTargetInRange(e.transform)) return;
		Skill m = AnyMovementBoostSkillsToUse();
		if (m != null) UseSkill(m, gameObject);
		// A new path starts only when the titan is not already moving, so a running route is kept
		// even if the enemy has moved.
		if (!_mv.moving) GoToEnemy(e.transform);
	}

	/// <summary>
	/// Scans every titan on the grid and then every defense for the one closest by squared
	/// distance. It skips destroyed or dead objects, those with the same attacker flag, and those
	/// marked dontAttackMeByDefault, and returns null if none is left.
	/// </summary>
	GameObject Nearest()
	{
		GameObject best = null;
		float bd = float.MaxValue;
		foreach (List<BattleObject> l in new[] { ObjectCreationManager.ALL_TITANS_ON_GRID, ObjectCreationManager.ALL_DEFENSES })
			foreach (BattleObject b in l)
			{
				if (b.obj == null || b.statsControl.isDead || b.battleComponent.attacker == _bc.attacker || b.battleComponent.dontAttackMeByDefault) continue;
				float d = (b.transform.position - transform.position).sqrMagnitude;
				if (d < bd) { bd = d; best = b.obj; }
			}
		return best;
	}

	/// <summary>
	/// Returns the first skill in list order whose cooldown has run out and whose type is among
	/// those given, so the pilot's skill order decides which one fires when several are ready.
	/// </summary>
	Skill Ready(params int[] types)
	{
		foreach (Skill s in _skills)
			if (s.countCooldown <= 0 && System.Array.IndexOf(types, s.type) >= 0) return s;
		return null;
	}

	public StatsControl GetStatsControl() { return _sc; }
	public BattleComponent GetBattleComponent() { return _bc; }
	public MoveAndSelectComponent GetMovementComponent() { return _mv; }
	public Transform GetTransform() { return transform; }
	public bool IsPlayerTitan() { return _player; }
	public bool IsIdle() { return !_mv.moving && !_bc.checkIfAttacking(); }
	public void SetLastEnemy(GameObject enemy) { _enemy = enemy; }
	public GameObject GetLastEnemy() { return _enemy; }
	public void SetLastHitter(GameObject hitter) { _hitter = hitter; }
	public GameObject GetLastHitter() { return _hitter; }
	public void WasHit(GameObject attacker) { _hitter = attacker; }

	/// <summary>
	/// Picks a random cell up to r cells away on each axis; the int Random.Range excludes its upper
	/// bound, hence r + 1. The cell is clamped to the grid, and the titan moves only if layer 0 of
	/// gridIDs holds 0 there. Otherwise nothing happens this step. For example, at x 10 with r 2, x
	/// becomes 8 to 12.
	/// </summary>
	public void MoveRandomly(bool insideSlot = false)
	{
		int r = insideSlot ? 2 : 5;
		int x = Mathf.Clamp(Mathf.RoundToInt(transform.position.x) + Random.Range(-r, r + 1), 0, GridControl.WORLD_WIDTH - 1);
		int z = Mathf.Clamp(Mathf.RoundToInt(transform.position.z) + Random.Range(-r, r + 1), 0, GridControl.WORLD_HEIGHT - 1);
		if (GridControl.instance.gridIDs[0, x, z] == 0) _mv.moveToPosition(x, z);
	}

	public void GoToEnemy(Transform enemy)
	{
		// Paths from the titan's rounded cell to the enemy's rounded cell.
		_mv.InitMove(new[] { Mathf.RoundToInt(transform.position.x), Mathf.RoundToInt(transform.position.z) }, new[] { Mathf.RoundToInt(enemy.position.x), Mathf.RoundToInt(enemy.position.z) }, true);
	}

	public void StopMovement() { _mv.StopMoving(); }

	/// <summary>
	/// A player's titan is not flagged as AI on its battle component, and _player also widens
	/// wandering and drops the distance limit in Update.
	/// </summary>
	public void SetTitanIsPlayerTitan(bool isOn)
	{
		_player = isOn;
		_bc.SetIsAI(!isOn);
	}

	public void SetEnabled(bool inEnabled) { _on = inEnabled; }

	public Skill AnyDefensiveSkillsToUse() { return Ready(Skill.TYPE_MY_STATUS_SHIELD, Skill.TYPE_REPAIR_UNIT, Skill.TYPE_IMMUNITY, Skill.TYPE_SHIELD_FRIENDLY_UNIT, Skill.TYPE_PROTECION, Skill.TYPE_LAST_STAND_TITAN, Skill.TYPE_INVISIBILITY_TITAN, Skill.TYPE_REAPAIR_ARMOR); }

	public Skill AnyOffensiveSkillsToUse(GameObject go)
	{
		Skill s = Ready(Skill.TYPE_CHARGE, Skill.TYPE_MISSILE_RAIN, Skill.TYPE_LASER_BEAM, Skill.TYPE_GRACE_SHOT, Skill.TYPE_VIBRETION, Skill.TYPE_TRUMBLE);
		return s != null && Vector3.Distance(go.transform.position, transform.position) <= s.range ? s : null;
	}

	public Skill AnyDamageBoostSkillsToUse() { return Ready(Skill.TYPE_INDIVIDUAL_SWORD, Skill.TYPE_FRENZY, Skill.TYPE_INDIVIDUAL_COMBAT_TRAINING, Skill.TYPE_INDIVIDUAL_HIGH_ENERGY, Skill.TYPE_INDIVIDUAL_HUNGRINESS, Skill.TYPE_LEECH_TITAN); }

	public Skill AnyMovementBoostSkillsToUse() { return Ready(Skill.TYPE_TELEPORT, Skill.TYPE_STEALTH_TITAN); }

	/// <summary>
	/// The cooldown restarts before the skill fires. The battle component is set as current in
	/// SkillsManager and on itself, then a registered action runs on go (the titan itself for
	/// defensive and movement skills); a skill with no registered action goes to the pilot
	/// component.
	/// </summary>
	public void UseSkill(Skill skill, GameObject go)
	{
		skill.countCooldown = skill.coolDown;
		SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL = _bc;
		_bc.CurrentSkill = skill;
		System.Action<GameObject, bool> a = SkillsManager.GetActionBySkillId(skill.type);
		if (a != null) a(go, true);
		else _pilot.ExecuteSkill(skill);
	}

	/// <summary>
	/// True only below half armor: with armor 200, a current armor of 99 fires and 100 does not.
	/// </summary>
	public bool ShouldUseDefensiveSkill() { return _sc.getCurrentArmor() < _sc.armor * 0.5f; }

	/// <summary>
	/// Returns the index of the first slot whose z plus 2.5 lies within 3 of the spawn z, or -1 if
	/// there is none; for example, spawn z 10 matches slots at z 4.5 to 10.5.
	/// </summary>
	public int GetSpawnSlotId()
	{
		return ObjectCreationManager.instance.slotsObjects.FindIndex(g => Mathf.Abs(g.transform.position.z + 2.5f - _spawnZ) <= 3f);
	}
}
