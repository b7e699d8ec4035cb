/*
 * Converts missing t and u amounts into a credit price and buys them with credits. Init rounds
 * each shortfall up separately. For example, t = 250 at a T2C rate of 100 costs ceil(2.5) = 3
 * credits. Negative amounts are clamped to 0 and add nothing.
 */
using System;
using UnityEngine;

public class PopupNoResources : MonoBehaviour
{
	public PayCreditsButton button;

	private int t;
	private int u;
	private int c;
	private Action callback;
	private Action callbackOnClose;
	
	void Update (){
    }

	public void Init(int at, int au, Action aCallback, Action aCallbackOnClose = null)
	{
		callback = aCallback;
		callbackOnClose = aCallbackOnClose;

		t = at;
		u = au;
		c = 0;

		if(t > 0){
			c += Mathf.CeilToInt(t/GameDataManager.Instance.GetGlobal(GLOBAL.T2C).AsFloat);
		}else{
			t = 0;
		}

		if(u > 0){
			c += Mathf.CeilToInt(u/GameDataManager.Instance.GetGlobal(GLOBAL.U2C).AsFloat);
		}else{
			u = 0;
		}

		button.SetValues(c, true);
	}

	public void PayWithCreditsPressed()
	{
		int sumCOnT;
		int sumCOnU;
		int valueToAccumulate = 0;
		// On success it grants t and u, removes the credits and invokes the callback before
		// saving. Otherwise it opens the store for c credits and keeps the close callback.
		if(PlayerManager.Instance.player.ResourcesAvailable(0, 0, c, out sumCOnT, out sumCOnU, out valueToAccumulate))
		{
			SoundManager.instance.playSound(Sounds.SID_BUTTON_BUY_CREDITS, false);

			PlayerManager.Instance.player.AddResources(t, u, 0, false, "buy_with_credits", "buy_with_credits", true);

			Utils.CreateResourcesParticles(0, 0, c, button.gameObject);
			
			PlayerManager.Instance.player.RemoveResources(0, 0, c, "buy_with_credits", "buy_with_credits", false);
			if(callback != null){
				callback();
			}
			PlayerManager.Instance.player.SaveData();

			if(MainMenuController.Instance != null)
			{
				MegaManager.Instance.UpdateTopBar();
				MegaManager.Instance.UpdateTopBar();
			}
			ClosePressed();
			SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		}else{
			PopupManager.Instance.ShowPopupStore(c, callbackOnClose);
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
		}
	}
	
	public void ClosePressed()
	{
		if(callbackOnClose != null){
			callbackOnClose();
		}
	}
}
