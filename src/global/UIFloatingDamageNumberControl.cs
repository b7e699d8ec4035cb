/*
 * Floating damage label that rises above a world position and fades, with the fade timed by the
 * deltaTime from its time-scale-independent base class. SetDamage stores the value and displays it
 * negated; Update does nothing while damage is negative, so the default of -1 keeps a new label
 * idle until SetDamage runs. OnEnable resets the height offset, colour and alpha so a re-enabled
 * label starts from the bottom at full opacity.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFloatingDamageNumberControl : TimeScaleIndependentComponent {

    const float InitialAlpha = 1f;
    const float AlphaDecreaseSpeed = 0.03f;
    const float TargetAlpha = 0.2f;

    public Vector3 positionWorld;
    public float damage = -1;
    public float _alpha = InitialAlpha;

    Text _myText;
    RectTransform _rectTransform;
    Transform _transform;
    float _addY = 0;
    float _countTimeToStartFadeOut = 0.6f;
    Vector3 _lastPosition;
    GameObject _go;
    Color _initialColor;

    protected override void Awake() {
        base.Awake();
        _go = gameObject;
        _myText = GetComponent<Text>();
        _rectTransform = GetComponent<RectTransform>();
        _transform = GetComponent<Transform>();
        _initialColor = _myText.color;
    }

    public RectTransform GetRectTransform() {
        return _rectTransform;
    }

    public void SetTid(string tid) {
        _myText.text = LocalizationManager.Instance.GetText(tid);
    }
    public void SetDamage(float damage) {
        this.damage = damage;
        // Example: damage 12.34 is shown as "-12.3"; F1 keeps one decimal and follows the current
        // culture's formatting.
        _myText.text = (-damage).ToString("F1");

    }

    void OnEnable() {
        _addY = 0f;
        _myText.color = _initialColor;
        _alpha = InitialAlpha;
    }

    public void UpdatePosition() {
        // The rise is one seventh of the screen height per second, added to a base offset of a
        // tenth of the screen height; it uses Time.deltaTime, not the base class deltaTime used
        // for the fade.
        _addY += Screen.height * Time.deltaTime / 7;
        _rectTransform.anchoredPosition3D = Tools.GetScreenPositionFromWorldPosition(positionWorld, Screen.height / 10f + _addY);
    }

    protected override void Update() {
        base.Update();
        if (damage < 0) {
            return;
        }
        UpdatePosition();
        _countTimeToStartFadeOut -= deltaTime;
        if (_countTimeToStartFadeOut > 0f) {
            return;
        }
        // Each frame moves alpha 3% of the way toward 0.2, so the label settles semi-transparent
        // instead of vanishing; from 1.0 the first step gives 0.976.
        _alpha = Mathf.Lerp(_alpha, TargetAlpha, AlphaDecreaseSpeed);
        var c = _myText.color;
        _myText.color = new Color(_initialColor.r, _initialColor.g, _initialColor.b, _alpha);
    }
}
