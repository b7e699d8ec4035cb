/*
 * Holds a defense's stat ranges and resolves them for a level through Utils.GetValue. The
 * parameterless getters use the current battle level, MegaManagerBattle.LEVEL. The overloads take
 * an explicit level and a levelType. Their DPS and armor are then multiplied by that levelType's
 * PVE-mode multipliers, while bonus is not.
 */
using UnityEngine;

public class DefenseStats
{
	public float shield;

	public float armor_min;

	public float armor_max;

	public float armor_last;

	public float energyRange;

	public float energyDPS_min;

	public float energyDPS_max;

	public float energyDPS_last;

	public float cadency;

	public bool canAttackThroughObstacles;

	public bool canAttackWithAirBomb;

	/// <summary>
	/// Defaults to 1 rather than 0.
	/// </summary>
	public float areaDamageOfAirBomb = 1f;

	public float bonus_min;

	public float bonus_max;

	public float bonus_last;

	public int max_level;

	public float GetDPS()
	{
		return Utils.GetValue(MegaManagerBattle.LEVEL, this.max_level, this.energyDPS_min, this.energyDPS_max, this.energyDPS_last);
	}

	public float GetArmor()
	{
		return Utils.GetValue(MegaManagerBattle.LEVEL, this.max_level, this.armor_min, this.armor_max, this.armor_last);
	}

	public float GetBonus()
	{
		return Utils.GetValue(MegaManagerBattle.LEVEL, this.max_level, this.bonus_min, this.bonus_max, this.bonus_last);
	}

	public float GetDPS(int level, int levelType)
	{
		// levelType indexes the PVE-mode level generator data, so it must be a valid index.
		return Utils.GetValue(level, this.max_level, this.energyDPS_min, this.energyDPS_max, this.energyDPS_last) * GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][levelType].dpsMultiplier;
	}

	public float GetArmor(int level, int levelType)
	{
		return Utils.GetValue(level, this.max_level, this.armor_min, this.armor_max, this.armor_last) * GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][levelType].armorMultiplier;
	}

	public float GetBonus(int level, int levelType)
	{
		// No multiplier is applied here, unlike DPS and armor.
		return Utils.GetValue(level, this.max_level, this.bonus_min, this.bonus_max, this.bonus_last);
	}
}
