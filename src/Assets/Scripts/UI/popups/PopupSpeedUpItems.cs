/*
 * Shows a popup of speed-up items against a running timer. Init copies the player's speed-up
 * counts into currentQuantity and fills the item slots. UseSpeedUp records each use in the static
 * SPEED_UPS_USED and moves the end timestamp ts earlier. Update redraws the countdown and closes
 * the popup once the remaining time is zero or under the free threshold. Uses are applied to the
 * player only in Close, which also runs the callbacks. SPEED_UPS_USED is static, so every instance
 * shares it; it is reset in Init and in Close.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupSpeedUpItems : BaseClosablePopup {

	public static ObmelorDictionary<int, int> SPEED_UPS_USED;
	public SpeedUpUIItem[] items;
	public Text lblWhatSpeedup;
	public Slider progressBar;
	public Text lblProgress;
	
	/// <summary>
	/// Timestamp at which the timer ends; Update subtracts Utils.GetTimestamp from it to get the
	/// seconds left.
	/// </summary>
	private int ts;
	private int totalTime;
	private Action callback;
	private Action unConditinalCallback;
	private bool anySpeedUpUsed;

	private Action _closeCallback;

	public List<int> usedInActive;

	public ObmelorDictionary<int,int> currentQuantity;

	/// <summary>
	/// Update clears this before its own Close, so the unconditional callback goes to the alert
	/// popup instead of running at once.
	/// </summary>
	private bool callUncodintialnalCallback = true;

	public void Init(SpeedUpType type, Action callback, int ts, int totalTime ,Action unConditinalCallback,Action closeCallback=null) {

		currentQuantity = new ObmelorDictionary<int,int>();

		usedInActive = new List<int>();

		ResetSpeedUpsUsed();
		anySpeedUpUsed = false;

		callUncodintialnalCallback = true;

		foreach(KeyValuePair<int,int> kvp in PlayerManager.Instance.player.speedUps){
			currentQuantity.Add(kvp);
		}
		
		Refresh();
		
		this.ts = ts;
		this.totalTime = totalTime;
		this.callback = callback;
		this.unConditinalCallback = unConditinalCallback;
		_closeCallback = closeCallback;
		
		lblWhatSpeedup.text = LocalizationManager.Instance.GetText("tid_" + type.ToString().ToLower() + "_finish_in");
	}

	public void Refresh(int type = 0 ){
		
		foreach (KeyValuePair<int, SpeedUp> kvp in GameDataManager.Instance.speedUps){
			// An inactive speed-up is skipped when the player owns none of it, or when it is the
			// refreshed type and its local count has reached zero.
			if(!kvp.Value.active && (PlayerManager.Instance.player.speedUps[kvp.Key] == 0 || (kvp.Key == type && currentQuantity[kvp.Key] == 0))  ){
				continue;
			}

			bool used = false;
			foreach(int speedupID in usedInActive){
				if(speedupID == kvp.Key){
					used = true;
					break;
				}
			}

			if(used){
				continue;
			}

			// The refreshed type is always re-initialised while it still has local quantity. Other
			// slots that are inactive but already hold a quantity are left as they are. Slots are
			// indexed by order - 1, so order 1 fills items[0].
			if( kvp.Key == type && currentQuantity[kvp.Key] > 0){
				items[kvp.Value.order-1].Init(this,kvp.Value.order,kvp.Key,currentQuantity[kvp.Key],kvp.Value.active);
			}
			else{
				if(!items[kvp.Value.order-1].active && items[kvp.Value.order-1].quantity>0){
					continue;
				}			
				items[kvp.Value.order-1].Init(this,kvp.Value.order,kvp.Key,currentQuantity[kvp.Key],kvp.Value.active);
			}
		}
	}

	private void ResetSpeedUpsUsed(){
		SPEED_UPS_USED = new ObmelorDictionary<int, int>();
		// Keys run from 1 to Count with zero uses, so UseSpeedUp can increment any speed-up id in
		// that range.
		for(int i = 1; i <= GameDataManager.Instance.speedUps.Count; i++){
			SPEED_UPS_USED.Add(i, 0);
		}
	}

	public void UseSpeedUp(int type){
		
		anySpeedUpUsed = true;

		SPEED_UPS_USED[type]++;
		
		// time is in minutes: a speed-up with time 5 moves ts 300 seconds earlier.
		ts -= GameDataManager.Instance.speedUps[type].time*60;

	}

	public void Close(){
		if(callback != null && anySpeedUpUsed){
			callback();
		}
		
		if(callUncodintialnalCallback && unConditinalCallback != null){
			unConditinalCallback();
			unConditinalCallback = null;
		}

		// Each recorded use is applied to the player one call at a time, so a count of 3 makes
		// three UseSpeedUp calls. The record is reset afterwards, so a second Close applies
		// nothing.
		foreach(KeyValuePair<int,int> kvp in SPEED_UPS_USED){
			for(int i = 0; i < kvp.Value; i++){
				PlayerManager.Instance.player.UseSpeedUp(kvp.Key);
			}
		}

		ResetSpeedUpsUsed();

		if(_closeCallback!=null){
			_closeCallback();

		}
		
	}

	public override bool ClosePressedHandler (){
		Close();
		
		return true;
	}

	void Update(){
		int remainingTime = ts - Utils.GetTimestamp();
		if(remainingTime>0){
			
			// Minutes left are rounded up before comparing with the SPEEDUP_FREE global: 61
			// seconds count as 2 minutes.
			if(Mathf.CeilToInt((float)remainingTime/60f) <= GameDataManager.Instance.GetGlobal(GLOBAL.SPEEDUP_FREE).AsInt){
				callUncodintialnalCallback = false;
				Close();
				PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_speedup_now_free"),LocalizationManager.Instance.GetText("tid_speedup_now_free_desc"),unConditinalCallback,true,false);
			}
			lblProgress.text = Utils.SecondsToTimer(remainingTime);
			progressBar.maxValue = 1.12f;
			// The bar runs to 1.12 and starts at 0.12 when no time has elapsed; 300 seconds left
			// of 600 gives 0.62.
			progressBar.value = (1.12f - ((float)remainingTime / (float)totalTime));
			
		}else{
			lblProgress.text = Utils.SecondsToTimer(0);
			progressBar.maxValue = 1.12f;
			progressBar.value = 1.12f;

			callUncodintialnalCallback = false;

			Close();

			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_speedup_complete"),LocalizationManager.Instance.GetText("tid_speedup_complete_desc"),unConditinalCallback,true,false);
		}
	}



	public bool CheckIfIsBetterChoice(int type){
		
		if(type == 1){
			return false;
		}
		
		int remainingTime = ts - Utils.GetTimestamp();
		int totalTimeSpeedUp = (GameDataManager.Instance.speedUps[type].time * 60);
		// Ratio of the time left to the speed-up's length. A 60-minute speed-up (3600 s) with 1200
		// s left gives 0.33, which is under 0.5, so it returns true. Type 1 always returns false.
		float percent = (float)remainingTime / (float) totalTimeSpeedUp;
		
		if(percent < 0.5f){
			return true;
		}
		
		return false;
	}
	
}
