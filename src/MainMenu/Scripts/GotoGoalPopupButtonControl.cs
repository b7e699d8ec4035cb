/*
 * A UI button that plays the normal click and then calls GoalsManager.GoToGoalsPressed; while
 * alive it is also the static instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class GotoGoalPopupButtonControl : MonoBehaviour
{
	public static GotoGoalPopupButtonControl instance;

	public GameObject notificationObj;
	public Text notificationText;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public void Pressed()
	{
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		GoalsManager.instance.GoToGoalsPressed();
	}
}
