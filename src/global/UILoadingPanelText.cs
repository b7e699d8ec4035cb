/*
 * Shows or hides a panel with a random localized loading tip and is reached through the static
 * instance. A show request is ignored until the default asset bundle reports loaded, while a hide
 * always goes through.
 */
using QuareNor;
using UnityEngine;
using UnityEngine.UI;

public class UILoadingPanelText : MonoBehaviour {

    public GameObject panel;
    public Text text;

    public static UILoadingPanelText instance;

    Image _image;

    void OnDestroy() {
        panel = null;
        text = null;
        if (instance == this) {
            instance = null;
        }
    }

    void Awake() {
        _image = panel.GetComponent<Image>();
        instance = this;
    }

    public void ShowHide(bool isOn) {
        if (isOn && !AssetBundleManagerWK.IsDefaultAssetLoaded())
            return;

        panel.SetActive(isOn);
        if (isOn) {
            if (_image.sprite == null) {
                DebugUtils.Log("UILoadingPanelText::_image NULL", Color.yellow);
            }

            // The int overload of Random.Range excludes the maximum, so r is 0 to 14 and the key
            // runs from tid_loading_text_1 to tid_loading_text_15.
            var r = Random.Range(0, 15);
            text.text = LocalizationManager.Instance.GetText("tid_loading_text_" + (r + 1));
        }
    }
}
