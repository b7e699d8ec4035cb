/*
 * Shows an XP reward with its amount. The labels are filled before any animation starts. The
 * callback then runs when the info frame's slide completes, or at once when there is no animation.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class FullXpCard : MonoBehaviour 
{
	public XpCard		card;
	public GameObject	infoFrameObj;
	public Text			lblName;
	public Text			lblLevel;

	public void Init( int xp, bool animation = false, float animSpeed = 0.3f, float delay = 0.0f, Action callback = null )
	{
		card.Init( animation, animSpeed, delay );
		
		lblName.text    = LocalizationManager.Instance.GetText("tid_xp_reward");
		lblLevel.text   = xp.ToString();
		
		if (animation)
		{
			card.Pressed();
			
			infoFrameObj.GetComponent<RectTransform>().anchoredPosition = new Vector3(-1071.0f, 0.0f, 0.0f);
			LeanTween.move( infoFrameObj.GetComponent<RectTransform>(), new Vector3(0.0f, 0.0f, 0.0f), animSpeed )
				.setEase(LeanTweenType.linear)
				.setDelay( delay + animSpeed)
				.setUseEstimatedTime(true)
				.setOnComplete(() => 
				               {
									// The completion lambda checks callback itself, so passing
									// null is allowed.
									if (callback != null)
									{
										callback();
									}
								});
		}
		else
		{
			infoFrameObj.GetComponent<RectTransform>().anchoredPosition = new Vector3(0.0f, 0.0f, 0.0f);
			
			if (callback != null)
			{
				callback();
			}
		}
	}
}
