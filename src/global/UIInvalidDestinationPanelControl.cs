/*
 * Message panel that shows its text, drifts 100 units up over 2 s and is destroyed when the move
 * ends or when the fade brings alpha down to 0.1, whichever comes first.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIInvalidDestinationPanelControl : TimeScaleIndependentComponent {

    public string text;
    Text _myText;

    float _alpha = 1f;
    float _countTimeToStartFadeOut = 0.1f;

    protected override void Awake() {
        // Requires a child named "Text" with a Text component.
        _myText = transform.Find("Text").GetComponent<Text>();
    }

    void Start() {
        _myText.text = text;
        RectTransform myTransform = GetComponent<RectTransform>();
        LeanTween.move(myTransform, new Vector2(myTransform.anchoredPosition.x, myTransform.anchoredPosition.y + 100), 2f).setEase(LeanTweenType.linear).onComplete = destroyOnComplete;
    }

    void destroyOnComplete() {
        Destroy(gameObject);
    }

    void LateUpdate() {
        // Calls the base Update before deltaTime is read below.
        Update();
        // The countdown is scaled by 10, so the 0.1 start delay lasts only about 0.01 s of
        // deltaTime.
        _countTimeToStartFadeOut -= deltaTime * 10f;
        if (_countTimeToStartFadeOut > 0f) {
            return;
        }
        _alpha = Mathf.Lerp(_alpha, 0, 0.03f);
        _myText.color = new Color(_myText.color.r, _myText.color.g, _myText.color.b, _alpha);
        if (_alpha <= 0.1f) {
            destroyOnComplete();
        }
    }
}
