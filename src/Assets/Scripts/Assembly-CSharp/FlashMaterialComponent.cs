/*
 * Makes a material's alpha bounce between 1 and 0, taking one second for each direction on
 * unscaled real time. On destroy it puts back the material colour it started with.
 */
using UnityEngine;

public class FlashMaterialComponent : MonoBehaviour
{

	#region VARIABLES

	const float ColorAnimationDuration = 1f;
	const float ColorValueMin = 0.0f;
	const float ColorValueMax = 1f;
	private Color _initialColor;
	private Color _newColor;
	private float _startTime;
	private Material _rendererMaterial;
	private float _alphaValueFrom;
	private float _alphaValueTo;

	#endregion VARIABLES

	#region INIT

	void Awake()
	{
		_rendererMaterial = GetComponent<Renderer>().material;
		_alphaValueFrom  = ColorValueMax;
		_alphaValueTo  = ColorValueMin;
		_newColor = (_initialColor = _rendererMaterial.color);
		_startTime = Time.realtimeSinceStartup;
	}

	#endregion INIT

	#region UPDATE

	private void Update()
	{
		float time = Time.realtimeSinceStartup;
		// percent is capped at 1. Example: 0.25 s into a leg from 1 to 0 gives alpha 0.75.
		float percent = Mathf.Min((float)(time - _startTime) / (float)ColorAnimationDuration, ColorValueMax);
		_newColor.a = (ColorValueMax-percent)*_alphaValueFrom+ percent * _alphaValueTo;
		_rendererMaterial.color = _newColor;

		// At the end of each leg the direction flips: a leg that ended at 0 heads back to 1, and
		// any other end value heads to 0.
		if (percent >= ColorValueMax)
		{
			_startTime = time;
			_alphaValueFrom = _newColor.a;
			_alphaValueTo = _alphaValueFrom <= ColorValueMin ? ColorValueMax : ColorValueMin;
		}

	}

	#endregion UPDATE

	#region DESTROY

	void OnDestroy ()
	{
		_rendererMaterial.color = _initialColor;
	}

	#endregion DESTROY
}
