/*
 * Pops the images array on awake, keeping existing entries; clears it on destroy.
 */
using UnityEngine;

public class OfferBarLod : BaseLod<OfferBar> {
	protected override void OnAwakeInternal() {
		component.images	= PopArray(component.images);
	}

	protected override void OnDestroyInternal() {
		component.images	= null;
	}
}
