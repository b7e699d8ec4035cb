/*
 * Holds an artifact moved to the central area. Pressing it hands the artifact back to its linked
 * left-page slot and removes it from the central page.
 */
using UnityEngine;
using UnityEngine.UI;

public class AllianceCentralArtifactSlot : MonoBehaviour {
	public Image icon;
	public GameObject content;
	public Image frame;
	public Button btn;
	
	private Artifact artifact;
	private AllianceResourcesCentral page;
	private AllianceArtifactSlot linkedSlot;
	
	public void Init(Artifact a, AllianceResourcesCentral aPage, AllianceArtifactSlot aLinkedSlot) {
		artifact = a;
		page = aPage;
		linkedSlot = aLinkedSlot;
		
		if(artifact == null) {
			btn.interactable = false;
			content.SetActive(false);
		} else {
			btn.interactable = true;
			content.SetActive(true);
			icon.sprite = SharedImagesManagerEx.Instance.GetArtifactIcon(artifact.rarity);
		}
	}
	
	public void Pressed() {
		// The null page keeps the linked slot's existing page, so that slot can be pressed again.
		linkedSlot.Init(artifact, null);
		page.RemoveArtifact(artifact);
		
		btn.interactable = false;
		content.SetActive(false);
	}
}
