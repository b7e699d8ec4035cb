/*
 * Waits for a unit move or a turret attack. RealStart unblocks 3D input and camera dragging, then
 * polls every 0.2 s. On success it advances and blocks 3D input and the battle blocker again.
 */
using UnityEngine;
using SimpleJSON;


public class TutorialStepWaitTillMove : TutorialStepWait {
    private bool _doNotCallDelay;

    public TutorialStepWaitTillMove(int id, string nameValue, JSONClass dataValuesValue)
        : base(id, nameValue, dataValuesValue)
    {

    }

    public override void Start()
    {	
        RealStart();
    }

    public override void RealStart() {
        TutorialManager.instance.DelayedCall(CheckIfCondtionZ, 0.2f);
        TutorialManager.instance.block3dActions = false;
        TutorialManager.instance.BlockerBattle.SetActive(false);

        TutorialManager.instance.blockCameraDrag = false;
        
        if (this.pause == true)
            Time.timeScale = 0;

    }

    public void CheckIfCondtionZ() {
        CheckIfCondtion();
    }

    public override bool CheckIfCondtion() {
        if (MoveTargetControl.instance.someoneMoved || MoveTargetControl.instance.turretAttacked)
        {
            // This sets the class's private _doNotCallDelay, not the inherited doNotCallDelay.
            // Neither MoveTargetControl flag is reset here.
            _doNotCallDelay = true;
            _Condition = true;
            TutorialManager.instance.block3dActions = true;
            TutorialManager.instance.BlockerBattle.SetActive(true);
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
