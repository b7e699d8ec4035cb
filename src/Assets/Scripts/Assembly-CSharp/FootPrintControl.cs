/*
 * Waits 8.5 seconds of scaled time, then fades the material's alpha and destroys the object once
 * alpha reaches 0.05.
 */
using UnityEngine;


public class FootPrintControl : MonoBehaviour
{
	
	private const float ALPHA_ROT_SPEED = 0.07f;
	const float ALPHA_MIN = 0.05f;
	private float _alpha;
	private Material _myMaterial;
	private float _countTimeToStartFadeOut = 8.5f;

 
	void Start () 
	{
		_myMaterial = GetComponent<Renderer>().material;
		_alpha = _myMaterial.color.a;
	}
 
	void Update () 
	{
		_countTimeToStartFadeOut -= Time.deltaTime;
		if(_countTimeToStartFadeOut > 0)
		{
			return;
		}
		// Each frame keeps 93% of the alpha, so the fade is tied to frame rate. Starting from 1 it
		// takes about 42 frames to reach 0.05.
		_alpha = Mathf.Lerp(_alpha, 0, ALPHA_ROT_SPEED);
		_myMaterial.color = new Color(_myMaterial.color.r, _myMaterial.color.g, _myMaterial.color.b, _alpha);
		if(_alpha <= ALPHA_MIN)
		{
			Destroy(gameObject);
		}
	}
}
