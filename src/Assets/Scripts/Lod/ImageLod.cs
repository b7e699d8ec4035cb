/*
 * Keeps the image's assigned sprite or pops one on awake, and clears it on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageLod : BaseLod<Image> {
	protected override void OnAwakeInternal() {
		component.sprite	= PopSprite(component.sprite);
	}

	protected override void OnDestroyInternal() {
		component.sprite	= null;
	}
}
