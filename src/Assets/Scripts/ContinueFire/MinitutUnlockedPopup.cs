/*
 * Shows a popup announcing an unlocked item. Init picks an icon by a one-based id and fills the
 * title and description from localization. Enabling the object slides its RectTransform to the
 * origin with an overshoot ease. AnimateDown slides it two screen heights down and deactivates the
 * object when that tween completes.
 */
using UnityEngine;
using UnityEngine.UI;

public class MinitutUnlockedPopup : MonoBehaviour
{

	public Text titleText;
	public Text descriptionText;
	public Image buildingImage;
	public Sprite[] buildingsIcons;
	private RectTransform _myRectT;


	private void OnDestroy()
	{
		_myRectT = null;
		titleText = null;
		descriptionText = null;
		CleanUpUtils.CleanUp(ref buildingImage);
		CleanUpUtils.CleanUp(ref buildingsIcons);
	}


	public void Init(string tid_description, int minitutId)
	{
		// minitutId is one-based: id 1 picks buildingsIcons[0], and an id of 0 or above the array
		// length throws.
		buildingImage.sprite = buildingsIcons[minitutId - 1];

		// Every icon except id 3 is resized to its sprite's native size; id 3 keeps the Image's
		// authored size.
		if (minitutId != 3)
			buildingImage.SetNativeSize();

		descriptionText.text = LocalizationManager.Instance.GetText(tid_description);
		// The title key is the description key with "_title" appended, so key "x" gives "x_title".
		titleText.text = LocalizationManager.Instance.GetText(tid_description + "_title");
	}


	void OnEnable()
	{
		_myRectT = GetComponent<RectTransform>();

		AnimateUp();
	}

	private void AnimateUp()
	{
		LeanTween.move(_myRectT, Vector3.zero, 0.6f).setEase(LeanTweenType.easeOutBack);
	}

	private void AnimateDown()
	{
		_myRectT = GetComponent<RectTransform>();

		LeanTween.move(_myRectT, -(Vector2.up * (Screen.height) * 2) , 0.3f).setEase(LeanTweenType.easeInBack).onComplete = TurnThisOff;
	}

	private void TurnThisOff()
	{
		gameObject.SetActive(false);
	}

}
