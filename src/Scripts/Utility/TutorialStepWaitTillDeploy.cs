/*
 * Waits until the first titan or the first turret has been deployed, whichever manager reports it.
 * RealStart unblocks 3D input, keeps the UI blocker only during the defense context tutorial, then
 * polls every 0.2 s. A turret deployment also cancels any defense icon action still in progress.
 */
using UnityEngine;
using SimpleJSON;


public class TutorialStepWaitTillDeploy : TutorialStepWait {
    public TutorialStepWaitTillDeploy(int id, string nameValue, JSONClass dataValuesValue)
        : base(id, nameValue, dataValuesValue)
    {
        // nop
    }

    public override void Start()
    {
        RealStart();

    }

    public override void RealStart() {
        TutorialManager.instance.DelayedCall(CheckIfCondtionZ, 0.2f);

        TutorialManager.instance.block3dActions = false;
        TutorialManager.instance.BlockerBattle.SetActive(false);
        if (TutorialManager.instance.blocker != null)
        {
			// The blocker is shown only when the active context tutorial is DEFENSE and hidden for
			// every other context.
			TutorialManager.instance.blocker.SetActive(TutorialManager.instance.activeContextTutorial == ContextTutorials.DEFENSE);
        }

        if (this.pause == true)
            Time.timeScale = 0;
    }

    public void CheckIfCondtionZ() {
        CheckIfCondtion();
    }

    public override bool CheckIfCondtion() {
        // Each manager instance is null-checked before its flag is read; when both would pass, the
        // titan branch wins.
        if (TitanSelectButtonsManager.instance != null && TitanSelectButtonsManager.instance.firstTitanDeployed)
        {
            _Condition = true;
            doNotCallDelay = true;
            return true;
        }
        else if (DefenseEditorManager.instance != null && DefenseEditorManager.instance.firstTurretDeployed)
        {
            _Condition = true;
            doNotCallDelay = true;
            // After the first turret is placed, any pending defense icon action is cancelled and
            // the static reference cleared, so no icon stays selected.
            if (DefenseIconControl.CURRENT_DEFENSE_ICON != null)
            {
                DefenseIconControl.CURRENT_DEFENSE_ICON.CancelAction();
                DefenseIconControl.CURRENT_DEFENSE_ICON = null;
            }
            return true;
        }
        else
        {
            TutorialManager.instance.DelayedCall(CheckIfCondtionZ, 0.2f);
            return false;
        }
    }

    public override void CallStartDelayed() {
        TutorialManager.instance.DelayedCall(RealStart, delay);
    }
}
