using UnityEngine;
using UnityEngine.UI;
using System;

// Another account was found for this device: shows it and asks whether to load it (true) or keep this one (false).
public class PopupDifferentAccounts : MonoBehaviour {

    public Text lblLevel;
    public Text lblName;
    public Image imgIcon;
    public Button btnLoad;
    public Button btnKeep;

    private Action<bool> _callback;

    void Start()
    {
        btnLoad.onClick.AddListener(LoadPressed);
        btnKeep.onClick.AddListener(KeepPressed);
    }

    public void Init(int level, int icon, string playerName, Action<bool> aCallback)
    {
        lblLevel.text = level.ToString();
        lblName.text = playerName;
        imgIcon.sprite = SharedImagesManagerEx.Instance.GetPlayerIcon(icon);
        _callback = aCallback;
    }

    public void LoadPressed()
    {
        Close(true);
    }

    public void KeepPressed()
    {
        Close(false);
    }

    void Close(bool result)
    {
        SoundManager.instance.PlayClick(ButtonClicks.CONFIRM);
        gameObject.SetActive(false);
        if (_callback != null)
            _callback(result);
    }
}
