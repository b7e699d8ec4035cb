/*
 * Part types valued 0 to 2; COUNT is 3, the number of part types.
 */
using UnityEngine;

public enum TitanPartType
{
	BODY = 0,
	ARM = 1,
	LEGS = 2,
	
	COUNT = 3,
}
