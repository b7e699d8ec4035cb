/*
 * Points a tutorial arrow on a UI canvas at a screen point, a point on the y = 0 plane or an
 * object. It rotates and mirrors the arrow by orientation and keeps its inner arrow bouncing
 * through LeanTween moves whose completion callbacks start each other. Init or InitManuall sets
 * the placement and starts the bounce. LateUpdate then recomputes the target's screen point every
 * frame so the arrow keeps up with it. With isManuall set, Start runs its own bounce and
 * LateUpdate and OnDisable return at once; otherwise OnDisable stops the bounce, resets the inner
 * arrow and destroys any ground marker.
 */
using UnityEngine;

public class ArrowControl : MonoBehaviour 
{

	public bool isManuall;

	public RectTransform myRectTransform;
	/// <summary>
	/// Finds the child named "Arrow" once and caches it; this inner piece bounces and carries the
	/// rest offset, while myRectTransform is placed and rotated as a whole.
	/// </summary>
	public RectTransform ArrowRect
	{
		get
		{
			if (_arrowRect == null) 
            {
				_arrowRect = myRectTransform.Find("Arrow").GetComponent<RectTransform>();
			}
			return _arrowRect;
		}
	}


	private Vector2 _initialPosition;
	/// <summary>
	/// Raw Init argument, kept so LateUpdate can re-project (x, 0, y) for 3D arrows each frame.
	/// </summary>
	private Vector2 _initialGivenPosition;
	private Arrow _arrow;
	private GameObject _gridArrow;
	private bool _is3d;
	private GameObject _obj;

	public RectTransform arrowToPosition;
	private RectTransform _arrowRect;

	private bool _checkForClick;

    private Quaternion rotations;
	private Vector3 _initPos;

	private void OnDestroy()
	{
		_arrow = null;
		_gridArrow = null;
		_obj = null;
		myRectTransform = null;
	}

	private void Start()
	{
		if (isManuall) 
		{
			_initPos = ArrowRect.anchoredPosition3D;
			onCompleteJump01Manuall ();
		}
	}


    
    /// <summary>
    /// A disabled arrow hides this object and returns before any state is stored. Otherwise the
    /// target point is the 2D position as given, or the projection of (x, 0, y) for 3D, or the
    /// projection of obj when objectName is non-empty, which needs obj. The arrow then steps away
    /// from that point by distance along the orientation. For example "right" with distance 200 and
    /// a target at (300, 400) gives (500, 400), a rotation of -90 and the inner arrow mirrored on
    /// x.
    /// </summary>
    public void Init(Vector2 position, Arrow arrow, bool is3d, bool gridArrow = true, GameObject obj = null)
	{

		// Stops tweens registered on this object by an earlier Init before reconfiguring.
		LeanTween.cancel (gameObject);
		if (!arrow.enabled) 
		{
			gameObject.SetActive (false);
			return;
		}

		_initialGivenPosition = position;

        _is3d = is3d;
		_arrow = arrow;
		_obj = obj;
		Vector2 screenPositionByDefault = Vector2.zero;

		if (is3d)
		{
			screenPositionByDefault = Tools.GetScreenPositionFromWorldPosition (new Vector3 (position.x, 0f, position.y), 0f);

			if (gridArrow) 
			{
				// Ground marker placed 0.01 above the plane under the target; OnDisable destroys
				// it.
				_gridArrow = ObjectsInstantiator.LoadObject (TutorialManager.instance.arrowGridPrefab, new Vector3 (position.x, 0.01f, position.y), Quaternion.identity);
			}
		}
		else
		{
			screenPositionByDefault = position;
		}


		if (arrow.objectName != string.Empty)
		{
			screenPositionByDefault = Tools.GetScreenPositionFromWorldPosition (obj.transform.position, 0f);
		}

		_initialPosition = screenPositionByDefault;
		arrowToPosition.anchoredPosition3D = new Vector3(_arrow.x_move + 124.5f, arrowToPosition.anchoredPosition3D.y, arrowToPosition.anchoredPosition3D.z); //this one is for "arrow" game object's shift
		switch (arrow.orientation) 
		{
		case "up":
			{
				ArrowRect.localScale = new Vector3 (1, 1, 1);
				myRectTransform.rotation = rotations = Quaternion.Euler (0f, 0f, 0f);
				_initialPosition = new Vector2 (screenPositionByDefault.x, screenPositionByDefault.y + arrow.distance);
			}
			break;
		case "down":
			{
				ArrowRect.localScale = new Vector3 (1, 1, 1);
				myRectTransform.rotation = rotations = Quaternion.Euler (0f, 0, -180f);
                _initialPosition = new Vector2(screenPositionByDefault.x, screenPositionByDefault.y - arrow.distance); 
			}
			break;
		case "right":
			{
				ArrowRect.localScale = new Vector3 (-1, 1, 1);
                myRectTransform.rotation = rotations = Quaternion.Euler(0f, 0, -90f);
                _initialPosition = new Vector2(screenPositionByDefault.x + arrow.distance, screenPositionByDefault.y);
			}
			break;
		case "left":
			{
				ArrowRect.localScale = new Vector3 (1, 1, 1);
                myRectTransform.rotation = rotations = Quaternion.Euler(0f, 0, -270f); 
                _initialPosition = new Vector2(screenPositionByDefault.x - arrow.distance, screenPositionByDefault.y);
			}
			break;
		}
		myRectTransform.anchoredPosition = _initialPosition;
		// Rest spot of the inner arrow inside the rotated frame: x is 44 for up, 50 for right and
		// 10 otherwise, at y 111. GetArrowPosition uses the same x values.
		ArrowRect.anchoredPosition = new Vector2(_arrow.orientation == "up" ? 44: _arrow.orientation == "right"? 50 :10, 111);

		if (arrow.jumping) 
		{
			// Starts with the upward leg; each leg's completion starts the other, so the bounce
			// repeats until its tweens are cancelled.
			onCompleteJump02 ();
		}
	}

