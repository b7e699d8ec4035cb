using UnityEngine;

public class SizeTween : MonoBehaviour {

	public float duration = 2.0f;
	public float targetSize = 0.8f;
	
	void OnEnable()
	{
		gameObject.transform.localScale = Vector3.one;
		LeanTween.scale(gameObject, Vector3.one*targetSize, duration).setLoopPingPong();
	}
	
	void OnDisable()
	{
		#if !UNITY_METRO
		LeanTween.cancel(gameObject);
		#endif
	}
}
