/*
 * MULTI_PLAYER aliases GIFT at 0 and SINGLE_PLAYER aliases REWARD at 1, so COUNT follows at 2.
 */
using UnityEngine;

public enum RewardType {
	GIFT, 
	REWARD, 
	MULTI_PLAYER = GIFT,
	SINGLE_PLAYER = REWARD,
	
	COUNT
}
