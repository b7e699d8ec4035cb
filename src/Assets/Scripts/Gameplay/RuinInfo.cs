/*
 * Holds the state of one PvE map ruin and builds its map markers. Init copies in progress and
 * level data, spawns the name label and, for an uncompleted boss, a boss icon. It then reads
 * first-time rewards and fills a list of reward artifacts by rarity. Every marker is parented
 * under child level - 1 of SingleMapController's panel3D, so level is 1-based and that controller
 * must exist. A tap is ignored while any overlay is open or a battle tutorial is running.
 * Otherwise it plays a squash bounce and passes the ruin to SingleMapController.ButtonPressed.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class RuinInfo : MonoBehaviour
{
	public GameObject ruinNamePrefab;

	public GameObject medal;

	[HideInInspector]
	public bool isBoss;

	[HideInInspector]
	public int bossId;

	[HideInInspector]
	public Transform mySector;

	public Transform mySectorUI;

	[HideInInspector]
	public bool tutorial;

	/// <summary>
	/// Key for the reward and artifact tables, and the value copied into numInLevel.
	/// </summary>
	public int levelId;

	public LineRenderer line;

	/// <summary>
	/// 1-based sector index, used as panel3D.GetChild(level - 1) and by GetMyLevelAllRuins.
	/// </summary>
	public int level;

	public int numInLevel;

	[HideInInspector]
	public int maxTitans;

	[HideInInspector]
	public int titanium;

	[HideInInspector]
	public int uranium;

	public Image baseImage;

	public Image lightsImage;

	public bool completed;

	public int medals;

	public RuinName ruinName;

	public LevelGeneratorData levelData;

	/// <summary>
	/// Six lists, one for each rarity, built by Init, or an empty dictionary created on demand by
	/// GetArtifacts.
	/// </summary>
	private ObmelorDictionary<ArtifactRarity, List<Artifact>> artifacts;

	/// <summary>
	/// Blocks a second bounce until the running one completes.
	/// </summary>
	private bool _isAnimating;

	public float alphaSpeed = 1f;

	public float movementSpeed = 1f;

	public float verticalMovement = 50f;

	private void OnDestroy()
	{
		line = null;
		levelData = null;
		ruinNamePrefab = null;
		medal = null;
		mySector = null;
		mySectorUI = null;
		ruinName = null;
		CleanUpUtils.CleanUp(ref artifacts);
		CleanUpUtils.CleanUp(ref baseImage);
		CleanUpUtils.CleanUp(ref lightsImage);
	}

	public void InitBoss()
	{
		// Completed boss ruins get no boss icon.
		if (isBoss && !completed)
		{
			GameObject gameObject = ObjectsInstantiator.LoadObject(SingleMapController.instance.bossIconPrefab, Vector3.zero, Quaternion.identity);
			gameObject.transform.SetParent(SingleMapController.instance.panel3D.transform.GetChild(level - 1));
			gameObject.transform.localScale = Vector3.one;
			gameObject.GetComponent<BossIcon>().target = base.transform;
			gameObject.GetComponent<BossIcon>().updatePosition();
			gameObject.GetComponent<BossIcon>().Init(bossId);
			gameObject.SetActive(true);
		}
	}

	public void InitName()
	{
		GameObject gameObject = ObjectsInstantiator.LoadObject(ruinNamePrefab, Vector3.zero, Quaternion.identity);
		gameObject.transform.SetParent(SingleMapController.instance.panel3D.transform.GetChild(level - 1));
		gameObject.transform.localScale = Vector3.one * 1f;
		ruinName = gameObject.GetComponent<RuinName>();
		ruinName.target = base.transform;
		ruinName.updatePosition();
		// The medal shows once at least one medal is earned, so fields must be copied in before
		// this runs.
		ruinName.Init(levelData.levelCustomName, medals > 0);
		// The name label becomes the first child of the sector panel, so the UI draws it under
		// later siblings such as icons.
		gameObject.transform.SetAsFirstSibling();
		gameObject.SetActive(true);
		// Only the ruin with levelId 5 gets this fixed object name.
		if (levelId == 5)
		{
			gameObject.name = "ruin_05";
		}
	}

	public void InitNoBoss()
	{
		if (!isBoss)
		{
			GameObject gameObject = ObjectsInstantiator.LoadObject(SingleMapController.instance.ruinIconPrefab, Vector3.zero, Quaternion.identity);
			gameObject.transform.SetParent(SingleMapController.instance.panel3D.transform.GetChild(level - 1));
			gameObject.transform.localScale = Vector3.one;
			gameObject.GetComponent<RuinIcon>().target = base.transform;
			gameObject.GetComponent<RuinIcon>().updatePosition();
			// Passes level, not levelId, so the icon art follows sectors: level 3 selects
			// icons[1].
			gameObject.GetComponent<RuinIcon>().Init(level);
			gameObject.SetActive(true);
		}
	}

	public int CompareRandomArtifacts(Artifact a, Artifact b)
	{
		// Ignores both artifacts and compares two independent draws from 0 to 9, so one call in
		// ten returns 0.
		return Random.Range(0, 10).CompareTo(Random.Range(0, 10));
	}

	public ObmelorDictionary<ArtifactRarity, List<Artifact>> GetArtifacts()
	{
		if (artifacts == null)
		{
			artifacts = new ObmelorDictionary<ArtifactRarity, List<Artifact>>();
		}
		return artifacts;
	}

	public void Init(string aName, int aId, int pLevel, JSONClass data, LevelGeneratorData aLevelData, bool aCompleted, int aMedals, bool isBossValue, int bossIdValue)
	{
		// Tutorial ruins keep their inspector values and get no markers, rewards or artifacts.
		if (tutorial)
		{
			return;
		}
		// Fields are assigned before InitName and InitBoss because both read them.
		completed = aCompleted;
		medals = aMedals;
		isBoss = isBossValue;
		bossId = bossIdValue;
		levelData = aLevelData;
		levelId = aId;
		level = pLevel;
		if (ruinNamePrefab != null)
		{
			InitName();
		}
		// Both reward amounts come from the FIRST_TIME table entry for this levelId.
		titanium = GameDataManager.Instance.mapRewardsData[MapRewardsType.FIRST_TIME][levelId].t;
		uranium = GameDataManager.Instance.mapRewardsData[MapRewardsType.FIRST_TIME][levelId].u;
		if (isBoss)
		{
			InitBoss();
		}
		maxTitans = levelData.maxTitans;
		if (SingleMapController.instance != null)
		{
			mySectorUI = SingleMapController.instance.panel3D.transform.GetChild(level - 1);
		}
		numInLevel = levelId;
		// Rebuilding here drops any dictionary GetArtifacts created earlier.
		artifacts = new ObmelorDictionary<ArtifactRarity, List<Artifact>>();
		artifacts[ArtifactRarity.POOR] = new List<Artifact>();
		artifacts[ArtifactRarity.COMMON] = new List<Artifact>();
		artifacts[ArtifactRarity.UNCOMMON] = new List<Artifact>();
		artifacts[ArtifactRarity.RARE] = new List<Artifact>();
		artifacts[ArtifactRarity.EPIC] = new List<Artifact>();
		artifacts[ArtifactRarity.LEGENDARY] = new List<Artifact>();
		JSONClass jSONClass = GameDataManager.Instance.levelArtifacts[GlobalVariables.Map.PVE_MODE][levelId];
		// Only the key counts: each key whose lowercase form matches a rarity name adds one
		// artifact, and its value is ignored. For example, {"rare": 3, "epic": 1} yields one RARE
		// and one EPIC. Keys matching no rarity are skipped.
		foreach (KeyValuePair<string, JSONNode> item in jSONClass["reward_artifact"].AsObject)
		{
			if (item.Key.ToLower() == ArtifactRarity.POOR.ToString().ToLower())
			{
				artifacts[ArtifactRarity.POOR].Add(new Artifact(ArtifactRarity.POOR));
			}
			else if (item.Key.ToLower() == ArtifactRarity.COMMON.ToString().ToLower())
			{
				artifacts[ArtifactRarity.COMMON].Add(new Artifact(ArtifactRarity.COMMON));
			}
			else if (item.Key.ToLower() == ArtifactRarity.UNCOMMON.ToString().ToLower())
			{
				artifacts[ArtifactRarity.UNCOMMON].Add(new Artifact(ArtifactRarity.UNCOMMON));
			}
			else if (item.Key.ToLower() == ArtifactRarity.RARE.ToString().ToLower())
			{
				artifacts[ArtifactRarity.RARE].Add(new Artifact(ArtifactRarity.RARE));
			}
			else if (item.Key.ToLower() == ArtifactRarity.EPIC.ToString().ToLower())
			{
				artifacts[ArtifactRarity.EPIC].Add(new Artifact(ArtifactRarity.EPIC));
			}
			else if (item.Key.ToLower() == ArtifactRarity.LEGENDARY.ToString().ToLower())
			{
				artifacts[ArtifactRarity.LEGENDARY].Add(new Artifact(ArtifactRarity.LEGENDARY));
			}
		}
	}

	/// <summary>
	/// The ruin must be in the list and must not be the last entry, because the line runs to the
	/// entry after it.
	/// </summary>
	public void DrawLineToNextRuin(List<RuinInfo> ruins)
	{
		int index = ruins.IndexOf(this);
		line.enabled = true;
		line.SetPosition(0, base.transform.position);
		line.SetPosition(1, ruins[index + 1].transform.position);
	}

	/// <summary>
	/// Keeps list order and includes this ruin itself.
	/// </summary>
	public List<RuinInfo> GetMyLevelAllRuins(List<RuinInfo> ruins)
	{
		List<RuinInfo> list = new List<RuinInfo>();
		foreach (RuinInfo ruin in ruins)
		{
			if (ruin.level == level)
			{
				list.Add(ruin);
			}
		}
		return list;
	}

	private void Popup()
	{
		// Without this guard, a second tap would record the stretched z as the rest value and the
		// scale would keep growing.
		if (_isAnimating) return;
        _isAnimating = true;
        float z = base.transform.localScale.z;
        Vector3 scale = base.transform.localScale;
        // For example, z = 1 jumps to 1.75, then springs back to 1 over 0.8 seconds.
        scale.z *= 1.75f;
        base.transform.localScale = scale;
        // Estimated time lets the bounce finish even when the game's time scale is 0.
        LeanTween.scaleZ(gameObject, z, 0.8f).setUseEstimatedTime(true).setEase(LeanTweenType.easeOutElastic).setOnComplete(delegate {
            _isAnimating = false;
        });
	}

	private void OnMouseUp()
	{
		// Each check below drops the tap while some overlay, popup, chat or speech is showing.
		if (SingleMapController.instance.locked.activeSelf)
		{
			return;
		}
		if (GoalsManager.instance.popupAllGoals.gameObject.activeInHierarchy)
		{
			return;
		}
		if (PopupManager.Instance.AnyActivePopup)
		{
			return;
		}
		if (TutorialManager.instance.pilotPopupControl.gameObject.activeInHierarchy)
		{
			return;
		}
		if (SingleMapController.instance.selectTeamPopup != null)
		{
			return;
		}
		if (BoobsSpeachControl.instance.active)
		{
			return;
		}
		if (ChatManager.Instance.chatController.opened)
		{
			return;
		}
		if (ChatManager.Instance.IsMessageControllerActive())
		{
			return;
		}
		// Taps do nothing while any battle tutorial is active.
		if (TutorialManager.instance.activeBattleTutorial == BattleTutorial.NONE)
		{
			SoundManager.instance.PlayClick(ButtonClicks.BACK);
			Popup();
			SingleMapController.instance.ButtonPressed(this);
		}
	}

}
