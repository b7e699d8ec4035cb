/*
 * Pops the pause idle, pause pressed, play idle and play pressed sprites in that order on awake,
 * keeping any already set, so valuesStack must follow the same order. All four are cleared on
 * destroy.
 */
using UnityEngine;

public class UIBattlePauseButtonControlLod : BaseLod<UIBattlePauseButtonControl> {
	protected override void OnAwakeInternal() {
		component.pauseIdleIcon		= PopSprite(component.pauseIdleIcon);
		component.pauseIdleOnPress	= PopSprite(component.pauseIdleOnPress);
		component.playIdleIcon		= PopSprite(component.playIdleIcon);
		component.playIdleOnPress	= PopSprite(component.playIdleOnPress);
	}

	protected override void OnDestroyInternal() {
		component.pauseIdleIcon		= null;
		component.pauseIdleOnPress	= null;
		component.playIdleIcon		= null;
		component.playIdleOnPress	= null;
	}
}
