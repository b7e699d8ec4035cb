/*
 * Runs a two-door loading screen used around scene changes. showHide(true) closes both doors over
 * CLOSE_DOORS_TIME, shakes the panel and then runs callback after waitBeforeCallback seconds.
 * showHide(false) slides the doors apart over one second, then runs both hide callbacks and
 * deactivates the panel. The static SHOW_ON_LOAD and DO_NOT_HIDE_ON_LOAD flags carry state into
 * the next scene: that instance's Start reads them, starts closed or parked off-screen, and clears
 * both. The same calls also show or hide the loading text and the chat.
 */
using UnityEngine;
using System.Collections;

public class UILoadingPanelControl : MonoBehaviour {

    public delegate void CallBack();

    public const float CLOSE_DOORS_TIME = 0.3f;
    public const float OPEN_DOORS_TIME = 1f;

    public CallBack callbackWhenHide;

    /// <summary>
    /// Read and then reset by the next Start; set it before loading a scene so that scene opens
    /// with the doors closed.
    /// </summary>
    public static bool SHOW_ON_LOAD = false;

    public static bool DO_NOT_HIDE_ON_LOAD;

    public CallBack callback;
    public float waitBeforeCallback = 0.2f;

    public GameObject _panel;
    RectTransform _doorRight;
    RectTransform _doorLeft;

    public System.Action callWhenHiden;

    public static UILoadingPanelControl instance;

    void OnDestroy() {
        callbackWhenHide = null;
        callback = null;
        _panel = null;
        _doorRight = null;
        _doorLeft = null;
        if (instance == this) {
            instance = null;
        }
    }

    void Awake() {
        instance = this;
        // Replaces the inspector value, so by default the callback waits as long as the doors take
        // to close.
        waitBeforeCallback = CLOSE_DOORS_TIME;
        _panel = transform.Find("panel").gameObject;
        _doorRight = _panel.transform.Find("DoorRight").GetComponent<RectTransform>();
        _doorLeft = _panel.transform.Find("DoorLeft").GetComponent<RectTransform>();
    }

    void Start() {
        if (SHOW_ON_LOAD) {
            _panel.SetActive(true);
            GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            _doorRight.anchoredPosition = Vector2.zero;
            _doorLeft.anchoredPosition = Vector2.zero;
            // The doors stay shut in the DefenseEditorAndroid scene or when DO_NOT_HIDE_ON_LOAD is
            // set; in every other case they open at once.
            if (SceneLoaderHelper.GetActiveSceneName() == "DefenseEditorAndroid" || DO_NOT_HIDE_ON_LOAD) {

            } else {
                showHide(false);
            }
        } else {
            _panel.SetActive(false);
            // While hidden, the root is parked one screen width to the right.
            GetComponent<RectTransform>().anchoredPosition = new Vector2(Constants.ScreenWidth, 0);
        }
        SHOW_ON_LOAD = false;
        DO_NOT_HIDE_ON_LOAD = false;
    }

    public void showHide(bool isOn) {
        // Moves the root back on screen before either tween, since Start may have parked it to the
        // side.
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        if (isOn) {
            SoundManager.instance.playSound(Sounds.SID_DOOR_OPENING, false);

            if (MainMenuController.Instance != null) MainMenuController.Instance.HideParticles();

            // The loading text is skipped while a tutorial is active, while battle tutorial 1 is
            // running, or in the after-login-to-map flow.
            if (!TutorialManager.instance.active && TutorialManager.instance.activeBattleTutorial != 1 && !TutorialManager.AFTER_LOGIN_GO_TO_MAP) {
				UILoadingPanelText.instance.ShowHide(true);
            }

            _panel.SetActive(true);
            // Only the right door's tween has onComplete, so the shake starts once; both doors
            // share the same duration.
            LeanTween.move(_doorRight, Vector2.zero, CLOSE_DOORS_TIME).setEase(LeanTweenType.linear).onComplete = ShakeTheLoadingPanel;
            LeanTween.move(_doorLeft, Vector2.zero, CLOSE_DOORS_TIME).setEase(LeanTweenType.linear);
            ChatManager.Instance.Hide();
        } else {
            UILoadingPanelText.instance.ShowHide(false);
            // Each door ends 1/1.6 of the screen width out to its side; a width of 1920 gives
            // ±1200.
            LeanTween.move(_doorRight, new Vector2(Constants.ScreenWidth / 1.6f, 0), 1f).setEase(LeanTweenType.easeInExpo).onComplete = onCompleteHide;
            LeanTween.move(_doorLeft, new Vector2(-Constants.ScreenWidth / 1.6f, 0), 1f).setEase(LeanTweenType.easeInExpo);
            if (MainMenuStaticVariables.inMainMenu && !GlobalVariables.Map.GO_TO_HANGAR && MegaManager.Instance.currentPlayerBuilding == null && MegaManagerBattle.instance == null && TutorialManager.instance.activeBattleTutorial == 0) {
                ChatManager.Instance.Show();
            }
        }
    }

    void ShakeTheLoadingPanel() {
        iTween.ShakeRotation(_panel, iTween.Hash("x", 0f, "y", 0f, "z", 3.1f, "time", 0.4f, "oncomplete", "onCompleteShow", "oncompletetarget", gameObject));
    }

    void onCompleteShow() {
        if (callback == null)
            return;
        // An exact zero runs callback immediately; any other value waits in scaled time, so it
        // stalls while Time.timeScale is zero.
        if (waitBeforeCallback == 0f) {
            callback();
        } else {
            StartCoroutine(WaitBeforeCallback());
        }
    }

    IEnumerator WaitBeforeCallback() {
        yield return new WaitForSeconds(waitBeforeCallback);
        callback();
    }

    void onCompleteHide() {
        if (callbackWhenHide != null) {
            callbackWhenHide();
        }
        if (callWhenHiden != null) {
            callWhenHiden();
        }
        _panel.SetActive(false);
    }
}
