/*
 * Shows one forge box card: its localized description, a looping preview of the rewards it can
 * give, and its claim price or wait timer. Init fills a reward list from the box's piece, pilot
 * and artifact JSON, starts CycleTheRewards, and sets the claim label and cost display.
 * CycleTheRewards shows one reward and passes itself to DelayedTunt as the completion callback, so
 * the preview keeps looping. UpdateCostsObjects and UpdateCostCost decide which buttons, price
 * icons and labels are visible from the lock state, the group's stored timestamp and the box's
 * credit, titanium and uranium costs.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using SimpleJSON;
using System.Collections.Generic;

public class ForgeBoxContent : MonoBehaviour
{
	private List<KeyValuePair<string, object>> rewards = new List<KeyValuePair<string, object>> ();
	public ForgeTypeButton controller;
	public Text lblDesc;
	public Sprite[] backs;
	public Image backImg;
	public TurnableForgeElement artifactTuntable;
	public TurnableForgeElement pilotTuntable;
	public CardPiece piece;
	public Image artifactImg;
	public UIPilotCard pilotCard;
	public Button claimButton;
	public Button goToMapButton;
	private ForgeBoxData fbd;
	private Vector3 initialPosition;
	public GameObject rootTitanium;
	public GameObject rootUranium;
	public GameObject rootCredits;
	public GameObject rootCosts;
	public Text lblCost;
	public Text lblFree;
	public PayCreditsButton btnReset;
	public bool locked;
	private bool isFree;
	private bool initated;

	void Awake ()
	{
		// The piece's starting position is saved once; Init and CycleTheRewards move the piece and
		// both turntables back to it before each animation.
		initialPosition = piece.GetComponent<RectTransform> ().anchoredPosition3D;
	}

	public void Init (ForgeBoxData fbd, bool aLocked)
	{
		// Only the first call stores the box and lock state; InitBack and UpdateCostsObjects reuse
		// the stored box afterwards.
		if (initated) {
			return;
		}
		locked = aLocked;
		// isFree covers FREE and FREE_ONLY boxes and later decides whether the reset button may
		// appear during a wait.
		isFree = fbd.type == ForgeType.FREE || fbd.type == ForgeType.FREE_ONLY;
		btnReset.gameObject.SetActive (false);
		initated = true;
		piece.GetComponent<RectTransform> ().anchoredPosition3D = initialPosition;
		pilotTuntable.GetComponent<RectTransform> ().anchoredPosition3D = initialPosition;
		artifactTuntable.GetComponent<RectTransform> ().anchoredPosition3D = initialPosition;
		pilotTuntable.background.SetActive (true);
		artifactTuntable.background.SetActive (true);
		this.fbd = fbd;


        // These renames give the claim button fixed object names for special boxes and tutorial
        // states; when several match, the last one wins, so box 1 during battle tutorial 2 gets
        // the Claim name.
        if (fbd.id == 1)
        {
            claimButton.gameObject.name = "SpecialForgeTutorialBattle03Free";
        }

		if (fbd.id == GameDataManager.Instance.tutorialConsts ["tutorial_02_forge_package_id"].AsInt) {
			claimButton.gameObject.name = "tutorial_02_forge_package_id_claim";
		}

		if (TutorialManager.instance.activeBattleTutorial == 2 && fbd.id == 1) {
			claimButton.gameObject.name = "SpecialForgeTutorialBattle03Claim";
		}

		// The box id is formatted into the key, with a _locked suffix when locked; for example,
		// locked box 3 reads tid_forge_content_3_desc_locked.
		var tid = "tid_forge_content_{0}_desc";
		if (locked) {
			tid += "_locked";
		}
		lblDesc.text = LocalizationManager.Instance.GetText (string.Format (tid, fbd.id));

		// Each entry keeps its kind as the key. Pieces store the JSON object, and pilots and
		// artifacts store the node's string value, which CycleTheRewards casts back by kind.
		rewards = new List<KeyValuePair<string, object>> ();
		foreach (JSONNode node in fbd.piecesMaxReward) {
			rewards.Add (new KeyValuePair<string, object> ("piece", node.AsObject));
		}
		foreach (JSONNode node in fbd.pilotsMaxReward) {
			rewards.Add (new KeyValuePair<string, object> ("pilot", node.Value));
		}
		foreach (JSONNode node in fbd.artifactsMaxReward) {
			rewards.Add (new KeyValuePair<string, object> ("artifact", node.Value));
		}
		CycleTheRewards ();

		// A non-FREE box that the forge reports as free shows the claim text, and every other box
		// shows the free text. The label's localization component gets the same key as its text.
		if (fbd.type != ForgeType.FREE && controller.controller.forge.HasFree (fbd.id)) {
			lblFree.GetComponent<UILocalization> ().SetNewTid ("tid_forge_claim");
			lblFree.text = LocalizationManager.Instance.GetText ("tid_forge_claim");
		} else {
			lblFree.GetComponent<UILocalization> ().SetNewTid ("tid_forge_free");
			lblFree.text = LocalizationManager.Instance.GetText ("tid_forge_free");
		}
		UpdateCostsObjects ();
	}

	public void UpdateCostsObjects ()
	{
		if (fbd == null) {
			return;
		}
		// A locked box only offers the go-to-map button, with no claim button or costs.
		if (locked) {
			claimButton.gameObject.SetActive (false);
			goToMapButton.gameObject.SetActive (true);
			rootCosts.gameObject.SetActive (false);
			return;
		}
		goToMapButton.gameObject.SetActive (false);

		var waitCost = fbd.forgeCost;
		// ts is the player's stored timestamp for this box's group, under forge_ plus the group;
		// zero or less is treated as no wait pending.
		var ts = PlayerManager.Instance.player.objTimestamps ["forge_" + fbd.group].AsInt;
		
		if (waitCost.waitTime != 0) {
			var currentTs = Utils.GetTimestamp ();
			
			if (ts > 0) {
				// The wait is over once ts plus waitTime is earlier than now. For example, ts 1000
				// and waitTime 3600 enable claiming once the current timestamp exceeds 4600.
				if (ts + waitCost.waitTime < currentTs) {
					claimButton.interactable = true;
					btnReset.gameObject.SetActive (false);
					UpdateCostCost ();
				} else {
					claimButton.interactable = false;

					// During the wait, the reset button shows the waitCredits price unless the box
					// is free and waitCredits is negative.
					if (!isFree || waitCost.waitCredits >= 0) {
						btnReset.gameObject.SetActive (true);
						btnReset.SetValues (fbd.forgeCost.waitCredits, true);						
					}
					UpdateCostCost ();
				}
			} else {
				claimButton.interactable = true;
				btnReset.gameObject.SetActive (false);
				UpdateCostCost ();
			}
		} else {
			btnReset.gameObject.SetActive (false);
			UpdateCostCost ();
		}
	}

	private void UpdateCostCost ()
	{
		// The shown price is the first positive one among credits, titanium and uranium, in that
		// order. If none is positive, or the forge has a free claim for this box, only the free
		// label shows. For example, c 0 and t 500 show 500 with the titanium icon, formatted with
		// n0 group separators.
		var currenIsFree = controller.controller.forge.HasFree (fbd.id);
		if (fbd.c > 0 && !currenIsFree) {
			lblCost.text = fbd.c.ToString ("n0");
			rootCredits.gameObject.SetActive (true);
			rootTitanium.gameObject.SetActive (false);
			rootUranium.gameObject.SetActive (false);
			lblFree.gameObject.SetActive (false);
			lblCost.gameObject.SetActive (true);
		} else if (fbd.t > 0 && !currenIsFree) {
			lblCost.text = fbd.t.ToString ("n0");
			rootCredits.gameObject.SetActive (false);
			rootTitanium.gameObject.SetActive (true);
			rootUranium.gameObject.SetActive (false);
			lblFree.gameObject.SetActive (false);
			lblCost.gameObject.SetActive (true);
		} else if (fbd.u > 0 && !currenIsFree) {
			lblCost.text = fbd.u.ToString ("n0");
			rootCredits.gameObject.SetActive (false);
			rootTitanium.gameObject.SetActive (false);
			rootUranium.gameObject.SetActive (true);
			lblFree.gameObject.SetActive (false);
			lblCost.gameObject.SetActive (true);
		} else {
			lblCost.gameObject.SetActive (false);
			rootCredits.gameObject.SetActive (false);
			rootTitanium.gameObject.SetActive (false);
			rootUranium.gameObject.SetActive (false);
			lblFree.gameObject.SetActive (true);
		}
	}

	int currentIndex;
	private void CycleTheRewards ()
	{
		// The index wraps to zero past the end, so the preview restarts from the first reward
		// after the last.
		if (currentIndex >= rewards.Count) {
			currentIndex = 0;
		}
		pilotTuntable.background.SetActive (true);
		artifactTuntable.background.SetActive (true);
		switch (rewards [currentIndex].Key) {
		case "piece": 
			piece.GetComponent<RectTransform> ().anchoredPosition3D = initialPosition;
			piece.gameObject.SetActive (true);
			artifactTuntable.gameObject.SetActive (false);
			pilotTuntable.gameObject.SetActive (false);
            piece.Init(PlayerTitanPart.CreateFromTitanJSON((JSONClass) rewards[currentIndex].Value, false),
                null, animSpeed: 0.3f);
			break;
		case "pilot": 
			pilotTuntable.GetComponent<RectTransform> ().anchoredPosition3D = initialPosition;
			piece.gameObject.SetActive (false);
			artifactTuntable.gameObject.SetActive (false);
			pilotTuntable.gameObject.SetActive (true);
			pilotCard.Init ((string)rewards [currentIndex].Value, 1);
			break;
		case "artifact": 
			artifactTuntable.GetComponent<RectTransform> ().anchoredPosition3D = initialPosition;
			piece.gameObject.SetActive (false);
			artifactTuntable.gameObject.SetActive (true);
			pilotTuntable.gameObject.SetActive (false);
			// An artifact reward holds a rarity name, which is upper-cased and parsed into
			// ArtifactRarity to fetch its icon.
			var iconr = (ArtifactRarity)System.Enum.Parse (typeof (ArtifactRarity), ((string)rewards [currentIndex].Value).ToUpper ());
			artifactImg.sprite = SharedImagesManagerEx.Instance.GetArtifactIcon (iconr);
			break;
		}

		// DelayedTunt gets this method as its callback, which keeps the cycle going. The index is
		// advanced after scheduling, so the next run shows the following reward.
		controller.controller.DelayedTunt (
            piece,
            pilotTuntable,
            artifactTuntable,
            rewards[currentIndex].Key,
            0.6f,
            initialPosition,
            CycleTheRewards);
		currentIndex ++;
	}

	public void InitBack (int backId, bool disabled)
	{
		// backId indexes the backs array. A disabled card gets the shared disabled material;
		// otherwise the material is cleared. The label and costs are refreshed only once Init has
		// stored a box.
		backImg.sprite = backs [backId];
		backImg.material = disabled ? SharedImagesManagerEx.Instance.disabledUI : null;
		if (fbd != null) {
			if (fbd.type != ForgeType.FREE && controller.controller.forge.HasFree (fbd.id)) {
				lblFree.GetComponent<UILocalization> ().SetNewTid ("tid_forge_claim");
				lblFree.text = LocalizationManager.Instance.GetText ("tid_forge_claim");
			} else {
				lblFree.GetComponent<UILocalization> ().SetNewTid ("tid_forge_free");
				lblFree.text = LocalizationManager.Instance.GetText ("tid_forge_free");
			}
			UpdateCostsObjects ();
		}
	}

	public void HidePressed ()
	{	
	}

	public void ClaimPressed ()
	{
		controller.ClaimPressed ();
		SoundManager.instance.PlayClick (ButtonClicks.NORMAL);
	}

	public void ResetPressed ()
	{
		SpeedupPressed ();
	}

	public void SpeedupPressed ()
	{
		var cost = fbd.forgeCost;
		int creditsUsed, titaniumUsed;
		var buildingsCostWaitTimes = 0;

		// If the player cannot pay waitCredits, the store popup opens with the amount
		// ResourcesAvailable reports and an error click plays. Otherwise the forge is sped up, the
		// credits are removed, the speedup command is sent for this box id and the top bar is
		// refreshed.
		if (!PlayerManager.Instance.player.ResourcesAvailable (0, 0, cost.waitCredits, out creditsUsed, out titaniumUsed, out buildingsCostWaitTimes)) {
			PopupManager.Instance.ShowPopupStore (buildingsCostWaitTimes, null);
			SoundManager.instance.PlayClick (ButtonClicks.ERROR); 
			return;
		}

		controller.controller.forge.Speedup ();
		PlayerManager.Instance.player.RemoveResources (0, 0, cost.waitCredits, "forge_" + fbd.id, "forge_speedup");
		CommandManager.Instance.SendForgeSpeedupCommand (fbd.id);
		MegaManager.Instance.topBar.UpdateTopBar ();
	}

	public void GoToMapPressed ()
	{
		// The forge panel's HomePressed runs before the main menu switches to the map.
		controller.controller.HomePressed ();
		MainMenuController.Instance.GoToMapPressed ();
	}

}
