using UnityEngine;

public enum RewardType {
	GIFT, 
	REWARD, 
	
	COUNT
}
