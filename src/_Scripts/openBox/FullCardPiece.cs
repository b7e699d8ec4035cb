/*
 * Shows a titan part reward card. Init fills its color, rarity, collection name and class icon
 * from a PlayerTitanPart. Animate plays an implode effect and continues 0.1 s later into
 * ContinueAnimate, which expands the card once and flips it. If the card has an effect,
 * ContinueAnimate waits 1.33 s for the explode effect before sliding the info frame and resizing.
 * While a controller is set, Update scales the card each frame by its horizontal distance from the
 * screen center, using the resting scale recorded in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class FullCardPiece : IFullCard 
{
	public Image[] 				rarityImages;
	public CardPiece			card;
	public GameObject			infoFrameObj;
	public Text					lblName;
	public Text					lblRarity;
	public Image                imgClass;
	public NewForgeController	controller;
	private float				animSpeed;
	private float				delay;
	public float				initialPosY;
	public float				initialScale;
	private UnityEngine.UI.LayoutElement layoutElement;
	private LayoutElementResize layoutElementResizer;

	public Button				button;
	public ParticleSystem		implodeFX;
	public ParticleSystem		explodeFX;
	
	/// <summary>
	/// Kept from Init so that Explode can take the part's color.
	/// </summary>
	PlayerTitanPart _ptp;
	
	public float 				maxLayoutSizeCollapsed = 693.0f;
	public float 				maxLayoutSizeExtended = 1171.0f;
	
	public float				minScale = 0.5f;

	void Start()
	{
		layoutElement = GetComponent<UnityEngine.UI.LayoutElement>();
		layoutElementResizer = GetComponent<LayoutElementResize>();
		initialPosY = transform.localPosition.y;
		// Recorded in Start, so Update's lerp returns to the card's resting scale.
		initialScale = transform.localScale.y;
	}

	public void Init(PlayerTitanPart ptp, NewForgeController aController = null, bool animation = false, bool hidden = false, float aAnimSpeed = 0.3f, float aDelay = 0.0f)
	{
		// extended is reset so that a reused card can expand again. Visible cards that are not
		// animated set it to true, so they count as already open.
		extended = false;

		card.Init(ptp, aController, hidden, aAnimSpeed, aDelay);
		controller = aController;
		animSpeed = aAnimSpeed;
		delay = aDelay;
		_ptp = ptp;
		
		if (animation)
		{
			// The animated path goes through Pressed, so with a controller the controller decides
			// when to expand.
			Pressed();
		}
		else
		{
			if (hidden)
			{
				infoFrameObj.GetComponent<RectTransform>().anchoredPosition = new Vector3(-1071.0f, 0.0f, 0.0f);
			}
			else
			{
				extended = true;
				infoFrameObj.GetComponent<RectTransform>().anchoredPosition = new Vector3(0.0f, 0.0f, 0.0f);
			}
		}

		var titanPartColor = TitanPart.GetColorForThisPiece(ptp);
		foreach(Image rarityShape in rarityImages)
		{
			rarityShape.color = titanPartColor;
		}
		lblRarity.text = LocalizationManager.Instance.GetText("tid_titan_rarity_" + ptp.rarity.ToString().ToLower()).ToUpper();
		
		// The name comes from the collection matching the part's class, category, attack type and
		// modification; the key uses that collection's id.
		TitanCollectionData titanCollectionData = GameDataManager.Instance.GetTitanCollectionData(ptp.titanPart.titanClass, ptp.titanPart.titanCategory, ptp.titanPart.attackType, ptp.titanPart.partModification);
		lblName.text    = LocalizationManager.Instance.GetText("tid_collections_name_" + titanCollectionData.id).ToUpper();
		
		if (imgClass != null)
		{
			imgClass.sprite = SharedImagesManagerEx.Instance.GetClassIcon (ptp.titanPart.titanClass);
			imgClass.SetNativeSize ();
		}
	}

	public override void Pressed()
	{
		Debug.Log("Pressed " + gameObject.name);

        if (controller != null)
		{
			controller.CardPressed(gameObject);
		}
		else
		{

            Animate();
		}
	}
	
	public override void Animate()
	{
		if (implodeFX != null)
		{
			Implode();
		}
		else
		{
			ContinueAnimate();
		}
	}

	void Implode()
	{
		implodeFX.Play();
		// Invoke finds ContinueAnimate by name, so the method must keep that name.
		Invoke("ContinueAnimate", 0.1f);	
	}
	
	public void ContinueAnimate()
	{
		// Repeated calls return here before blocking the screen again.
		if (extended)
		{
			return;
		}
		
		if (controller != null)
		{
			controller.BlockScreen();
		}

		extended = true;
		float originalSize;
		float targetSize;

		originalSize = maxLayoutSizeCollapsed;
		targetSize = 1171.0f;
		
		card.Pressed();
		infoFrameObj.GetComponent<RectTransform>().anchoredPosition = new Vector3(-1071.0f, 0.0f, 0.0f);

		
		// Cards with an effect delay the explode burst, the frame slide and the resize by 1.33 s;
		// other cards start them at once.
		float waitForExplode = card.hasEffect ? 1.33f : 0;
		
		if (explodeFX)
		{ 
			if (card.hasEffect)
			{
				Invoke ("Explode", waitForExplode);	
			}
			else{
				Explode();
				
			}
		}

		// Example: delay 0, animSpeed 0.3 and an effect give a slide that starts at 0 + 0.3 + 1.33
		// = 1.63 s.
		LeanTween.move(infoFrameObj.GetComponent<RectTransform>(), new Vector3(0.0f, 0.0f, 0.0f), animSpeed).setEase(LeanTweenType.linear).setDelay(delay+animSpeed+waitForExplode).useEstimatedTime = true;

		LayoutElementResize resizer = GetComponent<LayoutElementResize>();
		if (resizer != null)
		{
			StartCoroutine(resizer.StartResize(targetSize, originalSize, (targetSize - originalSize) / animSpeed, delay + animSpeed + waitForExplode));
		}
	}

	void Explode()
	{
		var col = TitanPart.GetColorForThisPiece(_ptp);
		// Tints the burst with the part's color at half alpha (128/256 = 0.5).
		col.a = 128.0f/256.0f;
		Color color = col; 
		explodeFX.startColor = color;
		explodeFX.Play();
		// The sound plays at the particle system's playback speed.
		SoundManager.instance.playSound(Sounds.SID_REWARD_FX_END, explodeFX.playbackSpeed);
	}

	void Update()
	{
		// Only cards with a controller are rescaled.
		if (controller != null)
		{
			Vector2 screenCenter = RectTransformUtility.WorldToScreenPoint(Camera.main, transform.position);
			
			// Pieza de la izquierda
			float distToCenter = screenCenter.x - (Screen.width * 0.5f);

			// Cuanto mas lejos del centro, menos
			float sizeValue = 1 - Mathf.Clamp((Mathf.Abs(distToCenter) / 350.0f), 0.0f, 1.0f);

			// Desplazar eje Y segun tamaño
			float posY = Mathf.Lerp(initialPosY + 350.0f, initialPosY, sizeValue);

			// El tamaño depende de la distancia al centro
			float newScale = Mathf.Lerp(minScale, initialScale, sizeValue);
			Vector3 newScaleVector = Vector3.one * newScale;

			float newWidth = extended ? maxLayoutSizeExtended*(newScale/initialScale) : maxLayoutSizeCollapsed*(newScale/initialScale);
			// Example: initialScale 1, minScale 0.5, and a card 175 px from the center give
			// sizeValue 0.5 and scale 0.75. At 350 px or more, the scale stays at 0.5.
			transform.transform.localScale = newScaleVector;
		}
	}
}
