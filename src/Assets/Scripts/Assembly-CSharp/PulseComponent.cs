/*
 * Repeats a one-second linear scale-up to 1.7 times the starting size, snapping back and
 * restarting each time. Meanwhile alpha rises toward 1.
 */
using UnityEngine;

public class PulseComponent : MonoBehaviour {
	
	private Vector3 _initialScale;
	private float _currentAlpha;
	private Material _myMaterial;
	
	
	void Start (){

		if(_myMaterial==null)
		{
			_myMaterial = GetComponent<Renderer>().material;
		}
		_currentAlpha = 0;
		_initialScale = transform.localScale;
		
		iTween.ScaleTo(gameObject, iTween.Hash("time", 1.0f, "ease", iTween.EaseType.linear, "scale", _initialScale*1.7f, "oncomplete", "finishScaleUp"));
		
	}
	
	
	private void finishScaleUp()
	{
		transform.localScale = _initialScale;
		// Calling Start again resets alpha to 0 for each pulse. It also rereads the scale that was
		// just restored, so the pulses do not grow.
		Start ();
	}
	
	
	void Update () {
		
		_currentAlpha = Mathf.Lerp(_currentAlpha, 1, 0.03f);
		_myMaterial.color = new Color(_myMaterial.color.r, _myMaterial.color.g, _myMaterial.color.b, _currentAlpha); 
	}
}
