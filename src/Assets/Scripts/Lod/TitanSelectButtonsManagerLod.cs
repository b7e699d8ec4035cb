/*
 * Pops the tank, range and support images in that order on awake, keeping any already set, and
 * clears all three on destroy.
 */
using UnityEngine;

public class TitanSelectButtonsManagerLod : BaseLod<TitanSelectButtonsManager> {
	protected override void OnAwakeInternal() {
		component.titanTankImage	= PopSprite(component.titanTankImage);
		component.titanRangeImage	= PopSprite(component.titanRangeImage);
		component.titanSupportImage	= PopSprite(component.titanSupportImage);
	}

	protected override void OnDestroyInternal() {
		component.titanTankImage	= null;
		component.titanRangeImage	= null;
		component.titanSupportImage	= null;
	}
}
