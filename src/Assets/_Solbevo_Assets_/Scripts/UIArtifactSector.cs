/*
 * Row for one artifact's source level. Init marks the level locked or playable and shows its
 * sector number and custom name from the NORMAL mode level data, and the go button opens the map
 * at that sector.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIArtifactSector : MonoBehaviour
{
    public GameObject locked;
    public GameObject button;
    public Text lblSectorNum;

    public Text lblSectorName;

    private int sector;
    public Artifact artifact;

    void OnDestroy(){
        locked = null;
        button = null;
        lblSectorNum = null;
        lblSectorName = null;
        artifact = null;
    }

    #region Functions
    /// <summary>
    /// levelId indexes the NORMAL level generator data; the sector stored here is what GoToPressed
    /// hands to the map.
    /// </summary>
    public void Init(Artifact a, int levelId)
    {
        artifact = a;
        bool canPlay = PlayerManager.Instance.player.CanPlayLevel(levelId);
        locked.SetActive(!canPlay);
        button.SetActive(canPlay);
        LevelGeneratorData data = GameDataManager.Instance.levelGeneratorData[PVEMode.NORMAL][levelId];
        lblSectorNum.text = string.Format("{0} {1}", LocalizationManager.Instance.GetText("tid_pve_sector"), data.sector);
        sector = data.sector;
        lblSectorName.text = data.levelCustomName;        
    }

    /// <summary>
    /// The current building, the top bar's building info and the caller panel are cleared, so they
    /// are empty when the battle loads.
    /// </summary>
    public void GoToPressed() {
        GlobalVariables.Map.SHOW_SECTOR = this.sector;
        MegaManager.Instance.currentPlayerBuilding = null;
        MegaManager.Instance.topBar.currentBuilding = null;
        MegaManager.Instance.callerPanel = null;
        MegaManager.Instance.topBar.DeactivateBuildingInfo();
        MainMenuController.Instance.LoadBattle();
        
    }
    #endregion

}
