using UnityEngine;

/// <summary>
/// Unity serializes enum fields as numbers, so reordering members changes what existing data maps
/// to.
/// </summary>
[System.Serializable]
public enum PvPMode
{
	ATTACK_BATTLE,
	ATTACK_BATTLE_REVANGE, //For battles that have been won to have the posibility to steal another resource
	SCOUT_BATTLE,	//The conditions to do scout help someone's else battle
	
	CHECK_DEFENSES, //To check if the player have any defenses for PvP
	CHECK_DEFENSES_ALLIANCE
}
