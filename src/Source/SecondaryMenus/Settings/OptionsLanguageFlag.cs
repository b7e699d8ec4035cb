/*
 * One flag in the language chooser. Init sets the flag sprite and hides the name and selection
 * frame. Pressing the flag hands it to the chooser, which deselects the previous flag and calls
 * Selected on this one.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsLanguageFlag : MonoBehaviour 
{
	public Image imgFlag;
	public GameObject frameSelected;
	public Text lblName;

	public string lang;

	OptionsLanguageChooser controller;
	
	void OnDestroy() 
	{
		CleanUpUtils.CleanUp(ref imgFlag);
		frameSelected = null;
		lblName = null;
	}

	public void Init(string aLang, OptionsLanguageChooser aChooser) 
	{
		lang = aLang;
		
		controller = aChooser;
		
		// The label's text key is "tid_language_" plus the language code.
		lblName.text = LocalizationManager.Instance.GetText("tid_language_"+lang);;

		// Uses the same sprite lookup as OptionsController.RefreshFlag.
		imgFlag.sprite = SharedImagesManagerEx.Instance.GetLanguageSprite (GameDataManager.Instance.GetGlobal (GLOBAL.AVAILABLE_LANGUAGES).AsObject [lang].AsInt);
		
		lblName.gameObject.SetActive (false);
		frameSelected.gameObject.SetActive (false);
	}
	
	public void Selected () 
	{
		frameSelected.gameObject.SetActive (true);
		lblName.gameObject.SetActive (true);
    }
    
	public void Deselected() 
	{
		frameSelected.gameObject.SetActive (false);
		lblName.gameObject.SetActive (false);
	}

	public void Pressed () 
	{
		controller.SetSelected (this);
	}
}
