/*
 * Pops the images array on awake, keeping existing entries; clears it on destroy.
 */
using UnityEngine;

public class OfferInStoreLod : BaseLod<OfferInStore> {
	protected override void OnAwakeInternal() {
		component.images	= PopArray(component.images);
	}

	protected override void OnDestroyInternal() {
		component.images	= null;
	}
}
