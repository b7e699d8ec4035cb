/*
 * Fills its slots in order with artifacts from startIndex onward and forwards slot presses to the
 * PopupResourcesModule. Example: 3 artifacts, startIndex 2 and 4 slots put artifacts[2] in the
 * first slot and leave three empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class AllianceArtifactsPage : MonoBehaviour {
	public AllianceArtifactSlot[] slots;
	
	private PopupResourcesModule controller;
	
	void OnDestroy() {
		controller = null;
		
		CleanUpUtils.CleanUp<AllianceArtifactSlot>(ref slots);
	}
	
	public void Init(List<Artifact> artifacts, PopupResourcesModule aController, int buildingLevel, int startIndex = 0) {
		controller = aController;
		
		int index = startIndex;
		
		foreach(AllianceArtifactSlot s in slots) {
			if(artifacts.Count > index) {
				s.Init(artifacts[index], this, buildingLevel, true);
			} else {
				// Empty slots pass set false, so their stored building level is not changed.
				s.Init(null, this, 1, false);
			}
			
			++index;
		}
	}
	
	public bool ArtifactPressed(Artifact a, AllianceArtifactSlot slot) {
		return controller.LeftPageArtifactPressed(a, slot);
	}
}
