using System;
using UnityEngine;
using UnityEngine.UI;

// A toggle that shows its 'on' or 'off' object by its state and tells callBack when it is switched on.
public class BtnTgglSwitchOnOff : MonoBehaviour
{
	public GameObject on;
	public GameObject off;
	public Action<Toggle> callBack;

	private Toggle _toggle;

	void Start()
	{
		_toggle = GetComponent<Toggle>();
		_toggle.onValueChanged.AddListener(OnValueChanged);
		Switch(_toggle.isOn);
	}

	void OnValueChanged(bool isOn)
	{
		Switch(isOn);
		if (isOn && callBack != null)
			callBack(_toggle);
	}

	void Switch(bool isOn)
	{
		on.SetActive(isOn);
		off.SetActive(!isOn);
	}
}