    /// <summary>
    /// Builds its own Arrow data named "MANUALL", so LateUpdate takes the object-following branch
    /// with a 45 unit lift, and it always bounces with time 0.75. Only up, right and left are
    /// handled here; any other orientation keeps the object's screen point with no offset or
    /// rotation change.
    /// </summary>
    public void InitManuall(GameObject obj, string orientation = "left", float distance = 250, bool checkForClick = false)
	{
		 _checkForClick = checkForClick;
		_arrow = new Arrow();
		_arrow.orientation = orientation;
		_arrow.enabled = true;
		_arrow.jumping = true;
		_arrow.objectName = "MANUALL";
		_arrow.time = 0.75f;
		_arrow.distance = distance;

			_initialPosition = Tools.GetScreenPositionFromWorldPosition (obj.transform.position, 0f);

		switch (_arrow.orientation) 
		{
		case "up":
			{
				ArrowRect.localScale = new Vector3 (1, 1, 1);
				myRectTransform.rotation = rotations = Quaternion.Euler (0f, 0f, 0f);
				_initialPosition = new Vector2 (_initialPosition.x, _initialPosition.y + _arrow.distance);
			}
			break;
		case "right":
			{
				ArrowRect.localScale = new Vector3 (-1, 1, 1);
				myRectTransform.rotation = rotations = Quaternion.Euler(0f, 0, -90f);
				_initialPosition = new Vector2(_initialPosition.x + _arrow.distance, _initialPosition.y);
			}
			break;
		case "left":
			{
				ArrowRect.localScale = new Vector3 (1, 1, 1);
				myRectTransform.rotation = rotations = Quaternion.Euler(0f, 0, -270f); 
				_initialPosition = new Vector2(_initialPosition.x - _arrow.distance, _initialPosition.y);
			}
			break;
		}
		myRectTransform.anchoredPosition = _initialPosition;
		_obj = obj;
		// A MANUALL left arrow rests far higher in its frame, at y 520 instead of 110, matching
		// GetArrowPosition.
		ArrowRect.anchoredPosition = new Vector2(_arrow.orientation == "up" ? 44: _arrow.orientation == "right"? 50 :10, _arrow.orientation == "left" && _arrow.objectName == "MANUALL" ? 520 : 110);
		onCompleteJump02 ();
	}

	/// <summary>
	/// Bounce for isManuall arrows: a 0.9 s elastic drop to 150 units below _initPos, then a 0.525
	/// s linear return, each leg chaining the other. Estimated time keeps it moving while the time
	/// scale is zero.
	/// </summary>
	private void onCompleteJump01Manuall()
	{
		LeanTween.move(ArrowRect, _initPos + Vector3.down * 150, 0.9f).setEase (LeanTweenType.easeOutElastic).setUseEstimatedTime (true).setOnComplete(onCompleteJump02Manuall);
	}

	private void onCompleteJump02Manuall()
	{
		LeanTween.move (ArrowRect, _initPos, 0.525f).setEase (LeanTweenType.linear).setUseEstimatedTime (true).setOnComplete (onCompleteJump01Manuall);
	}

