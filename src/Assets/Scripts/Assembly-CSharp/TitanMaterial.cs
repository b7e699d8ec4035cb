/*
 * Titan materials: COMBO is 0 and HERO is 1.
 */
using UnityEngine;

public enum TitanMaterial
{
	COMBO = 0,
	HERO = 1,
}
