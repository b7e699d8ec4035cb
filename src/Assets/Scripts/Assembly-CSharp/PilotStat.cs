/*
 * Pilot stat kinds, from ATTACK at 0 to TACTIC at 3.
 */
using UnityEngine;


public enum PilotStat
{
	ATTACK,
	DEFENSE,
	HELPER,
	TACTIC,
}
