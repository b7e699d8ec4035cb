/*
 * Connects the campaign, PvP and event buttons to callbacks given by the caller, and shows the
 * rankings button only when the defense building is above level 0. CheckRankingsPressed suppresses
 * particles, backs out through the top bar and opens the rankings.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class BattlePanelController : MonoBehaviour {

    public Button campaignButton;
    public Button pvpButton;
    public Button eventButton;

    public Button btnCheckRankings;

    void OnDestroy()
    {
		CleanUpUtils.CleanUp (ref campaignButton);
		CleanUpUtils.CleanUp (ref pvpButton);
		CleanUpUtils.CleanUp (ref eventButton);
	}

    public void Init(UnityAction campaignCallback, UnityAction pvpCallback, UnityAction eventCallback)
    {
        btnCheckRankings.gameObject.SetActive(PlayerManager.Instance.player.GetBuildingLevelByBuildingType(BuildingType.DEFENSE) > 0);
        // AddListener adds to any existing listeners, so calling Init twice makes each click
        // invoke its callback twice.
        campaignButton.onClick.AddListener(campaignCallback);
        pvpButton.onClick.AddListener(pvpCallback);
        eventButton.onClick.AddListener(eventCallback);
       
    }
    public void CheckRankingsPressed()
    {
        MainMenuController.Instance.dontShowParticles = true;
        MegaManager.Instance.topBar.BackPressed();
        MainMenuController.Instance.GoToRankings();
    }
}
