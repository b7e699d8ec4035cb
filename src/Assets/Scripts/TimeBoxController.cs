/*
 * Runs a timed reward box screen. Init groups the box's elements into one card per pilot, artifact
 * or titan piece, each with claimed and total counts, and Update runs the countdown. A roll pays
 * the cost and then starts a chain of tween callbacks in a fixed order: RollPressed, TopMoved,
 * Opened, Shown, Scaled, Together, TopDown. Along the way the cards slide out, one random
 * unclaimed element is granted and shown, any celebration popup is raised, and everything slides
 * back. The fields tAmount, elements, prev, post, result and the three celebration fields carry
 * state from one step to the next.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class TimeBoxController : MonoBehaviour {

	public Transform tNormal;
	public Transform tExtended;
	public Transform tTop;

	public GameObject rootTitan;
	public Text lblTimer;
	public Image imgArtifact;
	public Image imgArtifactFrame;
	public UIPilotCard pilotCard;

	public GameObject rootCards;
	public GameObject cardPrefab;
	public Text lblCost;
	public Text lblAmount;

	/// <summary>
	/// The same key is passed when the titan model is created and when it is released, so both
	/// calls must see the same value.
	/// </summary>
	string iKey = "timebox";
	GameObject objTitan;
	/// <summary>
	/// Filled by the out parameters of Utils.InstantiateTitan; CleanTitan hands titanUri back to
	/// the caching loader.
	/// </summary>
	string titanUri;

	public GameObject[] rootMain;

	public UITimeBoxElement result;

	List<GameObject> elements = new List<GameObject>();

	public RectTransform tCenter;

	TimeBoxData data;

	public HorizontalLayoutGroup horizontalGroup;
	/// <summary>
	/// x is the count of claimed elements and y is the total, summed over all cards. TopDown adds
	/// one to x after each roll, and Update stops once x equals y and x is above zero.
	/// </summary>
	Vector2 tAmount = Vector2.zero;

	public Transform tInitialScroll;
	public Transform tUpScroll;
	public ScrollRect scrollRect;

	/// <summary>
	/// Cards that come before and after the won card in elements order. Opened fills both lists and
	/// Scaled slides them back in on either side.
	/// </summary>
	List<GameObject> prev = new List<GameObject>();
	List<GameObject> post = new List<GameObject>();
	public Transform tInitialForge;
	public Transform tUpForge;
	public GameObject imgForge;

	/// <summary>
	/// Set back to true by each Init. Update sets it to false once the box expires or is fully
	/// claimed, which freezes the timer label.
	/// </summary>
	bool updating = true;

	public GameObject btnRoll;
	public GameObject btnClose;
	
	/// <summary>
	/// Drops the inspector references, clears the lists and releases the titan model. The Destroy
	/// call with an argument in Init goes to UnityEngine.Object.Destroy, not to this parameterless
	/// method.
	/// </summary>
	void Destroy()
	{
		lblTimer = null;

		CleanUpUtils.CleanUp(ref imgArtifact);
		CleanUpUtils.CleanUp(ref imgArtifactFrame);
		pilotCard = null;

		rootCards = null;
		cardPrefab = null;
		elements.Clear();
		elements = null;

		CleanTitan();
		rootMain = null;

		tTop = null;
		tExtended = null;
		tNormal = null;
		result = null;
		imgForge = null;
		scrollRect = null;
		prev.Clear();
		prev = null;
		post.Clear();
		post = null;

		btnRoll = null;
		btnClose = null;
	}

	public void Init () 
	{
		// The box is read again on every Init, so reopening the screen shows whatever box
		// GameDataManager currently returns.
		data = GameDataManager.Instance.GetCurrentTimeBox ();
		updating = true;

		foreach (GameObject g in rootMain) {
			g.SetActive(true);
		}

		// Object.Destroy removes the previous cards at the end of the frame, before the new ones
		// are built below.
		foreach (Transform tChild in rootCards.transform) {
			Destroy (tChild.gameObject);
		}

		imgForge.gameObject.SetActive (false);
		btnRoll.gameObject.SetActive (true);

		ObmelorDictionary<string, Vector2> dict = new ObmelorDictionary<string, Vector2>();
		ObmelorDictionary<string, TimeBoxElement> dictElement = new ObmelorDictionary<string, TimeBoxElement>();

		// Elements are grouped by key: the pilot if set, otherwise the artifact, otherwise the
		// piece's titan, rarity and part. For example, two elements with the same pilot share one
		// card whose total is 2.
		foreach (TimeBoxElement teb in data.elements) {
			string key = string.Empty;
			if (!string.IsNullOrEmpty (teb.pilot)) {
				key = teb.pilot;
			} else if (!string.IsNullOrEmpty (teb.artifact)) {
				key = teb.artifact;
			} else {
				key = string.Format ("{0}_{1}_{2}", teb.piece["titan"].Value, teb.piece["rarity"].Value, teb.piece["part"].Value);
			}	

			// The first element seen for a key becomes that card's element; later ones only add to
			// its counts.
			if (!dictElement.ContainsKey(key)) {
				dictElement.Add(key, teb);
				dict.Add(key, Vector2.zero);
			}

			Vector2 v = dict[key];

			v.y++;
			// x goes up only when the player's record for this box already lists the element's
			// key. With one of those two pilot elements claimed, the card gets (1, 2).
			v.x += PlayerManager.Instance.player.timeBoxes.ContainsKey(data.key) && PlayerManager.Instance.player.timeBoxes[data.key].claimed.Contains(teb.key) ? 1f : 0;

			dict[key] = v;
		}

		elements.Clear ();
		// TopMoved disables the layout group so the tweens can move the cards freely, so it must
		// be enabled again before the new cards are laid out.
		horizontalGroup.enabled = true;

		Debug.Log (dictElement.Keys.Count);

		tAmount = Vector2.zero;

		foreach (string s in dictElement.Keys) {
			GameObject newObj = ObjectsInstantiator.LoadObject (cardPrefab);
			newObj.SetActive (true);
			newObj.transform.SetParent(rootCards.transform);
			newObj.transform.localScale = Vector3.one;
			newObj.transform.localPosition = Vector3.zero;
			newObj.transform.localRotation = Quaternion.identity;

			Vector2 tValue = dict[s];
			// Sums every card's pair, so the header shows the claimed and total counts for the
			// whole box.
			tAmount += tValue;

			newObj.GetComponent<UITimeBoxElement> ().Init(dictElement[s], Mathf.RoundToInt(tValue.x), Mathf.RoundToInt(tValue.y), false);
			elements.Add (newObj);
		}

		lblAmount.text = string.Format ("{0}/{1}", Mathf.RoundToInt (tAmount.x), Mathf.RoundToInt(tAmount.y));

		pilotCard.Init (data.pilot, 0);
		imgArtifact.sprite = SharedImagesManagerEx.Instance.GetArtifactIcon (Artifact.GetArtifactBasedOnString (data.artifact).rarity);

		InstantiateTitan ();

		lblCost.text = data.c.ToString ();

		// Returns the top panel and the scroll to the same rest positions that Together tweens
		// them back to after a roll.
		tTop.localPosition = tNormal.localPosition;
		scrollRect.transform.position = tInitialScroll.position;
	}

	void Update () {
		if (!updating) {
			return;
		}

		int ts = Utils.GetTimestamp ();
		// Seconds left are start plus duration minus now, and go below zero once the box has
		// expired.
		int seconds = data.startTS + data.duration - ts;

		lblTimer.text = Utils.SecondsToDHMS (seconds);

		// For example, at 3/3 the box counts as finished. Zero claimed out of zero elements does
		// not stop the timer, because of the x > 0 guard.
		if (seconds < 0 || (tAmount.x > 0 && tAmount.x == tAmount.y)) {
			updating = false;
			lblTimer.text = LocalizationManager.Instance.GetText ("tid_timebox_finished");
			btnRoll.gameObject.SetActive (false);
		}
	}

	public void Closed () {
		CleanTitan ();
		MainMenuController.Instance.HideTimeBox ();
	}

	void CleanTitan () {
		// Does nothing if no titan is loaded, so it is safe to call more than once. iKey is
		// non-empty, so the last flag passed is true.
		if (objTitan != null) {
			GenericSingleton<CachingLoader>.Instance.Destroy (titanUri, iKey, null, false, false, !string.IsNullOrEmpty (iKey));
			objTitan = null;
			titanUri = string.Empty;
		}
	}

	void InstantiateTitan () {
		CleanTitan ();
		// Releases any previous model first so only one titan hangs under rootTitan; the titan
		// type is looked up by data.titan.
		Utils.InstantiateTitan(rootTitan, GameDataManager.Instance.titanTypes [data.titan], out objTitan, out titanUri, iKey, null, false, false);
	}

	public void RollPressed () {
		int money = 0;
		int golden = 0;
		int gotitan = 0;

		// Only the cost data.c is checked, because money and golden go in as zero. On failure, the
		// gotitan amount it reports is passed on to the store popup.
		if (!PlayerManager.Instance.player.ResourcesAvailable (money, golden, data.c, out money, out golden, out gotitan)) {
			PopupManager.Instance.ShowPopupStore (gotitan);
			return;
		}

		// The cost is taken before any animation starts, and the top bar is refreshed to match.
		PlayerManager.Instance.player.RemoveResources (0, 0, data.c, "timebox", "timebox");
		MegaManager.Instance.topBar.SetPlayerResources ();

		CleanTitan ();

		// Starts the chain: once the top panel reaches tExtended, TopMoved runs. The close button
		// stays hidden until TopDown.
		LeanTween.move (tTop.gameObject, tExtended.transform.position, 0.5f).setOnComplete (TopMoved);
		btnClose.gameObject.SetActive (false);
	}

	public void TopMoved () {
		horizontalGroup.enabled = false;

		foreach (GameObject g in elements) {
			RectTransform rt = g.GetComponent<RectTransform> ();

			// Cards left of tCenter slide one screen width to the left, and the rest slide to the
			// right.
			int dir = rt.transform.position.x < tCenter.transform.position.x ? -1 : 1;
			LeanTween.move (rt, rt.anchoredPosition3D + Vector3.right * (float)(dir * Constants.ScreenWidth), 0.5f);
		}

		imgForge.gameObject.SetActive (true);

		imgForge.transform.position = tInitialForge.position;
		// The forge rises from tInitialForge, and Opened runs when it arrives.
		LeanTween.move (imgForge.gameObject, tUpForge.transform.position, 0.5f).setOnComplete (Opened);
	}

	public void Opened () {
		foreach (GameObject g in rootMain) {
			g.SetActive (false);
		}

		List<TimeBoxElement> notClaimed = new List<TimeBoxElement> ();

		// Uses the same claimed test as Init, so a card's counts and the draw pool agree.
		foreach(TimeBoxElement teb in data.elements) {
			if (PlayerManager.Instance.player.timeBoxes.ContainsKey (data.key) && PlayerManager.Instance.player.timeBoxes [data.key].claimed.Contains (teb.key)) {
				continue;
			}

			notClaimed.Add(teb);
		}

		// The range passed to the draw is 0 to notClaimed.Count - 1.
		uint result = ObmelorRandomManager.Instance.GetRandomRange (0, (uint)(notClaimed.Count - 1));
		TimeBoxElement tbe = notClaimed [(int)result];

		// Each branch grants the element, keeps its celebration data for Scaled, and sends the
		// claim command. The piece branch also sends the created piece.
		if (!string.IsNullOrEmpty (tbe.artifact)) {
			ArtifactCelebrationData acd = PlayerManager.Instance.player.AddArtifact (Artifact.GetArtifactBasedOnString (tbe.artifact), 1);
			this.acd = acd;

			CommandManager.Instance.SendTimeBoxClaimCommand (data.key);
		} else if (!string.IsNullOrEmpty (tbe.pilot)) {
			PilotCelebrationData pcd = PlayerManager.Instance.player.AddCards (tbe.pilot, 1);

			CommandManager.Instance.SendTimeBoxClaimCommand (data.key);
			this.pcd = pcd;
		} else {
			PlayerTitanPart piece = PlayerTitanPart.CreateFromTitanJSON (tbe.piece);
			bool deserialization = true;

			PieceCelebrationData celebrationData = PlayerManager.Instance.player.AddTitanPart (piece, ref deserialization);
			this.pieceCelebrationData = celebrationData;

			CommandManager.Instance.SendTimeBoxClaimCommand (data.key, piece);
		}

		// The first claim on a box creates its record, so the claimed list exists before the key
		// is added.
		if (!PlayerManager.Instance.player.timeBoxes.ContainsKey (data.key)) {
			PlayerManager.Instance.player.timeBoxes [data.key] = new PlayerTimeBoxData ();
		}

		// Recording the claim locally keeps this element out of the next Init's counts and the
		// next draw.
		PlayerManager.Instance.player.timeBoxes [data.key].claimed.Add (tbe.key);

		prev.Clear ();
		post.Clear ();

		this.result = null;

		foreach (GameObject g in elements) {
			UITimeBoxElement utbe = g.GetComponent<UITimeBoxElement> ();
			bool areEqual = TimeBoxElement.CompareData (tbe, utbe.element);

			// The first card whose data matches becomes the result. Cards before it go to prev,
			// and all cards after it go to post, including any later match.
			if (this.result == null && areEqual) {
				this.result = utbe;
			} else if (this.result == null) {
				prev.Add (g);
			} else {
				post.Add (g);
			}
		}

		scrollRect.gameObject.transform.position = tUpScroll.transform.position;
		// The won card is centred at ScreenWidth / 2, made transparent and scaled to 1.5. When its
		// fade completes, Shown runs.
		this.result.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (Constants.ScreenWidth / 2f, this.result.GetComponent<RectTransform> ().anchoredPosition.y);
		this.result.GetComponent<CanvasGroupFader> ().canvasGroup.alpha = 0f;
		this.result.Reset ();
		this.result.UpdateAmount ();
		this.result.transform.localScale = Vector3.one * 1.5f;

		StartCoroutine (this.result.GetComponent<CanvasGroupFader> ().StartFade (1f, 0f, 1f, 0f, Shown));
	}

	public void Shown () {
		float time = 0.5f;
		result.ShowData (time);

		// ShowData gets the same 0.5 s. The scale back to 1 starts after a 0.5 s delay and then
		// calls Scaled.
		LeanTween.scale (result.gameObject, Vector3.one, time).setOnComplete (Scaled).setDelay (time);

	}

	/// <summary>
	/// Set in Opened for the granted kind only; Scaled shows a popup for any one that is not
	/// Normal.
	/// </summary>
	PilotCelebrationData pcd;
	ArtifactCelebrationData acd;
	PieceCelebrationData pieceCelebrationData;

	/// <summary>
	/// Passed as the popup's close callback. Clearing all three lets the repeated Scaled call skip
	/// the popups and go on to the slide-in.
	/// </summary>
	public void CleanCelebrations () {
		pieceCelebrationData = null;
		acd = null;
		pcd = null;

		Scaled ();
	}

	public void Scaled () {
		// Popups are checked in order: piece, pilot, artifact. Returning here makes the slide-in
		// wait until the popup is closed.
		if (pieceCelebrationData != null && pieceCelebrationData.celebrationType != PieceCelebrationType.Normal) {
			PopupManager.Instance.ShowCelebrationPopup (pieceCelebrationData, result.gameObject, CleanCelebrations);
			return;
		}

		if (pcd != null && pcd.celebrationType != PilotCelebrationType.Normal) {
			PopupManager.Instance.ShowPilotCelebrationPopup (pcd, result.gameObject, CleanCelebrations);
			return;
		}

		if (acd != null && acd.celebrationType != ArtifactCelebrationType.Normal) {
			PopupManager.Instance.ShowArtifactCelebrationPopup (acd, result.gameObject, CleanCelebrations);
			return;
		}

		float time = 0.5f;

		LeanTween.move (imgForge.gameObject, tInitialForge.position, 0.5f);

		for (int i = 0; i < prev.Count; i++) {
			RectTransform rt = prev [i].GetComponent<RectTransform> ();
			RectTransform rtz = result.GetComponent <RectTransform> ();

			// Cards are spaced 334 units apart to the left of the result, starting off screen.
			// With two prev cards and the result at cx, they land at cx - 668 and cx - 334.
			float x = rtz.anchoredPosition.x - 334 * (prev.Count - i);
			Vector2 p = new Vector2 (x, rt.anchoredPosition.y);
			rt.anchoredPosition = p - Vector2.right * Constants.ScreenWidth;
			LeanTween.move (rt, p, time);
		}

		for (int i = 0; i < post.Count; i++) {
			RectTransform rt = post [i].GetComponent<RectTransform> ();
			RectTransform rtz = result.GetComponent <RectTransform> ();

			// Cards after the result land at cx + 334, cx + 668 and so on, entering from one
			// screen width to the right.
			float x = rtz.anchoredPosition.x + 334 * (i + 1);
			Vector2 p = new Vector2 (x, rt.anchoredPosition.y);
			rt.anchoredPosition = p + Vector2.right * Constants.ScreenWidth;
			LeanTween.move (rt, p, time);
		}

		// Together runs after 1 s, once the 0.5 s slide-ins have finished.
		Invoke ("Together", time * 2f);
	}

	public void Together () {
		// Turning the layout group back on returns the cards to their layout positions, discarding
		// the tweened ones.
		horizontalGroup.enabled = true;

		LeanTween.move (tTop.gameObject, tNormal.transform.position, 0.5f).setOnComplete (TopDown);
		LeanTween.move (scrollRect.gameObject, tInitialScroll.transform.position, 0.5f);
	}

	public void TopDown () {
		// Counts the element just won, so after the last element Update sees x equal to y and ends
		// the box.
		tAmount.x ++;
		lblAmount.text = string.Format ("{0}/{1}", Mathf.RoundToInt (tAmount.x), Mathf.RoundToInt(tAmount.y));

		foreach (GameObject g in rootMain) {
			g.SetActive (true);
		}

		btnClose.gameObject.SetActive (true);

		// The model was released in RollPressed and is rebuilt here at the end of the sequence.
		InstantiateTitan ();

	}
}
