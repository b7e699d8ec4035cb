/*
 * RECRUIT through GENERAL share the values 1 to 4 with TID_RANK_1 through TID_RANK_4.
 */
using UnityEngine;

public enum PlayerTidRanks
{
	TID_RANK_1 = 1,
	TID_RANK_2 = 2,
	TID_RANK_3 = 3,
	TID_RANK_4 = 4,
	RECRUIT = 1,
	CORPORAL = 2,
	SERGEANT = 3,
	GENERAL = 4,
}
