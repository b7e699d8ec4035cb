/*
 * Shows a localised title and description from the given text ids, and runs the close callback, if
 * one was given, when the close button is pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PopupUnlocked : MonoBehaviour {

    public Text lblTitle;
    public Text lblDesc;
    private Action _closeCallback;

    public void Init (string title, string desc, Action closeCallback){
        _closeCallback = closeCallback;
        lblTitle.text = LocalizationManager.Instance.GetText(title);
        lblDesc.text = LocalizationManager.Instance.GetText(desc);
    }

    public void ClosePressed(){
        SoundManager.instance.PlayClick(ButtonClicks.BACK);
        Close();
    }

    void Close(){
        if(_closeCallback!=null){
            _closeCallback();
        }
    }


}
