using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the per-map artifact pool by rarity, the collected drops, and one icon control per rarity.
/// </summary>
public  class DropsManager : MonoBehaviour {

	public static DropsManager instance;

	//all the artifacts that exist in the game, collected and not collected
	private List<UIDropIconControl> _allArtifactsControls;
	
	//all the drops available on this map
	private ObmelorDictionary<ArtifactRarity, List<Artifact>> _artifactsOnThisMap;

	//drops collected at runtime
	private List<Artifact> _dropsCollected;

	public GameObject dropImagePrefab;

	private int artifactsAlreadyCollected;

	void OnDestroy ()
	{
		dropImagePrefab = null;
		CleanUpUtils.CleanUp(ref _artifactsOnThisMap);
		CleanUpUtils.CleanUp(ref _dropsCollected);
		
		CleanUpUtils.CleanUp(ref _allArtifactsControls);
		
		// Clears the static only while it still points here, so a newer instance set in Awake is
		// not wiped.
		if ( instance == this ) { instance = null; }
	}
	
	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Returns before creating any collection in tutorial, PvP or PvE event, so the fields keep
	/// whatever they held before.
	/// </summary>
	public void initDrops()
	{
		if(TutorialManager.instance.active)
			return;
		if (MegaManagerBattle.instance.isPvP)
			return;
		if (MegaManagerBattle.instance.isPveEvent)
			return;

		_allArtifactsControls = new List<UIDropIconControl>();

		// Every rarity gets a list up front so the copy below and the lookup in AddCollectedDrops
		// find one even for rarities the source lacks.
		_artifactsOnThisMap = new ObmelorDictionary<ArtifactRarity, List<Artifact>>();
		_artifactsOnThisMap[ArtifactRarity.POOR] = new List<Artifact>();
		_artifactsOnThisMap[ArtifactRarity.COMMON] = new List<Artifact>();
		_artifactsOnThisMap[ArtifactRarity.UNCOMMON] = new List<Artifact>();
		_artifactsOnThisMap[ArtifactRarity.RARE] = new List<Artifact>();
		_artifactsOnThisMap[ArtifactRarity.EPIC] = new List<Artifact>();
		_artifactsOnThisMap[ArtifactRarity.LEGENDARY] = new List<Artifact>();

		_dropsCollected = new List<Artifact>();

		ObmelorDictionary<ArtifactRarity, List<Artifact>> sourceArtifactsDictionary = GlobalVariables.ruinLevelGenerationData.GetArtifacts();

		//fill the _artifactsOnThisMap dictionary
		foreach (KeyValuePair<ArtifactRarity, List<Artifact>> item in sourceArtifactsDictionary) 
		{
			foreach(Artifact i in item.Value)
			{				
				// Artifacts are copied into this map's own lists, so adding here never changes the
				// source lists.
				_artifactsOnThisMap[item.Key].Add(i);
			}
		}
	}

	public void testAndCreateDropInMyPosition(Transform target)
	{
	}

    public ObmelorDictionary<Artifact, int> getDropsCollected ()
    {
        ObmelorDictionary<Artifact, int> _dropsCollecteds = new ObmelorDictionary<Artifact, int>();
		return _dropsCollecteds;
	}

	public List<Artifact> getDropsCollectedStraight()
	{
		// Returns the live list, so a caller's changes alter the end-of-level tally.
		return _dropsCollected;
	}

	/// <summary>
	/// Collects the drop and store it for tally at the end.
	/// </summary>
	/// <returns><c>true</c>, if new drop image was created, <c>false</c> otherwise.</returns>
	/// <param name="drop">Drop.</param>
	public bool collectDrop(UIDropIconControl drop)
	{
		// Only one icon exists per rarity; a second drop of that rarity bumps the counter instead.
		foreach(UIDropIconControl itemAlready in _allArtifactsControls)							//do I have the type already?
		{				
			if(itemAlready.myDropClass.rarity == drop.myDropClass.rarity)				//increase number if yes
			{
				//increase number
				int num = int.Parse(itemAlready.myNumber.text);
				num++;
				itemAlready.myNumber.text = num.ToString();
				
				//set this to be tally at exit level
				_dropsCollected.Add(drop.myDropClass);
				
				return false;
			}
		}

		//add it to the list
		_allArtifactsControls.Add(drop);

		//set this to be tally at exit level
		_dropsCollected.Add(drop.myDropClass);

		//interface icon has been created
		return true;
	}

	public void AddCollectedDrops(int num)
	{
			UnityEngine.Debug.LogFormat("<color=magenta>num {0} max {1} </color>", num, GameDataManager.Instance.autoBattleData.autoBattleMaxArtifacts);
			// Stops after num picks or when the cap is reached; with num 5, max 3 and one already
			// collected, at most 2 are added.
			for(int i = 0 ; i < num && _dropsCollected.Count < GameDataManager.Instance.autoBattleData.autoBattleMaxArtifacts; i++)
			{
				//make a random rarity pick
				string key = ObmelorRandomManager.GetRandomKey(GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][MegaManagerBattle.LEVEL_TYPE].artifactChances);

				// A null key adds nothing but still uses up one of the num attempts.
				if(key != null)
				{
					// Upper-casing maps a key like "rare" to RARE; a key with no matching member
					// makes Enum.Parse throw.
					ArtifactRarity rarity 	= (ArtifactRarity)System.Enum.Parse(typeof(ArtifactRarity), key.ToString().ToUpper());

					// Always takes the first artifact of that rarity; an empty list throws.
					Artifact artifact 	= _artifactsOnThisMap[rarity][0];

					_dropsCollected.Add(artifact);
				}
			}
	}

}
