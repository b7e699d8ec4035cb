/*
 * Shows a credit cost on a button and colors it by whether the player has enough credits.
 * SetValues stores the cost and the check flag, then calls Refresh. Refresh writes the label and,
 * when checking applies, compares against the player's credits and starts the child
 * AnimatedSprites. UpdateColors does the same comparison against an amount the caller passes in.
 */
using UnityEngine;
using UnityEngine.UI;

public class PayCreditsButton : MonoBehaviour {
	
	public Text lblCredits;
	public Button button;
	
	public Color availableColor 	= Color.white;
	public Color notEnoughtColor	= Color.red;
	public Color normalColor	= Color.white;

	int credits;
	bool checkAvailable;

    #region GameLoop
    void OnDestroy() 
	{
		lblCredits = null;
		
		CleanUpUtils.CleanUp (ref button);
    }
    
	void Start() 
	{
    }
    #endregion
    
	public void UpdateColors(int c) {
		if (lblCredits != null) {
			// An amount exactly equal to the cost counts as enough.
			lblCredits.color = c >= credits ? availableColor : notEnoughtColor;
		}
	}
	
	public void SetValues(int aCredits, bool aCheckAvailable = true) 
	{
		credits 			= aCredits;
		checkAvailable 		= aCheckAvailable;
		
		Refresh ();
	}
	
	public void Refresh() 
	{
		// set credits
		if (lblCredits != null) 
		{
			lblCredits.text = credits.ToString("n0");
		}
		
		// check available
		if (button.gameObject.activeSelf && button.interactable && checkAvailable) 
		{
			// check credits available
			int playerCredits = PlayerManager.Instance.player.GetCredits ();
			
			// set credits color
			if (lblCredits != null) 
			{
				lblCredits.color = playerCredits >= credits ? availableColor : notEnoughtColor;
			}
			
			foreach(AnimatedSprite animSprite in GetComponentsInChildren<AnimatedSprite>()) 
			{
					animSprite.StartAnim ();
			}
		} 
		else if (!button.interactable) 
		{
			if (lblCredits != null) 
			{
				lblCredits.color = normalColor;
			}
		} 
		else 
		{
			if (lblCredits != null) 
			{
				lblCredits.color = normalColor;
			}
		}
	}	
}
