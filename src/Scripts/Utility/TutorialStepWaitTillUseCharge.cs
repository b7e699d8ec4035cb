/*
 * Waits until the player uses a titan skill: an empty skill name waits for the charge, and
 * "shield" waits for the shield. RealStart clears all blockers and polls every 0.2 s. Before
 * advancing, the consumed flag is reset.
 */
using UnityEngine;
using SimpleJSON;


public class TutorialStepWaitTillUseCharge : TutorialStepWait {

    private string skill;

    public TutorialStepWaitTillUseCharge(int id, string nameValue, JSONClass dataValuesValue, string skillName)
        : base(id, nameValue, dataValuesValue)
    {
        skill = skillName;
    }

    public override void Start()
    {   
        RealStart();
    }
    public override void RealStart() {
        TutorialManager.instance.blocker.SetActive(false);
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
        
        // Any other skill name never matches, so the poll keeps rescheduling.
        if ((skill == string.Empty && TitansPilotComponent.chargeUsed) ||
           (skill == "shield" && TitansPilotComponent.shieldUsed))
        {
            // The flag that matched is reset, so a later step of this kind needs a fresh use. For
            // example, a second charge step will not pass on the first charge.
            if (skill == string.Empty && TitansPilotComponent.chargeUsed) {
                TitansPilotComponent.chargeUsed = false;
            }
            if (skill == "shield" && TitansPilotComponent.shieldUsed) {
                TitansPilotComponent.shieldUsed = false;
            }

            doNotCallDelay = true;
            _Condition = true;
            return true;
        }
        TutorialManager.instance.DelayedCall(CheckIfCondtionZ, 0.2f);
        return false;
    }

    public override void CallStartDelayed() {
        TutorialManager.instance.DelayedCall(RealStart, delay);
    }
}
