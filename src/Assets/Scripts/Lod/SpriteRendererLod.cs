/*
 * Keeps the renderer's assigned sprite or pops one on awake, and clears it on destroy.
 */
using UnityEngine;

public class SpriteRendererLod : BaseLod<SpriteRenderer> {
	protected override void OnAwakeInternal() {
		component.sprite	= PopSprite(component.sprite);
	}

	protected override void OnDestroyInternal() {
		component.sprite	= null;
	}
}
