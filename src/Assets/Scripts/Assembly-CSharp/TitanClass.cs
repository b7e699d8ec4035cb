/*
 * Titan classes valued 0 to 3; COUNT is 4, the number of classes.
 */
using UnityEngine;

public enum TitanClass
{
	TANK = 0, 
	RANGED = 1, 
	HEALER = 2, 
	SUPPORT = 3, 
	
	COUNT = 4,
}
