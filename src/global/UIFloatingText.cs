/*
 * Floating text label: Init sets its string and colour and tweens it 250 units up over 1.2 s.
 * LateUpdate starts fading it after 0.2 s, removing 3% of the remaining alpha each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFloatingText : MonoBehaviour {


    Text _myText;
    RectTransform _myTransform;
    public Vector3 positionWorld;

    float _alpha = 1f;
    float _countTimeToStartFadeOut = 0.2f;

    void Awake() {
        _myText = GetComponent<Text>();
        _myTransform = GetComponent<RectTransform>();
    }

    public void Init(string s, Color color) {
        _myText.text = s;
        _myText.color = color;
        LeanTween.move(_myTransform, _myTransform.anchoredPosition + Vector2.up * 250, 1.2f);
    }

    void LateUpdate() {
        _countTimeToStartFadeOut -= Time.deltaTime;
        if (_countTimeToStartFadeOut > 0f) {
            return;
        }
        _alpha = Mathf.Lerp(_alpha, 0, 0.03f);
        _myText.color = new Color(_myText.color.r, _myText.color.g, _myText.color.b, _alpha);
    }
}
