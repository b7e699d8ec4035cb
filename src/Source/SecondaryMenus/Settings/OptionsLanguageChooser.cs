/*
 * Builds one flag per entry in AVAILABLE_LANGUAGES the first time Init runs, names each flag by
 * its language code, then selects the current language and jumps the scroll to it. SetSelected
 * keeps a single selection and tweens the scroll to the chosen flag. SetPressed and Close report
 * back to OptionsController.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class OptionsLanguageChooser : MonoBehaviour 
{
	public GameObject flagPrefab;
	public ScrollRect Scroll;
	public float ScrollSpeed;
	
	OptionsController controller;
	OptionsLanguageFlag selected;
	/// <summary>
	/// Child count minus one, used as the divisor for the normalized scroll position; 0 means the
	/// flags are not built yet.
	/// </summary>
	float _languagesCount;

	void OnDestroy()
	{
		Scroll = null;
		controller = null;
		flagPrefab = null;
	}

	public void Init (string language, OptionsController aController) 
	{
		controller = aController;
		if (_languagesCount == 0) 
		{
			Debug.Log(GameDataManager.Instance.GetGlobal(GLOBAL.AVAILABLE_LANGUAGES));
			foreach (var item in GameDataManager.Instance.GetGlobal(GLOBAL.AVAILABLE_LANGUAGES).AsObject) 
			{
				GameObject flag = Instantiate (flagPrefab) as GameObject;
				flag.name = item.Key;
				flag.transform.SetParent (Scroll.content);
				flag.transform.localScale = Vector3.one;
				flag.transform.localPosition = Vector3.zero;
				flag.transform.localRotation = Quaternion.identity;
				
				flag.GetComponent<OptionsLanguageFlag>().Init (item.Key, this);
			}
			// For example, 5 flags give 4, so the flag at sibling index 2 maps to 0.5.
			_languagesCount = Scroll.content.childCount - 1f;
		}

		// Finding the child by name works because each flag was named with its language key.
		OptionsLanguageFlag selectedFlag = Scroll.content.FindChild(language).GetComponent<OptionsLanguageFlag>();
		selectedFlag.Pressed();

		// Any running tween is cancelled so it does not override this jump.
		LeanTween.cancel(Scroll.gameObject);
		Scroll.horizontalNormalizedPosition = selectedFlag.transform.GetSiblingIndex() / _languagesCount;
	}

	public void SetPressed() 
	{
		controller.SetLanguagePressed(selected.lang);
		
	}

	public void SetSelected (OptionsLanguageFlag aSelected) 
	{
		// The previous flag is deselected first, so only one shows as selected.
		if (selected != null) 
		{
			selected.Deselected();
		}
		selected = aSelected;
		selected.Selected();
		
		LeanTween.cancel (Scroll.gameObject);
		float endValue = selected.transform.GetSiblingIndex() / _languagesCount;
		// The tween time is the distance between the flag's x and the content offset, divided by
		// ScrollSpeed.
		float dist = Mathf.Abs (selected.transform.localPosition.x + Scroll.content.localPosition.x);
		float time = dist / ScrollSpeed;;
		LeanTween.value (Scroll.gameObject, (float v) => {
			Scroll.horizontalNormalizedPosition = v;
		}, Scroll.horizontalNormalizedPosition, endValue, time).setEase (LeanTweenType.easeOutCubic);
	}

	public void Close() 
	{
		controller.LanguageClosed();
	}
}
