/*
 * Starts an endless coroutine on Awake. Each pass launches an iTween rotation about the z axis,
 * then waits timeWaiting seconds.
 */
using System.Collections;
using UnityEngine;

public class StepRotation : MonoBehaviour {

	public float amountPerTurn = 0.0f;
	public float timePerTurn = 0.0f;
	public float timeWaiting = 0.0f;
	
	void Awake()
	{
		StartCoroutine(Rotate());
	}
	
	void Update() {}

	public IEnumerator Rotate()
	{

		while(true)
		{
			// Each call starts a new relative tween, so rotation accumulates from turn to turn.
			iTween.RotateBy(gameObject, Vector3.forward*amountPerTurn, timePerTurn);
			yield return new WaitForSeconds(timeWaiting);
		}

	}
}
