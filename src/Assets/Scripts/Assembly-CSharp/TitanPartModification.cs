/*
 * X, Y and Z are valued 0 to 2; COUNT is 3.
 */
using UnityEngine;

public enum TitanPartModification
{
	X = 0,
	Y = 1,
	Z = 2,
	
	COUNT = 3,
}
