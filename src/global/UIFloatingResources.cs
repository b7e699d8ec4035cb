/*
 * Shows titanium, uranium and credit amounts as a label group that rises 100 units over 1.2 s and
 * is destroyed when that tween ends. Init formats each amount with group separators, hides the row
 * of any amount that is zero and tints all three labels with one colour. LateUpdate starts fading
 * them after 0.2 s.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFloatingResources : MonoBehaviour {


    RectTransform _myTransform;
    public Vector3 positionWorld;

    public Text lblTitanium;
    public Text lblUranium;
    public Text lblCredits;

    public GameObject rootTitanium;
    public GameObject rootUranium;
    public GameObject rootCredits;

    float _alpha = 1f;
    float _countTimeToStartFadeOut = 0.2f;

    void Awake() {
        _myTransform = GetComponent<RectTransform>();
    }

    public void Init(int t, int u, int c, Color color) {
        // Example: 12345 becomes "12,345" under an English culture.
        lblTitanium.text = t.ToString("n0");
        lblUranium.text = u.ToString("n0");
        lblCredits.text = c.ToString("n0");
        rootTitanium.gameObject.SetActive(t != 0);
        rootUranium.gameObject.SetActive(u != 0);
        rootCredits.gameObject.SetActive(c != 0);
        lblTitanium.color = color;
        lblUranium.color = color;
        lblCredits.color = color;
        // setDestroyOnComplete removes the whole object when the move ends, so the fade does not
        // need to reach zero.
        LeanTween.moveLocalY(_myTransform.gameObject, _myTransform.localPosition.y + 100f, 1.2f).setDestroyOnComplete(true);

    }

    void LateUpdate() {
        _countTimeToStartFadeOut -= Time.deltaTime;
        if (_countTimeToStartFadeOut > 0f) {
            return;
        }
        _alpha = Mathf.Lerp(_alpha, 0, 0.03f);
        lblTitanium.color = new Color(lblTitanium.color.r, lblTitanium.color.g, lblTitanium.color.b, _alpha);
        // Uranium and credits reuse the titanium label's RGB, which matches because Init gives all
        // three labels the same colour.
        lblUranium.color = new Color(lblTitanium.color.r, lblTitanium.color.g, lblTitanium.color.b, _alpha);
        lblCredits.color = new Color(lblTitanium.color.r, lblTitanium.color.g, lblTitanium.color.b, _alpha);
    }
}
