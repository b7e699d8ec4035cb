/*
 * Loops a drag hint: the finger shrinks in at _pos1, a circle pops out under it, then the finger
 * slides to _pos2 and the cycle restarts. Each LeanTween completion calls the next step.
 */
using UnityEngine;

public class DragFingerControl : MonoBehaviour
{
    public GameObject circle;
    Vector2 _pos1;
    Vector2 _pos2;
	
	private RectTransform _myTransform;

	private void OnDestroy()
	{
		circle = null;
		_myTransform = null;
	}

	private void Awake()
	{
		_myTransform = GetComponent<RectTransform>();
	}

    /// <summary>
    /// Cancels tweens on the circle and the finger first, so a repeated Init restarts the loop
    /// instead of stacking a second one. Awake must have cached the RectTransform before this runs.
    /// </summary>
    public void Init(Vector2 pos1, Vector2 pos2)
    {
        _pos1 = pos1;
        _pos2 = pos2;
        circle.SetActive(false);
        LeanTween.cancel(circle);
        LeanTween.cancel(gameObject);
        InitFingerDrag();
    }

    public void InitFingerDrag()
	{
        _myTransform.anchoredPosition = _pos1;
        ScaleFinger();
	}

    void ScaleFinger()
	{
        circle.SetActive(false);
        circle.transform.localScale = Vector3.one * 0.5f;
        _myTransform.anchoredPosition = _pos1;
        // The finger starts at scale 1.6 and shrinks to 1 in 0.3 s. The circle then grows from 0.5
        // to 3 in 0.4 s before the 1 s slide.
        _myTransform.localScale = Vector3.one * 1.6f;
        LeanTween.scale(_myTransform, Vector3.one, 0.3f).setEase(LeanTweenType.linear).setUseEstimatedTime(true).onComplete = OnCompleteScaleFinger;
    }

	
    void OnCompleteScaleFinger()
    {
        circle.SetActive(true);
        LeanTween.scale(circle, Vector3.one * 3f, 0.4f).setEase(LeanTweenType.linear).setUseEstimatedTime(true).onComplete = OnCompleteShowCircle;
    }

    void OnCompleteShowCircle()
    {
        circle.SetActive(false);
        _myTransform.anchoredPosition = _pos1;
        LeanTween.move(_myTransform, _pos2, 1f).setEase(LeanTweenType.linear).setUseEstimatedTime(true).onComplete = ScaleFinger;
    }

    void OnDisable()
    {
        LeanTween.cancel(gameObject);
    }
}
