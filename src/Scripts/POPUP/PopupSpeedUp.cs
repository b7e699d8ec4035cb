/*
 * Shows a credits payment prompt and reports the choice through the callback as a bool. It deducts
 * no credits itself. When funds are short, it opens the store and leaves the popup open without
 * calling the callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupSpeedUp : MonoBehaviour
{
	public Text lblTitle;
	public Text lblDesc;
	public PayCreditsButton creditsButton;
	
	private int credits;
	private Action<bool> callback;
	
	[HideInInspector] public bool result;
	
	void Start()
	{
	}
	
	void Awake()
	{
	}
	
	void Update()
	{
	}

	public void Init(string title, string desc, Action<bool> aCallback, int aCredits)
	{
		lblTitle.text = title;
		lblDesc.text = desc;
		callback = aCallback;
		credits = aCredits;
		
		creditsButton.SetValues(credits, true);
	}
	
	public void ClosePressed()
	{
		SoundManager.instance.PlayClick(ButtonClicks.BACK);
		result = false;
		Close();
	}

	public void CreditsButtonPressed()
	{
		int sumCOnT, sumCOnU, valueToAccumulate;
		if(!PlayerManager.Instance.player.ResourcesAvailable(0, 0, credits, out sumCOnT, out sumCOnU, out valueToAccumulate))
		{
			PopupManager.Instance.ShowPopupStore(valueToAccumulate, null);
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			result = false;
			return;
		}
		
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		result = true;
		Close();
	}

	void Close()
	{
		// Requires a non-null callback, since it is invoked directly.
		callback(result);
	}
}
