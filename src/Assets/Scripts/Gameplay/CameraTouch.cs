/*
 * Start hands rendering from the main camera, if one exists, to this object's camera.
 */
using UnityEngine;

public class CameraTouch : MonoBehaviour
{
	private void Start()
	{
		if (!(Camera.main == null))
		{
			Camera.main.enabled = false;
			GetComponent<Camera>().enabled = true;
		}
	}
}
