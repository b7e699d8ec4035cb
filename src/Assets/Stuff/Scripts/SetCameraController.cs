/*
 * On Start, registers this object's Camera with CameraManager under cameraType.
 */
using UnityEngine;

public class SetCameraController : MonoBehaviour {

	public CameraType cameraType;

	void Start () {
		CameraManager.Instance.SetCamera (GetComponent<Camera> (), cameraType);
	}
	

}
