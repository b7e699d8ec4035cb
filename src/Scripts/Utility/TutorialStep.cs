/*
 * Tutorial step that waits for the player to touch a named UI object, a grid tile or a fixed
 * position. The constructor reads its settings from the step's JSON. Start either runs RealStart
 * at once or schedules it after delay through TutorialManager. RealStart finds the target and
 * retries every 0.3 s while a named object is missing. Once the target is found, it turns on the
 * blocker, places the guide arrow and marks the one spot or button that input may pass through.
 * ClearDependencies undoes what RealStart created: the red attack arrow and the pending not-found
 * log.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;



public class TutorialStepTouchScreen : TutorialStep {
    /// <summary>
    /// Seconds a named object may stay missing before the not-found error is logged; the 0.3 s
    /// retries continue regardless.
    /// </summary>
    private const float ERROR_DELAY = 3f;

    public bool touch3d;
    public GameObject obj;
    public Vector2 position;
    public Arrow arrow;
    public bool tap_to_continue;
    private GameObject _myAttackArrow;
    private string academyText;
    private Coroutine _errorCoroutine;
    
    public TutorialStepTouchScreen(int id, string nameValue, JSONClass dataValuesValue)
        : base(id, nameValue, dataValuesValue)
    {
        touch3d = dataValuesValue["3d"].AsBool;
        tap_to_continue = dataValuesValue["tap_to_continue"].AsBool;
        // A position is read only when no object name is given; with an object, position keeps its
        // default and the object's own location is used instead.
        if (dataValuesValue["object"] == null || string.IsNullOrEmpty(dataValuesValue["object"].Value)) {
            position = new Vector2(dataValuesValue["pos"].AsObject["x"].AsFloat,
                                    dataValuesValue["pos"].AsObject["y"].AsFloat);
        }
        if (dataValuesValue["arrow"].AsObject != null)
        {
            arrow = new Arrow(dataValuesValue["arrow"].AsObject);
        }
        academyText = dataValuesValue["academy_text"].Value;
    }

    public override void Start() {
        if(delay > 0) {
            CallStartDelayed();
        }
        else {   
            RealStart();            
        }
        
    }

    public virtual void RealStart() {
        
        if (_dataValues["object"] != null && !string.IsNullOrEmpty(_dataValues["object"].Value))  
        {
            obj = GameObject.Find(_dataValues["object"].Value);
            if (obj == null)
            {
                // Only one error coroutine is started per step, however many retries run, and the
                // field stays set after it logs, so the message appears at most once.
                if (_errorCoroutine == null) {
                    _errorCoroutine = MegaManager.Instance.StartCoroutine(ObjectNotFound(_dataValues["object"].Value));
                }
                TutorialManager.instance.DelayedCall(RealStart, 0.3f);
                return;
            }
        }

        // Object found, or none needed: stop the pending error log so it cannot fire after the
        // step has started.
        CancelCoroutine();

        if (_dataValues["object"].Value == "skill_button01")
        {
            TitansPilotComponent.blockSkill01 = false;
        }

        if (!string.IsNullOrEmpty(academyText))
        {
            TutorialManager.instance.academyControl.SetMinitut(true, academyText);
        }
        TutorialManager.instance.blocker.SetActive(true);
        if (arrow != null)
        {
            TutorialManager.instance.arrowControl.gameObject.SetActive(true);
        }
        if (_dataValues["attack"] != null)
        {
            // Grid coordinates come from rounding position, with pos.y used as the grid z axis;
            // for example, (2.4, 5.6) selects tile [0, 2, 6].
            int x = Mathf.RoundToInt(position.x);
            int z = Mathf.RoundToInt(position.y);
            GameObject go = GridControl.instance.gridGameObjects[0, x, z];
            if (arrow != null) { TutorialManager.instance.arrowControl.Init(position, arrow, touch3d, (go == null || go.name == "Grid"), null); }
            MoveTargetControl.instance.dontBlockThisPosition = position;

            // An occupied tile, meaning anything not named "Grid", gets a red attack arrow aimed
            // at the collider of its "mesh" child.
            if (go != null && go.name != "Grid")
            {
                _myAttackArrow = UIManager.instance.createArrow(UIManager.instance.attackArrow);
                _myAttackArrow.SetActive(true);
                _myAttackArrow.GetComponent<UnityEngine.UI.Image>().color = Color.red;
                _myAttackArrow.GetComponent<UIAttackArrowControl>().target = go.transform.Find("mesh").GetComponent<Collider>();
                _myAttackArrow.GetComponent<UIAttackArrowControl>().UpdatePosition();       
            }
            else
            {
            }
        } else {
            if (obj != null) {
                if (arrow != null) { TutorialManager.instance.arrowControl.Init(Tools.GetScreenPositionFromWorldPosition(obj.transform.position, 0f), arrow, touch3d, true, obj); }
            } else {
				if (arrow != null) {
					// When x is -777 the position is rebuilt from the last left slot. A slot at x
					// 10, z 4 with pos.y 2 gives x = 10 - 2 = 8 and y = 4 + 3 = 7.
					if (position.x == -777) {
						Transform spawner = Tools.GetLastLeftSlot();
						position.x = spawner.transform.position.x - position.y;
						position.y = spawner.transform.position.z + 3;
					}
					TutorialManager.instance.arrowControl.Init(position, arrow, touch3d, true, null);
				}
            }
            if (obj != null)
            {
                RectTransform rt = obj.GetComponent<RectTransform>();
                // Without a RectTransform, the pass-through area falls back to 300×300.
                TutorialManager.instance.SetTheButtonThrough(obj.transform, rt != null ? rt.sizeDelta : new Vector2(300f, 300f), false, tap_to_continue);
            }
            else if (touch3d)
            {
                if (TitanSelectButtonsManager.instance != null)
                {
                    TitanSelectButtonsManager.instance.dontBlockThisPosition = position;
                }
                MoveTargetControl.instance.dontBlockThisPosition = position;
            }
        }
        // Pause is applied last, after all setup, by stopping game time.
        if(pause == true)
            Time.timeScale = 0;
    }

    public override void ClearDependencies()
    {
        GameObject.Destroy(_myAttackArrow);
        CancelCoroutine();
    }

    public override void CallStartDelayed() {
        TutorialManager.instance.DelayedCall(RealStart, delay);
    }

    #region error coroutine

    /// <summary>
    /// Clears the field even when nothing is running, so a later search can start a new error
    /// coroutine.
    /// </summary>
    private void CancelCoroutine()
    {
        if (_errorCoroutine != null)
        {
            // StopCoroutine must run on the same MonoBehaviour that started the coroutine, here
            // MegaManager.Instance.
            MegaManager.Instance.StopCoroutine(_errorCoroutine);
        }
        _errorCoroutine = null;
    }

    IEnumerator ObjectNotFound(string obj)
    {
        // WaitForSeconds uses scaled time, so while a step holds timeScale at 0 this log is held
        // back too.
        yield return new WaitForSeconds(ERROR_DELAY);
        Debug.LogError("Tutorial touch '" + obj + "'. Object not found, maybe it's disabled or the name doesn't match");
    }

    #endregion
}
