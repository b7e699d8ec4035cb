/*
 * Base for steps that wait for a game condition and then advance the tutorial. Subclasses poll
 * CheckIfCondtion and assign _Condition = true once it holds. The setter then calls
 * TutorialManager.GoToNextStep, at most once per instance.
 */
using UnityEngine;
using SimpleJSON;


public class TutorialStepWait : TutorialStep {
    public bool doNotSetCondition = false;
    public bool doNotCallDelay = false;
    private bool wasCalled;

    public TutorialStepWait(int id, string nameValue, JSONClass dataValuesValue)
        : base(id, nameValue, dataValuesValue)
    {

    }

    /// <summary>
    /// Write-only: assigning false does nothing, and doNotSetCondition suppresses advancing
    /// entirely.
    /// </summary>
    protected bool _Condition {
        set {
            if (value == true && doNotSetCondition == false && !wasCalled) {
                // Set before advancing, so a repeated true from a later poll cannot skip a second
                // step.
                wasCalled = true;
                TutorialManager.instance.GoToNextStep();

            }
        }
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

    public virtual void RealStart() {
        if (TutorialManager.instance.activeBattleTutorial == 0) {
            TutorialManager.instance.blocker.SetActive(true);
        }
        if (this.pause == true)
            Time.timeScale = 0;
    }

    public virtual bool CheckIfCondtion() {
        return false;
    }

    public override void CallStartDelayed() {
        TutorialManager.instance.DelayedCall(RealStart, delay);
    }
}
