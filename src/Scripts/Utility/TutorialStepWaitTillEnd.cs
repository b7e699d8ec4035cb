/*
 * Waits either for the game to finish or for the next scene, chosen by load_new_scene. Without
 * that flag, a 0.2 s poll advances once GlobalVariables.GAME_FINISHED is true. With it, the first
 * check hands GoToNextStep to TutorialManager as the scene-loaded callback.
 */
using UnityEngine;
using SimpleJSON;


public class TutorialStepWaitTillEnd : TutorialStepWait {

    private bool _tillLoadNewScene;

    public TutorialStepWaitTillEnd(int id, string nameValue, JSONClass dataValuesValue)
        : base(id, nameValue, dataValuesValue)
    {

        _tillLoadNewScene = dataValuesValue["load_new_scene"].AsBool;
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
        TutorialManager.instance.DelayedCall(CheckIfCondtionZ, 0.2f);
        if (this.pause == true)
            Time.timeScale = 0;
    }

    public void CheckIfCondtionZ() {
        CheckIfCondtion();
    }
    public override bool CheckIfCondtion() {
        if (!_tillLoadNewScene)
        {
            // check if the game finished to continue with the tutorial
            if (GlobalVariables.GAME_FINISHED)
            {
                _Condition = true;
                return true;
            }
            else
            {
                TutorialManager.instance.DelayedCall(CheckIfCondtionZ, 0.2f);
            }
        }
        else
        {
            // must go to next step after the next scene has loaded
            TutorialManager.instance.callbackWhenSceneLoaded = TutorialManager.instance.GoToNextStep;
        }
        // In scene mode the check runs only once and is never rescheduled; advancing is left to
        // the callback. So the result is false in both waiting cases.
        return false;
    }

    public override void CallStartDelayed() {
        TutorialManager.instance.DelayedCall(RealStart, delay);
    }
}
