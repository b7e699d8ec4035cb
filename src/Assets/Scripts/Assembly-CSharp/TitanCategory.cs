/*
 * Titan categories valued 0 to 2; COUNT is 3, the number of categories.
 */
using UnityEngine;

public enum TitanCategory
{
	BASIC = 0,
	PRO = 1,
	ELITE = 2,
	
	COUNT = 3,
}
