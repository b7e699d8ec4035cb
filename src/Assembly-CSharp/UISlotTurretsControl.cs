/*
 * Screen-space label that follows a world target and shows turrets used out of the maximum. A
 * maximum of 0 is stored as -1, which shows "no turrets". The label shows _maxTurrets -
 * _currentTurrets, so currentTurrets counts remaining turrets. LateUpdate repositions the label
 * each frame and destroys it once the target is gone.
 */
using UnityEngine;
using UnityEngine.UI;


public class UISlotTurretsControl : MonoBehaviour {

	public Transform target;

	public Text text;
	private int _currentTurrets;
	private RectTransform _myTransform;
	private int _maxTurrets;

	void OnDestroy()
	{

		target = null;
		text = null;
	}

	public int currentTurrets
	{
		get
		{
			return _currentTurrets;
		}
		set
		{
			_currentTurrets = value;
			// Any negative value shows the "no turrets" text in grey.
			if (_currentTurrets < 0)
			{
				text.text = LocalizationManager.Instance.GetText("tid_no_turrets_available");
				text.color = Color.grey;
			}
			else if(text != null)
			{
				text.text = LocalizationManager.Instance.GetText("tid_turrets")+ " " + (_maxTurrets - _currentTurrets).ToString() + "/"+ _maxTurrets.ToString();
				text.color = Color.black;
			}
		}
	}

	void Awake()
	{
		_myTransform = GetComponent<RectTransform>();
	}

	public void Init(int maxTurretsValue)
	{
		_maxTurrets = (maxTurretsValue == 0) ? -1 : maxTurretsValue;
		// The count starts at the maximum, so the label shows 0/max.
		currentTurrets = _maxTurrets;
	}

	public int UpdateMaxNumber(int v)
	{
		if (_maxTurrets < 0)
		{
			return -1;
		}
		// Shifting the count by the change in maximum keeps the used number unchanged. With max 5
		// and current 3 (2 used), v = 7 gives max 7 and current 5, still 2/7.
		int delta = v - _maxTurrets;
		_maxTurrets = (v == 0) ? -1 : v;
		currentTurrets += delta;
		return delta;
	}

	public void updatePosition()
	{
		_myTransform.anchoredPosition3D = Tools.GetScreenPositionFromWorldPosition(target.position, 10f);
	}

	void LateUpdate()
	{
		if(target == null)
		{
			// The label is removed as soon as the tracked target disappears.
			Destroy(gameObject);
			return;
		}

		updatePosition();
	}

}
