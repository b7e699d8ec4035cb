/*
 * Shows an artifact reward card with its rarity color, rarity label and name. Animate expands the
 * card only once: it blocks the controller's screen, resizes the layout from
 * maxLayoutSizeCollapsed to 1171, flips the card and slides the info frame in. When the slide
 * completes, Animated opens a celebration popup or reports the turn to the controller. Without a
 * controller, Pressed animates the card directly; with one, the press goes through
 * controller.CardPressed.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class FullCardArtifact : IFullCard
{
	public Image[]				rarityImages;
	public ArtifactCard 		card;
	public GameObject       	infoFrameObj;
	public Text				    lblName;
	public Text				    lblRarity;
	public NewForgeController	controller;
	private float				animSpeed;
	private float				animDelay;

	public float 				maxLayoutSizeCollapsed = 693.0f;
	public float 				maxLayoutSizeExtended = 1171.0f;

	public ArtifactCelebrationData 	celebration;
	public Button 					btn;

	public void Init(Artifact artifact, bool animation = false, bool hidden = false, float aAnimSpeed = 0.3f, float delay = 0.0f)
	{
		animSpeed = aAnimSpeed;
		animDelay = delay;
		card.Init(artifact, hidden, animSpeed, delay);
		if (animation)
		{
			Animate();
		}
		else
		{
			if (hidden)
			{
				// Hidden cards keep the info frame at x = -1071 until Animate slides it in.
				infoFrameObj.GetComponent<RectTransform>().anchoredPosition = new Vector3(-1071.0f, 0.0f, 0.0f);
			}
			else
			{
				infoFrameObj.GetComponent<RectTransform>().anchoredPosition = new Vector3(0.0f, 0.0f, 0.0f);
			}
		}
		Color rarityColor = Artifact.GetRarityColor(artifact);
		foreach (Image rarityImage in rarityImages)
		{
			rarityImage.color = rarityColor;
		}
		// Keys are lower-cased, e.g. a rarity named Epic gives tid_artifact_rarity_epic; the shown
		// text is upper-cased.
		lblRarity.text = LocalizationManager.Instance.GetText("tid_artifact_rarity_" + artifact.rarity.ToString().ToLower()).ToUpper();
		lblName.text = LocalizationManager.Instance.GetText("tid_artifact_" + artifact.name).ToUpper();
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

		// extended makes the expansion happen once; later presses, and Init with animation, do
		// nothing after that.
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
		if (resizer)
		{
			// The rate is distance over animSpeed: with defaults, (1171 - 693) / 0.3 ≈ 1593 per
			// second. It starts after animDelay + animSpeed, the same delay as the frame slide.
			StartCoroutine(resizer.StartResize(targetSize, originalSize, (targetSize - originalSize) / animSpeed, animDelay + animSpeed));
		}
		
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
				PopupManager.Instance.ShowArtifactCelebrationPopup(celebration, gameObject, PieceTurned);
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
