/*
 * Map reward kinds: FIRST_TIME is 0, FOR_100_PERCENT is 1 and ANY_OTHER is 2.
 */
using UnityEngine;

public enum MapRewardsType
{
	FIRST_TIME, 
	FOR_100_PERCENT,
	ANY_OTHER,
}
