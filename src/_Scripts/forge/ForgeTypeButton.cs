/*
 * Drives one forge box entry in a scrolling list. Init fills the entry's art, localized texts,
 * badge and object names from a ForgeBoxData. UpdateCostsObjects then chooses between a claim
 * label and a wait progress bar, based on the player's timestamp for the box's group. Pressed
 * slides a side content panel open or closed with LeanTween, and OnUpdateAnimation widens the
 * layout element as the panel moves. Update runs every frame: it destroys the entry once its timed
 * window has passed, refreshes the timers, and resets the forge when the group wait runs out.
 */
using UnityEngine;
using UnityEngine.UI;

public class ForgeTypeButton : MonoBehaviour 
{
	public Image bg;
	public GameObject BadgeGO;
	public Text BadgeTxt;
	public RectTransform boxContent;
	public ForgeBoxContent boxContentController;
	public Text lblTitle;
	public Text lblDescription;
	public Text lblEventTitle;
	public Text lblFree;
	public Text lblTimer;
	public Text lblTimer02;
	public Image progressBar;
	public ForgeBoxData forgeBox;
	public NewForgeController controller;
	public Color[] colors;
	public Image image;
	public GameObject rootCost;
	public bool inMainPanel;
	public Button button;
	public LayoutElement layoutElement;
	public float initialWidth;
	public float withBoxConentWidth;
	
	/// <summary>
	/// Resting position of the panel, captured in Awake before any tween moves it. HideBoxContent
	/// returns the panel here, and OnUpdateAnimation measures the width against its x.
	/// </summary>
	private Vector3 boxContentInitialPosition;
	/// <summary>
	/// 1 while sliding open, -1 while sliding closed, 0 when idle. Pressed and HideBoxContent only
	/// act when it is 0.
	/// </summary>
	private int animationDirection;
	private bool open;
	public bool locked;

	void OnDestroy()
	{
		controller = null;
		rootCost = null;
		colors = null;
		CleanUpUtils.CleanUp(ref bg);
		CleanUpUtils.CleanUp(ref button);
	}
	
	// Use this for initialization
	void Awake () 
	{
		// This must be read before any show or hide tween runs, so that the captured value is the
		// panel's resting place.
		boxContentInitialPosition = boxContent.anchoredPosition3D;
		animationDirection = 0;
		open = false;
	}
	
	public void Init(NewForgeController aController, ForgeBoxData forgeBox, bool aLocked = false)
	{
		locked = aLocked;
		// background and image are 1-based in the data, so 1 is subtracted for the 0-based lookups
		// here and below.
		boxContentController.InitBack(forgeBox.background - 1, locked);
		// Re-initializing resets the slide state, so the entry starts closed and idle.
		animationDirection = 0;
		open = false;
        bg.sprite = SharedImagesManagerEx.Instance.GetForgeBackground(forgeBox.background - 1);
		// Locked boxes draw both images with the shared disabled material; null restores the
		// default material.
		image.material = locked ? SharedImagesManagerEx.Instance.disabledUI : null;
        bg.material = locked ? SharedImagesManagerEx.Instance.disabledUI : null;

        controller = aController;
		this.forgeBox = forgeBox;
		
		// Box id 1 and the box whose id matches the tutorial package constant get fixed GameObject
		// names; other boxes keep their names.
		if (forgeBox.id == 1)
		{
			button.gameObject.name = "SpecialForgeTutorialBattle03Free";
			progressBar.gameObject.name = "ProgressBarForgeFree";
		}
		else if (forgeBox.id == GameDataManager.Instance.tutorialConsts["tutorial_02_forge_package_id"].AsInt)
		{
			button.gameObject.name = "tutorial_02_forge_package_id";
		}

        image.sprite = SharedImagesManagerEx.Instance.GetForgeImage(forgeBox.image - 1);
		lblTitle.text = LocalizationManager.Instance.GetText(string.Format("tid_forge_{0}_title", forgeBox.id));
		string tid = "tid_forge_{0}_desc";
		// Locked boxes use the description key with a suffix, e.g. id 3 locked gives
		// tid_forge_3_desc_locked.
		if (locked)
		{
			tid += "_locked";
		}
		lblDescription.text = LocalizationManager.Instance.GetText(string.Format(tid, forgeBox.id));
		lblEventTitle.text = LocalizationManager.Instance.GetText(string.Format("tid_forge_{0}_event_title", forgeBox.id));
		
		// A FREE box shows the claim text and never the badge. Other types show the badge only
		// while HasFree reports a free open for this id, with the count taken from
		// controller.forge.free.
		if (forgeBox.type == ForgeType.FREE)
		{
			lblFree.GetComponent<UILocalization>().SetNewTid("tid_forge_claim");

			BadgeGO.SetActive(false);
		}
		else
		{
			if (controller.forge.HasFree(forgeBox.id))
			{
				lblFree.GetComponent<UILocalization>().SetNewTid("tid_forge_claim");
				BadgeGO.SetActive(true);

				BadgeTxt.text = controller.forge.free [forgeBox.id].ToString();
			}
			else
			{
				BadgeGO.SetActive(false);
			}
		}
		// Runs last so the cost area uses the forgeBox and controller just assigned.
		UpdateCostsObjects();
	}
	
