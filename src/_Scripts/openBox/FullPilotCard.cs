/*
 * Shows a pilot reward card with the class icon of the pilot's titan and the pilot's name. Animate
 * follows the artifact card's flow: it expands once, blocks the controller's screen, resizes the
 * layout, flips the card and slides the info frame in. When the slide completes, Animated shows a
 * pilot celebration popup or reports the turn to the controller.
 */
using UnityEngine;
using UnityEngine.UI;

public class FullPilotCard : IFullCard
{
	public PilotCardUI			card;
	public GameObject			infoFrameObj;
	public Image 				imgClass;
	public Text					lblName;
	private float				animSpeed;
	private float				animDelay;
	public NewForgeController	controller;
	
	public float 				maxLayoutSizeCollapsed = 693.0f;
	public float 				maxLayoutSizeExtended = 1171.0f;

	public PilotCelebrationData	celebration;

	public void Init(string pilot, bool animation = false, bool hidden = false, float aAnimSpeed = 0.3f, float delay = 0.0f)
	{
		animSpeed = aAnimSpeed;
		animDelay = delay;
		card.Init(pilot, hidden, animSpeed, delay);

		if (animation)
		{
			Animate();
		}
		else
		{
			if (hidden)
			{
				infoFrameObj.GetComponent<RectTransform>().anchoredPosition = new Vector3(-1071.0f, 0.0f, 0.0f);
			}
			else
			{
				infoFrameObj.GetComponent<RectTransform>().anchoredPosition = new Vector3(0.0f, 0.0f, 0.0f);
			}
		}
		PilotData pilotData = GameDataManager.Instance.pilots[pilot];
		// The class icon comes from the titan type that the pilot's data points to through
		// titanId.
		TitanClass titanClass = GameDataManager.Instance.titanTypes[pilotData.titanId].titanClass;
		imgClass.sprite = SharedImagesManagerEx.Instance.GetClassIcon( titanClass );
		imgClass.SetNativeSize();
		lblName.text    = LocalizationManager.Instance.GetText("tid_pilot_" + pilot + "_name");
	}
	
	override public void Pressed()
	{
		if (controller != null)
		{
			controller.CardPressed(gameObject);
		}
		else
		{
			Animate();
		}
	}
	
	override public void Animate()
	{
		float originalSize;
		float targetSize;
		// extended keeps the expansion to a single run.
		if (extended)
		{
			return;
		}
		else
		{
			extended = true;
		}
		originalSize = maxLayoutSizeCollapsed;
		targetSize = 1171.0f;
		
		if (controller != null)
		{
			controller.BlockScreen();
		}
		
		LayoutElementResize resizer = GetComponent<LayoutElementResize>();
		// The resizer is used without a null check here, so the GameObject needs a
		// LayoutElementResize component.
		StartCoroutine(resizer.StartResize(targetSize, originalSize, (targetSize - originalSize) / animSpeed, animDelay + animSpeed));
		
		card.Pressed();
		infoFrameObj.GetComponent<RectTransform>().anchoredPosition = new Vector3(-1071.0f, 0.0f, 0.0f);
		LeanTween.move(infoFrameObj.GetComponent<RectTransform>(), new Vector3(0.0f, 0.0f, 0.0f), animSpeed).
			setOnComplete( Animated ).
				setEase(LeanTweenType.linear).setDelay(animDelay+animSpeed).useEstimatedTime = true;
	}
	
	public void Animated()
	{
		if(controller != null)
		{
			if(celebration != null)
			{
				// PieceTurned is handed to the popup as its callback.
				PopupManager.Instance.ShowPilotCelebrationPopup(celebration, gameObject, PieceTurned);
			}
			else
			{
				controller.PieceTurned();
			}
		}
	}

	public void PieceTurned()
	{
		if (controller != null)
		{
			controller.PieceTurned();
		}
	}
}
