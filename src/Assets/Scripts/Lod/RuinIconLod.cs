/*
 * Pops the icon array, then the light array, on awake, keeping existing entries, and clears both
 * on destroy.
 */
using UnityEngine;

public class RuinIconLod : BaseLod<RuinIcon> {
	protected override void OnAwakeInternal() {
		component.icons		= PopArray (component.icons);
		component.lights	= PopArray (component.lights);
	}

	protected override void OnDestroyInternal() {
		component.icons		= null;
		component.lights	= null;
	}
}
