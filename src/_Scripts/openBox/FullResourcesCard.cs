/*
 * Shows one resource reward: titanium if t is positive, otherwise uranium if u is positive,
 * otherwise credits. When animated, the card flips and the info frame slides in from x = -1071
 * after delay + animSpeed, and the callback runs when that slide completes. Without animation, the
 * callback runs at once, before the labels are filled.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class FullResourcesCard : MonoBehaviour 
{
	public ResourcesCard	card;
	public GameObject		infoFrameObj;
	public Text				lblName;
	public Text				lblNumber;

	public void Init( int t, int u, int c, bool animation = false, float animSpeed = 0.3f, float delay = 0.0f, Action callback = null )
	{
		card.Init( t, u, c, animation, animSpeed, delay );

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

		// Only one resource is shown. For example, t 0, u 5, c 100 shows uranium 5, and the
		// credits are not displayed.
		if( t > 0 )
		{
			lblName.text    = LocalizationManager.Instance.GetText("tid_titanium_name");
			lblNumber.text  = t.ToString();
		}
		else if( u > 0 )
		{
			lblName.text    = LocalizationManager.Instance.GetText("tid_uranium_name");

			lblNumber.text  = u.ToString();
		}
		else
		{
			lblName.text    = LocalizationManager.Instance.GetText("tid_credits_name"); 
			lblNumber.text  = c.ToString();
		}
	}
}
