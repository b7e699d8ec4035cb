using UnityEngine;

public class SelectRandomAmbient : MonoBehaviour 
{
	public GameObject[] randomAmbients;
	
	public static SelectRandomAmbient instance;

	void OnDestroy()
	{
		CleanUpUtils.CleanUp(ref randomAmbients);
		if (instance == this)
			instance = null;
	}

	void Awake()
	{
		instance = this;
	}
	
	void Start()
	{
        Init();
	}

	/// <summary>
	/// Hides every ambient, then shows one. The pick is random unless event, ruin or sector data
	/// override it. Those values are 1-based.
	/// </summary>
	public void Init()
	{
        foreach (var item in randomAmbients)
        {
            item.SetActive(false);
        }

		int assetID = UnityEngine.Random.Range(0, randomAmbients.Length);
		
		if( MegaManagerBattle.instance != null )
		{
			if( MegaManagerBattle.instance.isPveEvent )
			{
				assetID = GlobalVariables.PveEvents.SelectedEvent.Ambient - 1;
			}
			else if( !MegaManagerBattle.instance.isPvP )
			{
				assetID = GlobalVariables.ruinLevelGenerationData.ambient - 1;
			}
		}
		else if( MegaManagerDefense.instance == null && MegaManagerAllianceDefense.instance == null )
		{
            // Reads the sector entry at sector id plus one, then subtracts one for the array
            // index. For example, sector 0 reads entry 1, and a value of 3 shows
            // randomAmbients[2].
            assetID = GameDataManager.Instance.sectorAmbience[SingleMapController.instance._currentSectorId  + 1] - 1;
        }

        if (SingleMapController.instance == null && assetID == 1)
        {
            //doing this so that the ambient song starts as soon as the player loads into a battle
            //at ambient id 1, because that is the ambient loaded when a player joins a battle.
            SoundManager.instance.PlayAmbient(Sounds.SID_AMBIENT_BATTLE_RAIN, true);
        }
		
		randomAmbients[assetID].SetActive(true);
        // SendMessage reaches every component on the chosen object that has an Init method.
        randomAmbients[assetID].SendMessage("Init");
	}
}
