/*
 * Waits for a click, honouring delay before starting. RealStart asks TutorialManager to start
 * watching for clicks, then polls its click flag every 0.2 s.
 */
using UnityEngine;
using SimpleJSON;


public class TutorialStepWaitTillClick : TutorialStepWait {
    public TutorialStepWaitTillClick(int id, string nameValue, JSONClass dataValuesValue)
        : base(id, nameValue, dataValuesValue)
    {

    }

    public override void Start()
    {	
        if (this.delay > 0)
        {
            CallStartDelayed();
        }
        else
        {	
            RealStart();
        }
    }

    public override void RealStart() {
        // Click watching is started before the first poll reads TutorialManager.click.
        TutorialManager.instance.StartChekingIfClick();
        TutorialManager.instance.DelayedCall(CheckIfCondtionZ, 0.2f);
        if (this.pause == true)
            Time.timeScale = 0;
    }

    public void CheckIfCondtionZ() {
        CheckIfCondtion();
    }

    public override bool CheckIfCondtion() {
        // click is only read here, never reset, so a click flag that is already true passes on the
        // first check.
        if (TutorialManager.instance.click) {
            _Condition = true;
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
