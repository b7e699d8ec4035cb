/*
 * Plays an intro of image groups that appear one at a time and then hands control back through
 * callbacks. Start places each image off-centre, alternating left and right, at alpha 0. Once Init
 * arms the sequence, Update runs DoNextStep whenever Time.time reaches the scheduled moment, and
 * each step fades in one image and slides it to the centre. After the last image, the parent group
 * fades, and IntroFinished calls the end callback and destroys the object. A tap during the
 * animation snaps every image into place and jumps to the final fade, while a tap at any other
 * time ends the intro at once.
 */
using UnityEngine;

public class Intro : MonoBehaviour
{
	public static Intro		Instance = null;

	[Header("Animations")]
	public bool				StartFromLeft = true;
	[Range(0f, 1f)]
	public float			ScreenPercentagePosition = 0.2f;
	public float			AnimTime = 0.5f;
	public float			ReadingDelayTime = 1f;
	public float			LastReadingDelayTime = 1f;

	public CanvasGroupFader[]	ImageGrpArray;
	public CanvasGroupFader		ParentGrp;

	private System.Action	_startFadeCallback;
	private System.Action	_endFadeCallback;

	/// <summary>
	/// This is an absolute Time.time. Each step adds to it rather than resetting it from the
	/// current time.
	/// </summary>
	private float			_timeToNextStep;
	private bool			_doAnimation;
	/// <summary>
	/// Index of the next image to show. A value equal to ImageGrpArray.Length means the parent fade
	/// comes next.
	/// </summary>
	private int				_step;

	private Coroutine		_coroutine;

	void	Awake()
	{
		Instance = this;
	}

	void	Start()
	{
		Vector3 pos = Vector3.zero;
		// For example, a screen width of 1000 with a percentage of 0.2 gives 200, so images sit at
		// x -200, +200, -200 and so on when StartFromLeft starts true.
		float posX = Screen.width * ScreenPercentagePosition;

		for (int i = 0, len = ImageGrpArray.Length; i < len; ++i)
		{
			pos.x = StartFromLeft ? -posX : +posX;
			ImageGrpArray[i].transform.localPosition = pos;
			ImageGrpArray[i].canvasGroup.alpha = 0f;
			// Flipping the field itself leaves StartFromLeft changed after Start.
			StartFromLeft = !StartFromLeft;
		}
	}

	void	OnDestroy()
	{
		Instance = null;
	}

	void Update()
	{
		if (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Began)
		{
			if (_doAnimation == true)
			{
				int len = ImageGrpArray.Length;

				for (int i = 0; i < len; ++i)
				{
					CanvasGroupFader item = ImageGrpArray[i];
					item.transform.localPosition = Vector3.zero;
					item.canvasGroup.alpha = 1f;
					LeanTween.cancel(item.gameObject);

					if (i >= _step)
					{
						bool isEnd = i == len;
		
						AnalyticsManager.Instance.Intro(i + 1, isEnd);
					}
				}

				// Setting _step to the array length makes the following DoNextStep take its last
				// branch and start the parent fade immediately.
				_step = len;
				DoNextStep();
			}
			else
			{
				CancelCoroutine();
				IntroFinished();
			}
		}

		if (_doAnimation == false)
			return;

		if (Time.time >= _timeToNextStep)
			DoNextStep();
	}

	public void			Init(System.Action startFadeCallback, System.Action endFadeCallback)
	{
		this._startFadeCallback = startFadeCallback;
		this._endFadeCallback = endFadeCallback;
		this._doAnimation = true;
		this._step = 0;
		this._timeToNextStep = Time.time + 1f;
	}

	private void		DoNextStep()
	{
		bool isLast = _step == ImageGrpArray.Length;

		AnalyticsManager.Instance.Intro(_step + 1, isLast);

		CancelCoroutine();
		if (isLast == true)
		{
			_doAnimation = false;
			if (_startFadeCallback != null)
				_startFadeCallback();
			_coroutine = StartCoroutine(ParentGrp.StartFade(0f, 1f, (1f / AnimTime), LastReadingDelayTime, IntroFinished));
		}
		else
		{
			// The last image is followed only by AnimTime. With AnimTime 0.5 and ReadingDelayTime
			// 1, earlier images are 1.5 s apart and the final fade starts 0.5 s after the last
			// image.
			if (_step == ImageGrpArray.Length - 1)
			{
				_timeToNextStep += AnimTime;
			}
			else
			{
				_timeToNextStep += ReadingDelayTime + AnimTime;
			}

			SoundManager.instance.playSound(Sounds.SID_CINEMATIC_APPEARING_IMAGES, false);
			_coroutine = StartCoroutine(ImageGrpArray[_step].StartFade(1f, 0f, 1f / AnimTime, 0f, null));
			LeanTween.moveLocalX(ImageGrpArray[_step].gameObject, 0f, AnimTime).setEase(LeanTweenType.easeOutQuart);
		}
		++_step;
	}

	private void		IntroFinished()
	{
		if (_endFadeCallback != null)
			_endFadeCallback();
		// Destroying the object also runs OnDestroy, which clears Instance.
		Destroy(gameObject);
	}

	private void	CancelCoroutine()
	{
		if (_coroutine != null)
			StopCoroutine(_coroutine);
		_coroutine = null;
	}
}
