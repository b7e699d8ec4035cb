/*
 * Shows a boss speech panel with a portrait, a localized name and a line, reached through the
 * static instance set in Awake. Init fills and shows the panel; on the map it also schedules a
 * pointer that Update later places over the reward list. Hide plays the reverse animations, may
 * open a tutorial popup and stops that pointer.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoobsSpeachControl : MonoBehaviour 
{
	public int y;
	public int yText;
	public int yImage;

	public GameObject backObj;
	public Image pilotIcon;
	public Text pilotNameText;
	public Text speachText;
	public Text buttonText;
	public GameObject buttonObject;
	public RectTransform MapArrow;
	private bool _showArrow;
	private float _timeToShowArrow;
	public float MapArrowAnimTime = 1f;
	public float MapArrowDelay = 0.5f;

	public static BoobsSpeachControl instance;

	public bool active;

	private void OnDestroy()
	{
		active = false;
		backObj = null;
		pilotNameText = null;
		speachText = null;
		buttonText = null;
		buttonObject = null;
		CleanUpUtils.CleanUp (ref pilotIcon);
		if (instance == this) 
		{
			instance = null;
		}
	}

	private void Awake()
	{
		active = false;
		instance = this;
	}

	/// <summary>
	/// Once the delay passes, the pointer is pinned on the first reward's anchor. With two or more
	/// rewards it then ping-pongs to the last one, and each leg's time grows with the count: 4
	/// rewards at 1 s give 4 s.
	/// </summary>
	private void Update()
	{
		if (_showArrow == true && Time.time >= _timeToShowArrow) 
		{
			_showArrow = false;
			MapArrow.gameObject.SetActive (true);
			Transform rewardRoot = SingleMapController.instance.rootRewards.transform;
			MapArrow.position = rewardRoot.GetChild (0).GetComponent<MapForgeReward> ().arrowAnchorTr.position;
			if (rewardRoot.childCount > 1) 
			{
				Vector3 end = rewardRoot.GetChild (rewardRoot.childCount - 1).GetComponent<MapForgeReward> ().arrowAnchorTr.position;
				LeanTween.move (MapArrow.gameObject, end, MapArrowAnimTime * rewardRoot.childCount).setEase (LeanTweenType.easeInOutQuart).setUseEstimatedTime (true).setLoopPingPong ();
			}
		}
	}

	public void Init(int bossId, bool onMap)
	{
		active = true;
		backObj.SetActive (true);
		pilotIcon.gameObject.SetActive (true);
		pilotNameText.gameObject.SetActive (true);
		speachText.gameObject.SetActive (true);

		// Outside battle a fixed pilot portrait is used; in battle the boss image for bossId is
		// used.
		string fullAssetName = "richy";
		if (MegaManagerBattle.instance == null)
		{
			SharedImagesManagerEx.Instance.SetPilotFull(pilotIcon, fullAssetName, false);
		}
		else 
		{
			pilotIcon.sprite = SharedImagesManagerEx.Instance.GetBossImage(bossId);
		}

		// Keys get a "map_" part on the map: bossId 3 reads "tid_boss_map_3_name" there and
		// "tid_boss_3_name" otherwise.
		pilotNameText.text = LocalizationManager.Instance.GetText ("tid_boss_" + (onMap ? "map_" : string.Empty) + bossId + "_name");
		speachText.text = LocalizationManager.Instance.GetText ("tid_boss_" + (onMap ? "map_" : string.Empty) + bossId + "_speach");
		if (onMap) 
		{
			// With no rewards the pointer stays hidden and is never scheduled.
			if (SingleMapController.instance.rootRewards.transform.childCount == 0) 
			{
				MapArrow.gameObject.SetActive (false);
				return;
			}
			_showArrow = true;
			_timeToShowArrow = Time.time + MapArrowDelay;
		}
		else 
		{
			SoundManager.instance.playSound (Sounds.SID_GENERATOR_ACTIVE, false);
		}
	}



	public void Hide()
	{
		active = false;
		_showArrow = false;
		backObj.SendMessage ("ReverseMove");
		pilotIcon.SendMessage ("ReverseMove");

		if (MegaManagerBattle.instance != null && !MegaManagerBattle.instance.isPvP)
		{
			// On battle level 4 outside PvP, before normal map 4 is available, a tutorial pilot
			// popup follows.
			if (GlobalVariables.ruinLevelGenerationData.levelId == 4 && !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(4))
			{
				TutorialManager.instance.pilotPopupControl.gameObject.SetActive(true);
				TutorialManager.instance.pilotPopupControl.Init(TutorialManager.TypingDelayBetweenChars, Vector2.left * 0.4f + Vector2.down * 0.3f, 
					"tid_tut_battle_04_01", string.Empty, null, TextAnchor.UpperRight,
					null, true);
			}
		}

		if (MapArrow != null) 
		{
			MapArrow.gameObject.SetActive (false);
			LeanTween.cancel (MapArrow.gameObject);
		}
	}
}
