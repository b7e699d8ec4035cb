/*
 * PvE modes; COUNT is 2, the number of modes declared before it.
 */
using UnityEngine;

public enum PVEMode
{
	NORMAL = 0,
	ELITE = 1,
	
	COUNT = 2,
}
