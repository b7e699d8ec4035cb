/*
 * Shows a chat line's player icon, or a loading indicator with the button disabled while the
 * player id is 0, and forwards presses to the line's tooltip.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerIconChat : MonoBehaviour
{
	public GameObject loadingObj;
	public Image imgPlayerIcon;
	public ChatLine chatLine;
	public Button btn;
	int player;

	int iconId;

	void OnDestroy()
	{
		loadingObj = null;
		CleanUpUtils.CleanUp(ref imgPlayerIcon);
		chatLine = null;
	}
	
	public void Init(ChatLine aChatLine,  int aplayer, int aiconId)
	{
		player = aplayer;
		iconId = aiconId;
		chatLine = aChatLine;
		// For player 0 the sprite is left untouched and the button stays disabled.
		if(player == 0)// loading.
		{
			loadingObj.SetActive(true);
			btn.interactable = false;
		}
		else{
			imgPlayerIcon.sprite = SharedImagesManagerEx.Instance.GetPlayerIcon(iconId);
			loadingObj.SetActive(false);
			btn.interactable = true;
		}
	}

	public void Pressed()
	{
		Debug.Log("pressed");
		chatLine.ShowTooltip();
	}
}
