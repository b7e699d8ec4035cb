/*
 * Shows what a reward unlocks: a fixed title and the localized name of whatUnlocked, with an
 * optional flip and an info frame slide.
 */
using UnityEngine;
using UnityEngine.UI;

public class FullUnlockCard : MonoBehaviour 
{
	public UnlockCard		card;
	public GameObject		infoFrameObj;
	public Text				lblName;
	public Text				lblWhatUnlocked;

	public void Init( string whatUnlocked, bool animation = false, float animSpeed = 0.3f, float delay = 0.0f )
	{
		card.Init( animation, animSpeed, delay );
		
		if (animation)
		{
			card.Pressed();
			
			// The frame starts at x = -1071 and reaches 0 after delay + animSpeed plus the tween
			// time.
			infoFrameObj.GetComponent<RectTransform>().anchoredPosition = new Vector3(-1071.0f, 0.0f, 0.0f);
			LeanTween.move( infoFrameObj.GetComponent<RectTransform>(), new Vector3(0.0f, 0.0f, 0.0f), animSpeed ).setEase(LeanTweenType.linear).setDelay( delay + animSpeed).useEstimatedTime = true;
		}
		else
		{
			infoFrameObj.GetComponent<RectTransform>().anchoredPosition = new Vector3(0.0f, 0.0f, 0.0f);
		}

		lblName.text = LocalizationManager.Instance.GetText("tid_unlocked_title");
		// The key is tid_ + whatUnlocked + _name, with the string used as given.
		lblWhatUnlocked.text = LocalizationManager.Instance.GetText("tid_" + whatUnlocked + "_name");
	}
}
