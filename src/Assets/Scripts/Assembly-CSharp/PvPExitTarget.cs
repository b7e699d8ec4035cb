/*
 * Exit targets; HQ aliases SELF_DEFENSES, so both equal 4.
 */
using UnityEngine;

public enum PvPExitTarget
{
	NULL, 
	PVP_PANEL, 
	RANKINGS, 
	ALLIANCE,
	SELF_DEFENSES,
	HQ = SELF_DEFENSES
}
