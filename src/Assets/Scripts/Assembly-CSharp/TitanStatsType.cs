using UnityEngine;

/// <summary>
/// Stat kinds valued 0 to 8; COUNT is 9, one past the last stat.
/// </summary>
public enum TitanStatsType {
	RANGE_DAMAGE = 0,
	MELEE_DAMAGE = 1,
	ARMOR = 2,
	MOVEMENT_SPEED = 3,
	ENERGY_RESISTANCE = 4,
	BALISTIC_RESISTANCE = 5,
	POWER = 6,
	LEVEL = 7,
	RANK = 8,
	
	COUNT = 9,
}
