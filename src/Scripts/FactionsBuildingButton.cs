/*
 * Building button that opens the alliance scene, asking the player to create a profile first if
 * none exists, and shows or hides the 3D alliance flag.
 */
using UnityEngine;

public class FactionsBuildingButton : BuildingButton
{
	public FlagConstructor3D Flag3d;

	private void OnDestroy ()
	{
		Flag3d = null;
	}

	protected override void OnBuildingTouch ()
	{
		
		if (!PlayerPrefs.HasKey ("ProfileCreated")) {
			// GoToAllianceScene is the popup's callback and loads the scene only when it receives
			// true.
			PopupManager.Instance.ShowPopupCreateProfile (GoToAllianceScene);
		} else {
			GoToAllianceScene (true);
		}
	}
	
	private void GoToAllianceScene (bool hasProfile)
	{
		if (hasProfile)
			MegaManager.Instance.LoadScene ("AllianceSceneAndroid", false);
	}

	public void HideFlag ()
	{
		Flag3d.gameObject.SetActive (false);
	}

	public void ShowFlag ()
	{
        var flag = PlayerManager.Instance.player.allianceFlag;
        if (flag == null)
        {
			Flag3d.gameObject.SetActive (false);
			return;
		}
		// A flag is shown only while main menu particles are visible.
		Flag3d.gameObject.SetActive (!MainMenuController.Instance.hiddenParticles);
		Flag3d.Init (flag);
	}
}
