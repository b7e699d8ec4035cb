using UnityEngine;

/**
  * To play a animation getr the script: DefensesAnimationControl
  *	and call the method playAnimation( [ANIMATION_ID] )
  *	For the exact method signature and possible animation IDs see implementation
  */
public class DefensesAnimationControl : MonoBehaviour
{
	//
	//PUBLIC ANIMATION CONSTANTS
	//
	public const int ANIM_ID_SHOW = 0;
	public const int ANIM_ID_SHOOT_RANGE_RIGHT = 1;
	public const int ANIM_ID_SHOOT_RANGE_LEFT = 2;
	/// <summary>
	/// The frame-pause constants reuse the animation IDs, so they can be passed straight to
	/// playAnimation.
	/// </summary>
	public const int SHOOTR_ANIMATION_FRAME_PAUSE = ANIM_ID_SHOOT_RANGE_RIGHT;
	public const int SHOOTL_ANIMATION_FRAME_PAUSE = ANIM_ID_SHOOT_RANGE_LEFT;
	
	//
	//PRIVATE MEMBERS
	//
	private Animator _myAnimator;
	private Transform _myMesh;
	private ObjectID _myObjectID;
	
	//
	//EVENTS
	//
	private void Awake(){
		// Components are cached once here. playAnimation expects an Animator on the same object.
		_myAnimator = this.GetComponent<Animator>();
		_myMesh = this.transform.Find("mesh");
		_myObjectID = this.GetComponent<ObjectID>();
	}
	
	
	//
	//PUBLIC METHODS
	//
	
	
	public void playAnimation( int animID ){
		// An ID other than the three constants does nothing.
		switch( animID )
		{
			case ANIM_ID_SHOW:
				_myAnimator.SetTrigger("Show");
				break;
			case ANIM_ID_SHOOT_RANGE_RIGHT:
				_myAnimator.SetTrigger("IsShootingRangeRight");
				break;
			case ANIM_ID_SHOOT_RANGE_LEFT:
				_myAnimator.SetTrigger("IsShootingRangeLeft");
				break;
		}
	}
	
}
