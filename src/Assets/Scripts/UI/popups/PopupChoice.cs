/*
 * A two-button choice popup. Init sets the four texts and the callback. Each button plays a
 * confirm click and reports true for the first choice and false for the second.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PopupChoice : MonoBehaviour {

    public Text lblTitle;
    public Text lblDesc;
    public Text lblChoice1;
    public Text lblChoice2;
    public Button btnChoice1;
    public Button btnChoice2;

    private Action<bool> _callback;

    void Start()
    {
        btnChoice1.onClick.AddListener(Choice1Pressed);
        btnChoice2.onClick.AddListener(Choice2Pressed);
    }

    public void Init(string title, string desc, string choice1, string choice2, Action<bool> aCallback)
    {
        lblTitle.text = title;
        lblDesc.text = desc;
        lblChoice1.text = choice1;
        lblChoice2.text = choice2;
        _callback = aCallback;
    }

    public void Choice1Pressed()
    {
        SoundManager.instance.PlayClick(ButtonClicks.CONFIRM);
        // Init must have set a callback before either button is pressed, since it is called
        // without a null check.
        _callback(true);
    }

    public void Choice2Pressed()
    {
        SoundManager.instance.PlayClick(ButtonClicks.CONFIRM);
        _callback(false);
    }
}
