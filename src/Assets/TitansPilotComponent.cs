/*
 * Gives one titan its active, passive and locked skills, and runs them in battle: starting them,
 * counting their duration and cooldown each frame, and drawing their buttons and small icons.
 * ExecuteSkill sorts a skill by effectType and then type, and either applies it to this titan,
 * spreads clones to titans in range, or applies it as a passive. Missile rain (type 4) and laser
 * beam (type 8) skills stay pending until Notify reports whether the shot happened. Update ticks
 * the skills held in BattleComponent.currentSkills and this component's cooldown list. When this
 * titan becomes selected, Update binds the shared skill buttons to its pilot's skills. The static
 * _CURRENT_TITAN_AND_HIS_BUTTON is shared by every titan and holds the one button whose click
 * highlight is running; iTween callbacks pass control between ScaleDownSkillButtonRect and
 * FinishScaleDownSkillButtonRect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TitansPilotComponent : MonoBehaviour, IObserverWK
{
    /// <summary>
    /// Names of the child transforms looked up under a shared skill button. Update gives slot 0 the
    /// child name SkillButton01, slot 1 SkillButton02 and every later slot the plain name. The
    /// click-effect methods try the plain name first, then 01, then 02.
    /// </summary>
    private const string SkillButton = "skill_button";
    private const string SkillButton01 = "skill_button01";
    private const string SkillButton02 = "skill_button02";

    /// <summary>
    /// Set to true by ExecuteSkill for type 3 and type 2 skills respectively; nothing in this class
    /// sets either back to false.
    /// </summary>
    public static bool chargeUsed = false;
    public static bool shieldUsed = false;

	/// <summary>
	/// The titan whose skills are bound to the shared skill buttons right now. Update rebuilds the
	/// buttons when a selected titan is not this object, and ResetSkills does nothing unless this
	/// titan holds the panel.
	/// </summary>
	public static GameObject CURRENT_SKILLS_PANEL_TITAN = null;

    public Pilot myPilot;
	/// <summary>
	/// Recomputed every frame in play mode from MoveAndSelectComponent.SELECTED_OBJECT.
	/// </summary>
	public bool iAmSelected = false;
    public UITitanButton myTitanButton;
    public GameObject panelSkillsOverTitan;
    public SkillsPanelOverTitansControl panelSkillsOverTitanControl;
    public BattleComponent myBattleComponent;
    /// <summary>
    /// When true, Update draws the first skill button (index 0) fully covered by its cooldown
    /// image, whatever state the skill is in.
    /// </summary>
    public static bool blockSkill01 = false;
    /// <summary>
    /// Named values for some skill.type codes. ExecuteSkill, Update and isOneTimeSkill compare
    /// against literal numbers, several of which equal these constants (for example 3 = DRIVE_PAST,
    /// 4 = AOE, 8 = DRIVE_BY_BEAM, 17 = TIME_WARP_STOP).
    /// </summary>
    public static class SkillType { public const int AOE = 4, DRIVE_BY_BEAM = 8, DRIVE_PAST = 3, AOE_TARGET = 24, CONE_TARGET = 23, AOE_CONE = 10, DRIVE_PAST_BEAM = 15, TIME_WARP_STOP = 17, MARKED_METEOR = -1, MARKED_HEALING_CLOUD = -2, TIMED_NUKE = -3, FLAME_STUN = -4, NUKE = -5; }
	
    /// <summary>
    /// Links one of the pilot's skills to the shared button slot it was bound to during the
    /// selection branch of Update.
    /// </summary>
    public class TitanSkillAndHisButton
    {
        public int ID;
        public Skill titanSkill;
        public UITitanSkillButton uiTitanSkillButton;
        public GameObject button;
        /// <summary>
        /// Set by InitSkillButtonClickEffect. Cleared by FinishScaleDownSkillButtonRect, by
        /// ResetCurrentSkillButton for type 2 skills, and when the button is rebuilt.
        /// </summary>
        public bool initialClickEffect = false;
    }
    public class TitanSkillAndHisSmallIcon
    {
        public GameObject myObject;
        /// <summary>
        /// Tracks whether myObject is shown. Update flips it when the skill becomes blocked or
        /// starts cooling down, and flips it back when the skill is ready again.
        /// </summary>
        public bool active = true;
        public Skill titanSkill;
        public UITitanButton uiTitanButton;
        public UnityEngine.UI.Image myImage;

        public void popup()
        {
            // An iTween component already on the icon means a tween is running, so the call
            // returns here and a second elastic pop is not stacked on the first.
            if (myObject.GetComponent<iTween>() != null){
                return;
            }
            // Scales from twice the current size back to the current size. ignoretimescale keeps
            // the pop playing even while Time.timeScale is 0.
            iTween.ScaleFrom(myObject, iTween.Hash("scale", myObject.transform.localScale * 2f, "easetype", iTween.EaseType.easeOutElastic,
                    "ignoretimescale", true));
        }
    }
    /// <summary>
    /// Shared by every titan. It holds the button entry whose click highlight or target-waiting
    /// pulse is running. It is cleared by ResetCurrentSkillButton or by
    /// FinishScaleDownSkillButtonRect once the skill no longer waits for a target.
    /// </summary>
    private static TitanSkillAndHisButton _CURRENT_TITAN_AND_HIS_BUTTON = null;

    private StatsControl _myStatsControl;
    private MoveAndSelectComponent _myMoveComponent;
    private ObjectID _myObjecetID;
    /// <summary>
    /// Skills whose countCooldown is reduced each frame by Update. A skill is removed once
    /// countCooldown reaches zero or below, or by RemoveSkill.
    /// </summary>
    private List<Skill> _coolingDownSkills;
    /// <summary>
    /// Rebuilt as a new list each time this titan takes the shared panel. It holds only the pilot's
    /// active, non-passive skills, in slot order.
    /// </summary>
    private List<TitanSkillAndHisButton> _currentSkillButtonsAndSkill;
    /// <summary>
    /// Filled by InitSmallSkillIcons; Update shows or hides each icon according to the skill's
    /// blocked and cooldown state.
    /// </summary>
    private List<TitanSkillAndHisSmallIcon> _currentSkillSmallIconsAndSkill;
    /// <summary>
    /// The child transform (one of the three skill button names) that the click-effect tweens scale
    /// up and down.
    /// </summary>
    private GameObject _currentButton;
    /// <summary>
    /// The missile rain skill still waiting for a MissileRainWasShot or MissileRainWasNotShot
    /// message. Only the latest cast is kept, so a second cast before the message arrives replaces
    /// the first.
    /// </summary>
    private Skill _lastMissileRainSkill = null;
    private Skill _lastLaserBeamSkill = null;
    /// <summary>
    /// The "NewSkill" child shown for a freshly unlocked skill. Update hides it when a single touch
    /// ends, unless blockedSkillPopup is set.
    /// </summary>
    private GameObject _newSkillPopup;
	public bool blockedSkillPopup;

    /// <summary>
    /// Caches the sibling components and creates the three lists. The lists are built here rather
    /// than in Start, so that ExecuteSkill, AddToCoolingDown and Update can use them as soon as the
    /// object exists.
    /// </summary>
    private void Awake()
    {
        myBattleComponent = GetComponent<BattleComponent>();
        _myStatsControl = GetComponent<StatsControl>();
        _myMoveComponent = GetComponent<MoveAndSelectComponent>();
        _myObjecetID = GetComponent<ObjectID>();
        _coolingDownSkills = new List<Skill>();
        _currentSkillButtonsAndSkill = new List<TitanSkillAndHisButton>();
        _currentSkillSmallIconsAndSkill = new List<TitanSkillAndHisSmallIcon>();
    }

    /// <summary>
    /// Unregisters all four observer messages. ExecuteSkill registers a pair of them, and Notify
    /// unregisters only the message that arrived, so the other message of the pair can still be
    /// registered when the titan is destroyed.
    /// </summary>
    void OnDestroy()
    {
        GlobalObservableWK.UnRegister(EObserverMessageWK.MissileRainWasNotShot, this);
        GlobalObservableWK.UnRegister(EObserverMessageWK.MissileRainWasShot, this);

        GlobalObservableWK.UnRegister(EObserverMessageWK.LaserBeamWasShot, this);
        GlobalObservableWK.UnRegister(EObserverMessageWK.LaserBeamWasNotShot, this);
    }

    private void Start()
    {
		// Builds this titan's over-head skills panel under the UI's back panel. It resets scale,
		// position and rotation so the panel does not keep the prefab's transform, then points its
		// control at this titan and places it once.
		panelSkillsOverTitan = ObjectsInstantiator.LoadObject (UIManager.instance.skillsPanelTitans, Vector3.zero, Quaternion.identity);

		panelSkillsOverTitan.transform.SetParent (UIManager.instance.panelBack.transform);
		panelSkillsOverTitan.transform.localScale = Vector3.one;
		panelSkillsOverTitan.GetComponent<RectTransform> ().anchoredPosition3D = Vector3.zero;
		(panelSkillsOverTitan.GetComponent<RectTransform> ()).localRotation = Quaternion.Euler (Vector3.zero);
        panelSkillsOverTitanControl = panelSkillsOverTitan.GetComponent<SkillsPanelOverTitansControl>();
		panelSkillsOverTitanControl.target = transform;
		panelSkillsOverTitanControl.updatePosition ();
    }

    /// <summary>
    /// Entry point for a skill cast by this titan. It sets the global usage flags and the button
    /// highlight, stamps the skill with its sender, then dispatches on effectType: 1 self, 2
    /// tile-based, 3 friendly area, 4 passive. Any other effectType gets only the common setup
    /// above the switch.
    /// </summary>
    public void ExecuteSkill(Skill skill)
    {
        if (skill.type == 3)
        {
            chargeUsed = true;
        }
        if (skill.type == 2)
        {
            shieldUsed = true;
        }
        // If another button highlight is still current, the coroutine only snaps that button back
        // to rest and does not clear the static entry, so no highlight is started for this skill.
        // Otherwise the click effect starts on this skill's button.
        if (_CURRENT_TITAN_AND_HIS_BUTTON != null)
        {
            StartCoroutine(ResetThePopingButton());
        }
        else
        {
            InitSkillButtonClickEffect(skill);
        }

        skill.sender = gameObject;
        skill.myTitanPilotComponent = this;
        // In the first tutorial battle the cooldown is forced to one second longer than the
        // duration. For example, duration 5 gives coolDown 6.
        if (TutorialManager.instance.active && TutorialManager.instance.battleEntered == 1)
        {
            skill.coolDown = skill.duration + 1f;
        }

        switch (skill.effectType)
        {
            case 1:
                //self effect
                skill.Active = true;
                skill.InitCountDown();
                // Self effects are chosen by type. Most of them add the skill to currentSkills so
                // Update counts its duration. Type 12 and type 27 do not add it here.
                if (skill.type == 12)
                {
                    myBattleComponent.playGodModeAnim(skill);
                }
                else if (skill.type == 2)
                {
                    AddToCurrentSkills(skill);
                    myBattleComponent.playAnimtionShieldTank();
                }
                else if (skill.type == 20)
                {
                    AddToCurrentSkills(skill);
                    myBattleComponent.playAnimtionInvisibility();
                }
                else if (skill.type == 7 || skill.type == 18 || skill.type == 19)
                {
                    // The icon over the titan is created only once, even if the same skill is cast
                    // again while its icon is still in the panel.
                    if (!panelSkillsOverTitanControl.checkIfSkillAlreadyInPanel(skill))
                    {
                        UIManager.instance. CreateIconToThisTitan(gameObject, skill);
                    }

                    // Frenzy (type 7) resets the attack wait before its animation plays.
                    if (skill.type == 7)
                    {
                        myBattleComponent.resetWaitToAttack();
                        myBattleComponent.playAnimtionFrenzy();
                    }

                    if (skill.type == 18)
                    {
                        myBattleComponent.playTauntAnim(skill);
                    }

                    // Types 7, 18 and 19 are all added to currentSkills. For type 19 this happens
                    // before movement stops and the life-form animation starts.
                    AddToCurrentSkills(skill);

                    if (skill.type == 19)
                    {
                        _myMoveComponent.StopMoving(true, false);
                        myBattleComponent.playLifeFormAnimation(skill);
                    }
                }
                else if (skill.type == 26)
                {
                    if (!panelSkillsOverTitanControl.checkIfSkillAlreadyInPanel(skill))
                    {
                        UIManager.instance.CreateIconToThisTitan(gameObject, skill);
                    }
                    // Type 26 starts with an empty toAddArmor list on the stats component.
                    _myStatsControl.toAddArmor = new List<float>();
                    AddToCurrentSkills(skill);

                }
                else if (skill.type == 27)
                {
                    // Type 27 stops movement and plays the sacrifice animation. It is never added
                    // to currentSkills, so Update does not count its duration or remove it.
                    _myMoveComponent.StopMoving(true, false);
                    myBattleComponent.PlaySacrifizeAnimationAndBoom(skill);
                }
                else if (skill.type == 28)
                {
                    if (!panelSkillsOverTitanControl.checkIfSkillAlreadyInPanel(skill))
                    {
                        UIManager.instance.CreateIconToThisTitan(gameObject, skill);
                    }

                    // Type 28 removes a quarter of the current armor. For example, armor 200 loses
                    // 50.
                    _myStatsControl.RemoveArmor(_myStatsControl.armor * 0.25f);
                    AddToCurrentSkills(skill);

                }
                else 
                {
                    //register against missile rain and laser
                    if (skill.type == 4)
                    {
                        // Both outcome messages are registered. The skill is stored so Notify can
                        // mark it activated or remove it when the shot result for this titan
                        // arrives.
                        GlobalObservableWK.Register(EObserverMessageWK.MissileRainWasNotShot, this);
                        GlobalObservableWK.Register(EObserverMessageWK.MissileRainWasShot, this);

                        _lastMissileRainSkill = skill;
                    }
                    else if (skill.type == 8)
                    {
                        GlobalObservableWK.Register(EObserverMessageWK.LaserBeamWasNotShot, this);
                        GlobalObservableWK.Register(EObserverMessageWK.LaserBeamWasShot, this);

                        _lastLaserBeamSkill = skill;
                    }

                    AddToCurrentSkills(skill);                 
                }
                break;
            // Friendly area effect. The skill is put into currentSkills before it is marked Active
            // and its countdown starts.
            case 3:
                //global friendly effect
                AddToCurrentSkills(skill);
                skill.Active = true;
                skill.InitCountDown();
                // Type 11 plays the EMP charge animation and type 21 reveals defenses in its
                // range. Type 16 and every other type except 23 and 24 are cloned onto titans in
                // range by AddSkillToAllTitansInRange.
                if (skill.type == 11)
                {
                    myBattleComponent.playEMPChargeAnim(skill);
                }
                else if (skill.type == 21)
                {
                    myBattleComponent.playRevealAnim();
                    myBattleComponent.showRangeForSkill(skill);
                    myBattleComponent.revealDefenses(skill);
                }
                else if (skill.type == 16)
                {
                    myBattleComponent.playProtectionAnim();
                    AddSkillToAllTitansInRange(skill);
                }
                else if (skill.type != 23 && skill.type != 24)
                {
                    //other global
                    AddSkillToAllTitansInRange(skill);
                }
                break;
            case 2:
                //tile based friendly effect
                AddToCurrentSkills(skill);
                skill.Active = true;
                skill.InitCountDown();
                // Types 10 and 15 switch this titan's collider on. executeSkillFromExternal and
                // ResetCurrentSkillButton switch the selected titan's collider off for the same
                // types.
                if (skill.type == 10 || skill.type == 15)
                {
                    _myMoveComponent.myCollider.enabled = true;
                }
                break;
            case 4:
                //passive
                skill.Active = true;
                switch (skill.type)
                {
                    case 25:
                        myBattleComponent.applyAddPassiveSkill(skill);
                        break;
                    case 5:
                        _myStatsControl.applyAddPassiveSkill(skill);
                        break;
                    case 9:
                        myBattleComponent.applyAddPassiveSkill(skill);
                        break;
                    case 6:
                        myBattleComponent.applyAddPassiveSkill(skill);
                        break;
                    case 1:
                        _myStatsControl.applyAddPassiveSkill(skill);
                        break;
                    case 13:
                        myBattleComponent.applyAddPassiveSkill(skill);
                        break;
                    // Type 14 applies the passive to the stats of every titan in
                    // ALL_TITANS_ON_GRID, and skips null entries and entries whose obj is gone.
                    case 14:
                        //add bonus to all titans
                        foreach (BattleObject battleObject in ObjectCreationManager.ALL_TITANS_ON_GRID)
                        {
                            if (battleObject == null || battleObject.obj == null)
                            {
                                continue;
                            }
                            battleObject.statsControl.applyAddPassiveSkill(skill);
                        }
                        break;
                }
                break;
        }
    }

	public void BlinkTwice(){

	}

    /// <summary>
    /// Handles the missile rain and laser beam results. data carries the ObjectID of the titan
    /// concerned, so a message about another titan is ignored. "Shot" marks the pending skill
    /// activated; "not shot" removes it. Only the message that arrived is unregistered, and its
    /// partner stays registered until a later message or OnDestroy.
    /// </summary>
    public void Notify(EObserverMessageWK message, object sender, object data)
    {
        switch (message)
        {
            case EObserverMessageWK.MissileRainWasShot:
                if (_myObjecetID == (ObjectID)data)
                {
                    if (_lastMissileRainSkill != null)
                    {
                        GlobalObservableWK.UnRegister(EObserverMessageWK.MissileRainWasShot, this);

                        _lastMissileRainSkill.SetActivated(true);
                        _lastMissileRainSkill = null;
                    }
                }
                break;
            case EObserverMessageWK.MissileRainWasNotShot:
                if (_myObjecetID == (ObjectID)data)
                {
                    if (_lastMissileRainSkill != null)
                    {
                        GlobalObservableWK.UnRegister(EObserverMessageWK.MissileRainWasNotShot, this);

                        _lastMissileRainSkill.RemoveThisSkill();
                        _lastMissileRainSkill = null;
                    }
                }
                break;
            case EObserverMessageWK.LaserBeamWasShot:
                if (_myObjecetID == (ObjectID)data)
                {
                    if (_lastLaserBeamSkill != null)
                    {
                        // Besides marking it activated, the laser skill is set inactive, so the
                        // next Update removes it from currentSkills.
                        GlobalObservableWK.UnRegister(EObserverMessageWK.LaserBeamWasShot, this);

                        _lastLaserBeamSkill.SetActivated(true);
                        _lastLaserBeamSkill.Active = false;
                        _lastLaserBeamSkill = null;
                    }
                }
                break;
            case EObserverMessageWK.LaserBeamWasNotShot:
                if (_myObjecetID == (ObjectID)data)
                {
                    if (_lastLaserBeamSkill != null)
                    {
                        GlobalObservableWK.UnRegister(EObserverMessageWK.LaserBeamWasNotShot, this);

                        _lastLaserBeamSkill.RemoveThisSkill();
                        _lastLaserBeamSkill = null;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Receives a skill that another titan cloned onto this one in AddSkillToAllTitansInRange. The
    /// skill joins currentSkills at once, and the button highlight starts only when no other
    /// highlight is current.
    /// </summary>
    public void executeSkillFromExternal(Skill skill)
    {
        AddToCurrentSkills(skill);
        if (_CURRENT_TITAN_AND_HIS_BUTTON == null)
        {
            InitSkillButtonClickEffect(skill);
        }

        // Unlike the tile-based branch of ExecuteSkill, types 10 and 15 here switch off the
        // collider of the selected titan, not the receiver's.
        if ((skill.type == 10 || skill.type == 15) && MoveAndSelectComponent.SELECTED_OBJECT != null)
        {
            MoveAndSelectComponent.SELECTED_OBJECT.moveAndSelectComponent.myCollider.enabled = false;
        }

        skill.Active = true;
        skill.InitCountDown();
    }

    public void ResetSkills()
    {
		// Only the titan that holds the shared skill panel may reset the current button, so a
		// titan that is not shown cannot cancel another titan's pending skill.
		if (CURRENT_SKILLS_PANEL_TITAN != this.gameObject)
        {
			return;
        }
        ResetCurrentSkillButton();
    }

    /// <summary>
    /// Looks for this exact skill object among this titan's bound buttons. On a match, that entry
    /// becomes the shared current button, and its first existing child (plain, then 01, then 02) is
    /// scaled to 1.15 over 0.15 s. The tween's oncomplete calls ScaleDownSkillButtonRect, which
    /// starts the pulse loop.
    /// </summary>
    public void InitSkillButtonClickEffect(Skill skill)
    {
        for (int i = 0; i < _currentSkillButtonsAndSkill.Count; i++)
        {
            TitanSkillAndHisButton titanSkillAndHisButton = _currentSkillButtonsAndSkill[i];
            if (titanSkillAndHisButton.titanSkill == skill)
            {

                _CURRENT_TITAN_AND_HIS_BUTTON = titanSkillAndHisButton;

                Transform regularSkillButton = _CURRENT_TITAN_AND_HIS_BUTTON.button.transform.Find(TitansPilotComponent.SkillButton);
                Transform skill1Button = _CURRENT_TITAN_AND_HIS_BUTTON.button.transform.Find(TitansPilotComponent.SkillButton01);
                Transform skill2Button = _CURRENT_TITAN_AND_HIS_BUTTON.button.transform.Find(TitansPilotComponent.SkillButton02);
				_currentButton = regularSkillButton != null ? regularSkillButton.gameObject : (skill1Button != null ? skill1Button.gameObject : skill2Button.gameObject);
                iTween.ScaleTo(_currentButton, iTween.Hash("scale", Vector3.one * 1.15f, "time", 0.15f,
                    "oncompletetarget", gameObject, "oncomplete", "ScaleDownSkillButtonRect", "ignoretimescale", true));
                break;
            }
        }

        // Runs for whatever entry is current after the loop: the match just found or, if none
        // matched, an entry left from before. It lights ImageInitEffect on the same child choice
        // as the tween.
        if (_CURRENT_TITAN_AND_HIS_BUTTON != null)
        {
            _CURRENT_TITAN_AND_HIS_BUTTON.initialClickEffect = true;
            _CURRENT_TITAN_AND_HIS_BUTTON.titanSkill.withInitialEffectOnButton = true;

            Transform regularSkillButton = _CURRENT_TITAN_AND_HIS_BUTTON.button.transform.Find(TitansPilotComponent.SkillButton);
            Transform skill1Button = _CURRENT_TITAN_AND_HIS_BUTTON.button.transform.Find(TitansPilotComponent.SkillButton01);
            Transform skill2Button = _CURRENT_TITAN_AND_HIS_BUTTON.button.transform.Find(TitansPilotComponent.SkillButton02);
            if (regularSkillButton != null)
            {
                regularSkillButton.Find("ImageInitEffect").gameObject.SetActive(true);
            }
            else if (skill1Button != null)
            {
                skill1Button.Find("ImageInitEffect").gameObject.SetActive(true);
            }
            else if (skill2Button != null)
            {
                skill2Button.Find("ImageInitEffect").gameObject.SetActive(true);
            }
        }
    }
    
    /// <summary>
    /// iTween oncomplete target, called by name. It scales the child back to 1 over 0.15 s and then
    /// hands control to FinishScaleDownSkillButtonRect.
    /// </summary>
    private void ScaleDownSkillButtonRect()
    {
        if(_currentButton != null)
        {
            iTween.ScaleTo(_currentButton, iTween.Hash("scale", Vector3.one, "time", 0.15f,
                "oncompletetarget", gameObject, "oncomplete", "FinishScaleDownSkillButtonRect", "ignoretimescale", true));
        }
    }

    /// <summary>
    /// Static coroutine, started from ExecuteSkill on the casting titan. It stops the tweens on the
    /// current button and destroys its iTween component. Because Unity's Destroy takes effect at
    /// the end of the frame, the coroutine waits for that point, checks again that the entry and
    /// button still exist, repeats the cleanup, and sets the resting scale also used by
    /// ResetCurrentSkillButton. It leaves _CURRENT_TITAN_AND_HIS_BUTTON set.
    /// </summary>
    public static IEnumerator ResetThePopingButton()
    {
        if (_CURRENT_TITAN_AND_HIS_BUTTON == null)
        {
            yield break;
        }
        if (_CURRENT_TITAN_AND_HIS_BUTTON.button == null)
        {
            yield break;
        }
        iTween.Stop(_CURRENT_TITAN_AND_HIS_BUTTON.button);
        Destroy(_CURRENT_TITAN_AND_HIS_BUTTON.button.GetComponent<iTween>());
        yield return new WaitForEndOfFrame();
        if (_CURRENT_TITAN_AND_HIS_BUTTON == null)
        {
            yield break;
        }
        if (_CURRENT_TITAN_AND_HIS_BUTTON.button == null)
        {
            yield break;
        }
        Destroy(_CURRENT_TITAN_AND_HIS_BUTTON.button.GetComponent<iTween>());
        iTween.Stop(_CURRENT_TITAN_AND_HIS_BUTTON.button);
        _CURRENT_TITAN_AND_HIS_BUTTON.button.transform.localScale = Vector3.one * 0.8941422f;
    }

    /// <summary>
    /// Cancels the current button's pending skill. It clears WaitingForTarget. For type 2 it only
    /// drops the highlight flags. For other types it removes the skill when the selected titan is
    /// the skill's sender.
    /// </summary>
    public static void ResetCurrentSkillButton()
    {
        if (_CURRENT_TITAN_AND_HIS_BUTTON == null)
        {
            return;
        }
        if (_CURRENT_TITAN_AND_HIS_BUTTON.titanSkill == null)
        {
            return;
        }
        _CURRENT_TITAN_AND_HIS_BUTTON.titanSkill.WaitingForTarget = false;
        if (_CURRENT_TITAN_AND_HIS_BUTTON.titanSkill.type == 2)
        {
            _CURRENT_TITAN_AND_HIS_BUTTON.titanSkill.withInitialEffectOnButton = false;
            _CURRENT_TITAN_AND_HIS_BUTTON.initialClickEffect = false;
        }
        else if (MoveAndSelectComponent.SELECTED_OBJECT != null && 
            MoveAndSelectComponent.SELECTED_OBJECT.obj == _CURRENT_TITAN_AND_HIS_BUTTON.titanSkill.sender)
        {
            _CURRENT_TITAN_AND_HIS_BUTTON.titanSkill.RemoveThisSkill();
        }
        // Types 10 and 15 turn the selected titan's collider off again when the pending skill is
        // cancelled.
        if (MoveAndSelectComponent.SELECTED_OBJECT != null &&
            (_CURRENT_TITAN_AND_HIS_BUTTON.titanSkill.type == 10 || _CURRENT_TITAN_AND_HIS_BUTTON.titanSkill.type == 15))
        {
            MoveAndSelectComponent.SELECTED_OBJECT.moveAndSelectComponent.myCollider.enabled = false;
        }
        // An entry without a button returns here, and in that case _CURRENT_TITAN_AND_HIS_BUTTON
        // stays set.
        if (_CURRENT_TITAN_AND_HIS_BUTTON.button == null)
        {
            return;
        }
        iTween.Stop(_CURRENT_TITAN_AND_HIS_BUTTON.button);
        _CURRENT_TITAN_AND_HIS_BUTTON.button.transform.localScale = Vector3.one * 0.8941422f;
        _CURRENT_TITAN_AND_HIS_BUTTON = null;
    }

    /// <summary>
    /// End of one pulse. While the skill still waits for a target, the method starts another
    /// scale-up that loops back through ScaleDownSkillButtonRect, so the button keeps pulsing; the
    /// init effect is turned off after the first pulse. Once the skill no longer waits, it turns
    /// the effect off and releases the shared entry.
    /// </summary>
    private void FinishScaleDownSkillButtonRect()
    {
        if(_CURRENT_TITAN_AND_HIS_BUTTON == null)
        {
            return;
        }
        Transform regularSkillButton = _CURRENT_TITAN_AND_HIS_BUTTON.button.transform.Find(TitansPilotComponent.SkillButton);
        Transform skill1Button = _CURRENT_TITAN_AND_HIS_BUTTON.button.transform.Find(TitansPilotComponent.SkillButton01);
        Transform skill2Button = _CURRENT_TITAN_AND_HIS_BUTTON.button.transform.Find(TitansPilotComponent.SkillButton02);
        if (_CURRENT_TITAN_AND_HIS_BUTTON.titanSkill.WaitingForTarget)
        {
            iTween.ScaleTo(_currentButton, iTween.Hash("scale", Vector3.one * 1.15f, "time", 0.15f,
                "oncompletetarget", gameObject, "oncomplete", "ScaleDownSkillButtonRect", "ignoretimescale", true));
            _CURRENT_TITAN_AND_HIS_BUTTON.initialClickEffect = false;
            _CURRENT_TITAN_AND_HIS_BUTTON.titanSkill.withInitialEffectOnButton = false;

            if (regularSkillButton != null)
            {
                regularSkillButton.Find("ImageInitEffect").gameObject.SetActive(false);
            }
            else if (skill1Button != null)
            {
                skill1Button.Find("ImageInitEffect").gameObject.SetActive(false);
            }
            else if (skill2Button != null)
            {
                skill2Button.Find("ImageInitEffect").gameObject.SetActive(false);
            }
            return;
        }
        _CURRENT_TITAN_AND_HIS_BUTTON.initialClickEffect = false;
        _CURRENT_TITAN_AND_HIS_BUTTON.titanSkill.withInitialEffectOnButton = false;

        if (regularSkillButton != null)
        {
            regularSkillButton.Find("ImageInitEffect").gameObject.SetActive(false);
        }
        else if (skill1Button != null)
        {
            skill1Button.Find("ImageInitEffect").gameObject.SetActive(false);
        }
        else if (skill2Button != null)
        {
            skill2Button.Find("ImageInitEffect").gameObject.SetActive(false);
        }

        _CURRENT_TITAN_AND_HIS_BUTTON = null;
    }

    private void AddSkillToAllTitansInRange(Skill skill)
    {
        // An attacker spreads the skill over ALL_TITANS_ON_GRID; a non-attacker spreads it over
        // ALL_DEFENSES. Entries with no titanClass are skipped.
        List<BattleObject> opponents = myBattleComponent.attacker ? ObjectCreationManager.ALL_TITANS_ON_GRID : ObjectCreationManager.ALL_DEFENSES;

        foreach (BattleObject battleObject in opponents)
        {
            if (battleObject == null || battleObject.obj == null || battleObject.objectId.titanClass == null)
            {
                continue;
            }
            // Tile distance is compared against skill.range, so with range 3 a titan 2 tiles away
            // gets a clone and one 4 tiles away does not. This titan itself is at distance 0, so
            // it also gets a clone if it is in the list. Each receiver gets its own Clone of the
            // skill.
            float newDistance = Tools.GetTileBasedDistance(battleObject.transform.position, transform.position);
            if (newDistance <= skill.range)
            {
                battleObject.titansPilotComponent.executeSkillFromExternal(skill.Clone());
            }
        }
    }

    /// <summary>
    /// Passes the skill to every non-attacker BattleComponent in ALL_OBJECTS_ON_GRID within
    /// skill.range tiles, and skips null entries and objects without a BattleComponent.
    /// </summary>
    public void AddSkillToAllDefensesInRange(Skill skill)
    {
        foreach (GameObject current in ObjectCreationManager.ALL_OBJECTS_ON_GRID)
        {
            if (current == null)
            {
                continue;
            }
            BattleComponent battleComponentPlayer2 = current.GetComponent<BattleComponent>();
            if (battleComponentPlayer2 != null && (!battleComponentPlayer2.attacker))
            {
                float newDistance = Tools.GetTileBasedDistance(current.transform.position, transform.position);
                if (newDistance <= skill.range)
                {
                    battleComponentPlayer2.externalySetSkillEMPChargeForDefense(skill);
                }
            }
        }
    }

    /// <summary>
    /// Fills the titan button's small icons with the pilot's non-passive skills. Slots count only
    /// the skills that are not skipped, so a passive between two active skills leaves no gap.
    /// Nothing happens while the tutorial is active.
    /// </summary>
    public void InitSmallSkillIcons()
    {
        if (TutorialManager.instance.active)
        {
            return;
        }
        int index = 0;
        foreach (Skill skill in myPilot.skills)
        {
            if (skill.effectType == 4)
            {
                continue;
            }
            TitanSkillAndHisSmallIcon titanSkillIcon = new TitanSkillAndHisSmallIcon();
            titanSkillIcon.titanSkill = skill;
            titanSkillIcon.uiTitanButton = myTitanButton;
            myTitanButton.mySmallSkillsIcons[index].SetActive(true);
            titanSkillIcon.myObject = myTitanButton.mySmallSkillsIcons[index];

			Transform t = titanSkillIcon.myObject.transform.Find ("ButtonSkill");
			if (t != null) {
				titanSkillIcon.myImage = t.Find ("SkillMask").Find ("SkillImage").GetComponent<UnityEngine.UI.Image> ();
			}

            titanSkillIcon.myImage.sprite = SharedImagesManagerEx.Instance.GetSkillIcon(skill.name);

            _currentSkillSmallIconsAndSkill.Add(titanSkillIcon);
            index++;
        }
    }

    /// <summary>
    /// Ends a skill at once: inactive, zero duration, and removed from currentSkills. Unless
    /// doNotFinishCooldown is true, its cooldown is also zeroed and it leaves the cooling list, so
    /// the button is ready on the next frame.
    /// </summary>
    public void RemoveSkill(Skill skill, bool doNotFinishCooldown = false)
    {
        skill.Active = false;
        skill.countDuration = 0;
        if (!doNotFinishCooldown)
        {
            skill.countCooldown = 0f;
            _coolingDownSkills.Remove(skill);
        }
        RemoveFromCurrentSkills(skill);
    }

    /// <summary>
    /// Puts a skill into cooldown and records in wasActivated whether it counts as used. A null
    /// skill is ignored. The skill is added to currentSkills only if it is not there already.
    /// </summary>
    public void AddToCoolingDown(Skill skill, bool activate = true)
    {
        if (skill == null)
        {
            return;
        }
        skill.wasActivated = activate;

        AddToCoolingDownSkills(skill);

        if (!myBattleComponent.currentSkills.Contains(skill))
        {
            AddToCurrentSkills(skill);
        }
    }

    private void AddToCoolingDownSkills(Skill skill)
    {
        // Update calls this every frame for each counting skill, so the Contains check keeps each
        // skill in the list at most once.
        if (!_coolingDownSkills.Contains(skill))
        {
            _coolingDownSkills.Add(skill);
        }
    }
    
    public void AddToCurrentSkills(Skill skill)
    {
        // currentSkills is owned by BattleComponent; these wrappers let buttons and skills reach
        // it through this component.
        myBattleComponent.AddToCurrentSkills(skill);
    }

    public void RemoveFromCurrentSkills(Skill skill)
    {
        myBattleComponent.RemoveFromCurrentSkills(skill);
    }

    public void RemoveFromCurrentSkills(int index)
    {
        myBattleComponent.RemoveFromCurrentSkills(index);
    }

    private void Update()
    {
        // A single touch ending hides the new-skill popup, unless the popup is blocked during the
        // 2-second battle-tutorial pause.
        if (_newSkillPopup != null && Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
				if (!blockedSkillPopup) {
					_newSkillPopup.SetActive (false);
				}
            }
        }

        List<Skill> skills = myBattleComponent.currentSkills;
        // First pass over currentSkills. A skill waiting for a target is skipped entirely: it does
        // not count down and does not enter cooldown. Every other skill enters the cooling list
        // and loses deltaTime of duration.
        for (int j = 0, l = skills.Count; j < l; j++)
        {
            Skill skill = skills[j];
            if (skill != null)
            {
                if (!skill.WaitingForTarget)
                {
                    AddToCoolingDownSkills(skill);
                    skill.countDuration -= Time.deltaTime;
                }
                else
                {
                    continue;
                }
                // Types 3, 4, 17 and 8 are set inactive on their first counted frame, without a
                // finish callback. The second pass then drops them from currentSkills in the same
                // frame, while their cooldown keeps running.
                if (skill.type == 3 || skill.type == 4 || skill.type == 17
                    || skill.type == 8)
                {
                    if (skill.Active)
                    {
                        skill.Active = false;
                    }
                }
                else if (skill.countDuration <= 0f && skill.Active)
                {
                    skill.Active = false;
                    if (skill.callBackWhenFinished != null)
                    {
                        skill.callBackWhenFinished();
                    }
                }
            }
        }
        // Walks backwards so that removing index j does not shift any entry the loop has not yet
        // visited.
        for (int j = skills.Count - 1; j >= 0; j--)
        {
            Skill skill = skills[j];
            if (!skill.Active)
            {
                RemoveFromCurrentSkills(j);
            }
        }

        if (_coolingDownSkills.Count > 0)
        {
            // Backwards for the same reason. For example, countCooldown 0.01 with deltaTime 0.016
            // gives -0.006, so the skill is removed this frame. The button blinks only if it is
            // still bound to this titan.
            for (int l = _coolingDownSkills.Count - 1; l >= 0; l--)
            {
                Skill skill = _coolingDownSkills[l];
                skill.countCooldown -= Time.deltaTime;
                if (skill.countCooldown <= 0f)
                {
                    if (skill.MyButtonControl != null && skill.MyButtonControl.myTitansPilotComponent == this)
                    {
                       skill.MyButtonControl.BlinkTwice();
                    }
                    _coolingDownSkills.RemoveAt(l);
                }
            }
        }

        // Selection, button binding and icon refresh run only in play mode; the timers above run
        // in any mode.
        if (!GlobalVariables.IN_PLAY_MODE)
        {
            return;
        }
        
        if (MoveAndSelectComponent.SELECTED_OBJECT != null && MoveAndSelectComponent.SELECTED_OBJECT.obj == gameObject)
        {
            iAmSelected = true;
        }
        else
        {
            iAmSelected = false;
        }

        // This titan has just become the selected one and does not yet own the shared panel. The
        // buttons are rebound to its pilot's skills, and index counts shared button slots across
        // active skills and then locked ones.
        if (iAmSelected && CURRENT_SKILLS_PANEL_TITAN != this.gameObject)
        {
            if (!TitanSelectButtonsManager.instance.skillPanelShown)
            {
                TitanSelectButtonsManager.instance.initPanelSkills();	
            }

            CURRENT_SKILLS_PANEL_TITAN = gameObject;
            _currentSkillButtonsAndSkill = new List<TitanSkillAndHisButton>();
            int index = 0;
			UnityEngine.Sprite cachedSprite;
            for (int i = 0, l = myPilot.skills.Count; i < l; i++)
            {
                Skill skill = myPilot.skills[i];
                if (skill.effectType == 4)
                {
                    continue;
                }
                TitanSkillAndHisButton titanSkillAndHisButton = new TitanSkillAndHisButton();
                TitanSelectButtonsManager.instance.buttonsSkills[index].SetActive(true);
                titanSkillAndHisButton.button = TitanSelectButtonsManager.instance.buttonsSkills[index];

                string skillButtonName = SkillButton;
                if(index == 0)
                {
                    skillButtonName = SkillButton01;
                }else if(index == 1)
                {
                    skillButtonName = SkillButton02;
                }

                titanSkillAndHisButton.uiTitanSkillButton = titanSkillAndHisButton.button.transform.Find(skillButtonName).GetComponent<UITitanSkillButton>();

                titanSkillAndHisButton.uiTitanSkillButton.myTitansPilotComponent = this;
                titanSkillAndHisButton.uiTitanSkillButton.myStatsControl = _myStatsControl;
                titanSkillAndHisButton.uiTitanSkillButton.myMoveControl = _myMoveComponent;
                titanSkillAndHisButton.uiTitanSkillButton.myBattleComponent = myBattleComponent;
                titanSkillAndHisButton.uiTitanSkillButton.myObjectID = _myObjecetID;
                titanSkillAndHisButton.uiTitanSkillButton.skill = skill;
                skill.MyButtonControl = titanSkillAndHisButton.uiTitanSkillButton;
                titanSkillAndHisButton.titanSkill = skill;
                titanSkillAndHisButton.titanSkill.withInitialEffectOnButton = false;
                titanSkillAndHisButton.initialClickEffect = false;

                UnityEngine.UI.Image skillButtonImage = titanSkillAndHisButton.uiTitanSkillButton.mySkillImageMain;

                cachedSprite = SharedImagesManagerEx.Instance.GetSkillIcon(skill.name);
                titanSkillAndHisButton.uiTitanSkillButton.mySkillImageCoolDown.sprite = cachedSprite;

                skillButtonImage.sprite = cachedSprite;
                titanSkillAndHisButton.uiTitanSkillButton.locked.SetActive(false);
                titanSkillAndHisButton.uiTitanSkillButton.myButton.interactable = true;
                _currentSkillButtonsAndSkill.Add(titanSkillAndHisButton);

                // In the tutorial or battle tutorials 1 and 2 the unlocked-skill marker is
                // cleared, so no popup appears there.
                if (TutorialManager.instance.active || 
                    TutorialManager.instance.activeBattleTutorial == 1 ||
                    TutorialManager.instance.activeBattleTutorial == 2)
                {
                    GlobalVariables.UNLOCKED_SKILL = string.Empty;
                }
                else if (skill.name == GlobalVariables.UNLOCKED_SKILL)
                {
					if (TutorialManager.instance.activeBattleTutorial != 0) {
						blockedSkillPopup = true;
						Time.timeScale = 0f;
						StartCoroutine (UnBlock ());

					}

                    _newSkillPopup = titanSkillAndHisButton.button.transform.Find("NewSkill").gameObject;
                    GlobalVariables.UNLOCKED_SKILL = string.Empty;
                    _newSkillPopup.SetActive(true);

					UnityEngine.UI.Image newSkillImage = _newSkillPopup.transform.Find("SkillMask").Find("SkillImage").GetComponent<UnityEngine.UI.Image>();

                    newSkillImage.sprite = SharedImagesManagerEx.Instance.GetSkillIcon(skill.name);

                    _newSkillPopup.transform.Find("name").GetComponent<UnityEngine.UI.Text>().text 
                        = LocalizationManager.Instance.GetText(string.Format("tid_skill_{0}_name", skill.name));

                    _newSkillPopup.transform.Find("description").GetComponent<UnityEngine.UI.Text>().text
                        = LocalizationManager.Instance.GetText(string.Format("tid_skill_{0}_desc", skill.name));
                }
                index++;
            }

            //inactive
            if (!TutorialManager.instance.active)
            {
                foreach (KeyValuePair<Skill, int> skill in myPilot.skillsInActive)
                {
                    if (skill.Key.effectType == 4)
                    {
                        continue;
                    }
                    TitanSkillAndHisButton titanSkillAndHisButton = new TitanSkillAndHisButton();
                    TitanSelectButtonsManager.instance.buttonsSkills[index].SetActive(true);
                    titanSkillAndHisButton.button = TitanSelectButtonsManager.instance.buttonsSkills[index];

                    string skillButtonName = TitansPilotComponent.SkillButton;
                    if (index == 0)
                    {
                        skillButtonName = TitansPilotComponent.SkillButton01;
                    }
                    else if (index == 1)
                    {
                        skillButtonName = TitansPilotComponent.SkillButton02;
                    }

					titanSkillAndHisButton.uiTitanSkillButton = titanSkillAndHisButton.button.transform.Find(skillButtonName).GetComponent<UITitanSkillButton>();

                    titanSkillAndHisButton.uiTitanSkillButton.myTitansPilotComponent = this;
                    titanSkillAndHisButton.uiTitanSkillButton.myStatsControl = _myStatsControl;
                    titanSkillAndHisButton.uiTitanSkillButton.myMoveControl = _myMoveComponent;
                    titanSkillAndHisButton.uiTitanSkillButton.myBattleComponent = myBattleComponent;
                    titanSkillAndHisButton.uiTitanSkillButton.myObjectID = _myObjecetID;
                    titanSkillAndHisButton.uiTitanSkillButton.skill = skill.Key;
                    skill.Key.MyButtonControl = titanSkillAndHisButton.uiTitanSkillButton;
                    titanSkillAndHisButton.titanSkill = skill.Key;
                    titanSkillAndHisButton.titanSkill.withInitialEffectOnButton = false;
                    titanSkillAndHisButton.initialClickEffect = false;

					UnityEngine.UI.Image skillButtonImage = titanSkillAndHisButton.uiTitanSkillButton.mySkillImageMain;

                    cachedSprite = SharedImagesManagerEx.Instance.GetSkillIcon(skill.Key.name);
                    titanSkillAndHisButton.uiTitanSkillButton.mySkillImageCoolDown.sprite = cachedSprite;

                    skillButtonImage.sprite = cachedSprite;
                    titanSkillAndHisButton.uiTitanSkillButton.lockedText.text = string.Format(LocalizationManager.Instance.GetText("tid_level_NUM_required"), skill.Value);
                    titanSkillAndHisButton.uiTitanSkillButton.myCoolDownText.gameObject.SetActive(false);
                    skill.Key.MyButtonControl.myButton.interactable = true;
                    skill.Key.MyButtonControl.locked.SetActive(true);
                    titanSkillAndHisButton.uiTitanSkillButton.myCoolDownImage.gameObject.SetActive(true);
                    index++;
                }
            }
            InitSmallSkillIcons();
        }
        // Per-frame button refresh for the selected titan. Buttons whose skill is showing its
        // click effect or waiting for a target are handled in the final else.
        if (iAmSelected)
        {
            for (int i = 0, l = _currentSkillButtonsAndSkill.Count; i < l; i++)
            {
                TitanSkillAndHisButton titanSkillAndHisButton = _currentSkillButtonsAndSkill[i];
                if (!titanSkillAndHisButton.titanSkill.withInitialEffectOnButton && !titanSkillAndHisButton.titanSkill.WaitingForTarget)
                {
                    // A blocked skill, or slot 0 while blockSkill01 is set, shows a full cooldown
                    // overlay with no countdown text.
                    if (titanSkillAndHisButton.titanSkill.blocked || (blockSkill01 && i == 0))
                    {
                        if (titanSkillAndHisButton.uiTitanSkillButton.myCoolDownImage.fillAmount < 1f)
                        {
                            titanSkillAndHisButton.uiTitanSkillButton.myCoolDownImage.fillAmount = 1f;
                        }
                        titanSkillAndHisButton.uiTitanSkillButton.myCoolDownImage.gameObject.SetActive(true);
                        titanSkillAndHisButton.uiTitanSkillButton.myCoolDownText.gameObject.SetActive(false);
                    }
                    else if ((titanSkillAndHisButton.titanSkill.countDuration <= 0f || isOneTimeSkill(titanSkillAndHisButton.titanSkill))
                        && titanSkillAndHisButton.titanSkill.countCooldown <= 0f)
                    {
                        if (titanSkillAndHisButton.titanSkill.wasActivated)
                        {
                            titanSkillAndHisButton.titanSkill.wasActivated = false;
                        }
                        if (titanSkillAndHisButton.uiTitanSkillButton.myCoolDownImage.fillAmount > 0f)
                        {
                            titanSkillAndHisButton.uiTitanSkillButton.myCoolDownImage.fillAmount = 0f;
                        }
                        titanSkillAndHisButton.uiTitanSkillButton.myCoolDownImage.gameObject.SetActive(false);
                        titanSkillAndHisButton.uiTitanSkillButton.myCoolDownText.gameObject.SetActive(false);
                    }
                    else if (titanSkillAndHisButton.titanSkill.countCooldown > 0f)
                    {
                        // Fill is the remaining time over the total time. For example, coolDown
                        // 10, duration 5, countCooldown 6 and countDuration 0 give 6/15 = 0.4. The
                        // text shows countCooldown rounded by "F0", so 5.6 reads 6.
                        float newCooldownFill = (titanSkillAndHisButton.titanSkill.countCooldown + titanSkillAndHisButton.titanSkill.countDuration) / (titanSkillAndHisButton.titanSkill.coolDown + titanSkillAndHisButton.titanSkill.duration);
                        titanSkillAndHisButton.uiTitanSkillButton.myCoolDownImage.gameObject.SetActive(true);
                        titanSkillAndHisButton.uiTitanSkillButton.myCoolDownText.gameObject.SetActive(true);

                        if (!Mathf.Approximately(newCooldownFill, titanSkillAndHisButton.uiTitanSkillButton.myCoolDownImage.fillAmount))
                        {
                            titanSkillAndHisButton.uiTitanSkillButton.myCoolDownImage.fillAmount = newCooldownFill;
                        }
                        titanSkillAndHisButton.uiTitanSkillButton.myCoolDownText.text = titanSkillAndHisButton.titanSkill.countCooldown.ToString("F0");
                    }
                }
                else
                {
                        
                    if (titanSkillAndHisButton.uiTitanSkillButton.myCoolDownImage.gameObject.activeSelf)
                    {
                        titanSkillAndHisButton.uiTitanSkillButton.myCoolDownImage.gameObject.SetActive(false);
                    }
                    // A skill that has reached cooldown drops its initial-effect flag, so on later
                    // frames the button goes back to the cooldown branch above.
                    if (titanSkillAndHisButton.titanSkill.countCooldown > 0f)
                    {
                        titanSkillAndHisButton.titanSkill.withInitialEffectOnButton = false;
                    }
                }
            }
        }
        // Small icons hide while their skill is blocked or cooling, and reappear with the elastic
        // pop once it is ready.
        for (int i = 0, l = _currentSkillSmallIconsAndSkill.Count; i < l; i++)
        {
            TitanSkillAndHisSmallIcon titanSkillIcon = _currentSkillSmallIconsAndSkill[i];
            if (titanSkillIcon.active)
            {
                if(titanSkillIcon.titanSkill.blocked || titanSkillIcon.titanSkill.countCooldown > 0f)
                {
                    titanSkillIcon.active = false;
                    titanSkillIcon.myObject.SetActive(false);
                }
            }
            else
            {
                if(!titanSkillIcon.titanSkill.blocked && titanSkillIcon.titanSkill.countCooldown <= 0f)
                {
                    titanSkillIcon.myObject.SetActive(true);
                    titanSkillIcon.active = true;
                    titanSkillIcon.popup();
                }
            }
        }
    }

	/// <summary>
	/// Ends the new-skill freeze after Tools.WaitForRealSeconds(2f). It restores timeScale to 0 if
	/// the game is paused and 1 otherwise, and hides the popup.
	/// </summary>
	private IEnumerator UnBlock()
	{
		yield return StartCoroutine (Tools.WaitForRealSeconds (2f));
		blockedSkillPopup = false;
		Time.timeScale = GlobalVariables.PAUSE ? 0f : 1f;
		_newSkillPopup.SetActive (false);
	}

    /// <summary>
    /// These types are treated as ready once their cooldown ends, whatever countDuration is left.
    /// Types 3, 4, 8 and 17 are also the ones Update deactivates on their first counted frame.
    /// </summary>
    private bool isOneTimeSkill(Skill skill)
    {
        switch (skill.type)
        {
            case 3:
            case 4:
            case 8:
            case 22:
            case 23:
            case 24:
            case 17:
                return true;
        }
        return false;
    }
}
