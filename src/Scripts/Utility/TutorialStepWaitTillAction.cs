/*
 * Waits until MoveTargetControl flags any unit move or turret attack. RealStart unblocks 3D input
 * and starts a 0.2 s poll. The poll reschedules itself until one of four flags is set, then
 * advances the tutorial.
 */
using UnityEngine;
using SimpleJSON;


public class TutorialStepWaitTillAction : TutorialStepWait {
    private int attackCount;

    public TutorialStepWaitTillAction(int id, string nameValue, JSONClass dataValuesValue, int attackCount)
        : base(id, nameValue, dataValuesValue)
    {
        this.attackCount = attackCount;
    }

    public override void Start()
    {   
        RealStart();
    }

    public override void RealStart() {
        TutorialManager.instance.DelayedCall(CheckIfCondtionZ, 0.2f);
        TutorialManager.instance.block3dActions = false;
        TutorialManager.instance.BlockerBattle.SetActive(false);
        if (this.pause == true)
            Time.timeScale = 0;
    }

    public void CheckIfCondtionZ() {
        // A wrapper with no return value, so the bool check can be passed to DelayedCall the same
        // way as RealStart.
        CheckIfCondtion();
    }
    public override bool CheckIfCondtion() {
        if (
            MoveTargetControl.instance.turretAttacked || MoveTargetControl.instance.someoneMoved ||
            MoveTargetControl.instance.someoneMoved2 || MoveTargetControl.instance.turretAttacked2
        )
        {
            doNotCallDelay = true;
            _Condition = true;
            TutorialManager.instance.CancelDelayedCall();
            // Only turretAttacked and someoneMoved are cleared here; someoneMoved2 and
            // turretAttacked2 keep their values.
            MoveTargetControl.instance.turretAttacked = false;
            MoveTargetControl.instance.someoneMoved = false;
            return true;
        }
        else {
            TutorialManager.instance.DelayedCall(CheckIfCondtionZ, 0.2f);
            return false;
        }
    }

    public override void CallStartDelayed() {
        TutorialManager.instance.DelayedCall(RealStart, delay);
    }
}
