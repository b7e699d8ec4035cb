/*
 * Shows one PvE level as an entry on a pilot profile. Init fills the city and sector labels and
 * shows the lock when CanPlayLevel refuses the level. Pressing the entry clears the open building
 * view, selects the level and starts a battle.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPilotProfileElement : MonoBehaviour
{
    public Text lblCity;
    public Text lblSector;
    public GameObject locked;
    public GameObject medal;

    public LevelGeneratorData data;
    public string pilot;

    public void Init(LevelGeneratorData lgd, string aPilot)
    {
        data = lgd;
        lblCity.text = lgd.levelCustomName;
        lblSector.text = lgd.sectorName;
        pilot = aPilot;
        // The medal needs both a normal-mode entry for the level and a value of exactly 1. A level
        // with no entry shows no medal.
        medal.gameObject.SetActive(PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(lgd.levelId) && PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL][lgd.levelId] == 1);
        locked.gameObject.SetActive(!PlayerManager.Instance.player.CanPlayLevel(lgd.levelId));
    }

    public void ButtonPressed()
    {
        MegaManager.Instance.currentPlayerBuilding = null;
        MegaManager.Instance.topBar.currentBuilding = null;
        MegaManager.Instance.callerPanel = null;
        MegaManager.Instance.topBar.DeactivateBuildingInfo();
        GlobalVariables.Map.SELECTED_LEVEL = data;
        MainMenuController.Instance.LoadBattle();
    }
}
