/*
 * Drives a support titan's Animator from integer animation IDs. Each ID handled in playAnimation
 * writes speed to Animator.speed, then sets a trigger or the IsWalking bool. The base class
 * supplies the cached Animator and the block flag that turns the call into a no-op. The
 * FRAME_PAUSE constants are aliases for the IDs of the moves they are named after.
 */
using UnityEngine;

/**
  * To play a animation getr the script: TitanSupportAnimationControl
  *	and call the method playAnimation()			  
  */
public class TitanSupportAnimationControl : TitansAnimationBase
{
	//
	//PUBLIC ANIMATION CONSTANTS
	//
	public const int ANIM_ID_IDLE = 0;
	public const int ANIM_ID_WALK = 1;
	public const int ANIM_ID_SHOOT_RANGE_RIGHT = 2;
	public const int ANIM_ID_SHOOT_MELEE_LEFT = 3;
	public const int ANIM_ID_DIE = 4;
	public const int ANIM_ID_IMPACT = 5;
	public const int ANIM_ID_SHOOT_RANGE_LEFT = 6;
	public const int ANIM_ID_SHOOT_MELEE_RIGHT = 7;
	public const int ANIM_ID_FALL = 8;
	public const int ANIM_ID_REPAIR = 9;
	public const int ANIM_ID_EMP_CHARGE = 10;
	public const int ANIM_ID_TELEPORT = 11;	
	public const int ANIM_ID_GODMODE = 12;
	public const int ANIM_ID_VIBRATION = 13;
	/// <summary>
	/// Each of these equals an ANIM_ID above, so passing one plays that case.
	/// </summary>
	public const int SHOOTR_ANIMATION_FRAME_PAUSE = ANIM_ID_SHOOT_RANGE_RIGHT;
	public const int SHOOTL_ANIMATION_FRAME_PAUSE = ANIM_ID_SHOOT_RANGE_LEFT;
	public const int MELEER_ANIMATION_FRAME_PAUSE = ANIM_ID_SHOOT_MELEE_RIGHT;
	public const int MELEEL_ANIMATION_FRAME_PAUSE = ANIM_ID_SHOOT_MELEE_LEFT;
	public const int RAPAIR_ANIMATION_FRAME_PAUSE = ANIM_ID_REPAIR;
	public const int EMPCHARGE_ANIMATION_FRAME_PAUSE = ANIM_ID_EMP_CHARGE;
	public const int TELEPORT_ANIMATION_FRAME_PAUSE = ANIM_ID_TELEPORT;
	public const int GODMODE_ANIMATION_FRAME_PAUSE = ANIM_ID_GODMODE;
	public const int VIBRATION_ANIMATION_FRAME_PAUSE = ANIM_ID_VIBRATION;
	
	//*************
	public override void playIdle()
    {
        playAnimation(ANIM_ID_IDLE);
	}
	
	public override void playVictory()
    {
		_myAnimator.speed = 1f;
		_myAnimator.SetTrigger("IsVictory");
	}

    public override void Resurection()
    {
        // IsResurection is a bool that is set here and cleared nowhere in this class.
        _myAnimator.SetBool("IsResurection", true);
    }

    public override void PlayDie()
    {
        playAnimation(ANIM_ID_DIE);
    }
	
	public void playTitanScream()
    {
		
	}

	/// <summary>
	/// Blocked calls return with no effect, and IDs without a case change nothing, not even speed.
	/// Parameter names are passed as strings on every call.
	/// </summary>
	public void playAnimation(int animID,  float speed=1f)
    {
        if (_blockAnims)
            return;
        // Refetches the Animator whenever the cached reference is null.
        if (_myAnimator == null)
            _myAnimator = GetComponent<Animator>();

		switch( animID )
		{
		    // Vibration, godmode, teleport, EMP charge, repair, fall, impact and death each only
		    // set speed and fire their own trigger.
		    case ANIM_ID_VIBRATION:
				_myAnimator.speed = speed;
				_myAnimator.SetTrigger("Vibration");
			break;
			
			case ANIM_ID_GODMODE:
				_myAnimator.speed = speed;
				_myAnimator.SetTrigger("GodMode");
			break;
			
			case ANIM_ID_TELEPORT:
				_myAnimator.speed = speed;
				_myAnimator.SetTrigger("Teleport");
			break;
			
			case ANIM_ID_EMP_CHARGE:
				_myAnimator.speed = speed;
				_myAnimator.SetTrigger("IsShootingEMPCharge");
			break;
			
			case ANIM_ID_REPAIR:
				_myAnimator.speed = speed;
                _myAnimator.SetTrigger("IsReparing");
			break;
			
			case ANIM_ID_FALL:
				_myAnimator.speed = speed;
				_myAnimator.SetTrigger("IsFalling");
			break;
			
			case ANIM_ID_IMPACT:
				_myAnimator.speed = speed;
                _myAnimator.SetTrigger("IsShot");
			break;

			case ANIM_ID_DIE:
				_myAnimator.speed = speed;
				_myAnimator.SetTrigger("IsDead");
			break;
			
			// Idle clears IsWalking and the queued attack, repair and EMP triggers so none of them
			// fires after going idle; IsShot is left set.
			case ANIM_ID_IDLE:
				_myAnimator.speed = speed;
				_myAnimator.SetBool( "IsWalking", false);
				_myAnimator.ResetTrigger( "IsShootingRangeRight" );
				_myAnimator.ResetTrigger( "IsShootingMeleeLeft" );
				_myAnimator.ResetTrigger( "IsShootingRangeLeft" );
				_myAnimator.ResetTrigger( "IsShootingMeleeRight" );
				_myAnimator.ResetTrigger( "IsReparing" );
				_myAnimator.ResetTrigger( "IsShootingEMPCharge" );
				
			break;
			
			// Walk clears the same triggers as idle plus IsShot; unlike the ranged and tank walk,
			// speed is used as given.
			case ANIM_ID_WALK:
				_myAnimator.speed = speed;
				_myAnimator.SetBool("IsWalking", true);
				_myAnimator.ResetTrigger( "IsShot" );
				_myAnimator.ResetTrigger( "IsShootingRangeRight" );
				_myAnimator.ResetTrigger( "IsShootingMeleeLeft" );
				_myAnimator.ResetTrigger( "IsShootingRangeLeft" );
				_myAnimator.ResetTrigger( "IsShootingMeleeRight" );
				_myAnimator.ResetTrigger( "IsReparing" );
				_myAnimator.ResetTrigger( "IsShootingEMPCharge" );
			break;
			
			// Each attack fires its trigger and clears IsWalking in the same call.
			case ANIM_ID_SHOOT_RANGE_RIGHT:
				_myAnimator.speed = speed;
				_myAnimator.SetTrigger("IsShootingRangeRight");
				_myAnimator.SetBool( "IsWalking", false);
			break;
			
			case ANIM_ID_SHOOT_RANGE_LEFT:
				_myAnimator.speed = speed;
				_myAnimator.SetTrigger("IsShootingRangeLeft");
				_myAnimator.SetBool( "IsWalking", false);
			break;

			case ANIM_ID_SHOOT_MELEE_LEFT:
				_myAnimator.speed = speed;
				_myAnimator.SetTrigger("IsShootingMeleeLeft");
				_myAnimator.SetBool( "IsWalking", false);
			break;
			
			case ANIM_ID_SHOOT_MELEE_RIGHT:
				_myAnimator.speed = speed;
                _myAnimator.SetTrigger("IsShootingMeleeRight");
				_myAnimator.SetBool("IsWalking", false);
			break;
		}
	}
}
