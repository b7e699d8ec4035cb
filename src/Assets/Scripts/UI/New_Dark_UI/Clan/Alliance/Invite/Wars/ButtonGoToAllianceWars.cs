/*
 * A Unity component whose Init shows the alliance wars button as locked: it disables both buttons,
 * shows the lock overlay with localized text, hides the progress bar and its description, and
 * gives each listed image the shared disabled material.
 */
using UnityEngine.UI;
using UnityEngine;

public class ButtonGoToAllianceWars : MonoBehaviour
{
	public Image[] 	onOffGraphics;

	public Slider	progressBar;
	public Text		lblProgressDesc;
	public Text		lblProgress;
	
	public Button 	btnGo;
	public Button 	btnGoTodo;
	public GameObject lockObj;
	public Text lblLock;

	/// <summary>
	/// Clears the inspector references when the object is destroyed.
	/// </summary>
	void OnDestroy()
	{
		lockObj = null;
		lblLock = null;

		progressBar = null;
		lblProgressDesc = null;
		lblProgress = null;

		CleanUpUtils.CleanUp(ref btnGo);
		CleanUpUtils.CleanUp(ref onOffGraphics);
	}

	public void Init() 
	{
		btnGoTodo.interactable = btnGo.interactable = false;
		lockObj.SetActive(true);

		lblLock.text = LocalizationManager.Instance.GetText("tid_alliance_wars_locked");

		progressBar.gameObject.SetActive(false);
		lblProgressDesc.gameObject.SetActive(false);

		foreach (Image img in onOffGraphics)
		{
			// Nothing in this class puts the original material back.
			img.material = SharedImagesManagerEx.Instance.disabledUI;
		}
	}
}
