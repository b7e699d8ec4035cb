/*
 * Waits until the object on one grid tile is destroyed. The tile comes from pos in the JSON, and
 * its occupant is captured when RealStart runs. A 0.2 s poll then advances the tutorial once that
 * reference becomes null.
 */
using UnityEngine;
using SimpleJSON;


public class TutorialStepWaitTillDestroyed : TutorialStepWait {
    private Vector2 _position;
    private GameObject _objectToDestroy;

    public TutorialStepWaitTillDestroyed(int id, string nameValue, JSONClass dataValuesValue)
        : base(id, nameValue, dataValuesValue)
    {
        // pos.y is used as the grid z index, matching the lookup in RealStart.
        _position = new Vector2(dataValuesValue["pos"].AsObject["x"].AsFloat, dataValuesValue["pos"].AsObject["y"].AsFloat);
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
        // The occupant is captured once, so anything that later moves onto the tile is not
        // tracked. An empty tile gives null here, which makes the first check pass.
        _objectToDestroy = GridControl.instance.gridGameObjects[0, Mathf.RoundToInt(_position.x), Mathf.RoundToInt(_position.y)];
        if (TutorialManager.instance.activeBattleTutorial == 0) {
            TutorialManager.instance.blocker.SetActive(true);
        }
        TutorialManager.instance.DelayedCall(CheckIfCondtionZ, 0.2f);
        if (this.pause == true)
            Time.timeScale = 0;
    }

    public void CheckIfCondtionZ() {
        CheckIfCondtion();
    }
    public override bool CheckIfCondtion() {
        // Unity's overloaded == makes a destroyed GameObject compare equal to null, which is what
        // ends the wait.
        if (_objectToDestroy == null)
        {
            _Condition = true;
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
