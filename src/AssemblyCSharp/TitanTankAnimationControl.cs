/*
 * Drives a tank titan's Animator from integer animation IDs. Besides walk, attack, hit and death,
 * it adds run, finish charge, taunt, Trumble and a LifeForm mode. playAnimation maps each ID to
 * triggers and bools. While the LifeForm bool is set, taunt and Trumble are refused, and a 1.5
 * second coroutine debounces finish charge. The base class supplies the cached Animator and the
 * block flag.
 */
using UnityEngine;
using System.Collections;

public class TitanTankAnimationControl : TitansAnimationBase
{
	//
	//PUBLIC CONSTANTS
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
    public const int ANIM_ID_RUN = 9;
	public const int ANIM_ID_FINISH_CHARGE = 10;
	public const int ANIM_ID_TAUNT = 11;
	public const int ANIM_ID_LIFEFORM = 12;
	public const int ANIM_ID_TRUMBLE = 13;
	/// <summary>
	/// These are aliases for the IDs of the moves they are named after; REVEAL reuses the taunt ID.
	/// </summary>
	public const int SHOOTR_ANIMATION_FRAME_PAUSE = ANIM_ID_SHOOT_RANGE_RIGHT;
	public const int SHOOTL_ANIMATION_FRAME_PAUSE = ANIM_ID_SHOOT_RANGE_LEFT;
	public const int MELEER_ANIMATION_FRAME_PAUSE = ANIM_ID_SHOOT_MELEE_RIGHT;
	public const int MELEEL_ANIMATION_FRAME_PAUSE = ANIM_ID_SHOOT_MELEE_LEFT;
	public const int REVEAL_ANIMATION_FRAME_PAUSE = ANIM_ID_TAUNT;
	public const int LIFEFORM_ANIMATION_FRAME_PAUSE = ANIM_ID_LIFEFORM;
	public const int TRUMBLE_ANIMATION_FRAME_PAUSE = ANIM_ID_TRUMBLE;
	
