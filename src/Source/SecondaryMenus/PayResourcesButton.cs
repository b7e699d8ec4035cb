/*
 * Shows titanium and uranium costs on a button. A resource's row is hidden when its amount is
 * zero, and the black coin row is hidden on every SetValues call. SetValues stores the amounts and
 * calls Refresh, which writes the labels. When checking applies, Refresh reads the player's stock
 * and colors each amount through UpdateColors. Otherwise it takes colors from the button's own
 * ColorBlock.
 */
using UnityEngine;
using UnityEngine.UI;

public class PayResourcesButton : MonoBehaviour {

	public Text lblTitanium;
	public Text lblUranium;
	public Text lblBlackCoins;

	public Color availableColor;
	public Color notEnoughtColor;
	public Color normalColor;

	int titanium;
	int uranium;
	bool checkAvailable;

	public GameObject rootTitanium;
	public GameObject rootUranium;
	public GameObject rootBlackcoins;
	public Button button;

	void OnDestroy () 
	{
		lblTitanium = null;
		lblUranium = null;
		lblBlackCoins = null;
		rootTitanium = null;
		rootUranium = null;
		rootBlackcoins = null;

		CleanUpUtils.CleanUp (ref button);
	}

	public void SetValues(int aTitanium, int aUranium, bool aCheckAvailable = true) 
	{
		titanium 			= aTitanium;
		uranium 			= aUranium;
		checkAvailable 		= aCheckAvailable;

		if (rootTitanium != null) 
		{
			// A zero cost hides that resource's row entirely.
			rootTitanium.SetActive (titanium != 0);
		}

		if (rootUranium != null) 
		{
			rootUranium.SetActive (uranium != 0);
		}

		if (rootBlackcoins != null) 
		{
			rootBlackcoins.SetActive(false);
		}

		Refresh ();
	}

	public void UpdateColors(int t, int u) 
	{
		if (lblTitanium != null) 
		{
			// Each resource is compared on its own, and an equal amount counts as enough.
			lblTitanium.color = t >= titanium ? availableColor : notEnoughtColor;
		}
		if (lblUranium != null) 
		{
			lblUranium.color = u >= uranium ? availableColor : notEnoughtColor;
		}
	}

	public void Refresh() 
	{
		// set titanium and uranium
		if (lblTitanium != null) 
		{
			lblTitanium.text = titanium.ToString("n0");
		}
		if (lblUranium != null) 
		{
			lblUranium.text = uranium.ToString("n0");
        }

        // A missing button is treated as interactable here, so only checkAvailable decides whether
        // the player's stock is checked.
        if ((button == null || button.interactable) && checkAvailable) 
		{
            // check resources available
            int playerTitanium = PlayerManager.Instance.player.GetTitanium();
			int playerUranium = PlayerManager.Instance.player.GetUranium();
			
			UpdateColors (playerTitanium, playerUranium);
			
			foreach(AnimatedSprite animSprite in GetComponentsInChildren<AnimatedSprite>()) {
					animSprite.StartAnim ();
			}
        } 
        else if (button == null || !button.interactable) 
        {
            lblTitanium.color = button.colors.disabledColor;
            lblUranium.color = button.colors.disabledColor;
            lblBlackCoins.color = button.colors.disabledColor;
        } 
        else 
        {
            // Reached when the button is interactable but checkAvailable is false. It uses the
            // button's ColorBlock normalColor, not this class's normalColor field.
            lblTitanium.color = button.colors.normalColor;
            lblUranium.color = button.colors.normalColor;
            lblBlackCoins.color = button.colors.normalColor;
        }
	}
}
