/*
 * Touch step for a grid tile: it always treats the touch as 3D and always aims at the tile given
 * by position. Start may raise the battle blockers before any delay, so 3D input stays blocked
 * while waiting. RealStart then resolves the tile, points the guide arrow at it and frees that
 * position in both input managers. If the tile is occupied, it also adds a red attack arrow.
 */
using UnityEngine;
using SimpleJSON;

public class TutorialStepTouchScreenAttackTile : TutorialStepTouchScreen {
    private GameObject _myAttackArrow;
    private bool force_block3d;
    
    public TutorialStepTouchScreenAttackTile(int id, string nameValue, JSONClass dataValuesValue)
        : base(id, nameValue, dataValuesValue)
    {
        touch3d = true;
        force_block3d = dataValuesValue["force_block3d"].AsBool;
    }

    public override void Start ()
    {
        // This runs before the delay check, so the blocking also covers the delay period.
        if (block_all_3d || force_block3d) {
            TutorialManager.instance.blocker.SetActive(true);
            TutorialManager.instance.block3dActions = true;
            TutorialManager.instance.BlockerBattle.SetActive(true);
        }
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

        // The blocker follows the battle tutorial mode: on for 0, off for 1, and unchanged for any
        // other value.
        if (TutorialManager.instance.activeBattleTutorial == 0) { TutorialManager.instance.blocker.SetActive(true); } 
        else if (TutorialManager.instance.activeBattleTutorial == 1) { TutorialManager.instance.blocker.SetActive(false); }
        TutorialManager.instance.arrowControl.gameObject.SetActive(true);


        int x = Mathf.RoundToInt(position.x);
        int z = Mathf.RoundToInt(position.y);
        // This uses the same -777 rule as the base step, but values are rounded to ints first and
        // then written back into position.
        if (x == -777) {
            Transform spawner = Tools.GetLastLeftSlot();
            x = Mathf.RoundToInt(spawner.transform.position.x) - z;
            z = Mathf.RoundToInt(spawner.transform.position.z) + 3;
            position.x = x;
            position.y = z;
        }
        GameObject go = GridControl.instance.gridGameObjects[0, x, z];
        TutorialManager.instance.arrowControl.Init(position, arrow, touch3d, (go == null || go.name == "Grid"), null);

        TitanSelectButtonsManager.instance.dontBlockThisPosition = position;
        MoveTargetControl.instance.dontBlockThisPosition = position;


        if (go != null && go.name != "Grid") {
            _myAttackArrow = UIManager.instance.createArrow(UIManager.instance.attackArrow);
            _myAttackArrow.SetActive(true);
            _myAttackArrow.GetComponent<UnityEngine.UI.Image>().color = Color.red;
            _myAttackArrow.GetComponent<UIAttackArrowControl>().target = go.transform.Find("mesh").GetComponent<Collider>();
            _myAttackArrow.GetComponent<UIAttackArrowControl>().UpdatePosition();
        } else {
        }

        if (pause == true) {
            Time.timeScale = 0;
        }
    }	

    public override void CallStartDelayed() {
        TutorialManager.instance.DelayedCall(RealStart, delay);
    }

    /// <summary>
    /// The base call destroys its own arrow and stops the error coroutine. This class's
    /// _myAttackArrow is a separate field and is destroyed here.
    /// </summary>
    public override void ClearDependencies()
    {
        base.ClearDependencies();
        GameObject.Destroy(_myAttackArrow);
    }
}
