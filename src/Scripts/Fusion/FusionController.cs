/*
 * Runs the fusion screen for one titan. Init stores the titan and the hangar, loads the titan
 * model, zeroes the artifact counters and enters pieces mode through PieceSelected. Inventory
 * pieces reach the material slots by drag (EndPieceDrag) or tap (PiecePressed), and both go
 * through SetPiece, which refreshes the panel and the stats. Fuse checks and spends resources,
 * fuses the slotted parts into baseTitan and starts FusionAnimation, which later calls Reset and
 * RefreshStats back on this controller. RankUp spends resources and the artifacts listed by
 * FusionArtifactsPanel, ranks the titan and starts RankAnimation. subStatus decides which panels
 * are active and how the stats table is built.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class FusionController : MonoBehaviour, ISliderReceiver {
	/// <summary>
	/// Passed as the cache key both when the titan model is loaded and when CleanTitan destroys it.
	/// </summary>
	private const string IKey = "fuser"; /*identifier for cached objects. Shoulb be the general name of the module*/

	public Text[] ArtifactsInventory;
	public enum FusionSubStatus{TITAN, PIECES, ARTIFACTS};
	private HangarBuilding pb;
	public FusionSubStatus subStatus;
	public GameObject piecesPanel;
	public FusionArtifactsPanel artifactsPanel;
	public GameObject rightPiecesPanel;
	public GameObject rightArtifactsPanel;

	public Titan baseTitan;
	private List<PlayerTitanPart> titanParts;

	public Button fuseButton;
	public TitanFuserStatsTable statsTable;
	public FusionAnimation fusionAnimation;
	public RankAnimation rankAnimation;

	public GameObject panelFusion;
	public PieceButtonController[] pieceButtonControllers;

	public InventoryPage inventory;
	public PieceButtonController[] materialSlots;

	public RectTransform rightPanel;

	public GameObject toggleArtifacts;
	public GameObject togglePieces;

	private HangarController controller;

#region titanInstantiation
	public GameObject rootTitan;
	public GameObject titanGO;
	/// <summary>
	/// Holds the URI returned by Utils.InstantiateTitan so that CleanTitan can release the same
	/// entry.
	/// </summary>
	private string instantiadedUri = string.Empty;

	void OnDestroy(){
		controller = null;
		rightPanel = null;
		inventory = null;
		fusionAnimation = null;
		rankAnimation = null;
		panelFusion = null;
		statsTable = null;
		pb = null;
		piecesPanel = null;
		artifactsPanel = null;
		rightPiecesPanel = null;
		rightArtifactsPanel = null;
		baseTitan = null;
		toggleArtifacts = null;
		togglePieces = null;
		
		CleanUpUtils.CleanUp<PieceButtonController>(ref materialSlots);
		CleanUpUtils.CleanUp<PieceButtonController>(ref pieceButtonControllers);
		
		CleanUpUtils.CleanUp(ref fuseButton);
		CleanUpUtils.CleanUp<PlayerTitanPart>(ref titanParts);


		rootTitan = null;
	}

	/// <summary>
	/// needed to assure singleton composition destruction
	/// </summary>
	public void CleanTitan(){
		// Only destroys when a model exists and the loader singleton is available. The last
		// argument is true because IKey is non-empty.
		if(titanGO != null && GenericSingleton<CachingLoader>.Instance != null){
			GenericSingleton<CachingLoader>.Instance.Destroy( instantiadedUri, IKey, null, false, false, !string.IsNullOrEmpty(IKey));
			titanGO = null;
		}
		instantiadedUri = string.Empty;
	}
	public void RefreshTitan(){
		InstantiateTitan();
	}
	public void InstantiateTitan(){
		// Releases the previous model before a new one is loaded.
		CleanTitan();
		Utils.InstantiateTitan(rootTitan, baseTitan.titanData, out titanGO, out instantiadedUri, IKey, null, true, false);
	}