	/// <summary>
	/// Elastic return to the rest spot over 1.2 × time; with time 0.75 that is 0.9 s. The rise in
	/// onCompleteJump02 goes 100 units up over 0.7 × 0.75 = 0.525 s.
	/// </summary>
	private void onCompleteJump01()
	{
		LeanTween.move (ArrowRect, GetArrowPosition(), _arrow.time * 1.2f).setEase (LeanTweenType.easeOutElastic).setUseEstimatedTime (true).setOnComplete (onCompleteJump02);
	}
	
	private void onCompleteJump02()
	{
		Vector3 upPosition = GetArrowPosition() + Vector3.up * 100;
		LeanTween.move (ArrowRect, upPosition, _arrow.time * 0.7f).setEase (LeanTweenType.linear).setUseEstimatedTime (true).setOnComplete (onCompleteJump01);
	}

	private Vector3 GetArrowPosition()
	{
		Vector3 pos = Vector3.zero;
		switch (_arrow.orientation) 
		{
		case "up":
			{
				pos.x = 44;
				pos.y = 110;
				break;
			}
		case "down":
			{
				pos.x = 10;
				pos.y = 110;
				break;
			}
		case "left":
			{
				pos.x = 10;
				pos.y = _arrow.objectName == "MANUALL"? 520 : 110;
				break;
			}
		case "right":
			{
				pos.x = 50;
				pos.y = 110;
				break;
			}
		}
		return pos;
	}

    /// <summary>
    /// 3D arrows re-project the given plane point and lift by distance on y only. Arrows with an
    /// empty objectName follow TutorialManager's button position. Other named arrows follow obj.
    /// MANUALL arrows also follow obj, shifted 45 up. The side offset is (0, distance) for up,
    /// (distance, 0) for right and (-distance, 0) for any other orientation.
    /// </summary>
    private void LateUpdate()
	{
		if (isManuall) 
		{
			return;
		}

		if (_is3d)
		{
			if (myRectTransform == null || _arrow == null)
            {
                return;
            }

			Vector2 pos = Tools.GetScreenPositionFromWorldPosition(new Vector3(_initialGivenPosition.x, 0, _initialGivenPosition.y), 0);
			myRectTransform.anchoredPosition = new Vector2(pos.x, pos.y + _arrow.distance);
			myRectTransform.localRotation = rotations; 
        }
        else if (_arrow != null && _arrow.objectName == string.Empty)
		{
			if (myRectTransform == null || _arrow == null)
            {
                return;
            }

			myRectTransform.anchoredPosition = TutorialManager.instance.GetTheButtonThroughPosition() + new Vector2(_arrow.orientation == "up" ? 0 : _arrow.orientation == "right"? _arrow.distance : -_arrow.distance,
				                                                                                                    _arrow.orientation == "up"? _arrow.distance : 0);
			myRectTransform.localRotation = rotations;
        }
		else if (_arrow != null && _arrow.objectName != "MANUALL")
		{
			if (myRectTransform == null || _obj == null)
			{
				return;
			}

			Vector2 pos = Tools.GetScreenPositionFromWorldPosition (_obj.transform.position, 0) ;
			myRectTransform.anchoredPosition = pos + new Vector2(_arrow.orientation == "up" ? 0 : _arrow.orientation == "right"? _arrow.distance : -_arrow.distance,
				_arrow.orientation == "up"? _arrow.distance : 0);
			myRectTransform.localRotation = rotations;
		}
		else
		{
			if (_arrow == null || myRectTransform == null || _obj == null)
			{
				return;
			}

			// The first single touch that begins hides the arrow, which also runs OnDisable.
			if (_checkForClick)
			{
				if (Input.touchCount == 1) 
				{
					if (Input.GetTouch (0).phase == TouchPhase.Began)
					{
						_checkForClick = false;
						gameObject.SetActive (false);
					}
				}
			}
			Vector2 pos = Tools.GetScreenPositionFromWorldPosition (_obj.transform.position, 0) ;
			myRectTransform.anchoredPosition = pos + new Vector2(_arrow.orientation == "up" ? 0 : _arrow.orientation == "right"? _arrow.distance : -_arrow.distance, 
				_arrow.orientation == "up"? _arrow.distance + 45 : 45);
			myRectTransform.localRotation = rotations;
		}
	}

	void OnDisable()
	{
		if (isManuall) 
		{
			return;
		}
		LeanTween.cancel (ArrowRect.gameObject);
		if (_arrow != null)
		{
			ArrowRect.anchoredPosition = new Vector3(_arrow.orientation == "up" ? 44: _arrow.orientation == "right"? 50 :10, 111);
		}
		if (_gridArrow != null)
		{
			Destroy (_gridArrow);
		}
	}
}
