/*
 * Replaces the button's sprite state with three sprites popped in order (disabled, highlighted,
 * pressed) and resets it on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonLod : BaseLod<Button> {
	protected override void OnAwakeInternal() {
		component.spriteState		= new SpriteState {
			disabledSprite			= PopSprite(),
			highlightedSprite		= PopSprite(),
			pressedSprite			= PopSprite()
		};
	}

	protected override void OnDestroyInternal() {
		component.spriteState		= new SpriteState();
	}
}
