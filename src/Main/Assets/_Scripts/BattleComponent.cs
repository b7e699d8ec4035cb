/*
 * Runs the combat of one battle unit: targeting, melee and ranged attacks, skill setup and
 * teardown, and the damage, range and cadency values these use. Each frame Update applies status
 * effects from active skills. Every 0.2 seconds it then either keeps attacking PrimaryTarget while
 * it is in reach or picks the nearest valid enemy for a melee or a ranged attack. attackMelee and
 * attackRange start a cooldown and then deal damage or play an animation, and the public shoot,
 * attackMeleeFromAnimation and finish methods fire the projectile or apply the hit. Targeted
 * skills are armed by UpdateSkills through the init methods, which share the static MY_RANGE_PLANE
 * and register this component with SkillsManager, and are torn down by ResetSkill.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleComponent : MonoBehaviour {
    /// <summary>
    /// All three modifiers are zero, so every formula that uses them keeps the base value. For
    /// example explosionRange * 0 adds no melee reach, and cadency - cadency * 0 leaves the cadency
    /// as it is.
    /// </summary>
    private const float CurrentAddMeleeDamageDistanceValue = 0.0f;
    private const float CurrentAddMeleeDamageCadencyValue   = 0.0f;
    private const float CurrentAddRangeDamageCadencyValue   = 0.0f;
    /// <summary>
    /// One range-plane object shared by every BattleComponent because it is static. The init
    /// methods create it only while it is null, and ResetSkill on any instance destroys it, so
    /// range previews of different units replace each other instead of stacking.
    /// </summary>
    public static GameObject MY_RANGE_PLANE;

    /// <summary>
    /// Chooses the side. When true, automatic searches scan ObjectCreationManager.ALL_DEFENSES and
    /// skip entries flagged dontAttackMeByDefault, not visible or immune. When false they scan
    /// ALL_TITANS_ON_GRID. Either way a candidate counts only when its own attacker flag differs
    /// from this one.
    /// </summary>
    public bool attacker;
    /// <summary>
    /// Read on other components by attacker-side automatic searches, which skip a unit with this
    /// set. The PrimaryTarget branch at the end of Update has no such check, so the unit can still
    /// be attacked when it is given as PrimaryTarget.
    /// </summary>
    public bool dontAttackMeByDefault;
    public bool doors;
    public bool attackWithLeftRange;
    /// <summary>
    /// Together with attackWithLeftMelee, decides which melee animation attackMelee plays for tank
    /// and tech units. With both set it alternates by _shootsWithRightHand; with neither set
    /// attackMelee returns after starting the cooldown. TestIfMeleeOnlyAndAttackNearbyDefense also
    /// needs one of the two.
    /// </summary>
    public bool attackWithRightMelee;
    /// <summary>
    /// When set, TestIfMeleeOnlyAndAttackNearbyDefense returns false at once, so a melee-only unit
    /// never starts walking toward an enemy by itself. The in-place searches in Update still run.
    /// </summary>
    public bool blockAutoAttack;

    /// <summary>
    /// Passed as byAI to the missile-rain and grace-shot projectiles. It is set only through
    /// SetIsAI.
    /// </summary>
    private bool _isAI;

    private Transform _primaryTarget;
    /// <summary>
    /// When true, Update skips the melee search and melee on PrimaryTarget, and the ranged search
    /// runs even while _explosionAttacking is set. Assigning a non-null
    /// PrimaryMeeleTransformIfInMeeleRange clears it.
    /// </summary>
    private bool _forceRangeAttack;
    /// <summary>
    /// Preferred melee target. In Update's melee search it replaces the nearest candidate whenever
    /// it is within reach and not blocked. attackRange sets it back to null.
    /// </summary>
    private GameObject _primaryMeeleTransformIfInMeeleRange;

    /// <summary>
    /// Skills currently on this unit. UpdateSkills walks it every frame and acts only on entries
    /// whose Active flag is set.
    /// </summary>
    public List<Skill> currentSkills;
    
    /// <summary>
    /// The skill being aimed or used. ResetSkill clears it for most skill types.
    /// </summary>
    private Skill _currentSkill;
    /// <summary>
    /// Last non-null value of CurrentSkill. shootLaserBeam, finishChargeSkill, ShootMissleRain and
    /// the vibration and trumble steps run after CurrentSkill may already be null, so they read
    /// value, range and type from here.
    /// </summary>
    private Skill _currentSkillValue;
    
    /// <summary>
    /// Set by externalySetSkillEMPChargeForDefense. While its sender exists and its countDuration
    /// is above zero, Update returns right after its guards and the defense does nothing.
    /// </summary>
    public Skill currentEMPChargeSkill;
    
    /// <summary>
    /// tauntTitanSkill, canalizerTitanSkill, leecherTitanSkill and lifeformTitanSkill are filled by
    /// UpdateSkills while the matching skill is active, and set back to null by that skill's finish
    /// callback. canalizerTitanSkill adds its value as a percentage to both DPS getters. A non-null
    /// lifeformTitanSkill stops Update after UpdateSkills and prevents a charge from being armed.
    /// </summary>
    public Skill tauntTitanSkill;
    public Skill canalizerTitanSkill;
    public Skill leecherTitanSkill;
    public Skill lifeformTitanSkill;
    public Skill invisibilitySkill;
    
    /// <summary>
    /// Backing field of Invisible. Other components' searches skip this unit while it is true, and
    /// attackRange and attackMelee refuse it as a target.
    /// </summary>
    private bool _invisible;

    public GameObject currentSkillAura;
    
    public bool _charging;

    /// <summary>
    /// Cached in Awake with GetComponent. Each class-specific animation control is null on units of
    /// other classes, so methods that call one, such as startFinishChargeAnimation with the tank
    /// control, must only run on units of that class.
    /// </summary>
    private StatsControl _myStatsControl;
    private MoveAndSelectComponent _myMoveComponent;
    private TitansPilotComponent _myTitanPilotComponent;
    
    private TitansAnimationBase _myAnimationBaseControl;
    private TitanTankAnimationControl _myTankAnimationControl;
    private TitanRangedAnimationControl _myRangedAnimationControl;
    private TitanSupportAnimationControl _mySupportAnimationControl;
    /// <summary>
    /// Only assigned in Start for the defense IDs, so it is null on titans and on units handled by
    /// the default case.
    /// </summary>
    private DefensesAnimationControl _myDefensesAnimationControl;

    /// <summary>
    /// Seconds until the next attack may start. Update counts it down every frame. attackRange and
    /// attackMelee set it to the cadency when they attack; while it is above zero they still turn
    /// to face the target but start nothing.
    /// </summary>
    private float _waitBeforeNextAttack;
    /// <summary>
    /// True while Update's last melee search found a target. It keeps the ranged search from
    /// running in the same tick unless ForceRangeAttack is set.
    /// </summary>
    private bool _explosionAttacking;

    /// <summary>
    /// Flipped on each ranged shot and each melee hit from animation. When both hands are enabled
    /// it picks which side's animation plays next.
    /// </summary>
    private bool _shootsWithRightHand = true;
    
    /// <summary>
    /// Chosen in Start by object ID. Every ranged cannon shot, including the default case of
    /// attackRange, reads it.
    /// </summary>
    private GameObject _bulletPrefab;
    /// <summary>
    /// Loaded with a default in Awake and replaced in Start for LAUNCHER, ROCKET and BALLISTA.
    /// </summary>
    private GameObject _parabolicProjectilePrefab;

    /// <summary>
    /// Tick timer for target logic. Update decrements it each frame and runs the searches only once
    /// it reaches zero or below, then reloads 0.2. resetTimeToUpdate sets it to zero so the next
    /// frame runs a tick.
    /// </summary>
    private float _countTimeToUpdate;
    
    /// <summary>
    /// Last targeting decision: 1 for melee, 0 for ranged, -1 when the search found nothing.
    /// </summary>
    private int _lastWasAttack;
    
    /// <summary>
    /// Backing field for the _lastTarget property. _lastTarget is the target that bullets, the
    /// laser beam, the charge finish and melee hits from animation act on.
    /// </summary>
    private Transform __lastTarget;
    private List<Transform> _lastTargets;
    
    /// <summary>
    /// The child named mesh and its renderer. The renderer's bounds centre is the muzzle position
    /// in attackRange's default case when no right shoot dummy exists.
    /// </summary>
    private Transform _myMesh;
    private Renderer _myRenderer;

    /// <summary>
    /// Shield effect found in Start for TITAN_TANK only. finishChargeSkill shows it for 0.3
    /// seconds.
    /// </summary>
    private GameObject _myChargeFinishShield;
    
    /// <summary>
    /// Built on the first SetTheInvisibleShader call. It holds copies of each renderer's materials,
    /// tinted white, which are put back when invisibility ends.
    /// </summary>
    private ObmelorDictionary<MeshRenderer, Material[]> _myOldMaterials;
    
    /// <summary>
    /// Ranged damage bonus in percent. applyAddPassiveSkill sets it for the high-energy skill, and
    /// setAddRangeDPSValue adds or removes per-beam amounts on top.
    /// </summary>
    private float _currentAddRangeDamageDPSValue;
    /// <summary>
    /// Percent bonus added to both energy and melee DPS only while current armor is at or below
    /// half of the armor stat.
    /// </summary>
    private float _currentAddRangeDamageDPSHungrinessValue;
    /// <summary>
    /// Frenzy percentage. It raises energy DPS and shortens ranged cadency; a frenzy skill's finish
    /// callback sets it back to zero.
    /// </summary>
    private float _currentFranzyAddRangeDamageDPSValue;
    /// <summary>
    /// Percent added to energyRange in getCurrentEnergyRange.
    /// </summary>
    public  float currentAddRangeDamageDistanceValue;
    /// <summary>
    /// Percent added to explosionDPS in getCurrentMeleeDPS, set by the sword and combat-training
    /// passives.
    /// </summary>
    private float _currentAddMeleeDamageDPSValue;

    /// <summary>
    /// Muzzle transforms. Start and CheckDummiesForDefenses look them up, and the shoot methods
    /// retry CheckDummies when the right one is null.
    /// </summary>
    private Transform _shootRightDummy;
    private Transform _shootLeftDummy;

    /// <summary>
    /// EMP visuals created by externalySetSkillEMPChargeForDefense. Update destroys both when the
    /// EMP ends.
    /// </summary>
    private GameObject _myEMPChargeEffect;
    private GameObject _myEMPDurationCount;
    
    public ObjectID _myObjectID;

    /// <summary>
    /// Present only on defenses. Update lets it run its own AI first and stops when
    /// UpdateAIAndTestToQuitUpdate returns true.
    /// </summary>
    private DefensesBehaviour _myDefensesBehaviur;
    /// <summary>
    /// Copied into each cannon bullet as rangeIsEnergyShoot; set in Start by ID.
    /// </summary>
    private bool _rangeIsEnergyShoot;

    /// <summary>
    /// Bonus each energy beam has added to _currentAddRangeDamageDPSValue, kept so that
    /// setAddRangeDPSValue can remove exactly that amount later.
    /// </summary>
    public ObmelorDictionary<EnergyBeamControl, float> myDPSGeneratorsBeams = new ObmelorDictionary<EnergyBeamControl, float>();

    private GameObject _go;
    private Transform  _transform;

    public MeshRenderer[] mrs;

    /// <summary>
    /// Centre tile for missile rain, set by createMissleRainIntoTile. Grace shot stores -1, -1
    /// here.
    /// </summary>
    private int _lastMissleRainX;
    private int _lastMissleRainZ;
    /// <summary>
    /// Last tile given to showEnergyRangePlaneWithAvailableTargtes, so that repeated calls for the
    /// same tile return early.
    /// </summary>
    public int[] lastTargetForEnergyRangePlane;
    /// <summary>
    /// Skills stored when the EMP and god-mode animations start, and used later by ShootEMPCharge
    /// and ShootGodModeCharge.
    /// </summary>
    private Skill _lastEMPSkill;
    private Skill _lastImmunitySkill;
    /// <summary>
    /// Fallback target for finishChargeSkill when _lastTarget or CurrentSkill is null at that
    /// point.
    /// </summary>
    public Transform reallyLastTargetForCharge;
    /// <summary>
    /// Added to each frame while attackingMelee or attackingRange is set.
    /// </summary>
    public float countTimeAttacking;
    public bool attackingMelee;
    public bool attackingRange;
    public bool attackWithRightRange = true;
    public bool attackWithLeftMelee = true;

    /// <summary>
    /// Only stores the flag. Its effect is in Update's three targeting blocks.
    /// </summary>
    public bool ForceRangeAttack {
        get { return _forceRangeAttack;  }
        set { _forceRangeAttack = value; }
    }
    
    /// <summary>
    /// Assigning a non-null target clears _lastTarget, so the next shot or melee hit from animation
    /// has no target until an attack method sets _lastTarget again. Assigning null leaves
    /// _lastTarget unchanged.
    /// </summary>
    public Transform PrimaryTarget {
        get { return _primaryTarget;  }
        set { _primaryTarget = value; if (_primaryTarget != null) { _lastTarget = null; } }
    }

    /// <summary>
    /// Setting a non-null object also makes it PrimaryTarget and turns off ForceRangeAttack.
    /// Because PrimaryTarget's setter then clears _lastTarget, _lastTarget ends up null after this
    /// setter. externalySetTheTargetForChargeSkill and startFinishChargeAnimation set _lastTarget
    /// again afterwards. Setting null changes only the field.
    /// </summary>
    public GameObject PrimaryMeeleTransformIfInMeeleRange {
        get { return _primaryMeeleTransformIfInMeeleRange; }
        set {
            _primaryMeeleTransformIfInMeeleRange = value; 
            if (_primaryMeeleTransformIfInMeeleRange != null) {
                _lastTarget = _primaryMeeleTransformIfInMeeleRange.transform;
                PrimaryTarget = _lastTarget;
                ForceRangeAttack = false;
            }
        }
    }

    /// <summary>
    /// Setting null leaves _currentSkillValue unchanged, so the last skill's data survives
    /// ResetSkill.
    /// </summary>
    public Skill CurrentSkill {
        get {
            return _currentSkill;
        }
        set {
            _currentSkill = value;
            if (_currentSkill != null) {
                _currentSkillValue = _currentSkill;
            }
        }
    }

    /// <summary>
    /// While true, Update does nothing except keep the speed boost. startFinishChargeAnimation sets
    /// it and finishChargeSkill clears it. ResetSkill keeps the speed boost when it is true.
    /// </summary>
    public bool Charging {
        get { return _charging; }
        set { _charging = value; }
    }

    /// <summary>
    /// Acts only on transitions. false to true swaps shaders and, on the attacker side, adds the
    /// invisibilitySkill icon; true to false restores the materials. Setting the same value again
    /// only rewrites the field.
    /// </summary>
    public bool Invisible {
        get { return _invisible; }
        set {
            if (!_invisible && value) {
                SetTheInvisibleShader(true);
                if (attacker) {
                    UIManager.instance.CreateIconToThisTitan(gameObject, invisibilitySkill);
                }
            } else if (_invisible && !value) {
                SetTheInvisibleShader(false);
            }
            
            _invisible = value;
        }
    }

    public Transform _lastTarget {
        get { return __lastTarget; }
        set { __lastTarget = value; }
    }

    /// <summary>
    /// Caches components and transforms before any Start runs. It needs a child named mesh, because
    /// GetComponent is called on the result of Find. _lastTargets and currentSkills start as empty
    /// lists here.
    /// </summary>
    private void Awake() {
        _go = gameObject;
        _transform = transform;

        _parabolicProjectilePrefab = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("ParaboleProjectile");
        
        _myStatsControl         = GetComponent<StatsControl>();
        _myMoveComponent        = GetComponent<MoveAndSelectComponent>();
        _myTitanPilotComponent  = GetComponent<TitansPilotComponent>();
        
        _myAnimationBaseControl = GetComponent<TitansAnimationBase>();
        _myTankAnimationControl = GetComponent<TitanTankAnimationControl>();
        _myRangedAnimationControl = GetComponent<TitanRangedAnimationControl>();
        _mySupportAnimationControl = GetComponent<TitanSupportAnimationControl>();
        
        _myMesh = transform.Find("mesh");
        _myRenderer = _myMesh.GetComponent<Renderer>();

        _shootRightDummy = Tools.SearchTranformOfName(transform, "ShootRightDummy");
        _shootLeftDummy = Tools.SearchTranformOfName(transform, "ShootLeftDummy");

        _myObjectID = GetComponent<ObjectID>();

        currentSkills = new List<Skill>();
        _lastTargets = new List<Transform>();
        
        _myDefensesBehaviur = GetComponent<DefensesBehaviour>();
    }

    /// <summary>
    /// Finishes setup by object ID: muzzle dummies, bullet and projectile prefabs, and whether
    /// ranged shots count as energy shots. Titans also get the titan shader; defenses get their
    /// animation control and the _R/_L dummies.
    /// </summary>
    private void Start () {
        switch (_myObjectID.myID) {
                    case ObjectsIds.TITAN_TANK:
                        _shootRightDummy = Tools.SearchTranformOfName(transform, "ShootRightDummy");
                        _shootLeftDummy = Tools.SearchTranformOfName(transform, "ShootLeftDummy");
                        // Only the tank looks up FX_Energy_Shield, so finishChargeSkill needs a
                        // child with that name.
                        _myChargeFinishShield = transform.Find("FX_Energy_Shield").gameObject;
                        _bulletPrefab = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("bullet");
                        _rangeIsEnergyShoot = false;
                        SetTheTitanShader();
                        break;

                    case ObjectsIds.MECH_TECH:
                        _shootRightDummy = Tools.SearchTranformOfName(transform, "ShootRightDummy");
                        _shootLeftDummy = Tools.SearchTranformOfName(transform, "ShootLeftDummy");
                        _bulletPrefab = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("bullet02");
                        _rangeIsEnergyShoot = true;
                        SetTheTitanShader();
                        break;

                    case ObjectsIds.TITAN_RANGED_ATTACKER:
                        _shootRightDummy = Tools.SearchTranformOfName(transform, "ShootRightDummy");
                        _shootLeftDummy = Tools.SearchTranformOfName(transform, "ShootLeftDummy");
                        _bulletPrefab = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("bullet02");
                        _rangeIsEnergyShoot = true;
                        SetTheTitanShader();
                        break;

                    case ObjectsIds.LAUNCHER:
                        _parabolicProjectilePrefab = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("ParaboleProjectileMortar_BIG");
                        _myDefensesAnimationControl = GetComponent<DefensesAnimationControl>();
                        CheckDummiesForDefenses();
                        _bulletPrefab = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("bullet");
                        _rangeIsEnergyShoot = false;
                        break;
                        
                    case ObjectsIds.ROCKET:
                        _parabolicProjectilePrefab = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("ParaboleProjectileMortar");
                        _myDefensesAnimationControl = GetComponent<DefensesAnimationControl>();
                        CheckDummiesForDefenses();
                        _bulletPrefab = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("bullet");
                        _rangeIsEnergyShoot = false;
                        break;

                    case ObjectsIds.BALLISTA:
                        _parabolicProjectilePrefab = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("ParaboleProjectile_BIG");
                        _myDefensesAnimationControl = GetComponent<DefensesAnimationControl>();
                        CheckDummiesForDefenses();
                        _bulletPrefab = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("bullet");
                        _rangeIsEnergyShoot = false;
                        break;

                    case ObjectsIds.ARC_LASER_BIG:
                        _myDefensesAnimationControl = GetComponent<DefensesAnimationControl>();
                        CheckDummiesForDefenses();
                        _bulletPrefab = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("bullet02_BIG");
                        _rangeIsEnergyShoot = false;
                        break;

                    case ObjectsIds.ARC_LASER:
                        _myDefensesAnimationControl = GetComponent<DefensesAnimationControl>();
                        CheckDummiesForDefenses();
                        _bulletPrefab = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("bullet02");
                        _rangeIsEnergyShoot = false;
                        break;

                    case ObjectsIds.TANK_BIG:
                        _myDefensesAnimationControl = GetComponent<DefensesAnimationControl>();
                        CheckDummiesForDefenses();
                        _bulletPrefab = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("bullet_BIG");
                        _rangeIsEnergyShoot = false;
                        break;

                    // These IDs are handled like the defenses above, with the plain bullet prefab
                    // and non-energy shots.
                    case 3:
                    case 8:
                    case 9:
                    case 13:
                    case 14:
                    case 15:
                    case 21:
                    case 22:
                    case 23:
                        _myDefensesAnimationControl = GetComponent<DefensesAnimationControl>();
                        CheckDummiesForDefenses();
                        _bulletPrefab = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("bullet");
                        _rangeIsEnergyShoot = false;
                        break;
                        
                    // Any other ID keeps the muzzle dummies found in Awake and gets the plain
                    // bullet prefab.
                    default:
                        _bulletPrefab = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("bullet");
                        _rangeIsEnergyShoot = false;
                        break;
        }
    }

    public bool IsAI() {
        return _isAI;
    }

    public void SetIsAI(bool isAI) {
        _isAI = isAI;
    }
    
    /// <summary>
    /// Applies EffectsManager's titans shader to this transform through Utils.SetTitanShader.
    /// </summary>
    public void SetTheTitanShader() {
        Utils.SetTitanShader(transform, EffectsManager.instance.titansShader);
    }

    /// <summary>
    /// The first call builds _myOldMaterials from all child MeshRenderers, skipping those using
    /// Unlit/Transparent and the shield and range-plane clones. Turning on hides defender-side
    /// units completely (bars, particles, mesh collider, renderers) and swaps the attacker side to
    /// the shared invisibility material. Turning off reverses this for the renderers in the cache.
    /// </summary>
    private void SetTheInvisibleShader(bool isOn) {
        if (_myOldMaterials == null) {
            var mrs = transform.GetComponentsInChildren<MeshRenderer>();
            _myOldMaterials = new ObmelorDictionary<MeshRenderer, Material[]>();
            foreach (MeshRenderer mr in mrs) {
                if (mr.material.shader.name == "Unlit/Transparent") {
                    continue;
                }
                if (mr.gameObject.name == "Tank_Skill_Shield(Clone)") {
                    continue;
                }
                if (mr.gameObject.name == "RangePlane(Clone)") {
                    continue;
                }
                _myOldMaterials.Add(mr, new Material[mr.materials.Length]);
                for (int i = 0; i < mr.materials.Length; i++) {
                    // Copies the materials so that later material swaps don't change the saved
                    // ones. Each copy is tinted white, so restored materials come back white.
                    _myOldMaterials[mr][i]       = new Material(mr.materials[i]);
                    _myOldMaterials[mr][i].color = Color.white;
                }
            }
        }
        
        if (isOn) {
            var mrs = transform.GetComponentsInChildren<MeshRenderer>();
            // Defender side: health bars go off, particles stop and the mesh's BoxCollider is
            // disabled, in addition to hiding renderers below.
            if (!attacker) {
                _myStatsControl.TurnOffOnBars(false);
                var pss = transform.GetComponentsInChildren<ParticleSystem>();
                foreach (var particleSystem in pss) {
                    particleSystem.Stop();
                }
                transform.Find("mesh").GetComponent<BoxCollider>().enabled = false;
            }
            foreach (MeshRenderer mr in mrs) {
                if (mr.material.shader.name == "Unlit/Transparent") {
                    continue;
                }
                if (mr.gameObject.name == "Tank_Skill_Shield(Clone)") {
                    continue;
                }
                if (mr.gameObject.name == "RangePlane(Clone)") {
                    continue;
                }
                if (!attacker) {
                    mr.enabled = false;
                } else {
                    var mats = new Material[mr.materials.Length];
                    for (int i = 0; i < mr.materials.Length; i++) {
                        // Every slot gets the same shared material from EffectsManager. Setting
                        // its colour changes that shared material for all users.
                        mats[i]       = EffectsManager.instance.invisibilityMaterial;
                        mats[i].color = Color.white;
                    }
                    mr.materials = mats;
                }
            }
        } else {
            if (!attacker) {
                _myStatsControl.TurnOffOnBars(true);
                var pss = transform.GetComponentsInChildren<ParticleSystem>();
                foreach (var particleSystem in pss) {
                    particleSystem.Play();
                }
                transform.Find("mesh").GetComponent<BoxCollider>().enabled = true;
            }
            // Only renderers cached on the first call are restored. On the attacker side they get
            // the white-tinted copies.
            foreach (KeyValuePair<MeshRenderer, Material[]> pair in _myOldMaterials) {
                if (!attacker) {
                    pair.Key.enabled = true;
                } else {
                    pair.Key.materials = pair.Value;
                }
            }
        }
    }

    /// <summary>
    /// Looks up both muzzle dummies by name under this transform. If one is missing it falls back
    /// to Dummy_Shot under the matching shoulder of a Mech component. Either dummy can stay null
    /// when neither lookup finds it.
    /// </summary>
    private void CheckDummies() {
        _shootRightDummy = Tools.SearchTranformOfName(transform, "ShootRightDummy");
        if (_shootRightDummy == null) {
            Mech mechControl = GetComponent<Mech>();
            if (mechControl != null) {
                _shootRightDummy = Tools.SearchTranformOfName(mechControl.dummy_ShoulderR.transform, "Dummy_Shot");
            }
        }
        _shootLeftDummy = Tools.SearchTranformOfName(transform, "ShootLeftDummy");
        if (_shootLeftDummy == null) {
            Mech mechControl = GetComponent<Mech>();
            if (mechControl != null) {
                _shootLeftDummy = Tools.SearchTranformOfName(mechControl.dummy_ShoulderL.transform, "Dummy_Shot");
            }
        }
    }
    
    /// <summary>
    /// Defenses use the Dummy_Shot_R name. Only the two arc laser IDs look up a left dummy, so
    /// other defenses keep whatever _shootLeftDummy already held.
    /// </summary>
    private void CheckDummiesForDefenses() {
        _shootRightDummy = Tools.SearchTranformOfName(transform, "Dummy_Shot_R");
        if (_myObjectID.myID == ObjectsIds.ARC_LASER || _myObjectID.myID == ObjectsIds.ARC_LASER_BIG) {
            _shootLeftDummy = Tools.SearchTranformOfName(transform, "Dummy_Shot_L");
        }
    }

    public Transform GetShootDummy() {
        return _shootRightDummy;
    }
    
    /// <summary>
    /// Lets a melee-only unit walk toward an enemy by itself. It applies only when energyDPS is
    /// zero or less, a melee hand is enabled, the unit is not moving and has no melee target within
    /// reach. It returns InitMove's result when a move starts and false in every other case.
    /// </summary>
    private bool TestIfMeleeOnlyAndAttackNearbyDefense() {
        // Any active battle tutorial turns this behaviour off.
        if (TutorialManager.instance.activeBattleTutorial != 0) {
            return false;
        }
        if (blockAutoAttack) {
            return false;
        }
        if (_myStatsControl.energyDPS <= 0) {
            if (attackWithRightMelee || attackWithLeftMelee) {
                if (!_myMoveComponent.moving) {
                    ObjectID objId = (PrimaryMeeleTransformIfInMeeleRange != null ? PrimaryMeeleTransformIfInMeeleRange.GetComponent<ObjectID>() : null);
                    // Big defenses get 1.5 extra reach. For example with explosionRange 1.5, a big
                    // defense 2.5 tiles away counts as within reach (2.5 <= 3.0).
                    float tempBigId = (objId != null && Tools.IsTheIdDefenseBig(objId.myID) ? 1.5f : 0.0f);
                    if (PrimaryMeeleTransformIfInMeeleRange == null || Tools.GetTileBasedDistance(PrimaryMeeleTransformIfInMeeleRange.transform.position, transform.position) > (_myStatsControl.explosionRange + tempBigId)) {
                        // A teleport still waiting for its target tile blocks the move, so the
                        // walk does not conflict with the pending teleport.
                        if (currentSkills.Count > 0) {
                            foreach (Skill skill in currentSkills) {
                                if (skill.type == Skill.TYPE_TELEPORT && skill.WaitingForTarget) {
                                    return false;
                                }
                            }
                        }
                        if (_myObjectID.blocked) {
                            return false;
                        }
                        // Starting best distance; any candidate in range must be closer than 777
                        // to be picked, and each closer one replaces it.
                        float        distance = 777;
                        GameObject tempObject = null;
                        if (attacker) {
                            foreach (BattleObject defense in ObjectCreationManager.ALL_DEFENSES) {
                                if (defense != null && defense.obj != null) {
                                    BattleComponent battleComponent = defense.battleComponent;
                                    DefensesBehaviour defenseBehaviour = defense.defenseBehaviour;
                                    // Attacker side skips units flagged dontAttackMeByDefault,
                                    // invisible defenses and immune ones. Walls are skipped only
                                    // while the tutorial is inactive.
                                    if (battleComponent != null && attacker && battleComponent.dontAttackMeByDefault) continue;
                                    if (defenseBehaviour != null && attacker && !defenseBehaviour.visible) continue;
                                    if (battleComponent != null && attacker && defense.statsControl.currentImmunity) continue;
                                    if (!TutorialManager.instance.active && battleComponent != null && defense.objectId.myID == ObjectsIds.WALL) continue;
                                    
                                    if (battleComponent != null && battleComponent.attacker != attacker) {
                                        float tempDistance = Tools.GetTileBasedDistance(defense.transform.position, transform.position);
                                        // Search radius is the energy range from
                                        // getCurrentEnergyRange, not the melee reach.
                                        if (tempDistance <= getCurrentEnergyRange()) {
                                            if (tempDistance < distance) {
                                                if (!Tools.FindIfObstaclesBeetweenObjects(transform.position, defense.transform, 0.2f)) {
                                                    distance = tempDistance;
                                                    tempObject = defense.obj;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        } else {
                            // Defender side scans titans and skips only invisible ones, without
                            // the flag, immunity and wall filters of the attacker branch.
                            foreach (BattleObject titan in ObjectCreationManager.ALL_TITANS_ON_GRID) {
                                if (titan != null && titan.obj != null) {
                                    if (!titan.battleComponent.Invisible) {
                                        float tempDistance = Tools.GetTileBasedDistance(titan.transform.position, transform.position);
                                        if (tempDistance <= getCurrentEnergyRange()) {
                                            if (tempDistance < distance) {
                                                if (!Tools.FindIfObstaclesBeetweenObjects(transform.position, titan.transform, 0.2f)) {
                                                    distance = tempDistance;
                                                    tempObject = titan.obj;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        if (tempObject != null) {
                            // The assignment to PrimaryMeeleTransformIfInMeeleRange below also
                            // sets PrimaryTarget and clears ForceRangeAttack. The move goes from
                            // this unit's rounded tile to the target's rounded tile.
                            attackingMelee = true;
                            attackingRange = false;
                            int startX  = Mathf.RoundToInt(transform.position.x);
                            int startZ = Mathf.RoundToInt(transform.position.z);
                            int targetX = Mathf.RoundToInt(tempObject.transform.position.x);
                            int targetZ = Mathf.RoundToInt(tempObject.transform.position.z);
                            PrimaryMeeleTransformIfInMeeleRange = tempObject;
                            return _myMoveComponent.InitMove(new int[] { startX, startZ }, new int[] { targetX, targetZ }, true, null, null, false, null);
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Runs every frame from Update and re-applies each active skill. It points the matching field
    /// at the skill and installs a finish callback that undoes the effect. Skills that need a
    /// target call an init method, which repeats every frame until the skill is made inactive;
    /// those methods create the range plane only while none exists.
    /// </summary>
    private void UpdateSkills() {
        if (currentSkills.Count > 0) {
            for (int i = 0; i < currentSkills.Count; i++) {
                Skill skill = currentSkills[i];
                if (skill.Active) {
                    switch (skill.type) {
                        case Skill.TYPE_STEALTH_TITAN:
                            canalizerTitanSkill = skill;
                            // Each frame replaces the callback with a new one doing the same
                            // thing.
                            skill.callBackWhenFinished = () => {
                                canalizerTitanSkill = null;
                            };
                            break;
                        case Skill.TYPE_MY_STATUS_SHIELD:
                             _myStatsControl.currentRapairShieldSkill = skill;
                            skill.callBackWhenFinished = () => {
                                _myStatsControl.turnOffShieldSkill();
                            };
                             break;
                        case Skill.TYPE_FRENZY:
                            _currentFranzyAddRangeDamageDPSValue = skill.value;
                            skill.callBackWhenFinished = () => {
                                _currentFranzyAddRangeDamageDPSValue = 0.0f;
                            };
                            break;
                        case Skill.TYPE_HERMIT_TITAN:
                            tauntTitanSkill = skill;
                            skill.callBackWhenFinished = () => {
                                tauntTitanSkill = null;
                            };
                            break;
                        case Skill.TYPE_LEECH_TITAN:
                            leecherTitanSkill = skill;
                            skill.callBackWhenFinished = () => {
                                leecherTitanSkill = null;
                            };
                            break;
                        case Skill.TYPE_INVISIBILITY_TITAN:
                            invisibilitySkill = skill;
                            Invisible = true;
                            skill.callBackWhenFinished = () => {
                                Invisible = false;
                            };
                            break;
                        case Skill.TYPE_LAST_STAND_TITAN:
                            lifeformTitanSkill = skill;
                            skill.callBackWhenFinished = () => {
                                lifeformTitanSkill = null;
                            };
                            break;
                        case Skill.TYPE_CHARGE:
                            // A charge is not armed while the last-stand skill is active.
                            if (lifeformTitanSkill == null) {
                                CurrentSkill = skill;
                                initCharge();
                            }
                            break;
                        case Skill.TYPE_TELEPORT:
                            CurrentSkill = skill;
                            initTeleport();
                            break;
                        case Skill.TYPE_MISSILE_RAIN:
                            CurrentSkill = skill;
                            initMissleRain();
                            break;
                        case Skill.TYPE_VIBRETION:
                            CurrentSkill = skill;
                            initVibretion();
                            break;
                        case Skill.TYPE_TRUMBLE:
                            CurrentSkill = skill;
                            initTrumble();
                            break;
                        case Skill.TYPE_GRACE_SHOT:
                            CurrentSkill = skill;
                            initGraceShot();
                            break;
                        case Skill.TYPE_REAPAIR_ARMOR:
                            _myStatsControl.currentRapairArmorSkill = skill;
                            skill.callBackWhenFinished = () => {
                                _myStatsControl.currentRapairArmorSkill = null;
                            };
                            break;
                        case Skill.TYPE_LASER_BEAM:
                            CurrentSkill = skill;
                            initLaserBeam();
                            break;
                        case Skill.TYPE_REPAIR_UNIT:
                            // A skill sent by another unit, or one the sender aimed at itself,
                            // makes this unit a receiver. Otherwise this unit is the caster and
                            // starts picking a target, and the skill's end runs ResetSkill.
                            if ((skill.sender != null && skill.sender != gameObject) || skill.senderSetHimSelfAsTarget) {
                                _myStatsControl.currentRapairArmorSkill = skill;
                            } else {
                                CurrentSkill = skill;
                                initRapirSkill();
                                skill.callBackWhenFinished = () => {
                                    ResetSkill();
                                };
                            }
                            break;
                        case Skill.TYPE_SHIELD_FRIENDLY_UNIT:
                            if ((skill.sender != null && skill.sender != gameObject) || skill.senderSetHimSelfAsTarget) {
                                _myStatsControl.currentRapairShieldSkill = skill;
                                skill.callBackWhenFinished = () => {
                                    _myStatsControl.turnOffShieldSkill();
                                };
                            } else {
                                CurrentSkill = skill;
                                initShieldFriendlySkill();
                                skill.callBackWhenFinished = () => {
                                    ResetSkill();
                                };
                            }
                            break;
                        // Listed so it is recognised, but it needs no per-frame work here.
                        case Skill.TYPE_USE_MY_ENERGY_TO_REPAIR_IN_COMBAT:
                            break;
                        case Skill.TYPE_PROTECION:
                            _myStatsControl.currentProtectionSkill = skill;
                            _myStatsControl.currentProtectionValue = skill.value;
                            skill.callBackWhenFinished = () => {
                                _myStatsControl.currentProtectionValue = 0.0f;
                            };
                            break;
                        case Skill.TYPE_IMMUNITY:
                            _myStatsControl.currentImmunity = true;
                            skill.callBackWhenFinished = () => {
                                _myStatsControl.currentImmunity = false;
                            };
                            break;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Per-frame driver. Global and personal guards come first, then EMP handling, skill effects,
    /// timers and the defense AI hook. Target logic runs once per 0.2-second tick in three blocks:
    /// melee search, ranged search and the PrimaryTarget attack. Each block is skipped while
    /// PrimaryTarget is already reachable.
    /// </summary>
    private void Update () {
        if (GlobalVariables.GAME_FINISHED) {
            return;
        }
        if (!GlobalVariables.IN_PLAY_MODE) {
            return;
        }
        // Pause stops only the defender side; attacker-side units keep running.
        if (!attacker && GlobalVariables.PAUSE) {
            return;
        }
        if (CameraControl.FOCUS_ON_DEPLOYED_TITAN) {
            return;
        }
        if (InfoBattlePanelManager.INFO_POPUP_ON) {
            return;
        }
        if (_myStatsControl.isDead) {
            return;
        }
        if (_myStatsControl.inDropAction) {
            return;
        }

        // While the EMP's sender exists and its duration is above zero, the unit is frozen here.
        // Once the duration reaches zero, or the sender is gone, the effect and countdown UI are
        // destroyed and the field is cleared.
        if (currentEMPChargeSkill != null) {
            if (currentEMPChargeSkill.sender != null) {
                if (currentEMPChargeSkill.countDuration > 0) {
                    return;
                } else {
                    if (_myEMPChargeEffect != null) {
                        Destroy(_myEMPChargeEffect);
                    }
                    if (_myEMPDurationCount != null) {
                        Destroy(_myEMPDurationCount);
                    }
                    currentEMPChargeSkill = null;
                }
            } else {
                if (_myEMPChargeEffect != null) {
                    Destroy(_myEMPChargeEffect);
                }
                if (_myEMPDurationCount != null) {
                    Destroy(_myEMPDurationCount);
                }
                currentEMPChargeSkill = null;
            }
        }
        
        UpdateSkills();
        
        // Last stand freezes everything after skill effects: timers stop counting and no attacks
        // start.
        if (lifeformTitanSkill != null) {
            return;
        }
        
        _countTimeToUpdate -= Time.deltaTime;
        _waitBeforeNextAttack -= Time.deltaTime;

        // A defense may take over the frame through its own AI. Timers have already been counted
        // down at this point.
        if (_myDefensesBehaviur != null && _myDefensesBehaviur.UpdateAIAndTestToQuitUpdate()) {
            return;
        }

        if (Charging) {
            // The timer is not reloaded in this branch, so once it runs out the speed boost is
            // written every frame until the charge ends.
            if (_countTimeToUpdate <= 0.0f) {
                _myMoveComponent.currentIncreaseSpeedValue = 200;
            }
            return;
        }
        
        if (_myObjectID.blocked) {
            return;
        }
        // A support unit aiming a repair refreshes skill ranges and targets on each tick.
        if (_myMoveComponent != null && CurrentSkill != null && CurrentSkill.type == Skill.TYPE_REPAIR_UNIT && _countTimeToUpdate <= 0.0f) {
            SkillsManager.instance.UpdateSkillsRangeAndTargets();
        }

        if (attackingMelee || attackingRange) {
            countTimeAttacking += Time.deltaTime;
        }
        
        if (_countTimeToUpdate <= 0.0f) {
            // Reloads the tick before the early returns, so a moving unit checks again 0.2 seconds
            // later.
            _countTimeToUpdate = 0.2f; 
            if (_myMoveComponent != null && _myMoveComponent.moving) {
                return;
            }
            
            // A melee-only unit that starts walking spends this tick on the move.
            if (TestIfMeleeOnlyAndAttackNearbyDefense())
                return;
            
            // When PrimaryTarget is within melee reach and visible, or may be shot through
            // obstacles, the automatic melee search is skipped and the last block handles it.
            if (PrimaryTarget != null && ((_myMoveComponent != null && _myMoveComponent.moving) || (checkIfTargetInMeleeRange(PrimaryTarget) && (_myStatsControl.canAttackThroughObstacles || !Tools.FindIfObstaclesBeetweenObjects(transform.position, PrimaryTarget, 0.2f))))) {
                //Do nothing.
            } else {
                // An explosionDPS of -1 marks a unit with no melee attack, so the search is
                // skipped.
                if (!ForceRangeAttack && _myStatsControl.explosionDPS != -1) {
                    float distance = 777;
                    GameObject tempObject = null;
                    // Attacker side picks from defenses and the other side from titans, excluding
                    // this object itself.
                    List<BattleObject> objs = !attacker ? ObjectCreationManager.ALL_TITANS_ON_GRID : ObjectCreationManager.ALL_DEFENSES;
                    foreach (BattleObject defense in objs) {
                        if (defense != null && defense.obj != null && defense.obj != gameObject) {
                            BattleComponent battleComponent    = defense.battleComponent;
                            DefensesBehaviour defenseBehaviour = defense.defenseBehaviour;
                            if (battleComponent != null && attacker && battleComponent.dontAttackMeByDefault) continue;
                            if (defenseBehaviour != null && attacker && !defenseBehaviour.visible) continue;
                            if (battleComponent != null && attacker && defense.statsControl.currentImmunity) continue;
                            // Walls are always skipped here, unlike in
                            // TestIfMeleeOnlyAndAttackNearbyDefense.
                            if (battleComponent != null && defense.objectId.myID == ObjectsIds.WALL) continue;
                            
                            if (battleComponent != null && battleComponent.attacker != attacker && !battleComponent.Invisible) {
                                float tempDistance = Tools.GetTileBasedDistance(defense.transform.position, transform.position);
                                float tempBigId    = (defenseBehaviour != null && Tools.IsTheIdDefenseBig(defenseBehaviour.myObjectID.myID) ? 1.5f : 0.0f);
                                
                                // Nearest enemy within explosionRange plus the big-defense bonus
                                // wins, as long as it is unobstructed or the unit can attack
                                // through obstacles.
                                if (tempDistance <= (_myStatsControl.explosionRange + tempBigId)) {
                                    if (tempDistance < distance) {
                                        if (_myStatsControl.canAttackThroughObstacles || !Tools.FindIfObstaclesBeetweenObjects(transform.position, defense.transform, 0.2f)) {
                                            distance   = tempDistance;
                                            tempObject = defense.obj;
                                        }
                                    }
                                }
                                
                                // Checked inside the loop. Once any opposing visible candidate has
                                // been seen, a stored melee target within reach replaces the
                                // nearest one.
                                if (PrimaryMeeleTransformIfInMeeleRange != null) {
                                    float distanceP = Tools.GetTileBasedDistance(PrimaryMeeleTransformIfInMeeleRange.transform.position, transform.position);
                                    if (distanceP <= (_myStatsControl.explosionRange + tempBigId)) {
                                        if (_myStatsControl.canAttackThroughObstacles || !Tools.FindIfObstaclesBeetweenObjects(transform.position, PrimaryMeeleTransformIfInMeeleRange.transform, 0.2f)) {
                                            tempObject = PrimaryMeeleTransformIfInMeeleRange;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // With no melee target the ranged block below may run. With one, attackMelee
                    // starts only when standing still.
                    if (tempObject == null) {
                        _explosionAttacking = false;
                        _lastWasAttack      = -1;
                    } else {
                        DefensesBehaviour defenseBehaviour = tempObject.GetComponent<DefensesBehaviour>();
                        float tempBigId = (defenseBehaviour != null && Tools.IsTheIdDefenseBig(defenseBehaviour.myObjectID.myID) ? 1.5f : 0.0f);
                        
                        _explosionAttacking = true;
                        if (_myMoveComponent != null && !_myMoveComponent.moving) {
                            _lastWasAttack = 1;
                            attackMelee(tempObject.transform);
                            _lastTarget = tempObject.transform;
                        }
                    }
                }
            }
            
            // Same skip test as the melee block, but using checkIfTargetInRange, which accepts
            // either melee reach or energy range.
            if (PrimaryTarget != null && ((_myMoveComponent != null && _myMoveComponent.moving) || (checkIfTargetInRange(PrimaryTarget) && (_myStatsControl.canAttackThroughObstacles || !Tools.FindIfObstaclesBeetweenObjects(transform.position, PrimaryTarget, 0.2f))))) {
                //Do nothing.
            } else {
                // Runs for units with a ranged attack (energyDPS not -1) unless a melee target was
                // just found, or always when forced.
                if ((_myStatsControl.energyDPS != -1 && !_explosionAttacking) || ForceRangeAttack) {
                    float distance = 777;
                    GameObject tempObject = null;
                    List<BattleObject> objs = !attacker ? ObjectCreationManager.ALL_TITANS_ON_GRID : ObjectCreationManager.ALL_DEFENSES;
                    foreach (BattleObject defense in objs) {
                        if (defense != null && defense.obj != null && defense.obj != gameObject) {
                            BattleComponent battleComponent    = defense.battleComponent;
                            DefensesBehaviour defenseBehaviour = defense.defenseBehaviour;
                            if (battleComponent != null && attacker && battleComponent.dontAttackMeByDefault) continue;
                            if (defenseBehaviour != null && attacker && !defenseBehaviour.visible) continue;
                            if (battleComponent != null && attacker && defense.statsControl.currentImmunity) continue;
                            if (battleComponent != null && defense.objectId.myID == ObjectsIds.WALL) continue;
                            
                            if (battleComponent != null && battleComponent.attacker != attacker && !battleComponent.Invisible) {
                                float tempDistance = Tools.GetTileBasedDistance(defense.transform.position, transform.position);
                                // Candidates must be within the current energy range, so range
                                // bonuses widen the search.
                                if (tempDistance <= getCurrentEnergyRange()) {
                                    if (tempDistance < distance) {
                                        if (_myStatsControl.canAttackThroughObstacles || !Tools.FindIfObstaclesBeetweenObjects(transform.position, defense.transform, 0.2f)) {
                                            distance   = tempDistance;
                                            tempObject = defense.obj;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (tempObject == null) {
                        _lastWasAttack      = -1;
                    } else {
                        _lastWasAttack = 0;
                        if (_myMoveComponent != null && !_myMoveComponent.moving) {
                            attackRange(tempObject.transform);
                            _lastTarget = tempObject.transform;
                        }
                    }
                }
            }
            
            // Attacks PrimaryTarget directly when it is reachable. Melee is preferred when the
            // unit has one, is not forced to range and the target is within explosionRange plus
            // the big bonus; otherwise it falls back to range. _lastWasAttack is recorded even
            // when moving prevents the attack.
            if (PrimaryTarget != null && ((_myMoveComponent != null && _myMoveComponent.moving) || (checkIfTargetInRange(PrimaryTarget) && (_myStatsControl.canAttackThroughObstacles || !Tools.FindIfObstaclesBeetweenObjects(transform.position, PrimaryTarget, 0.2f))))) {
                DefensesBehaviour primaryTargetDefenseBehaviour = PrimaryTarget.GetComponent<DefensesBehaviour>();
                BattleComponent primaryTargetBattleComponent = PrimaryTarget.GetComponent<BattleComponent>();
                
                float tempBigId = (primaryTargetDefenseBehaviour != null && Tools.IsTheIdDefenseBig(primaryTargetDefenseBehaviour.myObjectID.myID) ? 1.5f : 0.0f);
                float distance  = Tools.GetTileBasedDistance(PrimaryTarget.transform.position, transform.position);
                if (!ForceRangeAttack && _myStatsControl.explosionDPS != -1 && distance <= (_myStatsControl.explosionRange + tempBigId)) {
                    if (_myStatsControl.canAttackThroughObstacles || !Tools.FindIfObstaclesBeetweenObjects(transform.position, PrimaryTarget, 0.2f)) {
                        if (_myMoveComponent != null && !_myMoveComponent.moving) {
                            attackMelee(PrimaryTarget);
                            _lastTarget = PrimaryTarget;
                        }
                        _lastWasAttack = 1;
                    }
                } else if (_myStatsControl.energyDPS != -1 && distance <= getCurrentEnergyRange()) {
                    if (_myStatsControl.canAttackThroughObstacles || !Tools.FindIfObstaclesBeetweenObjects(transform.position, PrimaryTarget, 0.2f)) {
                        if (_myMoveComponent != null && !_myMoveComponent.moving) {
                            attackRange(PrimaryTarget);
                            _lastTarget = PrimaryTarget;
                        }
                        _lastWasAttack = 0;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each passive overwrites its field, so a second skill of the same kind replaces the earlier
    /// value instead of adding to it.
    /// </summary>
    public void applyAddPassiveSkill(Skill skill) {
        switch (skill.type) {
            case Skill.TYPE_INDIVIDUAL_SWORD:
            case Skill.TYPE_INDIVIDUAL_COMBAT_TRAINING:
                _currentAddMeleeDamageDPSValue = skill.value;
                break;

            case Skill.TYPE_INDIVIDUAL_HIGH_ENERGY:
                _currentAddRangeDamageDPSValue = skill.value;
                break;
            case Skill.TYPE_INDIVIDUAL_HUNGRINESS:
                _currentAddRangeDamageDPSHungrinessValue = skill.value;
                break;
        }
    }

    /// <summary>
    /// A non-zero value is added to the ranged bonus and stored under the beam. A zero value
    /// subtracts that beam's stored amount and forgets it. For example beams of 15 and 10 give 25;
    /// calling with 0 for the first leaves 10. A zero call for an unknown beam changes nothing.
    /// </summary>
    public void setAddRangeDPSValue(float value, EnergyBeamControl beam) {
        if (value == 0.0f)
        {
            if (myDPSGeneratorsBeams.ContainsKey(beam))
            {
                _currentAddRangeDamageDPSValue -= myDPSGeneratorsBeams[beam];
                myDPSGeneratorsBeams.Remove(beam);
            }
        } else {
            _currentAddRangeDamageDPSValue += value;
            myDPSGeneratorsBeams.Add(beam, value);
        }
    }
    
    /// <summary>
    /// Points the charge at a target from outside. The setter for
    /// PrimaryMeeleTransformIfInMeeleRange clears _lastTarget, which is why _lastTarget is assigned
    /// again last.
    /// </summary>
    public void externalySetTheTargetForChargeSkill(GameObject target) {
        _lastWasAttack = 1;
        PrimaryMeeleTransformIfInMeeleRange = target;
        PrimaryTarget = target.transform;
        _lastTarget = target.transform;
    }
    
    /// <summary>
    /// Only defenses accept an EMP. The defense is disabled, an EMP effect is parented to it, and a
    /// countdown text is placed under the UI back panel. The text is bound to this transform and to
    /// the skill, and Update removes both when the duration ends.
    /// </summary>
    public void externalySetSkillEMPChargeForDefense(Skill skill) {
        if (_myDefensesBehaviur == null) {
            return;
        }
        currentEMPChargeSkill = skill;
        _myDefensesBehaviur.disableThisDefense();

        _myEMPChargeEffect = ObjectsInstantiator.LoadObject(EffectsManager.instance.electricEMPOnDefensesEffect, new Vector3(transform.position.x, 0.417f, transform.position.z), EffectsManager.instance.electricEMPOnDefensesEffect.transform.rotation);
        _myEMPChargeEffect.transform.SetParent(transform);

        _myEMPDurationCount = ObjectsInstantiator.LoadObject(UIManager.instance.empDurationText, Vector3.zero, Quaternion.identity);
        _myEMPDurationCount.transform.SetParent(UIManager.instance.panelBack.transform);
        _myEMPDurationCount.transform.localScale = Vector3.one;
        _myEMPDurationCount.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        _myEMPDurationCount.GetComponent<RectTransform>().localRotation = Quaternion.Euler(Vector3.zero);

        var durationTextComponent = _myEMPDurationCount.GetComponent<UISkillDurationControl>();
        durationTextComponent.target = transform;
        durationTextComponent.updatePosition();
        durationTextComponent.skill = currentEMPChargeSkill;
    }

    /// <summary>
    /// Only reports the action finished to ObjectID.
    /// </summary>
    public void playAnimtionShieldTank() {
        _myObjectID.finishAction();
    }
    
    /// <summary>
    /// Stops moving, freezes animations and blocks the unit for 0.6 seconds, after which unblock
    /// releases it and finishes the action. playAnimtionInvisibility below does the same.
    /// </summary>
    public void playAnimtionFrenzy() { 
        _myMoveComponent.StopMoving(true);
        _myAnimationBaseControl.blockAnims();
        _myObjectID.blocked = true;

        StartCoroutine(unblock(0.6f));
    }
    
    public void playAnimtionInvisibility() { 
        _myMoveComponent.StopMoving(true);
        _myAnimationBaseControl.blockAnims();
        _myObjectID.blocked = true;
        
        StartCoroutine(unblock(0.6f));
    }
    
    /// <summary>
    /// Requires the ranged titan animation control. If it is missing, or the animation cannot
    /// start, the skill is reset, and in the latter case observers get LaserBeamWasNotShot. On
    /// success the unit stays blocked until shootLaserBeam.
    /// </summary>
    public void playAnimtionShootLaserBeam(Transform target) {
        if (_myRangedAnimationControl == null) {
            ResetSkill();
            return;
        }
        _myMoveComponent.StopMoving();
        _lastTarget = target;
        _myMoveComponent.SetTargetToLookAt(_lastTarget.position);
        if (!_myRangedAnimationControl.playAnimation(TitanRangedAnimationControl.EMPTY_ANIMATION_FRAME_PAUSE)) {
            GlobalObservableWK.Notify(EObserverMessageWK.LaserBeamWasNotShot, null, _myObjectID);
            ResetSkill();
            return;
        }
        _myAnimationBaseControl.blockAnims();
        _myObjectID.blocked = true;
    }
    
    /// <summary>
    /// Spawns the concentration effect halfway between the two muzzle dummies. It returns without
    /// an effect if no right dummy can be found.
    /// </summary>
    public void StartEnergyConcetration() {
        if (_shootRightDummy == null) {
            CheckDummies();
            if (_shootRightDummy == null)
                return;
        }
        ObjectsInstantiator.LoadObject(EffectsManager.instance.energyBeamConcentration, (_shootRightDummy.position + _shootLeftDummy.position) / 2.0f, _shootRightDummy.rotation);
    }

    /// <summary>
    /// Clears the block before any other check so the unit is not left frozen. Damage is the stored
    /// skill's value, fired from the midpoint of both dummies at the target's mesh child.
    /// PrimaryTarget is then cleared so the unit does not keep chasing the beam target.
    /// </summary>
    public void shootLaserBeam() {
        _myObjectID.blocked = false;
        if (GlobalVariables.GAME_FINISHED) {
            return;
        }
        if (_shootRightDummy == null) {
            CheckDummies();
            if (_shootRightDummy == null)
                return;
        }
        
        if (_lastTarget == null) {
            _myAnimationBaseControl.unBlockAnims();
            _myObjectID.finishAction();
            return;
        }

        _myMoveComponent.SetTargetToLookAt(_lastTarget.position);
        
        float tempDmg = _currentSkillValue.value;
        Transform tempTransf = _lastTarget.Find("mesh");
        ShootCannonBullet(EffectsManager.instance.laserBeamBullet, tempTransf, (_shootRightDummy.position + _shootLeftDummy.position) * 0.5f, _shootRightDummy.rotation, tempDmg);
        
        GlobalObservableWK.Notify(EObserverMessageWK.LaserBeamWasShot, null, _myObjectID);

        PrimaryTarget = null;
        _myMoveComponent.moving = false;
        
        _myAnimationBaseControl.unBlockAnims();
        _myObjectID.finishAction();
    }
    
    /// <summary>
    /// Shows the energy range as a white plane parented to the unit until the next tap. It is
    /// skipped for hidden defenses, during the intro and in the tutorial.
    /// </summary>
    public void showRange() {
        if (_myDefensesBehaviur != null && !_myDefensesBehaviur.visible) {
            return;
        }
        if (Intro.Instance != null && Intro.Instance.gameObject.activeSelf) {
            return;
        }
        if (TutorialManager.instance.active) {
            return;
        }

        GameObject range = ObjectsInstantiator.LoadObject(UIAndCreationControl.instance.rangePlanePrefab, new Vector3(transform.position.x, 0.05f, transform.position.z), UIAndCreationControl.instance.rangePlanePrefab.transform.rotation);
        range.GetComponent<Renderer>().material.color = Color.white;
        // The plane scale is the range times 0.21 on x and z; the same factor is used for every
        // range plane in this class.
        range.transform.localScale = new Vector3(getCurrentEnergyRange() * 0.21f, 1f, getCurrentEnergyRange() * 0.21f);
        range.transform.parent = transform;
        range.AddComponent<RangePlaneDisapear>().untilTap = true;
    }
    
    /// <summary>
    /// Reveals invisible towers and mines within skill.range of this unit by sending them show,
    /// with a reveal effect 0.35 above each.
    /// </summary>
    public void revealDefenses(Skill skill) {
        foreach (BattleObject bo in ObjectCreationManager.ALL_INVISIBLE_TOWERS) {
            if (bo != null && bo.obj != null) {
                float distance = Tools.GetTileBasedDistance(bo.transform.position, transform.position);
                if (distance <= skill.range) {
                    ObjectsInstantiator.LoadObject(EffectsManager.instance.revealFX, bo.transform.position + Vector3.up * 0.35f, EffectsManager.instance.revealFX.transform.rotation);
                    bo.obj.SendMessage("show");
                }
            }
        }
        foreach (GameObject mine in ObjectCreationManager.ALL_MINES) {
            if (mine != null) {
                float distance = Tools.GetTileBasedDistance(mine.transform.position, transform.position);
                if (distance <= skill.range) {
                    ObjectsInstantiator.LoadObject(EffectsManager.instance.revealFX, mine.transform.position + Vector3.up * 0.35f, EffectsManager.instance.revealFX.transform.rotation);
                    mine.SendMessage("show");
                }
            }
        }
    }
    
    private void initLaserBeam() {
        initFindTargetForLaserBeam();
    }

    /// <summary>
    /// Runs only when nothing is selected or this unit is selected. It shows the skill range,
    /// offers every titan on the grid as a target with arrows, and registers this component with
    /// SkillsManager for the choice. Tutorial and PvP modes pause the game while choosing.
    /// initShieldFriendlySkill below works the same way.
    /// </summary>
    public void initRapirSkill() {
        if (MoveAndSelectComponent.SELECTED_OBJECT != null && MoveAndSelectComponent.SELECTED_OBJECT.obj != gameObject)
            return;
        if (MY_RANGE_PLANE == null) {
            MY_RANGE_PLANE = ObjectsInstantiator.LoadObject(UIAndCreationControl.instance.rangePlanePrefab, transform.position + Vector3.up * 0.05f, UIAndCreationControl.instance.rangePlanePrefab.transform.rotation);
            MY_RANGE_PLANE.transform.localScale = new Vector3(CurrentSkill.range * 0.21f, 1f, CurrentSkill.range * 0.21f);
            MY_RANGE_PLANE.transform.parent = transform;
        }
        List<GameObject> objs = new List<GameObject>();
        foreach (BattleObject titan in ObjectCreationManager.ALL_TITANS_ON_GRID) {
            if (titan != null && titan.obj != null) {
                objs.Add(titan.obj);
            }
        }
        SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL = this;
        UIManager.instance.CreateAttackArrowsForListOfObjects(objs);
        if (GlobalVariables.CURRENT_BATTLE_MODE == GlobalVariables.BATTLE_MODE_TUTORIAL || GlobalVariables.CURRENT_BATTLE_MODE == GlobalVariables.BATTLE_MODE_PVP) {
            UIBattlePauseButtonControl.instance.startStopPause(true);
        }
    }
    
    public void initShieldFriendlySkill() {
        if (MoveAndSelectComponent.SELECTED_OBJECT != null && MoveAndSelectComponent.SELECTED_OBJECT.obj != gameObject)
            return;
        if (MY_RANGE_PLANE == null) {
            MY_RANGE_PLANE = ObjectsInstantiator.LoadObject(UIAndCreationControl.instance.rangePlanePrefab, transform.position + Vector3.up * 0.05f, UIAndCreationControl.instance.rangePlanePrefab.transform.rotation);
            MY_RANGE_PLANE.transform.localScale = new Vector3(CurrentSkill.range * 0.21f, 1f, CurrentSkill.range * 0.21f);
            MY_RANGE_PLANE.transform.parent = transform;
        }
        List<GameObject> objs = new List<GameObject>();
        foreach (BattleObject titan in ObjectCreationManager.ALL_TITANS_ON_GRID) {
            if (titan != null && titan.obj != null) {
                objs.Add(titan.obj);
            }
        }
        SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL = this;
        UIManager.instance.CreateAttackArrowsForListOfObjects(objs);
        if (GlobalVariables.CURRENT_BATTLE_MODE == GlobalVariables.BATTLE_MODE_TUTORIAL || GlobalVariables.CURRENT_BATTLE_MODE == GlobalVariables.BATTLE_MODE_PVP) {
            UIBattlePauseButtonControl.instance.startStopPause(true);
        }
    }

    /// <summary>
    /// Grace shot needs at least one defense of the opposing side within the skill range around
    /// this unit's tile. Without one the skill is removed right away.
    /// </summary>
    private void initGraceShot() {
        showRangeForSkill(CurrentSkill);
        int _x = Mathf.RoundToInt(transform.position.x);
        int _z = Mathf.RoundToInt(transform.position.z);
        var defensesInRange = Tools.GetNumberOfDefensesInRange(3, _currentSkillValue.range, _x, _z, true, !attacker);
        if (defensesInRange.Count > 0) {
            createMissleRainIntoTile(-1, -1);//The (-1, -1) tile only triggers the animation.
        } else {
            _currentSkillValue.RemoveThisSkill();
        }
    }
    
    /// <summary>
    /// Vibration and trumble only register this component with SkillsManager and pause in tutorial
    /// or PvP; the tile arrives later through startVibration or startTrumble.
    /// </summary>
    private void initVibretion() {
        SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL = this;
        if (GlobalVariables.CURRENT_BATTLE_MODE == GlobalVariables.BATTLE_MODE_TUTORIAL || GlobalVariables.CURRENT_BATTLE_MODE == GlobalVariables.BATTLE_MODE_PVP) {
            UIBattlePauseButtonControl.instance.startStopPause(true);
        }
    }
    
    private void initTrumble() {
        SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL = this;
        if (GlobalVariables.CURRENT_BATTLE_MODE == GlobalVariables.BATTLE_MODE_TUTORIAL || GlobalVariables.CURRENT_BATTLE_MODE == GlobalVariables.BATTLE_MODE_PVP) {
            UIBattlePauseButtonControl.instance.startStopPause(true);
        }
    }

    /// <summary>
    /// Missile rain and teleport show a range plane sized by the skill range, register with
    /// SkillsManager and pause in tutorial or PvP; no target arrows are drawn.
    /// </summary>
    private void initMissleRain() {
        if (MY_RANGE_PLANE == null) {
            MY_RANGE_PLANE = ObjectsInstantiator.LoadObject(UIAndCreationControl.instance.rangePlanePrefab, transform.position + Vector3.up * 0.05f, UIAndCreationControl.instance.rangePlanePrefab.transform.rotation);
            MY_RANGE_PLANE.transform.localScale = new Vector3(CurrentSkill.range * 0.21f, 1f, CurrentSkill.range * 0.21f);
            MY_RANGE_PLANE.transform.parent = transform;
        }
        SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL = this;
        if (GlobalVariables.CURRENT_BATTLE_MODE == GlobalVariables.BATTLE_MODE_TUTORIAL || GlobalVariables.CURRENT_BATTLE_MODE == GlobalVariables.BATTLE_MODE_PVP) {
            UIBattlePauseButtonControl.instance.startStopPause(true);
        }
    }
    
    private void initTeleport() {
        if (MY_RANGE_PLANE == null) {
            MY_RANGE_PLANE = ObjectsInstantiator.LoadObject(UIAndCreationControl.instance.rangePlanePrefab, transform.position + Vector3.up * 0.05f, UIAndCreationControl.instance.rangePlanePrefab.transform.rotation);
            MY_RANGE_PLANE.transform.localScale = new Vector3(CurrentSkill.range * 0.21f, 1f, CurrentSkill.range * 0.21f);
            MY_RANGE_PLANE.transform.parent = transform;
        }
        SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL = this;
        if (GlobalVariables.CURRENT_BATTLE_MODE == GlobalVariables.BATTLE_MODE_TUTORIAL || GlobalVariables.CURRENT_BATTLE_MODE == GlobalVariables.BATTLE_MODE_PVP) {
            UIBattlePauseButtonControl.instance.startStopPause(true);
        }
    }

    /// <summary>
    /// Offers as laser targets every defense-list entry that has a titanClass, is a wall or is a
    /// visible defense. The selection guard matches initRapirSkill.
    /// </summary>
    public void initFindTargetForLaserBeam() {
        if (MoveAndSelectComponent.SELECTED_OBJECT != null && MoveAndSelectComponent.SELECTED_OBJECT.obj != gameObject)
            return;
        if (MY_RANGE_PLANE == null) {
            MY_RANGE_PLANE = ObjectsInstantiator.LoadObject(UIAndCreationControl.instance.rangePlanePrefab, transform.position + Vector3.up * 0.05f, UIAndCreationControl.instance.rangePlanePrefab.transform.rotation);
            MY_RANGE_PLANE.transform.localScale = new Vector3(CurrentSkill.range * 0.21f, 1f, CurrentSkill.range * 0.21f);
            MY_RANGE_PLANE.transform.parent = transform;
        }
        List<GameObject> objs = new List<GameObject>();
        foreach (BattleObject defense in ObjectCreationManager.ALL_DEFENSES) {
            if (defense != null && defense.obj != null) {
                DefensesBehaviour defenseBehaviour = defense.defenseBehaviour;   
                if (defense.objectId.titanClass != null || defense.objectId.myID == ObjectsIds.WALL || (defenseBehaviour != null && defenseBehaviour.visible)) {
                    objs.Add(defense.obj);
                }
            }
        }
        SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL = this;
        UIManager.instance.CreateAttackArrowsForListOfObjects(objs);
        if (GlobalVariables.CURRENT_BATTLE_MODE == GlobalVariables.BATTLE_MODE_TUTORIAL || GlobalVariables.CURRENT_BATTLE_MODE == GlobalVariables.BATTLE_MODE_PVP) {
            UIBattlePauseButtonControl.instance.startStopPause(true);
        }
    }
    
    private void initCharge() {
        initFindTargetForCharge();
    }

    /// <summary>
    /// Same target offer as the laser beam, but it does nothing while a charge is already running.
    /// </summary>
    public void initFindTargetForCharge() {
        if (MoveAndSelectComponent.SELECTED_OBJECT != null && MoveAndSelectComponent.SELECTED_OBJECT.obj != gameObject) {
            return;
        }
        if (Charging) {
            return;
        }
        if (MY_RANGE_PLANE == null) {
            MY_RANGE_PLANE = ObjectsInstantiator.LoadObject(UIAndCreationControl.instance.rangePlanePrefab, transform.position + Vector3.up * 0.05f, UIAndCreationControl.instance.rangePlanePrefab.transform.rotation);
            MY_RANGE_PLANE.transform.localScale = new Vector3(CurrentSkill.range * 0.21f, 1f, CurrentSkill.range * 0.21f);
            MY_RANGE_PLANE.transform.parent = transform;
        }
        List<GameObject> objs = new List<GameObject>();
        foreach (BattleObject defense in ObjectCreationManager.ALL_DEFENSES) {
            if (defense != null && defense.obj != null) {
                DefensesBehaviour defenseBehaviour = defense.defenseBehaviour;
                if (defense.objectId.titanClass != null || defense.objectId.myID == ObjectsIds.WALL || (defenseBehaviour != null && defenseBehaviour.visible)) {
                    objs.Add(defense.obj);
                }
            }
        }
        SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL = this;
        UIManager.instance.CreateAttackArrowsForListOfObjects(objs);
        if (GlobalVariables.CURRENT_BATTLE_MODE == GlobalVariables.BATTLE_MODE_TUTORIAL || GlobalVariables.CURRENT_BATTLE_MODE == GlobalVariables.BATTLE_MODE_PVP) {
            UIBattlePauseButtonControl.instance.startStopPause(true);
        }
    }

    /// <summary>
    /// The order matters: Charging is set before ResetSkill, so the charge case of ResetSkill keeps
    /// the speed boost. Arrows are cleared and the skill is marked inactive, but CurrentSkill
    /// itself is kept for finishChargeSkill. Animation 10 on the tank control starts the charge.
    /// </summary>
    public void startFinishChargeAnimation(Transform target) {
        PrimaryMeeleTransformIfInMeeleRange = target.gameObject;
        PrimaryTarget = target;
        _lastTarget = target;
        Charging = true;
        CurrentSkill.WaitingForTarget = false;
        ResetSkill();
        SoundManager.instance.playSound(Sounds.SID_TITAN_TANK_FIGHT);
        _myTankAnimationControl.playAnimation(10);
    }

    /// <summary>
    /// Previews a ranged shot from tile x, z. It moves or creates the shared plane sized by energy
    /// range, then draws an arrow to the nearest valid defense measured from that tile, or clears
    /// the arrows when none qualifies.
    /// </summary>
    public void showEnergyRangePlaneWithAvailableTargtes(int x, int z) {
        if (lastTargetForEnergyRangePlane != null && lastTargetForEnergyRangePlane.Length == 2 && lastTargetForEnergyRangePlane[0] == x && lastTargetForEnergyRangePlane[1] == z) {
            return;
        }
        lastTargetForEnergyRangePlane = new []{ x, z };
        if (MY_RANGE_PLANE == null) {
            MY_RANGE_PLANE = ObjectsInstantiator.LoadObject(UIAndCreationControl.instance.rangePlanePrefab, new Vector3((float)x, 0.05f, (float)z), UIAndCreationControl.instance.rangePlanePrefab.transform.rotation);
            MY_RANGE_PLANE.transform.localScale = new Vector3(getCurrentEnergyRange() * 0.21f, 1f, getCurrentEnergyRange() * 0.21f);
        } else {
            MY_RANGE_PLANE.transform.position = new Vector3((float)x, 0.011f, (float)z);
        }

        List<GameObject> objs = new List<GameObject>();

        float distance = 777;
        GameObject tempObject = null;
        foreach (BattleObject defense in ObjectCreationManager.ALL_DEFENSES) {
            if (defense != null && defense.obj != null && defense.obj != gameObject) {
                float tempDistance = Tools.GetTileBasedDistance(defense.transform.position, new Vector3((float) x, 0.0f, (float) z));
                if (tempDistance <= getCurrentEnergyRange()) {
                    // Skips an entry only when it is both immune and a wall; immune non-walls and
                    // non-immune walls both pass.
                    if (!defense.statsControl.currentImmunity || defense.objectId.myID != ObjectsIds.WALL) {
                        if (tempDistance < distance) {
                            DefensesBehaviour defenseBehaviour = defense.defenseBehaviour;
                            if (defense.objectId.titanClass != null || defense.objectId.myID == ObjectsIds.WALL || (defenseBehaviour != null && defenseBehaviour.visible)) {
                                if (!_myStatsControl.canAttackThroughObstacles) {
                                    // The line-of-sight test starts from the previewed tile at the
                                    // defense's height, not from where the unit stands.
                                    if (Tools.FindIfObstaclesBeetweenObjects(new Vector3(x, defense.transform.position.y, (float)z), defense.transform, 0.2f)) {
                                        continue;
                                    }
                                }
                                distance = tempDistance;
                                tempObject = defense.obj;
                            }
                        }
                    }
                }
            }       
        }
        if (tempObject != null) {
            objs.Add(tempObject);
        }

        if (objs.Count > 0) {
            UIManager.instance.CreateAttackArrowsForListOfObjects(objs);
        } else {
            UIManager.instance.ClearAttackArrows();
        }
    }

    /// <summary>
    /// Always destroys the shared range plane, even when CurrentSkill is null. Cleanup depends on
    /// the skill type. Charge keeps CurrentSkill and drops the speed boost only when not charging;
    /// teleport, missile rain, vibration and trumble just clear CurrentSkill. Laser, repair and
    /// shield also deactivate the skill and clear arrows, and the last two end the receiver's
    /// status. Types not listed are left as they are.
    /// </summary>
    public void ResetSkill() {
        Destroy(MY_RANGE_PLANE);
        if (CurrentSkill != null) {
            switch (CurrentSkill.type) {
                case Skill.TYPE_CHARGE:
                    UIManager.instance.ClearAttackArrows();
                    CurrentSkill.Active = false;
                    if (!Charging) {
                        _myMoveComponent.currentIncreaseSpeedValue = 0;
                    }
                    break;

                case Skill.TYPE_TELEPORT:
                    CurrentSkill = null;
                    break;
                
                case Skill.TYPE_MISSILE_RAIN:
                    CurrentSkill = null;
                    break;
                
                case Skill.TYPE_VIBRETION:
                case Skill.TYPE_TRUMBLE:
                    CurrentSkill = null;
                    break;
                
                case Skill.TYPE_LASER_BEAM:
                    CurrentSkill.Active = false;
                    CurrentSkill = null;
                    UIManager.instance.ClearAttackArrows();
                    break;
                
                case Skill.TYPE_REPAIR_UNIT:
                    CurrentSkill.Active = false;
                    CurrentSkill.countDuration = 0;
                    CurrentSkill = null;
                    _myStatsControl.currentRapairArmorSkill = null;
                    UIManager.instance.ClearAttackArrows();
                    break;
                
                case Skill.TYPE_SHIELD_FRIENDLY_UNIT:
                    CurrentSkill.Active = false;
                    CurrentSkill.countDuration = 0;
                    CurrentSkill = null;
                    _myStatsControl.currentRapairShieldSkill = null;
                    UIManager.instance.ClearAttackArrows();
                    break;
                
                case Skill.TYPE_MY_STATUS_SHIELD:
                case Skill.TYPE_USE_MY_ENERGY_TO_REPAIR_IN_COMBAT:
                case Skill.TYPE_PROTECION:
                case Skill.TYPE_IMMUNITY:
                    break;
            } 
        }
    }

    /// <summary>
    /// Forces a target-logic tick on the next Update frame.
    /// </summary>
    public void resetTimeToUpdate() {
        _countTimeToUpdate = 0.0f;
    }
    
    /// <summary>
    /// Melee reach is explosionRange plus the big-defense bonus of 1.5 when the target is a big
    /// defense; the distance modifier term is zero.
    /// </summary>
    public bool checkIfTargetInMeleeRange(Transform target) {
        DefensesBehaviour defenseBehaviour = target.GetComponent<DefensesBehaviour>();
        float tempBigId = (defenseBehaviour != null && Tools.IsTheIdDefenseBig(defenseBehaviour.myObjectID.myID) ? 1.5f : 0.0f);
        float tempDistanceToMove = _myStatsControl.explosionRange * CurrentAddMeleeDamageDistanceValue;
        float distance = Tools.GetTileBasedDistance(target.transform.position, transform.position);
        if (distance <= (_myStatsControl.explosionRange + tempDistanceToMove + tempBigId)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Energy range only, no melee check.
    /// </summary>
    public bool CheckIfTargetInRangeRange(Transform target) {
        float distance = Tools.GetTileBasedDistance(target.transform.position, transform.position);
        if (distance <= getCurrentEnergyRange()) {
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// True when within melee reach, without the big-defense bonus, or within the current energy
    /// range.
    /// </summary>
    public bool checkIfTargetInRange(Transform target) {
        float tempDistanceToMove = _myStatsControl.explosionRange * CurrentAddMeleeDamageDistanceValue;
        float distance = Tools.GetTileBasedDistance(target.transform.position, transform.position);
        if (distance <= (_myStatsControl.explosionRange + tempDistanceToMove)) {
            return true;
        }
        if (distance <= getCurrentEnergyRange()) {
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Adds a percentage of the base range. For example energyRange 6 with a bonus of 50 gives 6 +
    /// 3 = 9.
    /// </summary>
    public float getCurrentEnergyRange() {
        float currentAddRangeDamageDistanceValueCalculated = _myStatsControl.energyRange * (currentAddRangeDamageDistanceValue / 100);
        return _myStatsControl.energyRange + currentAddRangeDamageDistanceValueCalculated;
    }

    /// <summary>
    /// Sums percentage bonuses on the base energy DPS: passive and beams, hungriness at half armor
    /// or below, canalizer and frenzy. For example base 100 with 10, 20 (armor 90 of 200) and 50
    /// gives 100 + 10 + 20 + 50 = 180.
    /// </summary>
    public float getCurrentEnergyDPS() {
        float tempAddEnergyDPS                   = _myStatsControl.energyDPS * (_currentAddRangeDamageDPSValue / 100);
        if ((_myStatsControl.getCurrentArmor() / _myStatsControl.armor) <= 0.5f) {
            tempAddEnergyDPS += _myStatsControl.energyDPS * (_currentAddRangeDamageDPSHungrinessValue / 100);    
        }
        if (canalizerTitanSkill != null) {
            tempAddEnergyDPS += _myStatsControl.energyDPS * (canalizerTitanSkill.value / 100);
        }
        tempAddEnergyDPS += _myStatsControl.energyDPS * (_currentFranzyAddRangeDamageDPSValue / 100);
        float tempEnergyDPS = _myStatsControl.energyDPS + tempAddEnergyDPS;
        return tempEnergyDPS;
    }
    
    /// <summary>
    /// Returns damage per hit rather than per second: boosted explosion DPS times meleeCadency. For
    /// example base 50 with a melee bonus of 20 gives 60, and meleeCadency 2 gives 120. Frenzy is
    /// not applied here.
    /// </summary>
    public float getCurrentMeleeDPS() {
        float tempAddExplosionDPS                   = _myStatsControl.explosionDPS * (_currentAddMeleeDamageDPSValue / 100);
        if ((_myStatsControl.getCurrentArmor() / _myStatsControl.armor) <= 0.5f) {
            tempAddExplosionDPS += _myStatsControl.explosionDPS * (_currentAddRangeDamageDPSHungrinessValue / 100);
        }
        if (canalizerTitanSkill != null) {
            tempAddExplosionDPS += _myStatsControl.explosionDPS * (canalizerTitanSkill.value / 100);
        }
        float tempExplosionDPS = _myStatsControl.explosionDPS + tempAddExplosionDPS;
        float tempMeleeCadency = _myStatsControl.meleeCadency - (_myStatsControl.meleeCadency * CurrentAddMeleeDamageCadencyValue);
        float tempMelleDamageAccordingToCadency = tempExplosionDPS * tempMeleeCadency;
        return tempMelleDamageAccordingToCadency;
    }

    /// <summary>
    /// Works out to cadency * 100 / (100 + frenzy). For example cadency 1.2 with frenzy 20: 1.2 -
    /// (1.2 - 1.2 / 1.2) = 1.0. With no frenzy the base cadency is returned.
    /// </summary>
    public float getCurrentEnergyCadency() {
        float tempDPSCadency     = _myStatsControl.cadency - (_myStatsControl.cadency * CurrentAddRangeDamageCadencyValue);
        float tempCalt           = _currentFranzyAddRangeDamageDPSValue + 100.0f;
        tempDPSCadency -= _myStatsControl.cadency - ((1 / (tempCalt / 100.0f)) * _myStatsControl.cadency);
        return tempDPSCadency;
    }
    
    /// <summary>
    /// Fires the prepared missile rain or grace shot from a random one of the two dummies each
    /// time, then unblocks the unit and finishes the action. Missile rain reports
    /// MissileRainWasShot; grace shot returns before any notification.
    /// </summary>
    public void ShootMissleRain() {
        if (_shootRightDummy == null) {
            CheckDummies();
            if (_shootRightDummy == null)
                return;
        }
        float tempDmg = getCurrentEnergyDPS() * (_currentSkillValue.value / 100);
        bool realT = false;
        switch (_currentSkillValue.type) {
            case Skill.TYPE_MISSILE_RAIN:
                // Nine projectiles, one on each tile of the 3 by 3 block centred on the stored
                // tile, from offsets -1 to 1 on both axes.
                for (int i = -1; i < 2; i++) {
                    for (int j = -1; j < 2; j++) {
                        bool side = Random.Range(0, 2) == 0;
                        Vector3 pos = (side ? _shootRightDummy.position : _shootLeftDummy.position);
                        Vector3 targetPos = new Vector3(_lastMissleRainX + i, 0, _lastMissleRainZ + j);
                        ShootParabolicBullet(_parabolicProjectilePrefab, null, targetPos, pos, 
                            _parabolicProjectilePrefab.transform.rotation, targetPos, _currentSkillValue.value, 4, 3, 0.7f, true, false, _isAI);
                    }
                }
                realT = true;
                break;
            // Targets are looked up again at fire time, so defenses that left the range since
            // initGraceShot are not hit. An empty result removes the skill instead of firing.
            case Skill.TYPE_GRACE_SHOT:
                int _x = Mathf.RoundToInt(transform.position.x);
                int _z = Mathf.RoundToInt(transform.position.z);
                var defensesInRange = Tools.GetNumberOfDefensesInRange(3, _currentSkillValue.range, _x, _z, true, !attacker);
                int count = defensesInRange.Count;
                if (count > 0) {
                    for (int i = 0; i < count; i++) {
                        var defense = defensesInRange[i];
                        bool side = Random.Range(0, 2) == 0;
                        Vector3 pos = (side ? _shootRightDummy.position : _shootLeftDummy.position);
                        Vector3 targetPos = defense.transform.position;
                        ShootParabolicBullet(_parabolicProjectilePrefab, null, targetPos, pos,
                            _parabolicProjectilePrefab.transform.rotation, targetPos, _currentSkillValue.value, 4, 3, 1, true, true, _isAI);
                    }
                } else {
                    _currentSkillValue.RemoveThisSkill();
                }
                break;
        }

        _myObjectID.blocked = false;
        _myAnimationBaseControl.unBlockAnims();
        _myObjectID.finishAction();

        if (_currentSkillValue.type == Skill.TYPE_GRACE_SHOT) { 
            return;
        }

        if (realT) {
            GlobalObservableWK.Notify(EObserverMessageWK.MissileRainWasShot, null, _myObjectID);
        } else {
            GlobalObservableWK.Notify(EObserverMessageWK.MissileRainWasNotShot, null, _myObjectID);
        }
    }

    /// <summary>
    /// Stores the target tile and, for a real tile, faces it and marks it with a plane. Passing -1
    /// for x skips both. The skill is deactivated first so UpdateSkills stops re-arming it. If the
    /// ranged animation cannot start, observers get MissileRainWasNotShot and the unit is not
    /// blocked.
    /// </summary>
    public void createMissleRainIntoTile(int x, int z) {
        _currentSkillValue.Active = false;
        _myMoveComponent.StopMoving();
        if (x != -1) {
            _myMoveComponent.SetTargetToLookAt(new Vector3((float) x, 0, (float) z));
        }
        _lastMissleRainX = x;
        _lastMissleRainZ = z;
        if (x != -1) {
            ObjectsInstantiator.LoadObject(EffectsManager.instance.missileRainPlanePrefab, new Vector3((float)x, 0.05f, (float)z), EffectsManager.instance.missileRainPlanePrefab.transform.rotation);
        }
        if (!_myRangedAnimationControl.playAnimation(TitanRangedAnimationControl.MISSILE_RAIN_ANIMATION_FRAME_PAUSE)) {
            GlobalObservableWK.Notify(EObserverMessageWK.MissileRainWasNotShot, null, _myObjectID);
            return;
        }
        
        _myObjectID.blocked = true;
        _myAnimationBaseControl.blockAnims();
    }
    
    /// <summary>
    /// Plays the vibration animation and blocks the unit; unblockVib applies the effect after 0.7
    /// seconds.
    /// </summary>
    public void startVibration(int x, int z) {
        _currentSkillValue.Active = false;
        _myMoveComponent.StopMoving();

        _mySupportAnimationControl.playAnimation(TitanSupportAnimationControl.VIBRATION_ANIMATION_FRAME_PAUSE);
        _myObjectID.blocked = true;
        _myAnimationBaseControl.blockAnims();
        StartCoroutine(unblockVib(x, z));
    }

    /// <summary>
    /// Damages at once every opposing unit inside a cone from this unit toward the tile, with the
    /// cone's length set by the skill range and its angle taken from
    /// DefensesRainsManager.TOWER_RAIN_ANGLE. The cone visual fades after the skill duration. The
    /// unit is blocked for 0.8 seconds.
    /// </summary>
    public void startTrumble(int x, int z) {
        _currentSkillValue.Active = false;
        _myMoveComponent.StopMoving();

        var trumblePos = new Vector3((float) x, 0.05f, (float) z);
        
        ObjectsInstantiator.LoadObject(EffectsManager.instance.missileRainPlanePrefab, trumblePos, EffectsManager.instance.missileRainPlanePrefab.transform.rotation);
        _myMoveComponent.SetTargetToLookAt(new Vector3((float) x, 0, (float) z));
        var cone = ObjectsInstantiator.LoadObject(EffectsManager.instance.skillCone, transform.position + Vector3.up * 0.05f, EffectsManager.instance.skillCone.transform.rotation);
        cone.transform.LookAt(trumblePos);
        cone.transform.localScale = Vector3.one * _currentSkillValue.range;
        var rpd       = cone.AddComponent<RangePlaneDisapear>();
        rpd.cone      = true;
        rpd.delay     = _currentSkillValue.duration;

        var effectedObjects = Tools.GetDefensesInCone((attacker ? ObjectCreationManager.ALL_DEFENSES : ObjectCreationManager.ALL_TITANS_ON_GRID), cone.transform.position,
            cone.transform.forward, DefensesRainsManager.TOWER_RAIN_ANGLE, _currentSkillValue.range);
        foreach (var effectedObj in effectedObjects) {
            effectedObj.statsControl.PerformDamageFromTrumble(_currentSkillValue);
        }

        _myTankAnimationControl.playAnimation(TitanTankAnimationControl.TRUMBLE_ANIMATION_FRAME_PAUSE);
        _myObjectID.blocked = true;
        _myAnimationBaseControl.blockAnims();
        StartCoroutine(unblock(0.8f));

        // On the attacker side, mines inside the same cone are also told to explode.
        if (attacker) {
            var effectedMines = Tools.GetDefensesInCone(					
                ObjectCreationManager.ALL_MINES, cone.transform.position, cone.transform.forward, DefensesRainsManager.TOWER_RAIN_ANGLE, _currentSkillValue.range);
            foreach (var effectedMine in effectedMines) {
                effectedMine.SendMessage("explode");
            }
        }
    }

    /// <summary>
    /// Blocks for 0.5 seconds while the protection animation plays.
    /// </summary>
    public void playProtectionAnim() {
        _myRangedAnimationControl.playAnimation(TitanRangedAnimationControl.PROTECTION_ANIMATION_FRAME_PAUSE);
        _myObjectID.blocked = true;
        _myAnimationBaseControl.blockAnims();
        StartCoroutine(unblock(0.5f));
    }
    
    /// <summary>
    /// Only finishes the action, without unblocking; playLifeFormAnimation uses it to free the next
    /// action early.
    /// </summary>
    IEnumerator unblockForNextAction(float delay) {
        yield return new WaitForSeconds(delay);
        _myObjectID.finishAction();
    }

    /// <summary>
    /// Ends a blocking animation after delay seconds: it unblocks the unit and its animations and
    /// finishes the action. With playIdle it also returns the tank to idle, unless last stand is
    /// active.
    /// </summary>
    IEnumerator unblock(float delay, bool playIdle = false) {
        yield return new WaitForSeconds(delay);
        _myObjectID.blocked = false;
        _myAnimationBaseControl.unBlockAnims();
        if (playIdle && lifeformTitanSkill == null && _myTankAnimationControl != null) {
            _myTankAnimationControl.playIdle();
        }
        _myObjectID.finishAction();
    }
    
    /// <summary>
    /// Delayed half of startVibration. After 0.7 seconds it draws the tile marker, cone and effect,
    /// damages every opposing unit inside the cone by the skill value, then unblocks.
    /// </summary>
    IEnumerator unblockVib(int x, int z) {
        yield return new WaitForSeconds(0.7f);
        var trumblePos = new Vector3((float) x, 0.05f, (float) z);
        
        ObjectsInstantiator.LoadObject(EffectsManager.instance.missileRainPlanePrefab, trumblePos, EffectsManager.instance.missileRainPlanePrefab.transform.rotation);
        _myMoveComponent.SetTargetToLookAt(new Vector3((float) x, 0, (float) z));
        var cone = ObjectsInstantiator.LoadObject(EffectsManager.instance.skillCone, transform.position + Vector3.up * 0.05f, EffectsManager.instance.skillCone.transform.rotation);
        cone.transform.LookAt(trumblePos);
        cone.transform.localScale = Vector3.one * _currentSkillValue.range;
        var rpd       = cone.AddComponent<RangePlaneDisapear>();
        rpd.cone      = true;
        
        var fx = ObjectsInstantiator.LoadObject(EffectsManager.instance.vibrationFX, transform.position + (Vector3.up * 0.5f), EffectsManager.instance.vibrationFX.transform.rotation);
        fx.transform.LookAt(new Vector3((float) x, 0.5f, (float) z));

        var effectedObjects = Tools.GetDefensesInCone((attacker ? ObjectCreationManager.ALL_DEFENSES : ObjectCreationManager.ALL_TITANS_ON_GRID), cone.transform.position, cone.transform.forward,
            DefensesRainsManager.TOWER_RAIN_ANGLE, _currentSkillValue.range);
        foreach (var effectedObj in effectedObjects) {
            effectedObj.statsControl.PerformDamage(_currentSkillValue.value, false, this, false, false, true, false);
        }

        _myObjectID.blocked = false;
        _myAnimationBaseControl.unBlockAnims();
        _myObjectID.finishAction();
    }

    /// <summary>
    /// The grid registration at the new tile happens at once, while the model moves there only 0.25
    /// seconds later in step02ForTeleport. The old tiles are cleaned from the current rounded
    /// position before it changes.
    /// </summary>
    public void teleportHere(int x, int z) {
        _myMoveComponent.StopMoving();
        ObjectsInstantiator.LoadObject(EffectsManager.instance.teleportFX, transform.position, EffectsManager.instance.teleportFX.transform.rotation);
        
        _mySupportAnimationControl.playAnimation(TitanSupportAnimationControl.TELEPORT_ANIMATION_FRAME_PAUSE, 2f);
        _myObjectID.blocked = true;
        _myAnimationBaseControl.blockAnims();
        
        var titanTransform = transform;
        _myMoveComponent.CleanAdjustedTiles(Mathf.RoundToInt(titanTransform.position.x), Mathf.RoundToInt(titanTransform.position.z));
        GridControl.instance.registerMeOnGrid(_myObjectID.myID, gameObject, x, z, false, _myStatsControl);
        StartCoroutine("step02ForTeleport", new []{x, z});
    }
    
    /// <summary>
    /// Moves the unit onto the tile and plays the arrival effect, then chains to the final step.
    /// </summary>
    IEnumerator step02ForTeleport(int[] tile) {
        yield return new WaitForSeconds(0.25f);
        transform.position = new Vector3((float) tile[0], 0, (float) tile[1]);
        ObjectsInstantiator.LoadObject(EffectsManager.instance.teleportFX, transform.position, EffectsManager.instance.teleportFX.transform.rotation);
        StartCoroutine("step03ForTeleport");
    }

    /// <summary>
    /// Unblocks 0.25 seconds after arrival, 0.5 seconds after teleportHere.
    /// </summary>
    IEnumerator step03ForTeleport() {
        yield return new WaitForSeconds(0.25f);
        _myObjectID.blocked = false;
        _myAnimationBaseControl.unBlockAnims();
        _myObjectID.finishAction();
    }

    /// <summary>
    /// Blocks for 0.7 seconds while the repair animation plays.
    /// </summary>
    public void playRapairAnim() {
        _myMoveComponent.StopMoving(true);
        _mySupportAnimationControl.playAnimation(TitanSupportAnimationControl.RAPAIR_ANIMATION_FRAME_PAUSE);
        _myObjectID.blocked = true;
        _myAnimationBaseControl.blockAnims();
        StartCoroutine("waitToUnblockAnimationsForRapair");
    }

    IEnumerator waitToUnblockAnimationsForRapair() {
        yield return new WaitForSeconds(0.7f);
        _myObjectID.blocked = false;
        _myAnimationBaseControl.unBlockAnims();
        _myObjectID.finishAction();
    }

    /// <summary>
    /// Stores the skill for ShootEMPCharge, parents an effect to the unit and blocks it. Nothing
    /// here unblocks, so ShootEMPCharge must follow.
    /// </summary>
    public void playEMPChargeAnim(Skill empSkill) {
        var fx = ObjectsInstantiator.LoadObject(EffectsManager.instance.empChargeEffect, new Vector3(transform.position.x, 0.417f, transform.position.z), EffectsManager.instance.empChargeEffect.transform.rotation);
        fx.transform.parent = transform;
        _lastEMPSkill = empSkill;
        _mySupportAnimationControl.playAnimation(TitanSupportAnimationControl.EMPCHARGE_ANIMATION_FRAME_PAUSE);
        _myAnimationBaseControl.blockAnims();
        _myObjectID.blocked = true;
    }
    
    /// <summary>
    /// Shows the skill range, hands the stored EMP skill to every defense in range through the
    /// pilot component, then unblocks.
    /// </summary>
    public void ShootEMPCharge() {
        showRangeForSkill(_lastEMPSkill);
        _myTitanPilotComponent.AddSkillToAllDefensesInRange(_lastEMPSkill);
        _myObjectID.blocked = false;
        _myAnimationBaseControl.unBlockAnims();
        _myObjectID.finishAction();
    }
    
    /// <summary>
    /// Same pattern as the EMP: ShootGodModeCharge must follow to unblock.
    /// </summary>
    public void playGodModeAnim(Skill skill) {
        var fx = ObjectsInstantiator.LoadObject(EffectsManager.instance.godModeFX, new Vector3(transform.position.x, 0.05f, transform.position.z), EffectsManager.instance.godModeFX.transform.rotation);
        fx.transform.parent = transform;
        _lastImmunitySkill = skill;
        _mySupportAnimationControl.playAnimation(TitanSupportAnimationControl.GODMODE_ANIMATION_FRAME_PAUSE);
        _myAnimationBaseControl.blockAnims();
        _myObjectID.blocked = true;
    }

    public void AddToCurrentSkills(Skill skill) {
        currentSkills.Add(skill);
    }
    
    /// <summary>
    /// Removes only the first matching entry.
    /// </summary>
    public void RemoveFromCurrentSkills(Skill skill) {
        bool test = currentSkills.Contains(skill);
        currentSkills.Remove(skill);
    }

    public void RemoveFromCurrentSkills(int index) {
        currentSkills.RemoveAt(index);
    }

    /// <summary>
    /// Adds the stored skill to currentSkills so that UpdateSkills applies it on later frames while
    /// it is active. An icon is created only when the panel doesn't already show it.
    /// </summary>
    public void ShootGodModeCharge() {
        if (!_myTitanPilotComponent.panelSkillsOverTitanControl.checkIfSkillAlreadyInPanel(_lastImmunitySkill)) {
            UIManager.instance.CreateIconToThisTitan(gameObject, _lastImmunitySkill);
        }

        AddToCurrentSkills(_lastImmunitySkill);
        
        _myObjectID.blocked = false;
        _myAnimationBaseControl.unBlockAnims();
        _myObjectID.finishAction();
    }

    public void playRevealAnim() {
        _myTankAnimationControl.playAnimation(TitanTankAnimationControl.REVEAL_ANIMATION_FRAME_PAUSE);
        _myAnimationBaseControl.blockAnims();
        _myObjectID.blocked = true;
        StartCoroutine(unblock(0.5f));
    }

    /// <summary>
    /// Shows the skill icon if missing and plays the same animation as reveal, blocking for 0.5
    /// seconds.
    /// </summary>
    public void playTauntAnim(Skill skill) {
        if (!_myTitanPilotComponent.panelSkillsOverTitanControl.checkIfSkillAlreadyInPanel(skill)) {
            UIManager.instance.CreateIconToThisTitan(gameObject, skill);
        }
        _myTankAnimationControl.playAnimation(TitanTankAnimationControl.REVEAL_ANIMATION_FRAME_PAUSE);
        _myAnimationBaseControl.blockAnims();
        _myObjectID.blocked = true;
        StartCoroutine(unblock(0.5f));
    }

    /// <summary>
    /// Two timers run: the next action is freed after 0.6 seconds, while the unit stays blocked for
    /// the whole skill duration and then returns to idle.
    /// </summary>
    public void playLifeFormAnimation(Skill skill) {
        if (!_myTitanPilotComponent.panelSkillsOverTitanControl.checkIfSkillAlreadyInPanel(skill)) {
            UIManager.instance.CreateIconToThisTitan(gameObject, skill);
        }
        _myTankAnimationControl.playAnimation(TitanTankAnimationControl.LIFEFORM_ANIMATION_FRAME_PAUSE);
        _myAnimationBaseControl.blockAnims();
        _myObjectID.blocked = true;
        StartCoroutine(unblock(skill.duration, true));
        StartCoroutine(unblockForNextAction(0.6f));
    }
    
    /// <summary>
    /// Plays tank animation 12 and blocks. One second later BoomSacrifize damages opposing units
    /// and destroys this one.
    /// </summary>
    public void PlaySacrifizeAnimationAndBoom(Skill skill) {
        _myTankAnimationControl.playAnimation(12);
        _myAnimationBaseControl.blockAnims();
        _myObjectID.blocked = true;
        StartCoroutine(BoomSacrifize(skill));
    }
    
    /// <summary>
    /// Damages every opposing unit within skill.range by the skill value, unblocks, then deals
    /// 9999999 damage to this unit itself.
    /// </summary>
    IEnumerator BoomSacrifize(Skill skill) {
        yield return new WaitForSeconds(1.0f);
        var objs = Tools.GetDefensesInRange((attacker ? ObjectCreationManager.ALL_DEFENSES : ObjectCreationManager.ALL_TITANS_ON_GRID), this.transform.position, skill.range);
        foreach (BattleObject bo in objs) {
            bo.statsControl.PerformDamage(skill.value, false, this, false, false, true, false);
        }
        _myAnimationBaseControl.unBlockAnims();
        _myObjectID.blocked = false;
        _myStatsControl.PerformDamage(9999999, true, this, false, false, true, false);
    }

    /// <summary>
    /// Temporary range plane sized by skill.range, removed by RangePlaneDisapear with its default
    /// settings.
    /// </summary>
    public void showRangeForSkill(Skill skill) {
        GameObject range = ObjectsInstantiator.LoadObject(UIAndCreationControl.instance.rangePlanePrefab, new Vector3(transform.position.x, 0.05f, transform.position.z), UIAndCreationControl.instance.rangePlanePrefab.transform.rotation);
        range.transform.localScale = new Vector3(skill.range * 0.21f, 1f, skill.range * 0.21f);
        range.AddComponent<RangePlaneDisapear>();
    }

    /// <summary>
    /// True once the attack cooldown has run out.
    /// </summary>
    public bool canShootNow() {
        if (_waitBeforeNextAttack > 0.0f) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Parabolic volley for launcher-style units. The cooldown is reset to the cadency before the
    /// target list is checked, so a call with no targets still uses up the cooldown.
    /// </summary>
    public void attackParabolicProjectile(List<Transform> targets) {
        if (GlobalVariables.GAME_FINISHED) {
            return;
        }
        
        if (_waitBeforeNextAttack > 0.0f) {
            return;
        }

        _waitBeforeNextAttack = _myStatsControl.cadency;

        if (targets == null || targets.Count == 0) {
            return;
        }
        
        if (_shootRightDummy == null) {
            CheckDummies();
            if (_shootRightDummy == null) {
                return;
            }
        }

        // ROCKET shoots only at the first target through shootRightRanged. Every other ID lobs one
        // projectile per target from the right dummy, facing the first.
        switch (_myObjectID.myID) {
              case ObjectsIds.ROCKET: {
                _lastTarget = targets[0];
                shootRightRanged();
                break;
              }
              default: {
                  if (_myMoveComponent) {
                      _myMoveComponent.SetTargetToLookAt(targets[0].position);
                  }
                  
                  SoundManager.instance.playSound(Sounds.SID_LAUNCHER_SHOT);
                  
                  for (int i = 0, t = targets.Count; i < t; i++) {
                      Transform target = targets[i];
                      var tempTransf = target.Find("mesh");
                      // Each projectile carries energy DPS times the current cadency, the damage
                      // of one shot at that fire rate.
                      float tempDmg = getCurrentEnergyDPS() * getCurrentEnergyCadency();
                      ShootParabolicBullet(_parabolicProjectilePrefab, tempTransf, Vector3.zero, _shootRightDummy.position, _shootRightDummy.transform.rotation, target.position, tempDmg, 2, 4);
                  } 
                  break;
              }
        }
    }

    /// <summary>
    /// Fires at _lastTarget's mesh child from the right dummy. Damage is DPS times cadency; for
    /// example 180 DPS and cadency 0.667 give about 120 per shot. Rocket and launcher lob a
    /// parabolic projectile, and other IDs shoot a straight bullet with an ID-specific sound and
    /// flash.
    /// </summary>
    public void shootRightRanged() {
        if (GlobalVariables.GAME_FINISHED) {
            return;
        }
        if (_shootRightDummy == null) {
            CheckDummies();
            if (_shootRightDummy == null)
                return;
        }
        if (_lastTarget == null) {
            return;
        }
        Transform tempTransf = _lastTarget.Find("mesh");
        _myMoveComponent.SetTargetToLookAt(_lastTarget.position);
        float tempEnergyDPS = getCurrentEnergyDPS() * getCurrentEnergyCadency();
        
        switch (_myObjectID.myID) {
            case ObjectsIds.ARC_LASER:
            case ObjectsIds.ARC_LASER_BIG:
                SoundManager.instance.playSound(new []{ Sounds.SID_DOUBLE_SHOT01, Sounds.SID_DOUBLE_SHOT02 });
                _shootsWithRightHand = !_shootsWithRightHand;
                PrefabsToGameObjectsPool.Load(EffectsManager.instance.energyMuzzleFlash, _shootRightDummy.position, _shootRightDummy.rotation, 10);
                ShootCannonBullet(_bulletPrefab, tempTransf, _shootRightDummy.position, _shootRightDummy.rotation, tempEnergyDPS);
                break;

            case ObjectsIds.ROCKET:
            case ObjectsIds.LAUNCHER: {
                SoundManager.instance.playSound(Sounds.SID_CANNON_SHOT);
                PrefabsToGameObjectsPool.Load(EffectsManager.instance.rifleMuzzleFlash, _shootRightDummy.position, _shootRightDummy.rotation, 10);
                ShootParabolicBullet(
                   _parabolicProjectilePrefab,
                    tempTransf,
                    Vector3.zero,
                    _shootRightDummy.position,
                    _shootRightDummy.transform.rotation,
                    _lastTarget.position,
                    tempEnergyDPS,
                    2, 4);
                break;
            }
                
            case ObjectsIds.TITAN_TANK:
                SoundManager.instance.playSound(new []{ Sounds.SID_TITAN_TANK_SHOT01, Sounds.SID_TITAN_TANK_SHOT02});
                _shootsWithRightHand = !_shootsWithRightHand;
                PrefabsToGameObjectsPool.Load(EffectsManager.instance.rifleMuzzleFlash, _shootRightDummy.position, _shootRightDummy.rotation, 10);
                ShootCannonBullet(_bulletPrefab, tempTransf, _shootRightDummy.position, _shootRightDummy.rotation, tempEnergyDPS);
                break;
            case ObjectsIds.TITAN_RANGED_ATTACKER:
                SoundManager.instance.playSound(new []{ Sounds.SID_TITAN_RANGED_SHOT01, Sounds.SID_TITAN_RANGED_SHOT02});
                _shootsWithRightHand = !_shootsWithRightHand;
                PrefabsToGameObjectsPool.Load(EffectsManager.instance.rifleMuzzleFlash, _shootRightDummy.position, _shootRightDummy.rotation, 10);
                ShootCannonBullet(_bulletPrefab, tempTransf, _shootRightDummy.position, _shootRightDummy.rotation, tempEnergyDPS);
                break;
            case ObjectsIds.MECH_TECH:
                SoundManager.instance.playSound(new []{ Sounds.SID_TITAN_SUPPORT_SHOT01, Sounds.SID_TITAN_SUPPORT_SHOT02});
                _shootsWithRightHand = !_shootsWithRightHand;
                PrefabsToGameObjectsPool.Load(EffectsManager.instance.energyMuzzleFlash, _shootRightDummy.position, _shootRightDummy.rotation, 10);
                ShootCannonBullet(_bulletPrefab, tempTransf, _shootRightDummy.position, _shootRightDummy.rotation, tempEnergyDPS);
                break;
            default:
                ShootCannonBullet(_bulletPrefab, tempTransf, _shootRightDummy.position, _shootRightDummy.rotation, tempEnergyDPS);
                break;
        }
    }

    /// <summary>
    /// Left-hand counterpart of shootRightRanged. The switch only picks sound and flash, and every
    /// ID then fires a straight bullet from the left dummy, including rocket and launcher.
    /// </summary>
    public void shootLeftRanged() {
        if (GlobalVariables.GAME_FINISHED) {
            return;
        }
        if (_shootLeftDummy == null) {
            CheckDummies();
            if (_shootLeftDummy == null)
                return;
        }
        
        if (_lastTarget == null) {
            return;
        }
        Transform tempTransf = _lastTarget.Find("mesh");

        _myMoveComponent.SetTargetToLookAt(_lastTarget.position);
        float tempEnergyDPS = getCurrentEnergyDPS() * getCurrentEnergyCadency();
        switch (_myObjectID.myID) {
            case ObjectsIds.ARC_LASER:
            case ObjectsIds.ARC_LASER_BIG:
                SoundManager.instance.playSound(new []{ Sounds.SID_DOUBLE_SHOT01, Sounds.SID_DOUBLE_SHOT02 });
                _shootsWithRightHand = !_shootsWithRightHand;
                PrefabsToGameObjectsPool.Load(EffectsManager.instance.energyMuzzleFlash, _shootLeftDummy.position, _shootLeftDummy.rotation, 10);
                break;
            case ObjectsIds.TITAN_TANK:
                SoundManager.instance.playSound(new []{ Sounds.SID_TITAN_TANK_SHOT01, Sounds.SID_TITAN_TANK_SHOT02});
                _shootsWithRightHand = !_shootsWithRightHand;
                PrefabsToGameObjectsPool.Load(EffectsManager.instance.rifleMuzzleFlash, _shootLeftDummy.position, _shootLeftDummy.rotation, 10);
                break;
            case ObjectsIds.TITAN_RANGED_ATTACKER:
                SoundManager.instance.playSound(new []{ Sounds.SID_TITAN_RANGED_SHOT01, Sounds.SID_TITAN_RANGED_SHOT02});
                _shootsWithRightHand = !_shootsWithRightHand;
                PrefabsToGameObjectsPool.Load(EffectsManager.instance.rifleMuzzleFlash, _shootLeftDummy.position, _shootLeftDummy.rotation, 10);
                break;
            case ObjectsIds.MECH_TECH:
                SoundManager.instance.playSound(new []{ Sounds.SID_TITAN_SUPPORT_SHOT01, Sounds.SID_TITAN_SUPPORT_SHOT02});
                _shootsWithRightHand = !_shootsWithRightHand;
                PrefabsToGameObjectsPool.Load(EffectsManager.instance.energyMuzzleFlash, _shootLeftDummy.position, _shootLeftDummy.rotation, 10);
                break;
        }
        ShootCannonBullet(_bulletPrefab, tempTransf, _shootLeftDummy.position, _shootLeftDummy.rotation, tempEnergyDPS);
    }

    /// <summary>
    /// Loads a pooled projectile and sends it along the points start, apex and end. The apex sits
    /// over the midpoint at maxHeight. The end is the target position dropped to y 0 unless
    /// useFullLastTargetPosition is set. A null from the pool skips the shot.
    /// </summary>
    private void ShootParabolicBullet(GameObject projectilePrefab, Transform realTargetT, Vector3 realTargetV3, Vector3 startPosition, Quaternion startRotation, Vector3 lastTargetPosition, float damageAccordingToCadency, float maxHeight, float timeDistanceRate, float timeMultiplier = 1, bool pAttacker = false, bool useFullLastTargetPosition = false, bool byAI = false) {
        var bullet = PrefabsToGameObjectsPool.Load(projectilePrefab, startPosition, startRotation, 10);
        if (bullet == null) {
        	return;
        }

        if (realTargetT != null) {
        	bullet.transform.LookAt(realTargetT);
        } else {
        	bullet.transform.LookAt(realTargetV3);
        }
        
        Vector3 a = startPosition;
        // For start (0,1,0), target (6,0,8) and maxHeight 4, the apex is (3,4,4). The path length
        // is about 5.83 + 6.40 = 12.23, so Init receives 12.23 / 4 * 1, about 3.06 with
        // timeDistanceRate 4.
        Vector3 c = new Vector3((startPosition.x + lastTargetPosition.x) * 0.5f, maxHeight, (startPosition.z + lastTargetPosition.z) * 0.5f);
        Vector3 b = (useFullLastTargetPosition ? lastTargetPosition : new Vector3(lastTargetPosition.x, 0, lastTargetPosition.z));

        float length = Vector3.Distance(a, c) + Vector3.Distance(c, b);

        ParabolicProjectileComponent parabolicProjectileComponent = bullet.GetComponent<ParabolicProjectileComponent>();
        parabolicProjectileComponent.damage                      = damageAccordingToCadency;
        parabolicProjectileComponent.shootingObject              = this;
        parabolicProjectileComponent.attacker                  = pAttacker;
        parabolicProjectileComponent.byAI                      = byAI;
        parabolicProjectileComponent.Init(length / timeDistanceRate * timeMultiplier, a, c, b);
    }
    
    /// <summary>
    /// Loads a pooled bullet aimed at realTarget. The bullet's stats target and its speed both come
    /// from _lastTarget, so _lastTarget must be set before any call. A null from the pool skips the
    /// shot.
    /// </summary>
    private void ShootCannonBullet(GameObject bulletPrefab, Transform realTarget, Vector3 position, Quaternion rotation, float damageAccordingToCadency) {
        var bullet = PrefabsToGameObjectsPool.Load(bulletPrefab, position, rotation, 10);
        if (bullet == null) {
        	return;
        }
        bullet.transform.LookAt(realTarget);
		BulletComponent bulletComponent = bullet.GetComponent<BulletComponent>();
		bulletComponent.rangeAttack              = true;
		bulletComponent.rangeIsEnergyShoot       = _rangeIsEnergyShoot;
		bulletComponent.damage                   = damageAccordingToCadency;
		bulletComponent.targetStatsControl       = _lastTarget.GetComponent<StatsControl>();
		bulletComponent.myAttackingObject        = this;
		float distance                           = Vector3.Distance(_lastTarget.position, _transform.position);
		// Value passed to Init is the distance times 0.05; for example 10 units give 0.5.
		float projectileSpeed                    = distance * 0.05f;
		bulletComponent.Init(projectileSpeed, realTarget.position);
    }

    /// <summary>
    /// True whenever a last target is stored, whether or not an attack is in progress.
    /// </summary>
    public bool checkIfAttacking() {
        return _lastTarget != null;
    }

    public void resetWaitToAttack() {
        _waitBeforeNextAttack = 0;
    }

    /// <summary>
    /// Turns toward a visible target with a BattleComponent and, once the cooldown allows, starts a
    /// ranged attack. Titans and arc lasers only play an animation here; the default case shoots
    /// immediately. Units that are moving do nothing.
    /// </summary>
    public void attackRange(Transform target) {
        if (GlobalVariables.GAME_FINISHED) {
            return;
        }
        
        if (_myMoveComponent != null) {
            if (_myMoveComponent.moving) {
                return;
            }
        }

        if (target == null) {
            return;
        }

        if (target.GetComponent<BattleComponent>() == null) {
            return;
        }
        
        if (target.GetComponent<BattleComponent>().Invisible) {
            return;
        }
        
        attackingRange = true;
        attackingMelee = false;
        _myMoveComponent.SetTargetToLookAt(target.position);
        // Switching to range drops the stored melee target.
        PrimaryMeeleTransformIfInMeeleRange = null;
        
        // Still inside the cooldown: the unit keeps facing the target but _lastTarget and the
        // cooldown stay as they are.
        if (_waitBeforeNextAttack > 0.0f) {
            return;
        }
        _lastTarget               = target;
        _waitBeforeNextAttack     = getCurrentEnergyCadency();
        switch (_myObjectID.myID) {
            case ObjectsIds.TITAN_TANK:
                if (attackWithLeftRange && attackWithRightRange) {
                    if (_shootsWithRightHand) {
                        _myTankAnimationControl.playAnimation(TitanTankAnimationControl.SHOOTR_ANIMATION_FRAME_PAUSE);
                    } else {
                        _myTankAnimationControl.playAnimation(TitanTankAnimationControl.SHOOTL_ANIMATION_FRAME_PAUSE);
                    }
                } else if (attackWithLeftRange) {
                    _myTankAnimationControl.playAnimation(TitanTankAnimationControl.SHOOTL_ANIMATION_FRAME_PAUSE);
                } else if (attackWithRightRange) {
                    _myTankAnimationControl.playAnimation(TitanTankAnimationControl.SHOOTR_ANIMATION_FRAME_PAUSE);
                } else {
                    return;
                }
                break;

            case ObjectsIds.TITAN_RANGED_ATTACKER:
                // The ranged titan's animation argument grows with frenzy as 1 + (1 - 100 / (100 +
                // frenzy)); for example frenzy 25 gives 1.2.
                float tempCalt = _currentFranzyAddRangeDamageDPSValue + 100.0f;
                float attackCadency = 1f;
                attackCadency += (attackCadency - (1 / (tempCalt / 100.0f)) * attackCadency);
                if (attackWithLeftRange && attackWithRightRange) {
                    if (_shootsWithRightHand) {
                        _myRangedAnimationControl.playAnimation(TitanRangedAnimationControl.SHOOTR_ANIMATION_FRAME_PAUSE, attackCadency);
                    } else {
                        _myRangedAnimationControl.playAnimation(TitanRangedAnimationControl.SHOOTL_ANIMATION_FRAME_PAUSE, attackCadency);
                    }
                } else if (attackWithLeftRange) {
                    _myRangedAnimationControl.playAnimation(TitanRangedAnimationControl.SHOOTL_ANIMATION_FRAME_PAUSE, attackCadency);
                } else if (attackWithRightRange) {
                    _myRangedAnimationControl.playAnimation(TitanRangedAnimationControl.SHOOTR_ANIMATION_FRAME_PAUSE, attackCadency);
                } else {
                    return;
                }
                break;
            
            case ObjectsIds.MECH_TECH:
                if (attackWithLeftRange && attackWithRightRange) {
                    if (_shootsWithRightHand) {
                        _mySupportAnimationControl.playAnimation(TitanSupportAnimationControl.SHOOTR_ANIMATION_FRAME_PAUSE);
                    } else {
                        _mySupportAnimationControl.playAnimation(TitanSupportAnimationControl.SHOOTL_ANIMATION_FRAME_PAUSE);
                    }
                } else if (attackWithLeftRange) {
                    _mySupportAnimationControl.playAnimation(TitanSupportAnimationControl.SHOOTL_ANIMATION_FRAME_PAUSE);
                } else if (attackWithRightRange) {
                    _mySupportAnimationControl.playAnimation(TitanSupportAnimationControl.SHOOTR_ANIMATION_FRAME_PAUSE);
                } else {
                    return;
                }
                break;

            case ObjectsIds.ARC_LASER:
            case ObjectsIds.ARC_LASER_BIG:
                if (_shootsWithRightHand) {
                    _myDefensesAnimationControl.playAnimation(DefensesAnimationControl.SHOOTR_ANIMATION_FRAME_PAUSE);
                } else {
                    _myDefensesAnimationControl.playAnimation(DefensesAnimationControl.SHOOTL_ANIMATION_FRAME_PAUSE);
                }
                break;

            default:
                // Fires straight away from the right dummy, or from the mesh's bounds centre when
                // there is none.
                float tempDmg = getCurrentEnergyDPS() * getCurrentEnergyCadency();
                Transform tempTransf = target.Find("mesh");
                ShootCannonBullet(_bulletPrefab, tempTransf, (_shootRightDummy == null ? _myRenderer.bounds.center : _shootRightDummy.position), _bulletPrefab.transform.rotation, tempDmg);
                break;
        }
    }
    
    /// <summary>
    /// Lands the charge on _lastTarget, or on reallyLastTargetForCharge when _lastTarget or
    /// CurrentSkill is null. If neither is available the charge is cancelled and the unit
    /// unblocked. On a hit it flashes the shield, deals the stored skill value, starts the
    /// cooldown, resets the skill, shakes the camera and unblocks.
    /// </summary>
    public void finishChargeSkill() {
        if (GlobalVariables.GAME_FINISHED) {
            return;
        }
        if (_lastTarget == null || CurrentSkill == null) {
            if (reallyLastTargetForCharge == null) {
                Charging = false;
                ResetSkill();
                CurrentSkill = null;
                _myObjectID.blocked = false;
                _myAnimationBaseControl.unBlockAnims();
                _myObjectID.finishAction();
                return;
            } else {
                _lastTarget = reallyLastTargetForCharge as Transform;
            }
        }
        // Requires the tank's shield object found in Start; it is hidden again after 0.3 seconds.
        _myChargeFinishShield.SetActive(true);
        StartCoroutine("turnOffShieldFX");
        _myMoveComponent.SetTargetToLookAt(_lastTarget.position);
        if (MY_RANGE_PLANE != null) {
            Destroy(MY_RANGE_PLANE);
        }
        // Uses _currentSkillValue, which still holds the charge skill even when CurrentSkill is
        // null.
        _lastTarget.GetComponent<StatsControl>().PerformDamage(_currentSkillValue.value, false, this, false, false, true, false);
        Charging = false;
        _myTitanPilotComponent.AddToCoolingDown(CurrentSkill);
        ResetSkill();
        CurrentSkill = null;
        CameraControl.instance.Shake(0.006f, 0.06f);
        _myObjectID.blocked = false;
        _myAnimationBaseControl.unBlockAnims();
        _myObjectID.finishAction();
    }
    
    private IEnumerator turnOffShieldFX() {
        yield return new WaitForSeconds(0.3f);
        _myChargeFinishShield.SetActive(false);
    }

    /// <summary>
    /// Applies one melee hit to _lastTarget: flips hands, restarts the melee cooldown, spawns a hit
    /// effect 0.5 above the target and deals getCurrentMeleeDPS as damage.
    /// </summary>
    public void attackMeleeFromAnimation() {
        if (GlobalVariables.GAME_FINISHED) {
            return;
        }

        if (_lastTarget == null) {
            return;
        }
        
        _shootsWithRightHand = !_shootsWithRightHand;
        _myMoveComponent.SetTargetToLookAt(_lastTarget.position);
        _waitBeforeNextAttack = _myStatsControl.meleeCadency;
        ObjectsInstantiator.LoadObject(EffectsManager.instance.meleeHit, _lastTarget.position + Vector3.up * 0.5f, EffectsManager.instance.meleeHit.transform.rotation);
        _lastTarget.GetComponent<StatsControl>().PerformDamage(getCurrentMeleeDPS(), false, this, false, false, true, false);
    }
    
    /// <summary>
    /// Melee counterpart of attackRange. Unlike it, _lastTarget is stored before the cooldown
    /// check, so a hit from animation lands on the newest target even while waiting. Tank and tech
    /// units play an animation with a sound; every other ID deals the hit at once.
    /// </summary>
    public void attackMelee(Transform target) {
        if (GlobalVariables.GAME_FINISHED) {
            return;
        }
        
        if (_myMoveComponent != null) {
            if (_myMoveComponent.moving) {
                return;
            }
        }

        if (target == null) {
            return;
        }

        if (target.GetComponent<BattleComponent>() == null) {
            return;
        }
        
        if (target.GetComponent<BattleComponent>().Invisible) {
            return;
        }
        
        attackingMelee = true;
        attackingRange = false;
        _lastTarget          = target;
        _myMoveComponent.SetTargetToLookAt(target.position);
        
        // Within the cooldown the unit only faces the target and records it.
        if (_waitBeforeNextAttack > 0.0f) {
            return;
        }
        _waitBeforeNextAttack = _myStatsControl.meleeCadency;
        switch (_myObjectID.myID) {
            case ObjectsIds.TITAN_TANK:
                if (attackWithLeftMelee && attackWithRightMelee) {
                    if (_shootsWithRightHand) {
                        SoundManager.instance.playSound(Sounds.SID_TITAN_TANK_FIGHT);
                        _myTankAnimationControl.playAnimation(TitanTankAnimationControl.MELEER_ANIMATION_FRAME_PAUSE);
                    } else {
                        SoundManager.instance.playSound(Sounds.SID_TITAN_TANK_FIGHT);
                        _myTankAnimationControl.playAnimation(TitanTankAnimationControl.MELEEL_ANIMATION_FRAME_PAUSE);
                    }
                } else if (attackWithLeftMelee) {
                    SoundManager.instance.playSound(Sounds.SID_TITAN_TANK_FIGHT);
                    _myTankAnimationControl.playAnimation(TitanTankAnimationControl.MELEEL_ANIMATION_FRAME_PAUSE);
                } else if (attackWithRightMelee) {
                    SoundManager.instance.playSound(Sounds.SID_TITAN_TANK_FIGHT);
                    _myTankAnimationControl.playAnimation(TitanTankAnimationControl.MELEER_ANIMATION_FRAME_PAUSE);
                } else {
                    return;
                }
                break;

            case ObjectsIds.MECH_TECH:
                if (attackWithLeftMelee && attackWithRightMelee) {
                    if (_shootsWithRightHand) {
                        SoundManager.instance.playSound(Sounds.SID_TITAN_SUPPORT_FIGHT);
                        _mySupportAnimationControl.playAnimation(TitanSupportAnimationControl.MELEER_ANIMATION_FRAME_PAUSE);
                    } else {
                        SoundManager.instance.playSound(Sounds.SID_TITAN_SUPPORT_FIGHT);
                        _mySupportAnimationControl.playAnimation(TitanSupportAnimationControl.MELEEL_ANIMATION_FRAME_PAUSE);
                    }
                } else if (attackWithLeftMelee) {
                    SoundManager.instance.playSound(Sounds.SID_TITAN_SUPPORT_FIGHT);
                    _mySupportAnimationControl.playAnimation(TitanSupportAnimationControl.MELEEL_ANIMATION_FRAME_PAUSE);
                } else if (attackWithRightMelee) {
                    SoundManager.instance.playSound(Sounds.SID_TITAN_SUPPORT_FIGHT);
                    _mySupportAnimationControl.playAnimation(TitanSupportAnimationControl.MELEER_ANIMATION_FRAME_PAUSE);
                } else {
                    return;
                }
                break;

            // Units without a melee animation take the damage path directly, with the same values
            // as attackMeleeFromAnimation but no hit effect.
            default:
                target.GetComponent<StatsControl>().PerformDamage(getCurrentMeleeDPS(), false, this, false, false, true, false);
                break;
        }
    }
}
