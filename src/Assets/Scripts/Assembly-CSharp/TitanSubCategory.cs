/*
 * Rarity tiers from POOR at 0 to LEGENDARY at 5; COUNT is 6.
 */
using UnityEngine;

public enum TitanSubCategory
{
	POOR = 0,
	COMMON = 1,
	UNCOMMON = 2,
	RARE = 3,
	EPIC = 4,
	LEGENDARY = 5,
	
	COUNT = 6,
}
