/*
 * Fills the sprite array from the LOD sprite list on awake and clears it on destroy.
 */
using UnityEngine;

public class AnimatedSpriteLod : BaseLod<AnimatedSprite> {
	protected override void OnAwakeInternal() {
		component.sprites	= PopArray(component.sprites);
	}

	protected override void OnDestroyInternal() {
		component.sprites	= null;
	}
}
