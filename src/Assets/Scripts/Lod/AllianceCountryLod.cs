/*
 * Pops the two flag sprites in order on awake, keeping any already set, and clears both on
 * destroy.
 */
using UnityEngine;

public class AllianceCountryLod : BaseLod<AllianceCountry> {
	protected override void OnAwakeInternal() {
		component.flagNormal	= PopSprite(component.flagNormal);
		component.flagYellow	= PopSprite(component.flagYellow);
	}

	protected override void OnDestroyInternal() {
		component.flagNormal	= null;
		component.flagYellow	= null;
	}
}
