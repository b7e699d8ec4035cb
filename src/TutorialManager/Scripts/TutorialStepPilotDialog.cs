/*
 * Step that shows a pilot's dialog popup, with optional gating, blocking, an arrow and a nested
 * wait step. The constructor reads many flags, maps text_position to a TextAnchor, and builds a
 * wait step chosen by "wait_step". It also builds either a touch step or a button label. Start may
 * lift all blockers and then runs RealStart now or after the delay. RealStart waits for reward
 * screens and sets blockers, and the wait step may end it early. Otherwise it shows either the
 * plain popup or the news popup and finally starts the wait step.
 */
using SimpleJSON;
using UnityEngine;

public class TutorialStepPilotDialog : TutorialStep
{
    public string pilotName;
    public string speachText;
    public string titleText;
    public string buttonText;
    public Vector2 position;
    public bool show_when_reward;
    public bool show_when_reward_pilot;
    public bool show_when_reward_forge;
    public bool force_block3d;
    public bool hide_after_time;
    public bool notifications_start;
    public bool slots_highlight;
    public bool but_not_3dblock;
    /// <summary>
    /// LowerLeft is also the result for any missing or unrecognised text_position.
    /// </summary>
    public TextAnchor anchor = TextAnchor.LowerLeft;
    public TutorialStepWait waitStep;
    public TutorialStepTouchScreen touchStep;
    private Arrow _arrow;
    private float wait_to_show_dialog;
    private bool do_not_block;
    private float typingDelay;
    /// <summary>
    /// Static, so it holds the most recent wait step recorded by any dialog step, across all
    /// instances.
    /// </summary>
    public static TutorialStepWait lastOneWaitStep;

    public TutorialStepPilotDialog(int id, string nameValue, JSONClass dataValuesValue) : base(id, nameValue, dataValuesValue)
    {
        wait_to_show_dialog = dataValuesValue["wait_to_show_dialog"].AsFloat;
        pilotName = dataValuesValue["pilot_name"].Value;
        speachText = dataValuesValue["speach_text"].Value;
        titleText = dataValuesValue["title_text"].Value;
        justTap = dataValuesValue["just_tap"].AsBool;
        show_when_reward = dataValuesValue["show_when_reward"].AsBool;
        show_when_reward_pilot = dataValuesValue["show_when_reward_pilot"].AsBool;
        force_block3d = dataValuesValue["force_block3d"].AsBool;
        do_not_block = dataValuesValue["do_not_block"].AsBool;
        show_when_reward_forge = dataValuesValue["show_when_reward_forge"].AsBool;
        notifications_start = dataValuesValue["notifications_start"].AsBool;
        hide_after_time = dataValuesValue["hide_after_time"].AsBool;
        slots_highlight = dataValuesValue["slots_highlight"].AsBool;
        but_not_3dblock = dataValuesValue["but_not_3dblock"].AsBool;
        // Falls back to the manager's shared per-character typing delay when the key is absent.
        typingDelay = dataValuesValue.ContainsKey("typing_time_between_chars") ? dataValuesValue["typing_time_between_chars"].AsFloat : TutorialManager.TypingDelayBetweenChars;

        var touchScreenData = dataValuesValue["touch_screen"].AsObject;

        if(dataValuesValue["text_position"].Value == "up_left")
        {
            anchor = TextAnchor.UpperLeft;
        }
        else if(dataValuesValue["text_position"].Value == "up_right")
        {
            anchor = TextAnchor.UpperRight;
        }
        else if(dataValuesValue["text_position"].Value == "down_left")
        {
            anchor = TextAnchor.LowerLeft;
        }
        else if(dataValuesValue["text_position"].Value == "down_right")
        {
            anchor = TextAnchor.LowerRight;
        }

        // Each wait_step name maps to a wait-step class, and the action and attack variants take
        // an extra number, 0 or 2. An unknown name leaves waitStep null, so the dialog runs as if
        // no wait step were given.
        if(dataValuesValue.ContainsKey("wait_step"))
        {
            string stepName = dataValuesValue["wait_step"].Value;

            if(stepName == "wait_till_deploy")
            {
                // Each wait step is built from the same id, name and JSON as this dialog, so it
                // reads the same keys.
                waitStep = new TutorialStepWaitTillDeploy(id, nameValue, dataValuesValue);
            }
            else if(stepName == "wait_till_action01")
            {
                waitStep = new TutorialStepWaitTillAction(id, nameValue, dataValuesValue, 0);
            }
            else if(stepName == "wait_till_action02")
            {
                waitStep = new TutorialStepWaitTillAction(id, nameValue, dataValuesValue, 2);
            }
            else if(stepName == "wait_till_move")
            {
                waitStep = new TutorialStepWaitTillMove(id, nameValue, dataValuesValue);
            }
            else if(stepName == "wait_till_attack")
            {
                waitStep = new TutorialStepWaitTillAttack(id, nameValue, dataValuesValue, 0);
            }
            else if(stepName == "wait_till_attack2")
            {
                waitStep = new TutorialStepWaitTillAttack(id, nameValue, dataValuesValue, 2);
            }
            else if(stepName == "wait_till_destroyed_all")
            {
                waitStep = new TutorialStepWaitTillDestroyedAll(id, nameValue, dataValuesValue);
            }
            else if(stepName == "wait_till_use_charge")
            {
                waitStep = new TutorialStepWaitTillUseCharge(id, nameValue, dataValuesValue, string.Empty);
            }
            else if(stepName == "wait_till_use_shield")
            {
                waitStep = new TutorialStepWaitTillUseCharge(id, nameValue, dataValuesValue, "shield");
            }
            else if(stepName == "wait_till_attack_doors")
            {
                waitStep = new TutorialStepWaitTillAttackDoors(id, nameValue, dataValuesValue);
            }
        }

        // The popup position comes from pos.x and pos.y and is passed to pilotPopupControl.Init.
        position = new Vector2(dataValuesValue["pos"].AsObject["x"].AsFloat, dataValuesValue["pos"].AsObject["y"].AsFloat);

        // A touch_screen object replaces the button: button_text is read only when there is no
        // touch step, so buttonText stays null otherwise.
        if(touchScreenData != null)
        {
            touchStep = new TutorialStepTouchScreen(-1, "touch_screen", touchScreenData);
        }
        else
        {
            buttonText = dataValuesValue["button_text"].Value;
        }
    }

