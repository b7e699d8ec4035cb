/*
 * A closable alert popup. Init fills the texts and stores the callbacks and the force-register
 * flag. OK and the close button both play a confirm click and run the OK callback. The hide
 * callback runs only from ClosePressedHandler, which always returns true.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PopupAlert : BaseClosablePopup {

    public Text lblTitle;
    public Text lblDesc;
    public Button btnOk;
    public Button btnClose;

    private Action _callback;
    private Action _onHide;
    private bool _forceRegister;

    void Start()
    {
        btnOk.onClick.AddListener(OkPressed);
        // The close button runs the OK callback, not the hide callback.
        btnClose.onClick.AddListener(OkPressed);
    }

    public void Init(string title, string desc, Action aCallback, bool inBattle, bool forceRegister = false, Action onHide = null)
    {
        lblTitle.text = title;
        lblDesc.text = desc;
        _callback = aCallback;
        _onHide = onHide;
        _forceRegister = forceRegister;
        // In battle the close button is hidden, so OK is the only button.
        btnClose.gameObject.SetActive(!inBattle);
    }

    public void OkPressed()
    {
        SoundManager.instance.PlayClick(ButtonClicks.CONFIRM);
        if (_callback != null)
            _callback();
    }

    public override bool ClosePressedHandler()
    {
        if (_onHide != null)
            _onHide();
        return true;
    }

    /// <summary>
    /// Returns the flag given to Init, which is false unless passed.
    /// </summary>
    public override bool IsForceRegister()
    {
        return _forceRegister;
    }
}