	/// <summary>
	/// Shows the wait bar while the group's wait is running and otherwise falls back to
	/// UpdateCostCost. The wait is keyed by group, so boxes in one group share one timer.
	/// </summary>
	public void UpdateCostsObjects()
	{
		ForgeCost cost = forgeBox.forgeCost;
		// Stored under forge_ plus the group; 0 or less means no wait has started.
		int totalWait = PlayerManager.Instance.player.objTimestamps["forge_" + forgeBox.group].AsInt;
		
		if (cost.waitTime != 0)
		{
			int now = Utils.GetTimestamp();
			if (totalWait > 0)
			{
				// Example: start 1000, waitTime 600, now 1500 gives 1600, which is not below 1500,
				// so the bar shows with 100 seconds left. At now 1601 the wait is over and the
				// cost view returns.
				if (totalWait + cost.waitTime < now)
				{
					UpdateCostCost();
				}
				else
				{
					lblFree.gameObject.SafeSetActive(false);
					progressBar.gameObject.SafeSetActive(true);
					// The fill is floored at 0.12, so the bar never shows less than 12 percent
					// here.
					progressBar.fillAmount = Mathf.Max(0.12f, Utils.GetProgressBarValue(totalWait, cost.waitTime));
					lblTimer.text = Utils.SecondsToDHMS(totalWait + cost.waitTime - now);
				}
			}
			else
			{
				UpdateCostCost();
			}
		}
		else
		{
			UpdateCostCost();
		}
	}

	/// <summary>
	/// Shows the claim label only for FREE boxes or when the forge reports a free open for this id,
	/// and hides the wait bar.
	/// </summary>
	void UpdateCostCost() {
		if (forgeBox.c > 0 || forgeBox.t > 0 || forgeBox.u > 0)
		{
            lblFree.gameObject.SafeSetActive(forgeBox.type == ForgeType.FREE || controller.forge.HasFree(forgeBox.id));
            progressBar.gameObject.SafeSetActive(false);
        }
		else
		{
            lblFree.gameObject.SafeSetActive(forgeBox.type == ForgeType.FREE || controller.forge.HasFree(forgeBox.id));
			progressBar.gameObject.SafeSetActive(false);
		}
	}

	public void ClaimPressed()
	{
		// The controller receives this entry, so it can read its forgeBox.
		controller.Pressed(this);
	}

	public void Pressed()
	{
		// Presses during a running slide are ignored, so a second tween never starts on top of a
		// running one.
		if (animationDirection != 0)
		{
			return;
		}
		if (open)
		{
			HideBoxContent();
			SoundManager.instance.PlayClick(ButtonClicks.BACK);
		}
		else
		{
			// If the box art sits in the right half of the view (viewport x above 0.5), the button
			// list is scrolled as the panel opens.
			bool slideScroll = Camera.main.WorldToViewportPoint(image.transform.position).x > 0.5f;
			
			SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
			ShowBoxContent(slideScroll);

			// Asks every listed entry to close. Any entry already sliding ignores the call, and
			// that includes this one, since ShowBoxContent has just set its direction to 1.
			foreach (ForgeTypeButton buttte in controller.buttons)
			{
				buttte.HideBoxContent();
			}
		}
	}

