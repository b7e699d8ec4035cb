/*
 * Drives the rank-up tab. Init fills each FusionArtifact for the titan's next rank. It enables the
 * rank-up button only when every slot's requirement is met, the titan is at max level and its rank
 * is below the configured maximum, and it sets the resource cost. ArtifactShown,
 * StartCloseArtifact and ArtifactClosed form the open and close sequence for one artifact's detail
 * view. That sequence fades a background, reorders siblings and hides or restores the controller's
 * right panel and the stats panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class FusionArtifactsPanel : MonoBehaviour {
	public FusionArtifact[] artifacts;
	public Text lblRank;
	public Button btnRankUp;
	public Text lblFusionLimits;

	public GameObject statsPanel;
	public GameObject bg;
	
	private FusionController controller;

	public Image lights;

	public bool extended;
	private FusionArtifact currentArtifact;
	
	void OnDestroy(){
		currentArtifact = null;
		controller = null; 
		lblFusionLimits = null;
		statsPanel = null; 
		bg = null;
		lblRank = null;

		CleanUpUtils.CleanUp(ref btnRankUp);
		CleanUpUtils.CleanUp<FusionArtifact>(ref artifacts);
		CleanUpUtils.CleanUp(ref lights);
	}
	
	public void Init(Titan titan, FusionController aController){
		if(titan == null){
			return;
		}
	
		// For rank 4 or higher Init returns at once, so the panel keeps whatever it showed before.
		if(titan.rank >= 4){
			return;
		}
		controller = aController;
		extended = false;

		bool rankMax = (titan.level >= titan.maxLevel);
		lblRank.gameObject.SetActive(!rankMax);
		
		// hided starts true and is ANDed with each slot's enable flag, so it stays true only if
		// every slot is satisfied. Slot keys are 1-based, passed as i+1.
		bool hided = true;
		int i=0;
		for (i=0; i<artifacts.Length; i++){
			bool[] result = artifacts[i].Init(titan, i+1, this);
			hided = result[0] && hided;
			// Slots with no requirement are hidden.
			artifacts[i].gameObject.SetActive(!result[1]);
		}

		bool isTitanRankable = titan != null && titan.rank < GameDataManager.Instance.objFuse["const"].AsObject["rank_max"].AsInt;
		btnRankUp.interactable = hided && titan.level == titan.maxLevel && isTitanRankable;

		lights.gameObject.SetActive (btnRankUp.interactable);
		
		
		string titanMod = titan.titanData.category.ToString().ToLower() + "_"+ titan.titanData.modification.ToString().ToLower();

		// The "t" and "u" costs come from the same config entry as the artifact requirements and
		// are shown on the pay button.
		int cost_t = GameDataManager.Instance.objFuse["rank_"+ (titan.rank+1).ToString()].AsObject[titanMod].AsObject["t"].AsInt;
		int cost_u = GameDataManager.Instance.objFuse["rank_"+ (titan.rank+1).ToString()].AsObject[titanMod].AsObject["u"].AsInt;
		btnRankUp.GetComponent<PayResourcesButton>().SetValues(cost_t, cost_u);
		
		bg.gameObject.SetActive(false);
	}
	
	public void ArtifactShown(FusionArtifact artifact){
		currentArtifact = artifact;
		bg.gameObject.SetActive(true);
		StartCoroutine(bg.GetComponent<CanvasGroupFader>().StartFade(1.0f, 0.0f, (1.0f / 0.3f)));
		
		// Putting the artifact last draws it above its siblings, and ArtifactClosed moves it back
		// to first.
		artifact.transform.SetAsLastSibling();
		controller.rightPanel.gameObject.SetActive(false);
		extended = true;
		statsPanel.gameObject.SetActive(false);
	}
	
	public void StartCloseArtifact(){
		// ArtifactClosed runs as the fade callback. currentArtifact must have been set by
		// ArtifactShown before this is called.
		StartCoroutine(bg.GetComponent<CanvasGroupFader>().StartFade(0.0f, 1.0f, (1.0f / 0.3f), 0.0f, ArtifactClosed));
		currentArtifact.Hide();
		statsPanel.gameObject.SetActive(true);
	}

	public void ArtifactClosed(){
		currentArtifact.transform.SetAsFirstSibling();
		bg.gameObject.SetActive(false);
		controller.rightPanel.gameObject.SetActive(true);
		extended = false;
	}
}
