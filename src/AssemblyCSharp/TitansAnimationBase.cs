/*
 * Shared base for the titan animation controls. Awake caches the Animator and OnDestroy drops it.
 * blockAnims and unBlockAnims set the flag that each subclass's playAnimation checks before doing
 * anything.
 */
using UnityEngine;

public abstract class TitansAnimationBase : MonoBehaviour {	
	
	protected Animator _myAnimator;
    protected bool _blockAnims;

    public abstract void playIdle();
    public abstract void playVictory();
    public abstract void PlayDie();
    public abstract void Resurection();
    void OnDestroy() {
        
        _myAnimator = null;
    }
    void Awake(){
		_myAnimator = GetComponent<Animator>();
    }

    public void blockAnims()
    {
        _blockAnims = true;
    }

    public void unBlockAnims()
    {
        _blockAnims = false;
    }

}
