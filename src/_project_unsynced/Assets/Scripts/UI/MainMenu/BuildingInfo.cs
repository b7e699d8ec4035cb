/*
 * Header shown for the open building: its uppercased name, and a level label shown only for the
 * DEFENSE building. SetInfo supplies the data; Update only acts while the caller panel's upgrade
 * popup is showing, or while there is no caller panel. Empty drops the building reference. Update
 * reads wasUpdatingBar from the previous frame to refresh the top bar once when the bar updating
 * stops.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildingInfo : MonoBehaviour
{

    public Text lblBuildingName;
    public Text lblBuildingLevel;
    public TopBarController topbar;
    public Slider upgradeProgressBar;
    public Text	lblTimeUpgrade;
    private PlayerBuilding playerBuilding;
    public GameObject btnSpeedUp;
    private BuildingData buildingData;
    private bool initialized;

    void Awake()
    {
        // The speed-up button starts hidden.
        btnSpeedUp.SetActive(false);
    }

    void OnDestroy()
    {
        btnSpeedUp = null;
        buildingData = null;
        lblBuildingName = null;
        lblBuildingLevel = null;
        topbar = null;
        upgradeProgressBar = null;
        lblTimeUpgrade = null;
        playerBuilding = null;
    }

    private bool wasUpdatingBar;

    void Update()
    {
        bool updatingBar = false;

        // Wait until panel opens to start updating
        if (MegaManager.Instance.callerPanel != null && !MegaManager.Instance.callerPanel.showUpgradePopup)
        {
            return;
        }

        // Wait until we have a player Building
        if (playerBuilding != null)
        {
            lblBuildingName.gameObject.SetActive(true);
        }
        
        if (wasUpdatingBar && !updatingBar)
        {
            Debug.Log("only once");
            topbar.UpdateTopBar();
        }

        wasUpdatingBar = updatingBar;
    }

    /// <summary>
    /// SetInfo must be given a non-null PlayerBuilding, because its level is read immediately.
    /// </summary>
    public void SetInfo(BuildingData building, PlayerBuilding aPlayerBuilding)
    {
        buildingData = building;
        playerBuilding = aPlayerBuilding;       

        lblBuildingName.text = building.name.ToUpper();
        lblBuildingLevel.text = playerBuilding.currentLevel.ToString();

        upgradeProgressBar.gameObject.SetActive(false);
        ((RectTransform)lblBuildingLevel.transform.parent).gameObject.SetActive(playerBuilding.buildingType == BuildingType.DEFENSE);
    }

    public void ButtonInfoPressed()
    {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        InfoPanelManager.instance.ShowMenu(MegaManager.Instance.callerPanel);
    }

    public void Empty()
    {
        playerBuilding = null;
    }
}
