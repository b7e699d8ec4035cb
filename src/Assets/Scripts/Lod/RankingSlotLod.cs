/*
 * Pops the bgs array on awake, keeping existing entries; clears it on destroy.
 */
using UnityEngine;

public class RankingSlotLod : BaseLod<RankingSlot> {
	protected override void OnAwakeInternal() {
		component.bgs		= PopArray (component.bgs);
	}

	protected override void OnDestroyInternal() {
		component.bgs		= null;
	}
}