	//
	//PRIVATE MEMBERS
	//
	private bool _blockCharge = false;
	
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
        _myAnimator.SetBool("IsResurection", true);
    }

    public override void PlayDie()
    {
        playAnimation(ANIM_ID_DIE);
    }
	
	public void playTitanScream(){
		
	}
	
	/// <summary>
	/// Started by the finish-charge case. WaitForSeconds uses scaled time, so a slowed timeScale
	/// stretches the 1.5 second block.
	/// </summary>
	private IEnumerator UnblockCharge(){
		yield return new WaitForSeconds(1.5f);
		_blockCharge = false;
	}

	/// <summary>
	/// Returns with no effect when animations are blocked, for taunt or Trumble while LifeForm is
	/// true, and for finish charge inside its block window; a return inside the switch leaves the
	/// whole method.
	/// </summary>
	public void playAnimation(int animID,  float speed=1f)
    {
        if (_blockAnims)
            return;
        if (_myAnimator == null)
            _myAnimator = GetComponent<Animator>();

		switch( animID )
		{
			case ANIM_ID_TRUMBLE:
				// LifeForm is set by the lifeform case and cleared by idle and death, so taunt and
				// Trumble only play outside that mode.
				if(_myAnimator.GetBool("LifeForm")==true)
					return;
				_myAnimator.speed = speed;
				_myAnimator.SetTrigger("Trumble");
			break;
			
			case ANIM_ID_TAUNT:
				if(_myAnimator.GetBool("LifeForm")==true)
					return;
				_myAnimator.speed = speed;
				_myAnimator.SetTrigger("Taunt");
			break;
			
			case ANIM_ID_FINISH_CHARGE:
				if(_blockCharge==true)
					return;
				// The flag is set before the coroutine starts, so a second request in the same
				// frame is already refused.
				_blockCharge = true;
				StartCoroutine(UnblockCharge());
				_myAnimator.speed = speed;
                // Both triggers are reset before IsFinishingCharge is set again, so a leftover run
                // or charge trigger cannot fire an extra transition.
                _myAnimator.ResetTrigger("IsRunning");
                _myAnimator.ResetTrigger("IsFinishingCharge");
				_myAnimator.SetBool("IsWalking", false);
				_myAnimator.SetTrigger("IsFinishingCharge");
			break;
			
			case ANIM_ID_RUN:
				_myAnimator.speed = speed;
                _myAnimator.ResetTrigger("IsShot");
				_myAnimator.SetBool("IsWalking", true);
				_myAnimator.SetTrigger("IsRunning");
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
				// Death clears walking and LifeForm before firing IsDead, so taunt and Trumble are
				// allowed again afterwards.
				_myAnimator.SetBool("IsWalking", false);
				_myAnimator.SetBool("LifeForm", false);
				_myAnimator.speed = speed;
				_myAnimator.SetTrigger("IsDead");
			break;
			
			// Entering LifeForm stops walking and clears queued attack, run and hit triggers
			// before setting the bool.
			case ANIM_ID_LIFEFORM:
				_myAnimator.speed = speed;
				_myAnimator.SetBool("IsWalking", false);
                _myAnimator.ResetTrigger("IsShootingRangeRight");
                _myAnimator.ResetTrigger("IsShootingMeleeLeft");
                _myAnimator.ResetTrigger("IsShootingRangeLeft");
                _myAnimator.ResetTrigger("IsShootingMeleeRight");
                _myAnimator.ResetTrigger("IsRunning");
                _myAnimator.ResetTrigger("IsShot");
				_myAnimator.SetBool("LifeForm", true);
			break;
			
			case ANIM_ID_IDLE:
				_myAnimator.speed = speed;
                _myAnimator.SetBool("IsWalking", false);
                _myAnimator.SetBool("LifeForm", false);
                _myAnimator.ResetTrigger("IsShootingRangeRight");
                _myAnimator.ResetTrigger("IsShootingMeleeLeft");
                _myAnimator.ResetTrigger("IsShootingRangeLeft");
                _myAnimator.ResetTrigger("IsShootingMeleeRight");
                _myAnimator.ResetTrigger("IsRunning");
			break;
			
			case ANIM_ID_WALK:
                // Walk speed is inverted as in the ranged titan: speed 1 gives about 1.14 and
                // speed 2 about 0.57.
                _myAnimator.speed = 1f/(speed *0.88f);
                _myAnimator.SetBool("IsWalking", true);
                _myAnimator.ResetTrigger("IsShot");
                _myAnimator.ResetTrigger("IsShootingRangeRight");
				_myAnimator.ResetTrigger("IsShootingMeleeLeft");
                _myAnimator.ResetTrigger("IsShootingRangeLeft");
				_myAnimator.ResetTrigger("IsShootingMeleeRight");
			break;
			
			case ANIM_ID_SHOOT_RANGE_RIGHT:
				_myAnimator.speed = speed;
				_myAnimator.SetTrigger("IsShootingRangeRight");
				_myAnimator.SetBool("IsWalking", false);
			break;
			
			case ANIM_ID_SHOOT_RANGE_LEFT:
				_myAnimator.speed = speed;
				_myAnimator.SetTrigger("IsShootingRangeLeft");
				_myAnimator.SetBool("IsWalking", false);
			break;

			case ANIM_ID_SHOOT_MELEE_LEFT:
				_myAnimator.speed = speed;
				_myAnimator.SetTrigger("IsShootingMeleeLeft");
				_myAnimator.SetBool("IsWalking", false);
			break;
			
			case ANIM_ID_SHOOT_MELEE_RIGHT:
				_myAnimator.speed = speed;
                _myAnimator.SetTrigger("IsShootingMeleeRight");
				_myAnimator.SetBool("IsWalking", false);
			break;
		}
	}
}