	private void ShowBoxContent(bool slideScroll)
	{
		float limit = -377.0f;
		float time = 0.6f;
		LeanTweenType type = LeanTweenType.easeOutCubic;
		// Slides the panel to x = -377, keeping y and z, and feeds each frame's position to
		// OnUpdateAnimation.
		LeanTween.move(boxContent, new Vector3(limit, boxContent.anchoredPosition3D.y, boxContent.anchoredPosition3D.z), time).setEase(type).setOnUpdateVector3(OnUpdateAnimation);
		animationDirection = 1;
		boxContentController.Init(forgeBox, locked);

		if (slideScroll)
		{
			// Shifts the button root by the panel's travel, measured from its x before the tween
			// moves it. For example, a panel at 200 gives 200 - (-377) = 577.
			LeanTween.moveLocalX(controller.buttonsRoot.gameObject, controller.buttonsRoot.transform.localPosition.x + (boxContent.anchoredPosition3D.x - limit), time).setEase(type);
		}
	}

	public void HideBoxContent()
	{
		if (animationDirection != 0)
		{
			return;
		}

		// Returns without tweening when the panel reference is null.
		if (boxContent == null)
		{
			return;
		}
	
		LeanTween.move(boxContent, boxContentInitialPosition, 0.4f).setEase(LeanTweenType.easeInCubic).setOnUpdateVector3(OnUpdateAnimation);
		animationDirection = -1;
	}

	private void OnUpdateAnimation(Vector3 v)
	{
		// Example: initialWidth 300, resting x -700, current x -377 gives 300 + (700 - 377) = 623.
		// Back at x -700 the width returns to 300.
		layoutElement.preferredWidth = initialWidth + (-boxContentInitialPosition.x - Mathf.Abs(v.x));

		if (animationDirection == 1)
		{
			// The open slide ends at -377, the same target used in ShowBoxContent, so the two
			// values must match.
			if (v.x >= -377.0f)
			{
				animationDirection = 0;
				open = true;
			}
		}
		else if (animationDirection == -1)
		{
			// The close slide ends at the resting x; open is then false and presses are accepted
			// again.
			if (v.x <= boxContentInitialPosition.x)
			{
				animationDirection = 0;
				open = false;
			}
		}
	}
	
	public void InfoPressed()
	{
		
	}
	
	public void Update()
	{
		int now = Utils.GetTimestamp();
		// A start of -1 or less never expires. Otherwise now must lie in [start, start +
		// duration), or the entry's GameObject is destroyed.
		bool isValid = (forgeBox.start <= -1 || (forgeBox.start <= Utils.GetTimestamp() && forgeBox.start + forgeBox.duration > Utils.GetTimestamp()));
		if (!isValid)
		{
			Destroy(gameObject);
			return;
		}

		// The timer group shows only for timed boxes; its text is the time left in the window.
		lblTimer.transform.parent.gameObject.SafeSetActive(forgeBox.start > -1);
		lblTimer.text = Utils.SecondsToDHMS(forgeBox.start + forgeBox.duration - now);

		ForgeCost cost = forgeBox.forgeCost;
		// Boxes without a wait time need no per-frame cost refresh.
		if (cost.waitTime == 0)
			return;

		int totalWait = PlayerManager.Instance.player.objTimestamps["forge_" + forgeBox.group].AsInt;
		if (totalWait > 0)
		{
			// When the group wait has run out, the forge is reset and both cost views are rebuilt.
			// Otherwise the fill here is floored at 0, and lblTimer02 shows the wait countdown.
			if (totalWait + cost.waitTime < now)
			{
				controller.forge.Reset();
				UpdateCostsObjects();
				boxContentController.UpdateCostsObjects();
			}
			else
			{
				progressBar.gameObject.SafeSetActive(true);
				progressBar.fillAmount = Mathf.Max(0.0f, Utils.GetProgressBarValue(totalWait, cost.waitTime));
				lblTimer02.text = Utils.SecondsToDHMS(totalWait + cost.waitTime - now);
				boxContentController.UpdateCostsObjects();
			}
		}
		else
		{
			UpdateCostsObjects();
			boxContentController.UpdateCostsObjects();
		}
	}
}