    public override void Start()
    {


        // do_not_block lifts the battle blocker, the general blocker and the 3D block before any
        // delay, so the player can interact while the dialog is pending.
        if(do_not_block)
        {
            if(TutorialManager.instance.BlockerBattle != null)
            {
                TutorialManager.instance.BlockerBattle.SetActive(false);
            }
            TutorialManager.instance.blocker.SetActive(false);
            TutorialManager.instance.block3dActions = false;
        }

        if(delay > 0)
        {
            CallStartDelayed();
        }
        else
        {
            RealStart();
        }
    }

    public virtual void RealStart()
    {
        Debug.Log("su putisima madre : " + waitStep + "/" + speachText + "/" + id + "/" + name);
        if(notifications_start)
        {
            NotificationManager.Instance.InitializeNotifications();
        }

        // Each reward gate re-runs RealStart every 0.2 seconds until its flag is set. When the
        // owning manager instance is null, that gate is skipped.
        if(show_when_reward && EndSequenceManager.instance != null && !EndSequenceManager.instance.rewardShowed)
        {
            TutorialManager.instance.DelayedCall(RealStart, 0.2f);
            return;
        }

        if(show_when_reward_pilot && EndSequenceManager.instance != null && !EndSequenceManager.instance.rewardPilotShowed)
        {
            TutorialManager.instance.DelayedCall(RealStart, 0.2f);
            return;
        }

        if(show_when_reward_forge && MainMenuController.Instance != null && !MainMenuController.Instance.rewardsForgeShowed)
        {
            TutorialManager.instance.DelayedCall(RealStart, 0.2f);
            return;
        }

        if(force_block3d)
        {
            // but_not_3dblock turns off the battle blocker and the 3D block while the general
            // blocker stays on.
            TutorialManager.instance.BlockerBattle.SetActive(!but_not_3dblock);
            TutorialManager.instance.blocker.SetActive(true);
            TutorialManager.instance.block3dActions = !but_not_3dblock;
        }

        if(_dataValues["speach_delay"] != null)
        {
            // speach_delay schedules DelayedText after its "delay" seconds; for example, {"delay":
            // 5} shows its text 5 seconds after RealStart.
            TutorialManager.instance.DelayedCall(DelayedText, _dataValues["speach_delay"].AsObject["delay"].AsFloat);
        }

        // The blocker is on in non-battle tutorials. It is also on for a just-tap step when there
        // is no battle manager or the active battle tutorial is not 2. For example, battle
        // tutorial 1 with justTap turns it on, while battle tutorial 2 with a battle manager turns
        // it off.
        TutorialManager.instance.blocker.SetActive(TutorialManager.instance.activeBattleTutorial == 0 || (justTap && (MegaManagerBattle.instance == null || TutorialManager.instance.activeBattleTutorial != 2)));

        // do_not_block overrides the blocker setting just above.
        if(do_not_block)
        {
            TutorialManager.instance.blocker.SetActive(false);
        }

        if(waitStep != null)
        {
            // Recorded before the check, so the static reference points at this wait step even
            // when the check ends RealStart early.
            lastOneWaitStep = waitStep;

            // When the check returns true, RealStart stops here. No popup, arrow, academy blocker
            // or pause is applied, and the wait step is not started.
            if(waitStep.CheckIfCondtion())
            {
                return;
            }
        }

        if(string.IsNullOrEmpty(titleText))
        {
            // With only_this set, the immediate popup is skipped and only the delayed speach_delay
            // text appears.
            if(_dataValues["speach_delay"] != null && _dataValues["speach_delay"].AsObject["only_this"].AsBool == true)
            {

            }
            else
            {
                TutorialManager.instance.pilotPopupControl.gameObject.SetActive(true);
                TutorialManager.instance.pilotPopupControl.Init(typingDelay, position, speachText, buttonText, touchStep, anchor, null, justTap, wait_to_show_dialog, false, hide_after_time, slots_highlight);
            }

        }
        else
        {
            // A non-empty title switches to the news-style popup, which takes only the pilot name,
            // the title and the text.
            TutorialManager.instance.pilotPopupNewsControl.gameObject.SetActive(true);
            TutorialManager.instance.pilotPopupNewsControl.Init(pilotName, titleText, speachText);
        }

        if(_dataValues.ContainsKey("arrow"))
        {
            // The arrow is built at start time and anchored to the object named by its "object"
            // key, found with GameObject.Find.
            _arrow = new Arrow(_dataValues["arrow"].AsObject);

            TutorialManager.instance.arrowControl.gameObject.SetActive(true);
            TutorialManager.instance.arrowControl.Init(Vector2.zero, _arrow, false, false, GameObject.Find(_arrow.objectName));
        }

        // When blocker_academy is set, the academy blocker replaces the general blocker; otherwise
        // it is hidden.
        if(_dataValues["blocker_academy"].AsBool)
        {
            TutorialManager.instance.blockerAcademy.SetActive(true);
            TutorialManager.instance.blocker.SetActive(false);
        }
        else
        {
            TutorialManager.instance.blockerAcademy.SetActive(false);
        }

        if(pause)
        {
            Time.timeScale = 0;
        }

        if(waitStep != null)
        {
            // The wait step starts last, after the dialog and the blockers are in place.
            waitStep.Start();
        }
    }

    /// <summary>
    /// Shows the speach_delay text in the same popup with the same position, anchor, button and
    /// touch settings, passing fewer arguments than RealStart does.
    /// </summary>
    private void DelayedText()
    {
        //if the step it is activated, no need for this message to appear again
        if (waitStep != null && waitStep.doNotCallDelay)
            return;

        TutorialManager.instance.pilotPopupControl.gameObject.SetActive(true);
        TutorialManager.instance.pilotPopupControl.Init(typingDelay, position, _dataValues["speach_delay"].AsObject["text"].Value, buttonText, touchStep, anchor, null, justTap);

        if(_dataValues["blocker_academy"].AsBool)
        {
            TutorialManager.instance.blockerAcademy.SetActive(true);
            TutorialManager.instance.blocker.SetActive(false);
        }
    }

    public override void CallStartDelayed()
    {
        TutorialManager.instance.DelayedCall(RealStart, delay);
    }
}
