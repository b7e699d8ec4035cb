/*
 * Keeps the close callback from Init and calls it in Close, so Init must run first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupAllianceWarsTips : MonoBehaviour
{
    private Action _closeCallback;

    public void Init(Action closeCallback)
    {
        this._closeCallback = closeCallback;
    }

    public void Close()
    {
        this._closeCallback();
    }
}
