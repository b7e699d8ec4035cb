/*
 * Pops the backs array on awake, keeping existing entries, and clears it on destroy.
 */
using UnityEngine;

public class ForgeBoxContentLod : BaseLod<ForgeBoxContent> {
	protected override void OnAwakeInternal() {
		component.backs			= PopArray(component.backs);
	}

	protected override void OnDestroyInternal() {
		component.backs			= null;
	}
}
