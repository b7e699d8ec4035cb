/*
 * Pops the open sprite, then the closed sprite, on awake, keeping any already set, and clears both
 * on destroy.
 */
using UnityEngine;

public class ChestButtonLod : BaseLod<ChestButton> {
	protected override void OnAwakeInternal() {
		component.open		= PopSprite(component.open);
		component.closed	= PopSprite(component.closed);
	}

	protected override void OnDestroyInternal() {
		component.open		= null;
		component.closed	= null;
	}
}
