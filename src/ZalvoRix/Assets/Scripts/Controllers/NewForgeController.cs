/*
 * Drives the forge screen: Init fills box buttons sorted by each box's order and filtered by type
 * and player level, and a button press returns through Pressed, which picks the box data to roll
 * before ProcessPressed. ProcessPressed charges resources or consumes a free use, swaps the main
 * panel for the detail panel and calls RollPressed, which draws each reward, grants it, spawns its
 * card and sends the parts to the server. Cards are then revealed by taps or by the show-all chain
 * of ShowAllPressed, ShowNext and PieceTurned, which share idxShowingAll and numberOfTurnedPieces;
 * when all are turned, buy-next and costs return.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using Random = UnityEngine.Random;

public class NewForgeController : MonoBehaviour
{
	public Button btnShowAll;

 	public Button btnBuyNext;

	public GameObject boxButtonPrefab;

	public Transform buttonsRoot;

	public RectTransform mainPanel;

	public RectTransform detailPanel;

	public ForgeBuilding forge;

	public List<ForgeTypeButton> buttons = new List<ForgeTypeButton>();

	public GameObject pieceRoot;

	public GameObject pilotRoot;

	public GameObject artifactRoot;

	/// <summary>
	/// One spawned card per reward of the current roll, in draw order; destroyed and replaced at
	/// the start of each ProcessPressed.
	/// </summary>
	private List<GameObject> rewardsObjs = new List<GameObject>();

	/// <summary>
	/// Only the titan parts of the current roll; pilot cards and artifacts are never added, so only
	/// parts reach SendForgePackageCommand.
	/// </summary>
	private List<PlayerTitanPart> ptps;

	public GameObject rootTitanium;

	public GameObject rootUranium;

	public GameObject rootCredits;

	public Text lblCost;

	public Text lblFree;

	public BaseRectSnap snap;

	public ScrollRect scroll;

    public ScrollRect scrollMain;

    public GameObject blocker;

	/// <summary>
	/// True while the show-all chain runs; RollPressed clears it and the delayed ShowAllPressed
	/// sets it.
	/// </summary>
	private bool showingAll;

	/// <summary>
	/// Index in rewardsObjs of the card the show-all chain presses next.
	/// </summary>
	private int idxShowingAll;

	/// <summary>
	/// Card the snap scroller is centred on, or null while the user drags.
	/// </summary>
	private GameObject _selectedCard;

	private ForgeTypeButton _selectedPackage;

	/// <summary>
	/// Box data whose rolls are drawn; can be the parent box rather than the pressed one, see
	/// Pressed.
	/// </summary>
	private ForgeBoxData fbd;

	/// <summary>
	/// Cards revealed in this roll; PieceTurned compares it with rewardsObjs.Count.
	/// </summary>
	private int numberOfTurnedPieces;

	private void OnDestroy()
	{
		mainPanel = null;
		detailPanel = null;
		_selectedPackage = null;
		forge = null;
		scroll = null;
		_selectedPackage = null;
		CleanUpUtils.CleanUp(ref buttons);
		CleanUpUtils.CleanUp(ref ptps);
		snap = null;
	}

	/// <summary>
	/// Orders (box id, order) pairs by ascending order; List.Sort is not stable, so boxes with
	/// equal order can come out in either order.
	/// </summary>
	public int CompareForgeDataBoxes(KeyValuePair<int, int> a, KeyValuePair<int, int> b)
	{
		return a.Value.CompareTo(b.Value);
	}

	/// <summary>
	/// Rebuilds the buttons from scratch, destroying existing ones first, so it can run again. Box
	/// types other than free-cyclical, premium, free and pilots are always shown, without shine.
	/// </summary>
	public void Init()
	{
		foreach (var button in buttons)
		{
			Destroy(button.gameObject);
		}
		blocker.gameObject.SetActive(false);

		buttons = new List<ForgeTypeButton>();
		forge = PlayerManager.Instance.player.forge;
		
		ObmelorDictionary<int, ForgeBoxData> forgeBoxes = GameDataManager.Instance.forgeBoxes;

		// Pairs of (box id, order), so boxes can be sorted by order and then looked up again by
		// id.
		var orderedForgeBoxes = new List<KeyValuePair<int, int>>();

		foreach (var forgeData in forgeBoxes)
		{
			orderedForgeBoxes.Add(new KeyValuePair<int, int>(forgeData.Key, forgeData.Value.order));
		}
		orderedForgeBoxes.Sort(CompareForgeDataBoxes);

		foreach (var pair in orderedForgeBoxes)
		{
			ForgeBoxData forgeData = forgeBoxes[pair.Key];

			bool shouldShow = true;
			bool shouldShine = false;

			if (forgeData.type == ForgeType.FREE_CYCLICAL)
			{
                // Cyclical free boxes appear only while a free use is left.
                if (!forge.HasFree(pair.Key))
                {
				    continue;
                }
			}
			else if (forgeData.type == ForgeType.PREMIUM)
			{
				// For premium boxes this call decides both visibility and whether the button
				// shines.
				PlayerManager.Instance.player.ShowShouldPremiumForge(pair.Key, PlayerManager.Instance.player.GetCurrentLevel(), out shouldShow, out shouldShine);
				if (!shouldShow)
				{
					continue;
				}
			}
			else if (forgeData.type == ForgeType.FREE || forgeData.type == ForgeType.PILOTS)
			{
    			if (!PlayerManager.Instance.player.ShowShouldForge(pair.Key, PlayerManager.Instance.player.GetCurrentLevel(), (int) forgeData.type))
    			{
    				continue;
    			}
			}
			
			// Each button is a new instance under buttonsRoot with scale, position and rotation
			// reset.
			var newForgeBut = ObjectsInstantiator.LoadObject(boxButtonPrefab);
			newForgeBut.transform.SetParent(buttonsRoot);
			newForgeBut.transform.localScale = Vector3.one;
			newForgeBut.transform.localPosition = Vector3.zero;
			newForgeBut.transform.localRotation = Quaternion.Euler(Vector3.zero);

			var forgeTypeButton = newForgeBut.GetComponent<ForgeTypeButton>();
			
			forgeTypeButton.Init(this, forgeData, shouldShine);

			buttons.Add(forgeTypeButton);

		}
		mainPanel.gameObject.SetActive(true);
		detailPanel.gameObject.SetActive(false);


        btnShowAll.gameObject.name = "btnRevealAll";

		MegaManager.Instance.topBar.ShowSimpleInfo(LocalizationManager.Instance.GetText("tid_building_forge"));
	}


	public void BuyNextPressed()
	{
		ProcessPressed();
	}

	/// <summary>
	/// Also passed as the retry action of the no-resources popup, so it relies on the
	/// _selectedPackage and fbd that Pressed set; it changes neither.
	/// </summary>
	public void ProcessPressed()
	{
		int requiredTitanium;
		int requiredUranium;
		int requiredCredits = 0;

		// A box with a free use left skips the cost check. Otherwise, when resources fall short, a
		// box with no credit cost shows the missing titanium and uranium with ProcessPressed as
		// retry, and a credit box opens the store with the missing credits; nothing is rolled in
		// either case.
		if (!forge.HasFree(_selectedPackage.forgeBox.id) &&
			!PlayerManager.Instance.player.ResourcesAvailable(_selectedPackage.forgeBox.t, _selectedPackage.forgeBox.u, _selectedPackage.forgeBox.c, out requiredTitanium, out requiredUranium, out requiredCredits))
		{
			if (_selectedPackage.forgeBox.c == 0)
			{
				PopupManager.Instance.ShowPopupNoResources(requiredTitanium, requiredUranium, new Action(ProcessPressed), null);
				SoundManager.instance.PlayClick(ButtonClicks.ERROR);
				return;
			}
			//Credits
			PopupManager.Instance.ShowPopupStore(requiredCredits, null);
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			return;
		}

		var newBox = false;

		// newBox ends true whenever a free use was available, whatever UseFree returns. A cyclical
		// free box whose UseFree succeeds loses its button; any other box has its button
		// re-initialised without shine.
		if (forge.HasFree(_selectedPackage.forgeBox.id))
		{
			if (forge.UseFree(_selectedPackage.forgeBox.id) && _selectedPackage.forgeBox.type == ForgeType.FREE_CYCLICAL)
			{
				newBox = true;
				Destroy(_selectedPackage.gameObject);
			}
			else
			{
				_selectedPackage.Init(this, _selectedPackage.forgeBox, false);
				newBox = true;
			}
		}
		else
		{
			newBox = false;
		}

        // Resources are charged only for a paid open outside the tutorial; HasFree here sees the
        // state after UseFree.
        if (!TutorialManager.instance.active && !forge.HasFree(_selectedPackage.forgeBox.id) && !newBox)
		{
            PlayerManager.Instance.player.RemoveResources(_selectedPackage.forgeBox.t, _selectedPackage.forgeBox.u,
                _selectedPackage.forgeBox.c, "forge_" + _selectedPackage.forgeBox.id, "forge", false);
			MegaManager.Instance.topBar.UpdateTopBar();
		}

		AnalyticsManager.Instance.ForgePackage(_selectedPackage.forgeBox.id);
		MegaManager.Instance.topBar.HideSimpleInfo();

		_selectedPackage.HideBoxContent();

		// True when the open came from the box list rather than from buy-next on the detail panel;
		// read before the panels are switched.
		var wasFree = !detailPanel.gameObject.activeSelf;
		mainPanel.gameObject.SetActive(false);
		detailPanel.gameObject.SetActive(true);

		// Cards of the previous roll are destroyed and the turn counter reset so PieceTurned
		// counts only this roll.
		foreach (var pieceObj in rewardsObjs)
		{
			Destroy(pieceObj);
		}
		rewardsObjs = new List<GameObject>();
		ptps = new List<PlayerTitanPart>();
		numberOfTurnedPieces = 0;

		btnShowAll.gameObject.SetActive(false);
		btnBuyNext.gameObject.SetActive(false);

		UpdateCostCost();

		// The first argument means a free use was consumed and drives the free-forge analytics;
		// the second means the list panel was showing and skips the initial snap.
		RollPressed(newBox, wasFree);

		// Only boxes with a wait time start a cooldown in the forge.
		if (_selectedPackage.forgeBox.forgeCost.waitTime != 0)
		{
			forge.Roll(_selectedPackage.forgeBox.id);
		}

		_selectedPackage.UpdateCostsObjects();

		// The reveal-all chain starts on its own 0.2 s later, after RollPressed has laid out the
		// cards.
		Invoke("ShowAllPressed", .2f);
	}

	/// <summary>
	/// Runs as a coroutine on this controller, so it stops if the controller is destroyed.
	/// </summary>
	public void DelayedTunt(CardPiece piece, TurnableForgeElement pilotTuntable, TurnableForgeElement artifactTuntable,
		string what, float delay, Vector3 initialPosition, Action CycleTheRewards)
	{
		StartCoroutine(DelayedTuntCorotuine(piece, pilotTuntable, artifactTuntable, what, delay, initialPosition, CycleTheRewards));
	}

	/// <summary>
	/// After delay, presses the element chosen by what ("piece", "pilot" or "artifact"), waits 2 s,
	/// then slides it 800 units left of initialPosition over 0.8 s and calls CycleTheRewards when
	/// the move ends. Any other value of what does nothing after the delay.
	/// </summary>
	private IEnumerator DelayedTuntCorotuine(CardPiece piece, TurnableForgeElement pilotTuntable, TurnableForgeElement artifactTuntable,
		string what, float delay, Vector3 initialPosition, Action CycleTheRewards)
	{
		yield return new WaitForSeconds(delay);
		switch (what)
		{
			case "piece":
				piece.Pressed();
				yield return new WaitForSeconds(2f);
				// The element can be destroyed during the 2 s wait; Unity's null check then ends
				// the coroutine instead of tweening a dead object.
				if (piece == null) yield break;
				LeanTween.move(piece.GetComponent<RectTransform>(), initialPosition + Vector3.left * 800, .8f)
					.setEase(LeanTweenType.easeInCubic).setOnComplete(CycleTheRewards);
				break;
			case "pilot":
				pilotTuntable.Pressed();
				yield return new WaitForSeconds(2f);
				if (pilotTuntable == null) yield break;
				LeanTween.move(pilotTuntable.GetComponent<RectTransform>(), initialPosition + Vector3.left * 800, .8f)
					.setEase(LeanTweenType.easeInCubic).setOnComplete(CycleTheRewards);
				break;
			case "artifact":
				artifactTuntable.Pressed();
				yield return new WaitForSeconds(2f);
				if (artifactTuntable == null) yield break;
				LeanTween.move(artifactTuntable.GetComponent<RectTransform>(), initialPosition + Vector3.left * 800, .8f)
					.setEase(LeanTweenType.easeInCubic).setOnComplete(CycleTheRewards);
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// When the box has a parent (parent != -1) that still has a free use, the parent's data is
	/// rolled, while costs and free uses still go by the pressed box. Example: box 12 with parent 3
	/// and a free use on 3 rolls the rewards of box 3.
	/// </summary>
	public void Pressed(ForgeTypeButton ftb)
	{
		_selectedPackage = ftb;
		fbd = _selectedPackage.forgeBox.parent != -1 && forge.HasFree(_selectedPackage.forgeBox.parent) ? GameDataManager.Instance.forgeBoxes[_selectedPackage.forgeBox.parent] : _selectedPackage.forgeBox;

		ProcessPressed();
	}

	/// <summary>
	/// Shows one cost only while no free use is left, taking the first above zero of credits,
	/// titanium, uranium. Example: c = 0, t = 500, u = 200 with no free use shows the titanium icon
	/// and "500". With a free use all costs hide and the button reads claim-next; with no cost and
	/// no free use the free label shows.
	/// </summary>
	private void UpdateCostCost()
	{
		btnBuyNext.transform.Find("Text").GetComponent<UILocalization>().SetNewTid("tid_forge_buy_next");
		if (_selectedPackage.forgeBox.c > 0 && !forge.HasFree(_selectedPackage.forgeBox.id))
		{
			lblCost.text = _selectedPackage.forgeBox.c.ToString();
			rootCredits.gameObject.SetActive(true);
			rootTitanium.gameObject.SetActive(false);
			rootUranium.gameObject.SetActive(false);
			lblFree.gameObject.SetActive(false);
			lblCost.gameObject.SetActive(true);
		}
		else if (_selectedPackage.forgeBox.t > 0 && !forge.HasFree(_selectedPackage.forgeBox.id))
		{
			lblCost.text = _selectedPackage.forgeBox.t.ToString();
			rootCredits.gameObject.SetActive(false);
			rootTitanium.gameObject.SetActive(true);
			rootUranium.gameObject.SetActive(false);
			lblFree.gameObject.SetActive(false);
			lblCost.gameObject.SetActive(true);
		}
		else if (_selectedPackage.forgeBox.u > 0 && !forge.HasFree(_selectedPackage.forgeBox.id))
		{
			lblCost.text = _selectedPackage.forgeBox.u.ToString();
			rootCredits.gameObject.SetActive(false);
			rootTitanium.gameObject.SetActive(false);
			rootUranium.gameObject.SetActive(true);
			lblFree.gameObject.SetActive(false);
			lblCost.gameObject.SetActive(true);
		}
		else
		{
			lblCost.gameObject.SetActive(false);
			rootCredits.gameObject.SetActive(false);
			rootTitanium.gameObject.SetActive(false);
			rootUranium.gameObject.SetActive(false);
			if (forge.HasFree(_selectedPackage.forgeBox.id))
			{
				lblFree.gameObject.SetActive(false);
				btnBuyNext.transform.Find("Text").GetComponent<UILocalization>().SetNewTid("tid_forge_claim_next");
			}
			else
			{
				lblFree.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// During a tutorial, or when the list is showing, back leaves the forge; otherwise it only
	/// returns from the detail panel to the list.
	/// </summary>
	public void HomePressed()
	{
        MegaManager.Instance.topBar.HideGlow();
        if (!TutorialManager.instance.active && detailPanel.gameObject.activeSelf)
		{
			ReturnToMainPanel();
		}
		else
		{
			ReturnToMainMenu();
		}
	}

	public void ReturnToMainPanel()
	{
		mainPanel.gameObject.SetActive(true);
		detailPanel.gameObject.SetActive(false);
	}

	public void ReturnToMainMenu()
	{
		MainMenuController.Instance.CloseForge();
	}

	/// <summary>
	/// Draws count rewards for each (level, count) entry of fbd.rolls. Each draw first picks a
	/// result type from the level's type table, then the reward; a result other than piece,
	/// pilot_card or artifact yields nothing. Every reward is granted at once and gets a card
	/// cloned from its hidden template under that template's parent. At least one card must result,
	/// since rewardsObjs[0] is read afterwards.
	/// </summary>
	public void RollPressed(bool wasFree, bool fromMainPanel)
	{

        foreach (var kvp in fbd.rolls)
		{
			for (var idx = 0; idx < kvp.Value; idx++)
			{
				string eventForge = string.Empty;
				var level = kvp.Key;
				var chancesKey = GameDataManager.Instance.chancesReferences[level]["types"];
				var resultChances = GameDataManager.Instance.forgeResultChances[chancesKey];
				var res = ObmelorRandomManager.GetRandomKey(resultChances, "forge_type");
				Debug.Log(res);

                if (res == "piece")
				{
					var ptp = RandomPartCreator.GetRandomTitanPart(level, false, false);

					var isNew = false;
					var data = PlayerManager.Instance.player.AddTitanPart(ptp, ref isNew);
					ptps.Add(ptp);

					var newGoga = ObjectsInstantiator.LoadObject(pieceRoot);
					newGoga.transform.SetParent(pieceRoot.transform.parent);
					newGoga.transform.localScale = pieceRoot.transform.localScale;
					newGoga.transform.localRotation = pieceRoot.transform.localRotation;
					newGoga.SetActive(true);
					var container = newGoga.GetComponent<FullCardPiece>();

					container.Init(ptp, this, false, true, 0.3f, 0f);
					
					container.card.celebration = data;
					rewardsObjs.Add(newGoga);
					// idx restarts for each level, so these tutorial names can repeat across
					// levels.
					container.button.name = "TutorialPieceButton_" + (idx + 1);

					// A rare-or-better part sets the rate-popup trigger only if that popup was
					// never shown, activeBattleTutorial is 0 and activeContextTutorial is COUNT.
					if ((int) ptp.rarity >= (int) TitanSubCategory.RARE &&
						!PlayerPrefs.HasKey("ShowedRatePopup") &&
						TutorialManager.instance.activeBattleTutorial == 0 &&
						TutorialManager.instance.activeContextTutorial == ContextTutorials.COUNT)
					{
						PlayerPrefs.SetString("ShowedRatePopupTrigger", "1");
					}

					newGoga.name = "card_" + idx;
					// Analytics label: class, part type, category, rarity and modification, lower
					// case, joined by underscores.
					eventForge = string.Format("{0}_{1}_{2}_{3}_{4}", ptp.titanPart.titanClass.ToString().ToLower(),
						ptp.titanPart.partType.ToString().ToLower(), ptp.titanPart.titanCategory.ToString().ToLower(), ptp.rarity.ToString().ToLower(),
						ptp.titanPart.partModification.ToString().ToLower());

					if (wasFree)
					{
                        AnalyticsManager.Instance.ResourcesObtained(0, 0, 0, "Piece: " + eventForge, "forge_free");
					}
                    
                } else if (res == "pilot_card")
				{
					var keyChanceClass = GameDataManager.Instance.chancesReferences[level]["pilot_cards"];
					var card = ObmelorRandomManager.GetRandomKey(GameDataManager.Instance.cardChances[keyChanceClass], "forge_pilot");

					var data = PlayerManager.Instance.player.AddCards(card, 1, true);

					// Celebration data is kept only when there is something to celebrate.
					if (data.celebrationType == PilotCelebrationType.NONE) data = null;

					var newPilot = ObjectsInstantiator.LoadObject(pilotRoot);
					newPilot.transform.SetParent(pilotRoot.transform.parent);
					newPilot.transform.localScale = pilotRoot.transform.localScale;
					newPilot.transform.localRotation = pilotRoot.transform.localRotation;
					newPilot.SetActive(true);
					var container = newPilot.GetComponent<FullPilotCard>();
					container.Init(card, false, true, 0.3f, 0f);
					container.celebration = data;
					rewardsObjs.Add(newPilot);
					newPilot.transform.Find("btn").gameObject.name = "TutorialPieceButton_" + (idx + 1);
					eventForge = card;

				    if (wasFree)
					{
                        AnalyticsManager.Instance.ResourcesObtained(0, 0, 0, "pilot: " + eventForge, "forge_free");
					}

				}
				else if (res == "artifact")
				{
					var keyChanceClass = GameDataManager.Instance.chancesReferences[level]["artifacts"];
					var artifactRarity = ObmelorRandomManager.GetRandomKey(GameDataManager.Instance.artifactChances[keyChanceClass], "forge_artifact");

					// The drawn key is upper-cased to match the ArtifactRarity names; Enum.Parse
					// throws on a key with no matching member.
					var ARarity = (ArtifactRarity) Enum.Parse(typeof(ArtifactRarity), artifactRarity.ToUpper());
					var artifact = new Artifact(ARarity);
					var data = PlayerManager.Instance.player.AddArtifact(artifact, 1);

					var container = ObjectsInstantiator.LoadObject(artifactRoot);
					container.transform.SetParent(artifactRoot.transform.parent);
					container.transform.localScale = artifactRoot.transform.localScale;
					container.transform.localRotation = artifactRoot.transform.localRotation;
					container.SetActive(true);
					var comp = container.GetComponent<FullCardArtifact>();

					comp.Init(artifact, false, true, 0.3f, 0f);
					
					if (data != null && data.celebrationType != ArtifactCelebrationType.NONE)
                    {
						comp.celebration = data;
					}
					
					comp.btn.gameObject.name = "TutorialPieceButton_" + (idx + 1);
					container.name = "Artifact_" + idx;

					rewardsObjs.Add(container);

					eventForge = artifact.rarity.ToString().ToLower();
					if (wasFree)
					{
                        AnalyticsManager.Instance.ResourcesObtained(0, 0, 0, "Artifact: " + eventForge, "forge_free");
					}
                }
			}
		}

		// Only titan parts are sent, tagged with fbd's id, which can be the parent box's.
		CommandManager.Instance.SendForgePackageCommand(ptps, fbd.id);

		PlayerManager.Instance.player.goals.ForgeUsed();
		GoalsManager.instance.RefreshGoals();

		snap.Init();
		snap.SetOnBeginDragCallback(OnBeginDrag);
		snap.SetOnSnapEndCallback(OnSnapEnd);
		// Selection starts on the first card with the scroller at its left end; the snap move is
		// skipped when coming from the list.
		_selectedCard = rewardsObjs[0];
		scroll.horizontalNormalizedPosition = 0;
		if (!fromMainPanel)
		{
			snap.MoveTo(_selectedCard);
		}
		showingAll = false;
	}

	/// <summary>
	/// Called once per revealed card. The last turn restores the controls; before that, during
	/// show-all it presses the next card after 0.5 s, and otherwise it just unblocks the screen.
	/// </summary>
	public void PieceTurned()
	{
		numberOfTurnedPieces++;

		// Equality, so only the exact last turn ends the roll.
		if (numberOfTurnedPieces == rewardsObjs.Count)
		{
			btnShowAll.gameObject.SetActive(false);
			// Buy-next stays hidden for a cyclical box with no free use left and for every FREE
			// box; other types show it.
			if (_selectedPackage.forgeBox.type == ForgeType.FREE_CYCLICAL && !forge.HasFree(_selectedPackage.forgeBox.id))
			{
				btnBuyNext.gameObject.SetActive(false);
			}
			else
			{
				btnBuyNext.gameObject.SetActive(_selectedPackage.forgeBox.type != ForgeType.FREE);
			}

			UpdateCostCost();

			MegaManager.Instance.topBar.ShowSimpleInfo(LocalizationManager.Instance.GetText("tid_building_forge"));
			MainMenuController.Instance.rewardsForgeShowed = true;

			UnblockScreen();
			MegaManager.Instance.topBar.ShowGlow();

			Player player = PlayerManager.Instance.player;
			TutorialManager tutorial = TutorialManager.instance;
			JSONClass consts = GameDataManager.Instance.tutorialConsts;

			ObmelorDictionary<int, int> pveMaps = player.availablePveMaps[PVEMode.NORMAL];
			List<string> contextTutorials = player.contextTutorials;
			int forgeId = _selectedPackage.forgeBox.id;
			
			// The FORGE_3 context tutorial starts only when normal-mode PvE map 5 is available, it
			// was not done yet and this package id matches forge_3_package_id.
			if (pveMaps.ContainsKey(5))
			{
				if (!contextTutorials.Contains(ContextTutorials.FORGE_3.ToString().ToLower()) &&
					consts["forge_3_package_id"].AsInt == forgeId)
				{
					tutorial.StartContextTutorial(ContextTutorials.FORGE_3);
				}
			}
		}
		else if (showingAll)
		{
			idxShowingAll++;
	        LeanTween.delayedCall(0.5f, ShowNext);
        }
		else
		{
			UnblockScreen();
		}
	}

    /// <summary>
    /// Every frame during battle tutorial 2, steps 7 and 11 pin the box list to its right and left
    /// ends.
    /// </summary>
    private void Update()
    {
        if(TutorialManager.instance.activeBattleTutorial == 2)
        {
            if(TutorialManager.instance.stepId == 7)
            {
                scrollMain.horizontalNormalizedPosition = 1;
            } 
            else if(TutorialManager.instance.stepId == 11)
            {
                scrollMain.horizontalNormalizedPosition = 0;
            }
        }
    }

    /// <summary>
    /// Index of the first card not yet extended, or 0 when all are or the list is empty. Example:
    /// extended flags [true, true, false] give 2.
    /// </summary>
    public int GetFirstFree()
	{
		var i = 0;
		foreach (var rewardObj in rewardsObjs)
		{
			var full = rewardObj.GetComponent<IFullCard>();
			if (!full.extended)
			{
				return i;
			}
			i++;
		}
		return 0;
	}

	public void ShowAllPressed()
	{
		showingAll = true;
		idxShowingAll = GetFirstFree();
		ShowNext();
		btnShowAll.gameObject.SetActive(false);
	}

	/// <summary>
	/// Past the last card it does nothing, which ends the chain.
	/// </summary>
	public void ShowNext()
	{
		if (rewardsObjs.Count > idxShowingAll)
		{
			rewardsObjs[idxShowingAll].GetComponent<IFullCard>().Pressed();
		}
	}

	public void CollectPressed()
	{
		MegaManager.Instance.topBar.ShowSimpleInfo(LocalizationManager.Instance.GetText("tid_building_forge"));

		HomePressed();
	}

	/// <summary>
	/// A tap on the centred card animates it; a tap on any other card scrolls it to the centre
	/// first.
	/// </summary>
	public void CardPressed(GameObject go)
	{
		if (_selectedCard == go)
		{
			go.GetComponent<IFullCard>().Animate();
		}
		else
		{
			snap.MoveTo(go);
		}
	}

	/// <summary>
	/// Clearing the selection during a drag makes the next tap scroll rather than animate.
	/// </summary>
	public void OnBeginDrag()
	{
		_selectedCard = null;
	}

	/// <summary>
	/// During show-all, a card that lands already extended makes the chain move on, and an
	/// unrevealed one is pressed.
	/// </summary>
	public void OnSnapEnd(GameObject aSelected)
	{
		_selectedCard = aSelected;
		if (showingAll)
		{
			var card = _selectedCard.GetComponent<IFullCard>();
			if (card.extended)
			{
				idxShowingAll ++;
				ShowNext();
			}
			else
			{
				card.Pressed();
			}
		}
	}

	public void BlockScreen()
	{
		blocker.SetActive(true);
	}

	public void UnblockScreen()
	{
		blocker.SetActive(false);
	}
}
