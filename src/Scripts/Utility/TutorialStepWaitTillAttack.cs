/*
 * Waits for the turret attack selected by attackCount. RealStart unblocks 3D input and polls
 * MoveTargetControl every 0.2 s, then the tutorial advances once that attack is flagged.
 */
using UnityEngine;
using SimpleJSON;


public class TutorialStepWaitTillAttack : TutorialStepWait {
    private int attackCount;

    public TutorialStepWaitTillAttack(int id, string nameValue, JSONClass dataValuesValue, int attackCount)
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
        CheckIfCondtion();
    }
    public override bool CheckIfCondtion() {
        
        // attackCount 0 checks turretAttacked and 2 checks turretAttacked2. With any other value
        // the check never passes and keeps rescheduling. Neither flag is reset here.
        if ((attackCount == 0 && MoveTargetControl.instance.turretAttacked) || (attackCount == 2 && MoveTargetControl.instance.turretAttacked2))
        {
            doNotCallDelay = true;
            _Condition = true;
            TutorialManager.instance.CancelDelayedCall();
            return true;
        }
        TutorialManager.instance.DelayedCall(CheckIfCondtionZ, 0.2f);
        return false;
    }

    public override void CallStartDelayed() {
        TutorialManager.instance.DelayedCall(RealStart, delay);
    }
}
