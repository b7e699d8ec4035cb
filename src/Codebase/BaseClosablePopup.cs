/*
 * Keeps ClosePressedHandler registered with ReturnHandlersManager while the popup is enabled,
 * passing IsForceRegister along; subclasses override both. ClosablePopup's handler hides popUp
 * when it is active.
 */
using UnityEngine;

public class BaseClosablePopup : MonoBehaviour {

	private void OnEnable() {
		ReturnHandlersManager.RegisterHandler(ClosePressedHandler, IsForceRegister());
	}

	private void OnDisable() {
		ReturnHandlersManager.UnRegisterHandler(ClosePressedHandler);
	}

	public virtual bool ClosePressedHandler () {
		return true;
	}

	public virtual bool IsForceRegister () {
		return false;
	}
}

public class ClosablePopup : BaseClosablePopup {
	public GameObject popUp;

	public override bool ClosePressedHandler () {
		if (popUp.activeSelf) {
			popUp.SetActive(false);
		}
		return true;
	}
}
