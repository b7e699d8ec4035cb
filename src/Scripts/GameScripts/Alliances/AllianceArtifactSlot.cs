/*
 * Shows one artifact card on the resources module's left page. Artifacts above the configured
 * maximum rarity are greyed out and disabled, and a press asks the page to accept the artifact,
 * emptying the slot if it does.
 */
using UnityEngine;
using UnityEngine.UI;

public class AllianceArtifactSlot : MonoBehaviour {
	public FullCardArtifact card;
	public GameObject content;
	public Button btn;
	
	private Artifact artifact;
	private AllianceArtifactsPage page;
	private int buildingLevel = 1;
	
	void OnDestroy() {
		content = null;
		artifact = null;
		page = null;
		
		CleanUpUtils.CleanUp (ref btn);
	}
	
	/// <summary>
	/// The page and building level are only overwritten when given (non-null page, set true), so a
	/// re-init from a central slot with a null page keeps the earlier page.
	/// </summary>
	public void Init(Artifact a, AllianceArtifactsPage aPage, int aBuildingLevel = 1, bool set = false) {
		artifact = a;
		
		if(aPage != null) {
			page = aPage;
		}
		
		if(set) {
			buildingLevel = aBuildingLevel;
		}
		
		if(artifact == null) {
			btn.interactable = false;
			content.SetActive(false);
			
		} else {
			content.SetActive(true);
			
			card.Init(a, false, false, 0.3f, 0f);
			
			AllianceSendResources allianceData = GameDataManager.Instance.allianceData.sendResources;
			
			int maxRarity = (int)allianceData.maxArtifactRarity;
			int currentRarity = (int)a.rarity;
			
			Image[] imgArray = content.GetComponentsInChildren<Image>();
			
			// Compares the enum values as ints, so the enum's order defines which rarities are
			// allowed.
			if(currentRarity > maxRarity) {
				foreach(Image i in imgArray) {
					i.material = SharedImagesManagerEx.Instance.disabledUI;
				}
				
				btn.interactable = false;
			} else {
				foreach(Image i in imgArray) {
					i.material = null;
				}
				
				btn.interactable = true;
			}
		}
	}
	
	public void Pressed() {
		// If the page refuses, the slot stays filled and clickable.
		if(!page.ArtifactPressed(artifact, this)) {
			return;
		}
		
		btn.interactable = false;
		content.SetActive(false);
	}
}
