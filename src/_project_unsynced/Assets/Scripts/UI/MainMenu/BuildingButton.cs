/*
 * Base behaviour for a main-menu building button. Init looks up the player's building for Type and
 * toggles the locked and unlocked visuals by its level. A touch on a level-0 building plays an
 * error click and shows a localized requirement alert. Other touches go to the virtual
 * OnBuildingTouch, which does nothing here. Subclasses can open the building's panel through
 * OpenBuilding, and GetPanel loads that panel lazily and caches it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BuildingButton : MonoBehaviour
{    
    public BuildingType Type;
    public GameObject UnlockedGrp;
    public GameObject LockedGrp;
    public GameObjectHolder BuildingPanelPrefab;
    protected PlayerBuilding _building; 
    private RectTransform _buildingPanelRect;
   
    /// <summary>
    /// Init must run before OnButtonTouch, because _building is only set here.
    /// </summary>
    public virtual void Init()
    {
        _building = PlayerManager.Instance.player.GetBuildingByBuildingType(Type);
        if (UnlockedGrp != null && LockedGrp != null)
        {
            UnlockedGrp.SetActive(_building.currentLevel > 0);
            LockedGrp.SetActive(!UnlockedGrp.activeSelf);
        }
    }    

    void OnDestroy()
    {
        _buildingPanelRect = null;
    }

    public void OnButtonTouch()
    {
        if (_building.currentLevel == 0)
        {
            SoundManager.instance.PlayClick(ButtonClicks.ERROR);
            // The requirement text key is built from the building's data id, e.g. id 3 gives
            // "tid_info_requirement_3".
            PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_info_building_closed"), LocalizationManager.Instance.GetText("tid_info_requirement_" + _building.buildingData.id), null);
        }
        else
        {
            SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
            OnBuildingTouch();
        }
    }

    protected virtual void OnBuildingTouch()
    {
    }

    protected void OpenBuilding()
    {
        // OpenBuilding and OpenBuildingInstant differ only in the last flag given to
        // MainMenuController.
        MainMenuController.Instance.BuildingButtonClicked(Type, GetPanel(MainMenuController.Instance.renderCanvas.transform), false);
    }

    public void OpenBuildingInstant()
    {
        MainMenuController.Instance.BuildingButtonClicked(Type, GetPanel(MainMenuController.Instance.renderCanvas.transform), true);
    }

    /// <summary>
    /// The first call with load true instantiates the prefab through CachingLoader and parents it
    /// without keeping world position, so its layout stays relative to parent. Later calls return
    /// the cached rect. With load false it returns the cached rect or null.
    /// </summary>
    public RectTransform GetPanel(Transform parent, bool load = true)
    {
        if (_buildingPanelRect == null && load)
        {
            _buildingPanelRect = GenericSingleton<CachingLoader>.Instance.Load(BuildingPanelPrefab).GetComponent<RectTransform>();
            if(_buildingPanelRect != null)
            {
                _buildingPanelRect.transform.SetParent(parent, false);
            }
        }
        return _buildingPanelRect;
    }        

    // Remove loaded prefabs from Heap memory    
    public void ReleasePanel()
    {
        GenericSingleton<CachingLoader>.Instance.Destroy(BuildingPanelPrefab);
    }
}