#endregion

	/// <summary>
	/// Compares positions in screen space, and the first slot within 150 px wins. For example, a
	/// slot at (400,300) and a card at (480,360) are 100 px apart, so the piece is placed.
	/// </summary>
	public bool EndPieceDrag(InventoryPiece pGameObject){
		int fuseRequiredLvl = 1;
		// Fusing requires hangar level 1 or higher.
		if(pb.currentLevel < fuseRequiredLvl){
			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_fuser_fuse_limit_title"), LocalizationManager.Instance.GetText("tid_fuser_fuse_limit_desc"));
			return false;
		}
		Camera cam = pGameObject.canvas.worldCamera;
		Vector3 worldSpaceDraggingPos = pGameObject.card.card.transform.position;
		foreach(PieceButtonController pbc in materialSlots){
			Vector3 slotPos = cam.WorldToScreenPoint(pbc.gameObject.transform.position);
			Vector3 draggingPos = cam.WorldToScreenPoint(worldSpaceDraggingPos);
			float dist = Vector3.Distance(slotPos, draggingPos);
			if(dist < 150.0f){
				SetPiece(pbc, pGameObject);
				return true;
			}
		}
		return false;
	}
	
	public bool PiecePressed(InventoryPiece pGameObject){
		if(pGameObject==null || pGameObject.ptp == null){
			return false;
		}
		int fuseRequiredLvl = 1;
		if(pb.currentLevel < fuseRequiredLvl){
			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_fuser_fuse_limit_title"), LocalizationManager.Instance.GetText("tid_fuser_fuse_limit_desc"));
			return false;
		}
		// A tap fills the first empty slot and returns false when all slots are full.
		foreach(PieceButtonController pbc in materialSlots){
			if(pbc.ptp == null){
				SetPiece(pbc, pGameObject);
				return true;
			}
		}
		return false;
	}
	
	private void SetPiece(PieceButtonController pbc, InventoryPiece element){
		if(element != null){
			// Both the incoming piece and the slot's current piece go to inventory.SwapPieces
			// before pbc.Init overwrites pbc.ptp.
			inventory.SwapPieces(element.ptp, pbc.ptp);
		}
		pbc.Init(element.ptp, element, false);
		inventory.ShowPage();
		UpdatePiecesPanel();
		RefreshStats();
	}
	
	void Start () {
	}
	
	public void Init(Titan aTitan, HangarController aController){
		baseTitan = aTitan;
		baseTitan.CalculateStats();
		controller = aController;
		// pb must be set before PieceSelected, whose call chain reaches RefreshStats and reads
		// pb.currentLevel.
		pb = (HangarBuilding)PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.HANGAR);
		
		InstantiateTitan();
		
		// The counters are reset to "0" because UpdateArtifactsInventory writes only the rarities
		// the player owns.
		for(int i=0, max=ArtifactsInventory.Length; i<max; i++){
			ArtifactsInventory[i].text = "0";
		}
		
		PieceSelected();
		UpdateArtifactsInventory();
	}
	
	public void Reset(){
		foreach(PieceButtonController pbc in materialSlots){
			pbc.Init(null, null, false);
		}
		
	}

	public void SetTitanPiece(TitanPartType titanPartType, TitanArm arm, PlayerTitanPart ptp, InventoryPiece element){
		foreach(PieceButtonController pbc in pieceButtonControllers){		
			if(titanPartType == pbc.titanPartType && arm == pbc.titanArm){
				pbc.Init(ptp, element, false);
			}
		}		
	}

	void ChangeStatus(){
		ChangeSubStatus();
	}
	
	void ChangeSubStatus(){
		// Each panel pair is toggled by comparing against subStatus, so exactly one side per pair
		// is active for PIECES or ARTIFACTS.
		piecesPanel.SetActive(subStatus == FusionSubStatus.PIECES);
		artifactsPanel.gameObject.SetActive(subStatus == FusionSubStatus.ARTIFACTS);
		
		rightPiecesPanel.SetActive(subStatus == FusionSubStatus.PIECES);
		rightArtifactsPanel.gameObject.SetActive( subStatus == FusionSubStatus.ARTIFACTS);
		
		if(subStatus == FusionSubStatus.PIECES){
			UpdatePiecesPanel();
		}
		else if(subStatus == FusionSubStatus.ARTIFACTS){
			artifactsPanel.Init(baseTitan, this);
			RefreshStats();
		}
	}

	void UpdatePiecesPanel(){
		// The fuse button works only with a titan, at least one material and a level below max. It
		// is shown whenever the titan is below max level.
		fuseButton.interactable = (baseTitan != null && HasMaterial() && baseTitan.level < baseTitan.maxLevel);
		fuseButton.gameObject.SetActive(baseTitan != null && baseTitan.level < baseTitan.maxLevel);

		// The artifacts toggle stays visible only while the rank is below "rank_max" in the
		// config.
		bool isTitanRankable = baseTitan != null && baseTitan.rank < GameDataManager.Instance.objFuse["const"].AsObject["rank_max"].AsInt;
		toggleArtifacts.gameObject.SetActive(isTitanRankable);
		
		foreach(PieceButtonController pbc in materialSlots){
			pbc.GetComponent<Button>().interactable = (baseTitan == null)?false:true;
		}
		
		// Below max level, slots are white and the border takes the piece's color. Otherwise slots
		// are greyed and disabled, with the border color saved in borderColor before it turns
		// grey.
		if(baseTitan != null && baseTitan.level < baseTitan.maxLevel){
			foreach(PieceButtonController pbc in materialSlots){
				
				pbc.back.color = Color.white;
				pbc.backBack.color = Color.white;
				pbc.pieceTable.pieceImg.color = Color.white;
				if(pbc.ptp != null) pbc.border.color = TitanPart.GetColorForThisPiece(pbc.ptp);
			}
		}
		else{
			foreach(PieceButtonController pbc in materialSlots){
				pbc.GetComponent<Button>().interactable = false;
				
				pbc.back.color = Color.grey;
				pbc.backBack.color = Color.grey;
				pbc.pieceTable.pieceImg.color = Color.grey;
				pbc.borderColor = pbc.border.color;
				pbc.border.color = Color.grey;
			}
		}
		RefreshStats();
	}

	bool HasMaterial(){
		foreach(PieceButtonController pbc in materialSlots){
			if(pbc.ptp != null){
				return true;
			}
		}
		return false;
	}
	
	public bool HomePressed(){

		// While either animation is running the screen cannot be closed. Both paths return false.
		if(fusionAnimation.animating || rankAnimation.animating){
			return false;
		}

		// baseTitan is cleared before ArtifactClosed and FusionClosed run.
		baseTitan = null;
		
		if(artifactsPanel.extended){
			artifactsPanel.ArtifactClosed();
		}
		
		controller.FusionClosed();
		
		return false;
	}

	public void SetPiece(TitanPartType titanPartType, TitanArm arm, PlayerTitanPart ptp, InventoryPiece element, bool addParticle){
	}

	public void RefreshArtifacts(){
		artifactsPanel.Init(baseTitan, this);
	}

	public void RefreshStats(){
		int artifactRequiredLvl = 1;
		// The stats table shows in pieces mode, or in artifacts mode when the titan is at max
		// level and the hangar is level 1 or higher.
		statsTable.gameObject.SetActive(subStatus == FusionSubStatus.PIECES || (baseTitan.level == baseTitan.maxLevel && pb.currentLevel >= artifactRequiredLvl));
		if(subStatus == FusionSubStatus.PIECES){
			statsTable.Init(baseTitan, materialSlots, this);
			
			// newTitan.fuseCost is computed by statsTable.Init from the slots. Its entries 0 and 1
			// feed both the button and Fuse.
			fuseButton.GetComponent<PayResourcesButton>().SetValues(statsTable.newTitan.fuseCost[0], statsTable.newTitan.fuseCost[1]);
			
		}else{
			statsTable.Init(baseTitan, this);
		}
	}
	
	public void Fuse(){
		// Fuse does nothing unless activeContextTutorial equals ContextTutorials.COUNT.
		if(TutorialManager.instance.activeContextTutorial != ContextTutorials.COUNT){
			return;
		}

		List<PlayerTitanPart> mats = new List<PlayerTitanPart>();
		foreach(PieceButtonController pbc in materialSlots){
			if(pbc.ptp != null){
				mats.Add(pbc.ptp);
			}
		}
		
		int tC = 0, mC = 0, cC = 0;
		int ttt = statsTable.newTitan.fuseCost[0];
		int mmm = statsTable.newTitan.fuseCost[1];
		// On a shortfall, shows the missing amounts with Fuse as the retry callback and stops.
		if(!PlayerManager.Instance.player.ResourcesAvailable(ttt, mmm, 0, out tC, out mC, out cC)){
			PopupManager.Instance.ShowPopupNoResources(tC, mC, Fuse, null);
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			
			return;
		}
		
		SoundManager.instance.playSound(Sounds.SID_FUSION);
		// The level before the fuse is compared with the level after it. For example, 4→5 tells
		// FusionAnimation to play the level-up effect.
		uint preFuseLevel = baseTitan.level;
		baseTitan = baseTitan.Fuse(mats, true);
		CommandManager.Instance.SendPieceFuseCommand(baseTitan, mats);
		PlayerManager.Instance.player.goals.PieceFused(baseTitan);
		GoalsManager.instance.RefreshGoals();
		AnalyticsManager.Instance.Fussion(baseTitan);
		MegaManager.Instance.UpdateTopBar();
		
		fusionAnimation.Init(this, (preFuseLevel < baseTitan.level));
		
		fuseButton.interactable = false;
		// The analytics tag is built from the body part's enums as
		// "fuse_class_type_category_rarity_modification".
		PlayerManager.Instance.player.RemoveResources(ttt, mmm, 0, 
			//analytic
			string.Format("fuse_{0}_{1}_{2}_{3}_{4}", 
				baseTitan.body.titanPart.titanClass.ToString().ToLower(), 
				baseTitan.body.titanPart.partType.ToString().ToLower(),
				baseTitan.body.titanPart.titanCategory.ToString().ToLower(),
				baseTitan.body.rarity.ToString().ToLower(),
				baseTitan.body.titanPart.partModification.ToString().ToLower()), 
				"fuse", false);
		MegaManager.Instance.UpdateTopBar();
	}
	
	private void UpdateArtifactsInventory(){
		ObmelorDictionary<string, int> invArtifact = PlayerManager.Instance.player.artifacts;
		
		foreach ( KeyValuePair<string, int> kvp in invArtifact )
		{
			// Owned keys are parsed case-insensitively, and the enum's int value indexes
			// ArtifactsInventory, so the array must follow enum order.
			ArtifactRarity rule = (ArtifactRarity) System.Enum.Parse(typeof(ArtifactRarity), kvp.Key, true);
			ArtifactsInventory[(int)rule].text = kvp.Value.ToString();
		}
	}
	
	public void RankUp(){
		string titanMod = baseTitan.titanData.category.ToString().ToLower() + "_" + baseTitan.titanData.modification.ToString().ToLower();
		// Uses the same next-rank config entry as FusionArtifactsPanel.Init, which matches the
		// costs shown on its button.
		int cost_t = GameDataManager.Instance.objFuse["rank_"+ (baseTitan.rank+1).ToString()].AsObject[titanMod].AsObject["t"].AsInt;
		int cost_u = GameDataManager.Instance.objFuse["rank_"+ (baseTitan.rank+1).ToString()].AsObject[titanMod].AsObject["u"].AsInt;
		
		int tC = 0, mC = 0, cC = 0;
		
		if(!PlayerManager.Instance.player.ResourcesAvailable(cost_t, cost_u, 0, out tC, out mC, out cC)){
			PopupManager.Instance.ShowPopupNoResources(tC, mC, RankUp, null);
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			
			return;
		}
		
		SoundManager.instance.playSound(Sounds.SID_BUTTON_ASSEMBLE);
		
		Utils.CreateResourcesParticles(cost_t, cost_u, 0, fuseButton.gameObject);
		
		PlayerManager.Instance.player.RemoveResources(cost_t, cost_u, 0,
			//analytic
			string.Format("rankup_{0}_{1}_{2}_{3}_{4}", 
				baseTitan.body.titanPart.titanClass.ToString().ToLower(), 
				baseTitan.body.titanPart.partType.ToString().ToLower(),
				baseTitan.body.titanPart.titanCategory.ToString().ToLower(),
				baseTitan.body.rarity.ToString().ToLower(),
				baseTitan.body.titanPart.partModification.ToString().ToLower()), 
				"rankup", false);
		MegaManager.Instance.topBar.UpdateTopBar();

		// Artifacts are spent per slot using the amounts from the current rank's config, before
		// baseTitan.RankUp changes the rank. Hidden slots have ammount 0 and are skipped.
		foreach(FusionArtifact fa in artifactsPanel.artifacts){
			if(fa.ammount <= 0){
				continue;
			}
			PlayerManager.Instance.player.RemoveArtifact(fa.artifactId, fa.ammount);
		}

		baseTitan.RankUp(true);
		CommandManager.Instance.SendPieceRankCommand(baseTitan);
		PlayerManager.Instance.player.goals.PieceRanked(baseTitan);
		GoalsManager.instance.RefreshGoals();
		rankAnimation.Init(this, true);
		
		AnalyticsManager.Instance.RankUp(baseTitan, (int)baseTitan.level);
		UpdateArtifactsInventory();
		controller.assemblerController.RefreshData();
	}
	
	public void GoToFusion(){
		// Sets the toggle's visual state, then switches the mode.
		togglePieces.GetComponent<SwitchableButton>().Pressed();
		PiecesTogglePressed();
	}
	
	public void GoToRankUp(){
		toggleArtifacts.GetComponent<SwitchableButton>().Pressed();
		ArtifactsTogglePressed();
	}

	/// <summary>
	/// Returns the slotted piece to the inventory and empties the slot. Slots without an element
	/// are ignored.
	/// </summary>
	public void MaterialPressed(GameObject but){
		PieceButtonController pieceButtonController = but.GetComponent<PieceButtonController>();
		if(pieceButtonController == null || pieceButtonController.element == null){
			return;
		}

		inventory.ReAdd(pieceButtonController);
		pieceButtonController.Init(null, null, false);
		inventory.ShowPage();
		UpdatePiecesPanel();

		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
	}
	
	public void PieceSelected(){
		int fuseRequiredLvl = 1;
		subStatus = FusionSubStatus.PIECES;
		panelFusion.gameObject.SetActive(true);   

		List<PlayerTitanPart> ptps =  new List<PlayerTitanPart>();
		// Only parts not attached to any titan are offered as materials, after every slot has been
		// emptied.
		foreach (PlayerTitanPart ptp in PlayerManager.Instance.player.GetTitanParts().Values){
			if(ptp.titan == null){
				ptps.Add(ptp);
			}
		}
		
		foreach(PieceButtonController pbc in materialSlots){
			pbc.Init(null, null, false);
		}
		
		foreach(PieceButtonController pbc in materialSlots){
			if(pbc.ptp != null){
				ptps.Remove(pbc.ptp);
			}
		}
		
		inventory.Init(ptps, this, fuseRequiredLvl, true, null);

		statsTable.Init(baseTitan, this);
		artifactsPanel.Init(baseTitan, this);
		UpdatePiecesPanel();
	}
	
	public void PiecesTogglePressed(){
		subStatus = FusionSubStatus.PIECES;
		ChangeSubStatus();
	}

	public void ArtifactsTogglePressed(){
		subStatus = FusionSubStatus.ARTIFACTS;
		ChangeSubStatus();
	}
}
