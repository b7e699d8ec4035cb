using System;
using UnityEngine;
using UnityEngine.UI;

// The tooltip over a damaged defense or titan of the alliance defense editor: shows the repair cost; OnRepair runs the callback.
public class DefenseRepairTooltip : MonoBehaviour {
	public static DefenseRepairTooltip LAST_TOOLTIP;
	public Text costText;

	GameObject _target;
	Action _callback;

	public void Init(GameObject defense, int cost, bool isTitan, Action callback) {
		LAST_TOOLTIP = this;
		_target = defense;
		_callback = callback;
		if (costText != null) costText.text = cost.ToString();
		LateUpdate();
	}

	void LateUpdate() {
		if (_target == null) {
			destroy();
			return;
		}
		GetComponent<RectTransform>().anchoredPosition3D = Tools.GetScreenPositionFromWorldPosition(_target.transform.position, Screen.height / 10f);
	}

	public void OnRepair() {
		if (_callback != null) _callback();
		destroy();
	}

	public void destroy() {
		if (LAST_TOOLTIP == this) LAST_TOOLTIP = null;
		Destroy(gameObject);
	}
}
