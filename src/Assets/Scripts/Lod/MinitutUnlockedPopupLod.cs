/*
 * Pops the building icons array on awake, keeping existing entries, and clears it on destroy.
 */
using UnityEngine;

public class MinitutUnlockedPopupLod : BaseLod<MinitutUnlockedPopup> {
	protected override void OnAwakeInternal() {
		component.buildingsIcons	= PopArray(component.buildingsIcons);
	}

	protected override void OnDestroyInternal() {
		component.buildingsIcons	= null;
	}
}
