/*
 * Flies a dropped artifact icon to (60, ScreenHeight − 60) over 1.2 s with estimated time, then
 * asks DropsManager to collect it. On success the icon is reparented into the artifacts panel at
 * full opacity; otherwise it is destroyed. While in flight it starts fading after half a second.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDropIconControl : MonoBehaviour {

    public Artifact myDropClass;
    public Text myNumber;
    public Image myImage;

    bool _collected;
    float _countTimeToStartFadeOut = 0.5f;
    float _alpha = 1f;

    void OnDestroy() {
        myDropClass = null;
        myNumber = null;
        CleanUpUtils.CleanUp(ref myImage);
    }

    void Start() {
		var myRectTransform = GetComponent<RectTransform>();
		LeanTween.move(myRectTransform, new Vector2(60f, Constants.ScreenHeight - 60f), 1.2f).setEase(LeanTweenType.easeInOutCubic).setUseEstimatedTime(true).onComplete = onCompleteMove;
    }

   
    public void onCompleteMove() {
        if (DropsManager.instance.collectDrop(this)) {
            _collected = true;
            transform.SetParent(UIManager.instance.panelArtifacts.transform);
            transform.localScale = Vector3.one;
            myImage.color = new Color(myImage.color.r, myImage.color.g, myImage.color.b, 1f);
        } else {
            Destroy(gameObject);
        }
    }

    void Update() {
        // Once collected the fade stops, so the icon stays opaque in the panel.
        if (_collected) {
            return;
        }
        _countTimeToStartFadeOut -= Time.deltaTime;
        if (_countTimeToStartFadeOut > 0f) {
            return;
        }
        // Lerping by 0.14 removes 14% of the remaining alpha each frame, so it falls fast but
        // never reaches exactly zero, and the speed depends on frame rate.
        _alpha = Mathf.Lerp(_alpha, 0, 0.14f);
        myImage.color = new Color(myImage.color.r, myImage.color.g, myImage.color.b, _alpha);
    }
}
