/*
 * Popup shown after an alliance is created. It displays the name, motto and flag from the creation
 * data and holds two optional callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class PopupAllianceCreated : MonoBehaviour
{
    public Text lblAllianceName;
    public Text lblAllianceMotto;
    public FlagConstructor flag;
    public Action callback;
    public Action _closeCallback;


    public void Init(AllianceCreateData acd, Action aCallback, Action closeCallback)
    {
        this.callback = aCallback;
        this._closeCallback = closeCallback;
        this.lblAllianceName.text = acd.allianceName;
        this.lblAllianceMotto.text = acd.motto;
        this.flag.Init(acd.flag);
    }


    public void Close()
    {
        if (this._closeCallback != null)
        {
            this._closeCallback();
        }
    }


    /// <summary>
    /// The action callback runs before the close callback, and either one is skipped when null.
    /// </summary>
    public void CheckAlliancesPressed()
    {
        if (this.callback != null)
        {
            this.callback();
        }
        this.Close();
    }
}
