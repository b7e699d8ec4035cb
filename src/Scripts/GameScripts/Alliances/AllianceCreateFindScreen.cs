/*
 * Switches an alliance screen between a create panel and a find panel. Init opens create when it
 * is given form data and find otherwise. The active tab's button is drawn full white and the other
 * at half strength, and each panel gets this screen through its Init.
 */
using UnityEngine;
using UnityEngine.UI;

public class AllianceCreateFindScreen : MonoBehaviour {
	public AllianceCreatePanel createPanel;
	public AllianceFindPanel findPanel;
	
	public BlockerMessager blocker;
	
	public Button findButton;
	public Button createButton;
	
	public Image findButtonImage;
	public Text findButtonText;
	public Image createButtonImage;
	public Text createButtonText;

	/// <summary>
	/// Set by Init; when non-null, the create panel is opened.
	/// </summary>
	[HideInInspector]
	public AllianceCreateData currentAcd;

	/// <summary>
	/// Drops references and cleans up the buttons and images when the screen is destroyed.
	/// </summary>
	void OnDestroy() { 
		currentAcd = null;

		createButtonText = null;
		findButtonText = null;

		createPanel = null;
		findPanel = null;

		blocker = null;

		CleanUpUtils.CleanUp (ref findButton);
		CleanUpUtils.CleanUp (ref createButton);
		CleanUpUtils.CleanUp (ref findButtonImage);
		CleanUpUtils.CleanUp (ref createButtonImage);
	}

	public void Init(AllianceCreateData acd = null)
	{
		gameObject.SetActive(true);
		blocker.gameObject.SetActive(false);
		
		currentAcd = acd;
		
		if (currentAcd != null) {
			// Going through CreatePressed also plays the click sound.
			CreatePressed();
		} else {
			FindPressed();
		}
	}
	
	private void TurnOnOffCreate(bool isOn) {
		// Multiplying Color.white by 0.5f scales all four channels, alpha included, giving (0.5,
		// 0.5, 0.5, 0.5).
		createButtonImage.color = isOn ? Color.white : Color.white * 0.5f;
		createButtonText.color = isOn ? Color.white : Color.white * 0.5f;
	}
	
	private void TurnOnOffFind(bool isOn) {
		findButtonImage.color = isOn ? Color.white : Color.white * 0.5f;
		findButtonText.color = isOn ? Color.white : Color.white * 0.5f;
	}
	
	/// <summary>
	/// Unlike CreatePressed, plays no click sound, so opening the find panel from Init stays
	/// silent.
	/// </summary>
	public void FindPressed()
	{
		TurnOnOffCreate(false);
		TurnOnOffFind(true);
		
		createPanel.gameObject.SetActive(false);
		findPanel.gameObject.SetActive(true);
		findPanel.Init(this);
	}
	
	public void CreatePressed()
	{
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		TurnOnOffCreate(true);
		TurnOnOffFind(false);
		
		findPanel.gameObject.SetActive(false);
		createPanel.gameObject.SetActive(true);
		createPanel.Init(this);
	}
}
