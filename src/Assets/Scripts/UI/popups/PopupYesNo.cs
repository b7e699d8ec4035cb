/*
 * Yes/no dialog that reports the chosen answer through a callback, and can answer No by itself
 * when a timeout runs out.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PopupYesNo : BaseClosablePopup {

    public Text lblTitle;
    public Text lblDesc;

    [HideInInspector]
    public Boolean result = false;
    private Action _onHide;
    private Action<bool> _callback;

    private bool _withTimeOut;
    private float _countTime;

    /// <summary>
    /// Counts the timeout down each frame; at zero or below it answers No.
    /// </summary>
    void Update(){
        if(_withTimeOut){
            _countTime -= Time.deltaTime;
            if(_countTime<=0){
                NoPressed();
            }
        }
    }

    public void Init(string title, string desc, Action<bool> aCallback,float timeOut, Action onHide = null)
    {
        lblTitle.text = title;
        lblDesc.text = desc;
        _callback = aCallback;
        _onHide = onHide;

        // A timeOut of 0 disables the automatic No; any other value is the number of seconds
        // before it.
        if(timeOut != 0){
            _withTimeOut = true;
            _countTime = timeOut;
        }
        else{
            _withTimeOut = false;
        }
    }

    public void YesPressed()
    {
        SoundManager.instance.PlayClick(ButtonClicks.CONFIRM);
        result = true;
        Close();
    }

    public void NoPressed()
    {
        SoundManager.instance.PlayClick(ButtonClicks.BACK);
        result = false;
        Close();
    }

    private void Close()
    {
        SoundManager.instance.PlayClick(ButtonClicks.BACK);
        if (_callback != null)
            _callback(result);
    }

	/// <summary>
	/// Closing through the base popup runs only the onHide action, not the yes/no callback.
	/// </summary>
	public override bool ClosePressedHandler (){
        if (_onHide != null) { 
            _onHide();
        }

		return true;
	}

    public override bool IsForceRegister()
    {
        return true;
    }
}
