/*
 * Pops the alliance message image, then the reward or gift image, on awake, keeping any already
 * set, and clears both on destroy.
 */
using UnityEngine;

public class MessageSlotLod : BaseLod<MessageSlot> {
	protected override void OnAwakeInternal() {
		component.allianceMessageImage		= PopSprite (component.allianceMessageImage);
		component.rewardOrGiftMessageImage	= PopSprite (component.rewardOrGiftMessageImage);
	}

	protected override void OnDestroyInternal() {
		component.allianceMessageImage		= null;
		component.rewardOrGiftMessageImage	= null;
	}
}
