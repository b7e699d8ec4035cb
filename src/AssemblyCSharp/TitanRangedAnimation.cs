/*
 * Drives a ranged titan's Animator from integer animation IDs. playAnimation maps each ID to a
 * trigger or the IsWalking bool, using parameter names hashed once per instance. The base class
 * supplies the cached Animator and the block flag that turns the call into a no-op. The
 * FRAME_PAUSE constants reuse the IDs of the moves they are named after.
 */
using UnityEngine;

/**
  * To play a animation getr the script: TitanRangedAnimationControl
  *	and call the method playAnimation( [ANIMATION_ID] )
  *	For the exact method signature and possible animation IDs see implementation
  */
public class TitanRangedAnimationControl : TitansAnimationBase
{
	//
	//PUBLIC CONSTANTS
	//
	public const int ANIM_ID_IDLE = 0;
	public const int ANIM_ID_WALK = 1;
	public const int ANIM_ID_SHOOT_RANGE_RIGHT = 2;
	public const int ANIM_ID_SHOOT_RANGE_LEFT = 3;
	public const int ANIM_ID_DIE = 4;
	public const int ANIM_ID_IMPACT = 5;
	public const int ANIM_ID_FALL = 6;
	public const int ANIM_ID_LASER_BEAM = 7;
	public const int ANIM_ID_MISSLE_RAIN = 8;
	public const int ANIM_ID_PROTECTION = 9;
	/// <summary>
	/// These are aliases, not new IDs: passing one plays the same case as the ID it equals.
	/// </summary>
	public const int SHOOTR_ANIMATION_FRAME_PAUSE = ANIM_ID_SHOOT_RANGE_RIGHT;
	public const int SHOOTL_ANIMATION_FRAME_PAUSE = ANIM_ID_SHOOT_RANGE_LEFT;
	public const int EMPTY_ANIMATION_FRAME_PAUSE = ANIM_ID_LASER_BEAM;
	public const int MISSILE_RAIN_ANIMATION_FRAME_PAUSE = ANIM_ID_MISSLE_RAIN;
	public const int PROTECTION_ANIMATION_FRAME_PAUSE = ANIM_ID_PROTECTION;
	
	//
	//PRIVATE MEMBERS
	//
    readonly int _victoryHash = Animator.StringToHash("IsVictory");
    readonly int _protectionHash =  Animator.StringToHash("Protection");
    readonly int _missileRainHash = Animator.StringToHash("IsShootingMissleRain");
    readonly int _laserBeamHash = Animator.StringToHash("IsShootingLaserBeam");
    readonly int _isFallingHash = Animator.StringToHash("IsFalling");
    readonly int _isShotHash = Animator.StringToHash("IsShot");
    readonly int _isIsDeadHash = Animator.StringToHash("IsDead");
    readonly int _isShootingRangeRightHash = Animator.StringToHash("IsShootingRangeRight");
    readonly int _isShootingRangeLeftHash = Animator.StringToHash("IsShootingRangeLeft");

    
	//
	//PUBLIC METHODS
	//
	public override void playIdle(){
        playAnimation(ANIM_ID_IDLE);
	}
	
	public override void playVictory(){
		_myAnimator.speed = 1f;
        _myAnimator.SetTrigger(_victoryHash);
	}

    public override void Resurection()
    {
        // Unlike the triggers, IsResurection is a bool that nothing in this class clears.
        _myAnimator.SetBool("IsResurection", true);
    }

    public override void PlayDie()
    {
        playAnimation(ANIM_ID_DIE);
    }

	
	public void playTitanScream(){
		
	}
	
	/// <summary>
	/// Returns false only when animations are blocked; any other ID, even one without a case,
	/// returns true. The speed argument is written to Animator.speed before the trigger fires.
	/// </summary>
	public bool playAnimation(int animID,  float speed=1f)
    {
        if (_blockAnims)
            return false;
        // Refetches the Animator whenever the cached reference is null.
        if (_myAnimator == null)
            _myAnimator = GetComponent<Animator>();

        switch (animID)
        {
            case ANIM_ID_PROTECTION:
                _myAnimator.speed = speed;
                _myAnimator.SetTrigger(_protectionHash);
                break;
			case ANIM_ID_MISSLE_RAIN:
				_myAnimator.speed = speed;
				_myAnimator.SetTrigger(_missileRainHash);
				break;
			case ANIM_ID_LASER_BEAM:
				_myAnimator.speed = speed;
				_myAnimator.SetTrigger(_laserBeamHash);
				break;
			case ANIM_ID_FALL:
				_myAnimator.speed = speed;
				_myAnimator.SetTrigger(_isFallingHash);
				break;
			case ANIM_ID_IMPACT:
				_myAnimator.speed = speed;
				_myAnimator.SetTrigger(_isShotHash);
				break;
			case ANIM_ID_DIE:
				_myAnimator.speed = speed;
				_myAnimator.SetTrigger(_isIsDeadHash);
				break;
			case ANIM_ID_IDLE:
				_myAnimator.speed = speed;
                // Idle clears IsWalking but resets no triggers, unlike walk.
                _myAnimator.SetBool("IsWalking", false);
				break;
			case ANIM_ID_WALK:
                // Walk speed is inverted: speed 1 gives 1/0.88 ≈ 1.14 and speed 2 gives 1/1.76 ≈
                // 0.57, so a larger argument slows the walk cycle.
                _myAnimator.speed = 1f / (speed * 0.88f);
				// Pending hit and attack triggers are reset so a queued one does not fire once
				// walking starts; the victory, fall, death and protection triggers are not reset.
				_myAnimator.ResetTrigger(_isShotHash);
                _myAnimator.ResetTrigger(_isShootingRangeRightHash);
                _myAnimator.ResetTrigger(_isShootingRangeLeftHash);
                _myAnimator.ResetTrigger(_laserBeamHash);
                _myAnimator.ResetTrigger(_missileRainHash);
                _myAnimator.SetBool("IsWalking", true);
				break;
			case ANIM_ID_SHOOT_RANGE_RIGHT:
				_myAnimator.speed = speed;
                _myAnimator.SetTrigger(_isShootingRangeRightHash);
                // Each shot fires its trigger and clears IsWalking in the same call.
                _myAnimator.SetBool("IsWalking", false);
				break;
			case ANIM_ID_SHOOT_RANGE_LEFT:
				_myAnimator.speed = speed;
                _myAnimator.SetTrigger(_isShootingRangeLeftHash);
                _myAnimator.SetBool("IsWalking", false);
				break;
			
		}
		return true;
	}
}
