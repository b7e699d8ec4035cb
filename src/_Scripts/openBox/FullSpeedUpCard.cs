/*
 * Shows a speed-up reward: a fixed title, a name keyed by the numeric type, and the count shown as
 * x plus the number.
 */
using UnityEngine;
using UnityEngine.UI;

public class FullSpeedUpCard : MonoBehaviour 
{
	public SpeedUpCard		card;
	public GameObject		infoFrameObj;
	public Text				lblName;
	public Text				lblSpecificName;
	public Text				lblNumber;
	
	public void Init( int type, int number, bool animation = false, float animSpeed = 0.3f, float delay = 0.0f )
	{
		card.Init( animation, animSpeed, delay );

		if (animation)
		{
			card.Pressed();
			
			infoFrameObj.GetComponent<RectTransform>().anchoredPosition = new Vector3(-1071.0f, 0.0f, 0.0f);
			// Animated cards flip, then slide the info frame in from x = -1071 after delay +
			// animSpeed.
			LeanTween.move( infoFrameObj.GetComponent<RectTransform>(), new Vector3(0.0f, 0.0f, 0.0f), animSpeed ).setEase(LeanTweenType.linear).setDelay( delay + animSpeed).useEstimatedTime = true;
		}
		else
		{
			infoFrameObj.GetComponent<RectTransform>().anchoredPosition = new Vector3(0.0f, 0.0f, 0.0f);
		}
			
		lblName.text          = LocalizationManager.Instance.GetText("tid_speedup_title");
		// Example: type 2 gives the key tid_2_speedup_name.
		lblSpecificName.text  = LocalizationManager.Instance.GetText("tid_" + type.ToString() + "_speedup_name");
		// number 3 shows as x3.
		lblNumber.text        = "x" + number.ToString();
	}
}
