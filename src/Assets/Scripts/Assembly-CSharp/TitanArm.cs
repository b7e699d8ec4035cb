/*
 * Pu aliases NONE at 0 and Met aliases LEFT at 1; RIGHT follows Met, so it is 2.
 */
using UnityEngine;

public enum TitanArm
{
	NONE,
	LEFT,
	Pu = NONE,
	Met = LEFT,
	RIGHT
}
