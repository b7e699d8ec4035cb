/*
 * Flips a card-like element. Init shows the back, and Pressed turns the element to 90 degrees
 * about y. FirstStep swaps the back for the data at that edge-on angle and turns on to 180
 * degrees, after which the stored callback runs.
 */
using System;
using UnityEngine;

public class TurnableForgeElement : MonoBehaviour
{

	public GameObject background;
	public GameObject data;
	public float time = 0.4f;

	Action callback;


	void OnDestroy()
	{
		background = null;
		data = null;
		callback = null;
	}

	public void Init(Action aCallback)
	{
		callback = aCallback;
		background.gameObject.SetActive(true);
		data.gameObject.SetActive(false);
		transform.localRotation = Quaternion.identity;
	}

	public void Pressed()
	{
		LeanTween.rotateLocal(gameObject, Vector3.up * 90, time).setOnComplete(FirstStep);
	}

	public void FirstStep()
	{
		background.gameObject.SetActive(false);
		data.gameObject.SetActive(true);
		LeanTween.rotateLocal(gameObject, Vector3.up * 180, time).setOnComplete(TurnComplete);
	}

	public  void TurnComplete()
	{
		if (callback != null)
		{
			callback();
		}
	}
}
