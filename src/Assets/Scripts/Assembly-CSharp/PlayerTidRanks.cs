using UnityEngine;

public enum PlayerTidRanks
{
	TID_RANK_1 = 1,
	TID_RANK_2 = 2,
	TID_RANK_3 = 3,
	TID_RANK_4 = 4,
}
