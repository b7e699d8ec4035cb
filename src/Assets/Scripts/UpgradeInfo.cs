/*
 * Tracks one building's upgrade. StartUpgrading saves and reports the upgrade, while
 * SpeedupUpgrade and UpgradeFinished complete it.
 */
using UnityEngine;

public class UpgradeInfo
{
	public PlayerBuilding building;

	private int _upts;

	public int upgradeTime
	{
		get
		{
			return _upts;
		}
		set
		{
			_upts = value;
		}
	}

	/// <summary>
	/// building must already be set, because its type is read for analytics.
	/// </summary>
	public void StartUpgrading(BuildingType aPlayerBuilding, int targetLevel)
	{
		PlayerManager.Instance.player.SaveData();
        AnalyticsManager.Instance.BuildingUpgrade(this.building.buildingType.ToString(), targetLevel);
	}

	/// <summary>
	/// Finishes at once: clears the time, raises the level, refreshes goals and sends the finish
	/// command. It then saves, refreshes the UI and clears building, so a second call needs a new
	/// building.
	/// </summary>
	public void SpeedupUpgrade()
	{
		upgradeTime = 0;
		building.currentLevel++;
        GoalsManager.instance.RefreshGoals();

        CommandManager.Instance.SendUpgradeFinishCommand(building.buildingType);
        
        if (MegaManager.Instance != null && MainMenuController.Instance != null) {
            MainMenuController.Instance.InitBuildingButtons();
            MegaManager.Instance.UpdateTopBar();
        }

		building = null;
		PlayerManager.Instance.player.SaveData();
		MegaManager.Instance.UpdateTopBar();
		building = null;
	}

	/// <summary>
	/// Normal completion. It matches SpeedupUpgrade, except that it sends the done command and
	/// refreshes the UI only when both managers exist.
	/// </summary>
	public void UpgradeFinished()
	{
		upgradeTime = 0;
		building.currentLevel++;
        GoalsManager.instance.RefreshGoals();
        CommandManager.Instance.SendUpgradeDoneCommand(building.buildingType);
        building = null;
		PlayerManager.Instance.player.SaveData();
        
        if (MegaManager.Instance != null && MainMenuController.Instance != null) {
            MainMenuController.Instance.InitBuildingButtons();
            MegaManager.Instance.UpdateTopBar();
        }
    }
}
