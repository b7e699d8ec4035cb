/*
 * Home for the battle type choice. Init prepares the PvP and PvE event buttons and registers
 * OnBackPressed as the top bar's primary back action, so back hides the info bar and returns to
 * the home screen.
 */
using UnityEngine;

public class BattleTypePanel : MonoBehaviour
{
    public ButtonGoToPvP goToPvp;
    public ButtonGoToEvents goToEvents;

    public void Init()
    {
        goToPvp.Init();
        goToEvents.Init(GameDataManager.Instance.pveEventsManager);
        MegaManager.Instance.topBar.primeryBackButtonAction = OnBackPressed;
    }

    public void OnBackPressed()
    { 
        MegaManager.Instance.topBar.HideSimpleInfo();
        MainMenuController.Instance.HomePressed();
    }
}
