/*
 * Tracks a unit's armor and shield on a battle grid, applies incoming damage to them, and drives
 * the on-screen bars and the destruction sequence. Awake caches sibling components. Start seeds
 * current armor and shield and builds two slider bars, which are registered in a list shared by
 * every instance. Damage enters through PerformDamage or its wrappers and is reduced by
 * resistance, protection and passive skills. The shield absorbs a hit only when it covers all of
 * it; otherwise the rest goes to armor and the shield is switched off. Update drives timed
 * effects: repair skills, shield regeneration, queued leech healing and damage-over-time skills.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class StatsControl : MonoBehaviour
{
	/// <summary>
	/// Shared by all instances. Awake creates it if it is null, createBars adds both sliders of
	/// each unit, and OnDestroy removes them, so turnOffAllBars can hide every bar at once.
	/// </summary>
	public static List<GameObject> ALL_BARS;
	public float shield;
	public float armor;
	public float energyRange;
	public float explosionRange;
	public float energyDPS;
	public float explosionDPS;
	public float balisticResistance;
	public float energyResistance;
	public float movementSpeed;
	public float cadency;
	public bool canAttackThroughObstacles;
	public float meleeCadency;
	public bool canAttackWithAirBomb;
	public float areaDamageOfAirBomb = 1;
	
	public float bonus;
	
	/// <summary>
	/// When either flag is set, Update does nothing and PerformDamage ignores all hits.
	/// </summary>
	public bool isDead;
	public bool inDropAction;
	
	public Skill currentRapairShieldSkill;
	public Skill currentRapairArmorSkill;

	/// <summary>
	/// Maps each energy beam feeding this shield to the shield points it still contributes.
	/// turnOnShield adds to it, turnOffShield removes from it, and ManagePowerShieldBuildeings
	/// drains it as the shield absorbs damage.
	/// </summary>
	public ObmelorDictionary<EnergyBeamControl, float> myShieldGeneratorsBeams = new ObmelorDictionary<EnergyBeamControl, float>();

	public bool currentImmunity;
	public string pilotName = "NULL";
	public float currentAddResistance;
	public Skill currentProtectionSkill;
	/// <summary>
	/// Percentage cut from damage after resistances and before the shield or armor take the hit.
	/// </summary>
	float _currentProtectionValue;

	public float currentProtectionValue
	{
		get { return _currentProtectionValue; }

		set
		{
			// The skill icon is created only when protection goes from zero to a positive value,
			// so raising an already active protection does not add a second icon.
			if(value > 0 && _currentProtectionValue == 0)
			{
				UIManager.instance.CreateIconToThisTitan(this.gameObject, currentProtectionSkill);
			}
			_currentProtectionValue = value;
		}

	}

	public Slider armorSliderFromMyButton;
	public Slider armorSlider;
	public Slider shieldSlider;
	public SlotControl myDefenseSlotControl;
	public BattleComponent myBattleComponent;
	public IDamageable myTitanAIBaseComponent;
	
	/// <summary>
	/// Current shield points. The value -1 means no shield; shield itself holds the maximum and
	/// uses the same -1 value, and several checks compare against it.
	/// </summary>
	float _myShield;
	Skill _passiveArmorSkill;
	float __myArmor;
	
	/// <summary>
	/// Countdown timers, decremented in Update. Each throttles something: damage-over-time FX every
	/// 0.8 s, impact animation every 2.5 s, and leech healing every 0.5 s.
	/// </summary>
	float _countTimeToCreateTrumbleFX = 0.8f;
	float _countTimeToPlayImpactAnimation;
	float _countTimeToAddArmor = 0.5f;
	/// <summary>
	/// Post-shield damage amounts, queued while the battle component has a leecher skill. Update
	/// converts them to healing in batches every 0.5 s.
	/// </summary>
	public List<float> toAddArmor = new List<float>();

	TitansPilotComponent _myPilotComponent;
	TitanTankAnimationControl _myTankAnimationControl;
	TitanRangedAnimationControl _myRangedAnimationControl;
	TitanSupportAnimationControl _mySupportAnimationControl;
	MoveAndSelectComponent _myMoveComponent;
	
	GameObject _currentAttackingMeObject;
	GameObject _currentShieldSphere;
	DragControl _myDragControl;
	ObjectID _myObjectID;
	DoorsControl _myDoorControl;
	BattleComponent _myBattleComponent;

	float _countTimeToShowDamage = 0.5f;

	/// <summary>
	/// Current armor points. Every write can also be copied into the titan's saved data, so changes
	/// made through this property persist outside the battle.
	/// </summary>
	float _myArmor
	{
		get{ return __myArmor; }

		set
		{
			#region ARMOR PERSISTENCE
			if(!Utils.isTestVersion() && myBattleComponent != null && myBattleComponent.attacker && _myObjectID != null && _myObjectID.titanClass != null && MegaManagerBattle.instance != null)
			{
				// The copy is skipped only when the battle is both PvP and a self-defense test. In
				// every other attacker case it is written.
				if(!MegaManagerBattle.instance.isPvP || !MegaManagerBattle.instance.isSelfDefenseTest)
				{
					// The value is rounded and stored as an unsigned number. When it reaches zero,
					// endRepairTs is set to -1.
					_myObjectID.titanClass.armor = (uint)Mathf.RoundToInt(value);
					if(_myObjectID.titanClass.armor <= 0)
						_myObjectID.titanClass.endRepairTs = -1;
				}
			}
			#endregion
			
			__myArmor = value;
		}
	}

	public bool blockDamage;

	/// <summary>
	/// Set by SetArmor so that Start does not overwrite an armor value assigned before it runs with
	/// the default armor field.
	/// </summary>
	bool armorSet;

	/// <summary>
	/// Hides the bars of every unit registered in the shared list, not only this one.
	/// </summary>
	public static void turnOffAllBars()
	{
		foreach(GameObject g in ALL_BARS)
		{
			g.SetActive(false);
		}
	}

	/// <summary>
	/// Unregisters and destroys both bars, which live under a UI panel rather than under this
	/// object, then drops cached references.
	/// </summary>
	void OnDestroy()
	{
		if(armorSlider != null)
		{
			ALL_BARS.Remove(armorSlider.gameObject);

			Destroy(armorSlider.gameObject);
		}

		if(shieldSlider != null)
		{
			ALL_BARS.Remove(shieldSlider.gameObject);

			Destroy(shieldSlider.gameObject);
		}

		_myPilotComponent = null;
		_myTankAnimationControl = null;
		_myRangedAnimationControl = null;
		_mySupportAnimationControl = null;
		_myMoveComponent = null;
		_currentAttackingMeObject = null;
		_currentShieldSphere = null;
		_myDragControl = null;
		_myObjectID = null;
		_myDoorControl = null;
		_myBattleComponent = null;
		armorSliderFromMyButton = null;
		armorSlider = null;
		shieldSlider = null;
		myDefenseSlotControl = null;
		myBattleComponent = null;
		myTitanAIBaseComponent = null;
		currentRapairShieldSkill = null;
		currentRapairArmorSkill = null;
		currentProtectionSkill = null;
		_passiveArmorSkill = null;
	}

	void Awake()
	{
		// Whichever instance wakes first creates the shared list; later instances reuse it.
		if(ALL_BARS == null)
			ALL_BARS = new List<GameObject>();

		_myPilotComponent = GetComponent<TitansPilotComponent>();
		myBattleComponent = GetComponent<BattleComponent>();
		_myTankAnimationControl = GetComponent<TitanTankAnimationControl>();
		_myRangedAnimationControl = GetComponent<TitanRangedAnimationControl>();
		_mySupportAnimationControl = GetComponent<TitanSupportAnimationControl>();
		_myDoorControl = GetComponent<DoorsControl>();
		_myMoveComponent = GetComponent<MoveAndSelectComponent>();
		_myObjectID = GetComponent<ObjectID>();
		_myBattleComponent = GetComponent<BattleComponent>();
		myTitanAIBaseComponent = GetComponent<IDamageable>();
		// Only objects with a "mesh" child whose name does not contain "Md_Gate_1" get a drag
		// control. Other code that clears drag objects assumes it exists.
		if(transform.Find("mesh") && !transform.name.Contains("Md_Gate_1"))
			_myDragControl = transform.Find("mesh").GetComponent<DragControl>();
	}

	/// <summary>
	/// Restores the saved titan armor to its stats maximum and resets the repair timestamp to 0.
	/// The armor property then writes the same value back.
	/// </summary>
	public void SetMaxArmor()
	{
		_myObjectID.titanClass.armor = _myObjectID.titanClass.stats.armor;
		_myObjectID.titanClass.endRepairTs = 0;
		
		_myArmor = _myObjectID.titanClass.armor;
	}

	public void AssignArmorTitan()
	{
		_myArmor = _myObjectID.titanClass.armor;
	}

	public void AssignArmorTitanAI()
	{
		_myArmor = _myObjectID.titanClass.armor;
	}

	/// <summary>
	/// Runs after Awake, so the cached ObjectID and BattleComponent are ready here. SetArmor may
	/// already have run before this.
	/// </summary>
	void Start()
	{
		_myShield = shield;
		
		// Attacking titans start from their saved armor, which may be below the maximum. Defenders
		// and units without titan data start from the armor field, unless SetArmor already set a
		// value.
		if(_myObjectID.titanClass != null && _myBattleComponent.attacker == true)
		{
			_myArmor = (int)_myObjectID.titanClass.armor;
		}
		else if(!armorSet)
		{
			_myArmor = armor;
		}
		// Bars are built only after armor is known, because the armor slider's initial value is
		// current armor divided by maximum armor.
		createBars();
	}

	public void showDefenseStats()
	{
	}

	/// <summary>
	/// Does nothing while the intro object is active or the tutorial is running.
	/// </summary>
	public void ShowTitanStats()
	{
		if(Intro.Instance != null && Intro.Instance.gameObject.activeSelf)
			return;
		if(TutorialManager.instance.active)
			return;
		
		PlayerPilot pilotAux = null;
		pilotAux = _myObjectID.titanClass.pilot;
		PanelTitansStatsControl.instance.initStatsPanel(_myObjectID.titanClass, pilotAux, gameObject);
	}

	public float getCurrentArmor()
	{
		return _myArmor;
	}

	/// <summary>
	/// armorSet stops Start from replacing this value. The slider shows a fraction, for example 30
	/// of 120 armor gives 0.25.
	/// </summary>
	public void SetArmor(float a)
	{
		armorSet = true;
		_myArmor = a;

		if(armorSlider != null)
			armorSlider.value = _myArmor / armor;
		
		if(myBattleComponent.attacker && armorSliderFromMyButton != null && armorSlider != null)
			armorSliderFromMyButton.value = armorSlider.value;
	}
		
	public float getCurrentShield()
	{
		return _myShield;
	}

	/// <summary>
	/// True once current armor is below the armor field, which acts as the maximum.
	/// </summary>
	public bool didReciveAnyDamage()
	{
		return (_myArmor < armor);
	}

	/// <summary>
	/// Only skill types 5, 1 and 14 are handled; any other type is ignored. Type 5 is kept for the
	/// damage reduction in PerformDamage, type 1 sets the move speed bonus, and type 14 adds to
	/// both resistances.
	/// </summary>
	public void applyAddPassiveSkill(Skill skill)
	{
		switch(skill.type)
		{
			case 5:
				_passiveArmorSkill = skill;
			break;

			case 1:
				_myMoveComponent.currentIncreaseSpeedValue = skill.value;
			break;
			
			case 14:
				currentAddResistance = skill.value;
			break;
		}
	}
	
	/// <summary>
	/// Builds the armor slider and the shield slider from one prefab and attaches both to the UI
	/// back panel, following this transform. MakeDestroyed also calls this; the _barsCreated flag
	/// keeps a second call from duplicating them.
	/// </summary>
	private void createBars()
	{
		if(GridControl.instance.isDefenseEditor && !GridControl.instance.isAllianceEditor)
			return;

		// Objects with ID 10 or 16 get no bars, so later code that reads armorSlider relies on its
		// null checks for them.
		switch(_myObjectID.myID)
		{
		case 10: case 16:
			return;
		}

		if(_barsCreated)
			return;

		_barsCreated = true;
		
		GameObject aa = ObjectsInstantiator.LoadObject(UIManager.instance.barSlider, Vector3.zero, Quaternion.identity);
		aa.transform.SetParent(UIManager.instance.panelBack.transform);
		aa.transform.localScale = Vector3.one;
		aa.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
		aa.GetComponent<RectTransform>().localRotation = Quaternion.Euler(Vector3.zero);
		aa.GetComponent<ArmorShieldBarControl>().target = transform;

		// Attackers and defenders place the armor bar at different vertical offsets and colour it
		// differently. The shield bar sits above it in each case (-3.7 versus -1.7).
		if(myBattleComponent.attacker)
		{
			aa.GetComponent<ArmorShieldBarControl>().addY = -5;
			aa.transform.FindChild("Fill").GetComponent<UnityEngine.UI.Image>().color = UIManager.instance.armorBarColor;
		}
		else
		{
			aa.GetComponent<ArmorShieldBarControl>().addY = -3;
			aa.transform.FindChild("Fill").GetComponent<UnityEngine.UI.Image>().color = UIManager.instance.defensesBarColor;
		}

		ALL_BARS.Add(aa.gameObject);
		
		armorSlider = aa.GetComponent<Slider>();
		armorSlider.value = _myArmor / armor;
		
		GameObject bb = ObjectsInstantiator.LoadObject(UIManager.instance.barSlider, Vector3.zero, Quaternion.identity);
		bb.transform.SetParent(UIManager.instance.panelBack.transform);
		bb.transform.localScale = Vector3.one;
		bb.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
		bb.GetComponent<RectTransform>().localRotation = Quaternion.Euler(Vector3.zero);
		bb.GetComponent<ArmorShieldBarControl>().target = transform;

		if(myBattleComponent.attacker)
			bb.GetComponent<ArmorShieldBarControl>().addY = -3.7f;
		else bb.GetComponent<ArmorShieldBarControl>().addY = -1.7f;
		
		bb.transform.FindChild("Fill").GetComponent<UnityEngine.UI.Image>().color = UIManager.instance.shiledBarColor;
		ALL_BARS.Add(bb.gameObject);

		shieldSlider = bb.GetComponent<Slider>();
		
		// A shield of -1 means none, so the shield bar starts hidden until turnOnShield shows it.
		if(shield == -1)
		{
			bb.gameObject.SetActive(false);
		}

		// Units with titan data show the armor bar at once, except during the tutorial. Other
		// objects get half-width bars, and their armor bar stays hidden until they are damaged.
		if(_myObjectID.titanClass != null)
		{
			armorSlider.gameObject.SetActive(!TutorialManager.instance.active);
		}
		else
		{
			armorSlider.transform.localScale = new Vector3(0.5f,1f,1f);
			armorSlider.gameObject.SetActive(false);
			shieldSlider.transform.localScale = new Vector3(0.5f,1f,1f);
		}
	}

	bool _barsCreated;
	
	/// <summary>
	/// Shows the bar only outside the tutorial; hiding always works.
	/// </summary>
	public void turnOnOffArmorSlider(bool isOn)
	{
		if(armorSlider)
		{
			armorSlider.gameObject.SetActive(isOn && !TutorialManager.instance.active);
		}
	}
	
	/// <summary>
	/// Regenerates a percentage of the maximum shield per second. Example: max 200, value 10,
	/// deltaTime 0.02 gives 200 * 0.1 * 0.02 = 0.4 per frame (20 per second), capped at the
	/// maximum.
	/// </summary>
	public void incereaseShield(float value)
	{
		_myShield += shield * (value / 100) * Time.deltaTime;
		if(_myShield >= shield)
			_myShield = shield;
	}

	/// <summary>
	/// Works like shield regeneration but for armor, also updating both sliders. Update calls it
	/// every frame while a repair-armor skill has duration left.
	/// </summary>
	public void incereaseArmor(float value)
	{
		_myArmor += armor * (value / 100) * Time.deltaTime;
		if(_myArmor >= armor)
			_myArmor = armor;

		armorSlider.value = _myArmor / armor;
		
		if(myBattleComponent.attacker)
			armorSliderFromMyButton.value = armorSlider.value;
	}

	/// <summary>
	/// Removes the active shield-repair skill from the pilot and clears the shield to the -1 state.
	/// PerformDamage calls it whenever a hit gets past the shield.
	/// </summary>
	public void turnOffShieldSkill()
	{
		if(currentRapairShieldSkill == null)
			return;

		_myPilotComponent.RemoveSkill(currentRapairShieldSkill, true);
		
		currentRapairShieldSkill = null;
		shield = -1;
		_myShield = -1;
		shieldSlider.gameObject.SetActive(false);
		if(_currentShieldSphere != null)
			Destroy(_currentShieldSphere);
	}

	/// <summary>
	/// With v == 0 the shield is set from the repair skill's value (used by Update to re-create a
	/// skill shield). A nonzero v adds that many points on top of the current maximum and current
	/// shield, as generator beams do.
	/// </summary>
	public void turnOnShield(float v = 0, bool createShiledSphere = true, bool generator = false, EnergyBeamControl energyBeam = null)
	{
		if(GridControl.instance.isDefenseEditor)
			return;
		
		// Records how much this beam added, so turnOffShield and ManagePowerShieldBuildeings can
		// later take back exactly that share.
		if(energyBeam != null)
			myShieldGeneratorsBeams.Add(energyBeam, v);

		shield 		= v == 0 ? currentRapairShieldSkill.value : shield + v;
		_myShield 	= v == 0 ? currentRapairShieldSkill.value : _myShield + v;
		// Only one sphere exists at a time; extra beams add points without spawning another.
		if(createShiledSphere && _currentShieldSphere == null)
		{
			_currentShieldSphere = ObjectsInstantiator.LoadObject(EffectsManager.instance.shieldSpherePrefab, transform.position + (Vector3.down * 0.1f), EffectsManager.instance.shieldSpherePrefab.transform.rotation);
			_currentShieldSphere.transform.parent = transform;

			if(generator)
			{
				_currentShieldSphere.transform.localScale *= 0.6f;
				_currentShieldSphere.GetComponent<MeshRenderer>().material = EffectsManager.instance.doorShieldMat;
			}

			// The sphere is enlarged for defending titans outside PvP.
			if(_myObjectID.titanClass != null && !_myBattleComponent.attacker && !MegaManagerBattle.instance.isPvP)
				_currentShieldSphere.transform.localScale *= 1.4f;
			
			// The original alpha is saved so onCompleteImpactShield can fade the sphere back after
			// a hit flash.
			_initialShieldColor = _currentShieldSphere.GetComponent<Renderer>().material.color;
			
			UIManager.instance.createDurationSkillCount(currentRapairShieldSkill, _currentShieldSphere.transform, 6.5f);
		}

		if(shieldSlider != null)
			shieldSlider.gameObject.SetActive(!TutorialManager.instance.active);

		if(shieldSlider != null)
			shieldSlider.value = _myShield / shield;

		if(armorSlider != null)
			armorSlider.gameObject.SetActive(!TutorialManager.instance.active);
	}

	/// <summary>
	/// The shield bar is turned on only when a shield is present, but turning it off always
	/// applies.
	/// </summary>
	public void TurnOffOnBars(bool isOn)
	{
		if(_myShield > 0 || !isOn)
			shieldSlider.gameObject.SetActive(isOn && !TutorialManager.instance.active);

		armorSlider.gameObject.SetActive(isOn && !TutorialManager.instance.active);
	}

	/// <summary>
	/// With a known beam, only that beam's share is removed. Example: shield 80 made of beams 30
	/// and 50; removing the 50 beam leaves 30, and the sphere stays. Without a beam, or with an
	/// unknown one, the whole shield is cleared.
	/// </summary>
	public void turnOffShield(EnergyBeamControl obj = null)
	{
		if(obj != null && myShieldGeneratorsBeams.ContainsKey(obj))
		{
			float myShieldGeneratorsBeams_obj = myShieldGeneratorsBeams[obj];
			myShieldGeneratorsBeams.Remove(obj);

			shield 		-= myShieldGeneratorsBeams_obj;
			_myShield 	-= myShieldGeneratorsBeams_obj;
			
			// A result of zero or less becomes the -1 "no shield" state that the rest of the class
			// tests for.
			if(shield <= 0)
				shield = -1;
			if(_myShield <= 0)
				_myShield = -1;

			if(_myShield == -1)
			{
				if(_currentShieldSphere != null)
					Destroy(_currentShieldSphere);
				if(shieldSlider != null)
					shieldSlider.gameObject.SetActive(false);
			}
		}
		else
		{
			shield = -1;
			_myShield = -1;
			if(_currentShieldSphere != null)
				Destroy(_currentShieldSphere);
			if(shieldSlider != null)
				shieldSlider.gameObject.SetActive(false);
		}
	}
	
	Color _initialShieldColor;
	/// <summary>
	/// Fades the sphere to low alpha and then back. A new fade starts only when no iTween is
	/// already on the sphere, so rapid hits do not stack.
	/// </summary>
	void impactOnShield()
	{
		if(_currentShieldSphere == null)
			return;

		if(_currentShieldSphere.GetComponent<iTween>() == null)
		{
			iTween.FadeTo(_currentShieldSphere, iTween.Hash(
				"alpha", 0.1f,
				"time", 0.2f,
				"easetype", iTween.EaseType.linear,
				"oncompletetarget",gameObject,
				"oncomplete","onCompleteImpactShield"
				));
		}
	}
	
	void onCompleteImpactShield()
	{
		if(_currentShieldSphere == null)
			return;

		iTween.FadeTo(_currentShieldSphere, iTween.Hash(
				"alpha", _initialShieldColor.a,
				"time", 0.2f,
				"easetype", iTween.EaseType.linear
				));
	}

	/// <summary>
	/// Runs once per frame. Per-frame work such as regeneration and damage over time is scaled by
	/// Time.deltaTime.
	/// </summary>
	void Update()
	{
		if(isDead)
			return;
		if(inDropAction)
			return;

		// In alliance battles, a damaged unit whose armor bar is hidden gets it shown and
		// refreshed.
		if(armorSlider != null && (GlobalVariables.PvP.ALLIANCE_WAR_BATTLE || GlobalVariables.Defense.GO_TO_ALLIANCES))
		{
			if(_myArmor < armor && !armorSlider.gameObject.activeSelf)
			{
				armorSlider.gameObject.SetActive(!TutorialManager.instance.active);
				armorSlider.value = _myArmor / armor;
			}
		}

		_countTimeToPlayImpactAnimation -= Time.deltaTime;
		_countTimeToShowDamage -= Time.deltaTime;

		_countTimeToCreateTrumbleFX -= Time.deltaTime;

		// Queued leech amounts are healed every 0.5 s while a leecher skill is active. Example:
		// damage 40 with leecher value 25 heals 10 armor. Without queued damage the timer stays
		// reset to 0.5.
		if(_myBattleComponent != null && _myBattleComponent.leecherTitanSkill != null && toAddArmor != null && toAddArmor.Count > 0)
		{
			_countTimeToAddArmor -= Time.deltaTime;
			if(_countTimeToAddArmor <= 0)
			{
				_countTimeToAddArmor = 0.5f;
				foreach(float dmg in toAddArmor)
				{
					DelayLeecher(_myBattleComponent.leecherTitanSkill.value, dmg);
				}

				// A new list is assigned after the loop, so nothing is added to the list being
				// iterated.
				toAddArmor = new List<float>();
			}
		}
		else _countTimeToAddArmor = 0.5f;

		// Re-creates the shield, using the skill's value, whenever the repair-shield skill is
		// still set but its sphere is gone.
		if(_currentShieldSphere == null && currentRapairShieldSkill != null)
			turnOnShield(0);

        if (GlobalVariables.GAME_FINISHED && _currentShieldSphere != null)
        {
			turnOffShield();
        }
			
		// The repair skill is dropped once its countDuration reaches zero; until then armor
		// regenerates by its value in percent per second.
		if(currentRapairArmorSkill != null)
		{
			if(currentRapairArmorSkill.countDuration <= 0)
			{
				currentRapairArmorSkill = null;
			}
			else incereaseArmor(currentRapairArmorSkill.value);
		}

		// Damage-over-time skill set by PerformDamageFromTrumble. It is cleared when its source
		// pilot is gone, and that frame also returns early.
		if(_damageSkill != null)
		{
			if(_damageSkill.myTitanPilotComponent == null)
			{
				_damageSkill = null;
				return;
			}
			// Type 24 adds a camera shake and an FX spawn every 0.8 s.
			if(_damageSkill.type == 24 && _countTimeToCreateTrumbleFX <= 0)
			{
				_countTimeToCreateTrumbleFX = 0.8f;
				CameraControl.instance.Shake(0.006f,0.08f,false);
				ObjectsInstantiator.LoadObject(EffectsManager.instance.trumbleFX, transform.position + Vector3.up * 0.35f, EffectsManager.instance.trumbleFX.transform.rotation);
			}

			// Per-frame damage is value times deltaTime, ballistic, with storeDamageTaken on, so
			// the floating number shows the damage batched over 0.5 s.
			PerformDamage(_damageSkill.value * Time.deltaTime, false, _damageSkill.myTitanPilotComponent.myBattleComponent, true, false, true);
		}
	}	
	
	/// <summary>
	/// Thin wrappers that fix PerformDamage's flags for each damage source: projectiles are
	/// ballistic, the tower's damage is energy and batched, and mines are ballistic without the
	/// attacker's component.
	/// </summary>
	public void PerformDamageParabolicProjectile(float damage, BattleComponent shootingObject = null, bool isAI = false)
	{
		PerformDamage(damage, false, shootingObject, false, false, true, isAI);
	}

	public void PerformDamageFromEnergyTowmer(float damage)
	{
		PerformDamage(damage, true, null, true);
	}
	
	public void PerformDamageMine(float damage)
	{
		PerformDamage(damage, false, null);
	}

	/// <summary>
	/// Calling again restarts the timer, so only the latest skill's duration counts. The coroutine
	/// is started by name so that StopCoroutine by the same name can cancel it.
	/// </summary>
	public void PerformDamageFromTrumble(Skill skill)
	{
		StopCoroutine("TurnOffDamageSkill");
		_damageSkill = skill;
		StartCoroutine("TurnOffDamageSkill", skill.duration);
	}
	
	private IEnumerator TurnOffDamageSkill(float delay)
	{
		yield return new WaitForSeconds(delay);
		_damageSkill = null;
	}
	
	public void ManualDead()
	{
		isDead = true;
		DeadAnimation();
	}
	
	/// <summary>
	/// Only IDs 5, 11 and 12 have a death animation (index 4); other IDs do nothing.
	/// </summary>
	public void DeadAnimation()
	{
		switch(_myObjectID.myID)
		{
		case 5:
			_myTankAnimationControl.playAnimation (4, 1);
			break;
		case 11:
			_myRangedAnimationControl.playAnimation (4, 1);
			break;
		case 12:
			_mySupportAnimationControl.playAnimation (4, 1);
			break;
		}
	}

	/// <summary>
	/// Forces the destroyed state without going through damage: no shield, zero armor, dead,
	/// collider off outside the defense editor, bars ensured, and the defense removed.
	/// </summary>
	public void MakeDestroyed()
	{
		shield = -1;
		_myShield = -1;
		
		_myArmor = 0;
		isDead = true;
		
		DeadAnimation();

		if(!GridControl.instance.isDefenseEditor)
			_myMoveComponent.myCollider.enabled = false;

		createBars();

		ObjectCreationManager.RemoveDefense(_myObjectID.myBattleObject, true);
	}

	/// <summary>
	/// Cost is the level's repair cost times the fraction of armor remaining. Example: repairCostT
	/// 1000 with 40 of 100 armor gives 400.
	/// </summary>
	int GetRepairCostDefense()
	{
		int cost = 0;
		float aux = _myArmor / armor;
		
		int repairCost = GameDataManager.Instance.allianceData.defenseBuildingData[MegaManagerAllianceDefense.allianceInfo["alliance"]["level"].AsInt].repairCostT;
		cost = Mathf.RoundToInt(repairCost * aux);
		return cost;
	}

	/// <summary>
	/// Restores full armor, reports the unique ID to the alliance defense editor, and hides the
	/// bar.
	/// </summary>
	void Repaired()
	{
		_myArmor = armor;
		AllianceDefenseEditorManager.instance.AddedRepairedDefense(_myObjectID.uniqueId);
		armorSlider.value = _myArmor / armor;
		
		Debug.Log("repaired: " + _myObjectID.uniqueId);
		armorSlider.gameObject.SetActive(false);
	}

	/// <summary>
	/// Drains shield-generator beams in the order their entries are enumerated. Example: beams A=30
	/// and B=50 with 40 damage: A's remainder is -10, so A is zeroed, disabled and removed, and the
	/// call repeats with 10, leaving B at 40.
	/// </summary>
	void ManagePowerShieldBuildeings(float damage)
	{
		if(myShieldGeneratorsBeams.Count > 0)
		{
			EnergyBeamControl lastButtonPressed = null;
			// Only the first entry is taken; the loop breaks at once.
			foreach(KeyValuePair<EnergyBeamControl,float> keyvalue in myShieldGeneratorsBeams)
			{
				lastButtonPressed = keyvalue.Key;
				break;
			}

			if(lastButtonPressed != null)
			{
				float rest = myShieldGeneratorsBeams[lastButtonPressed] - damage;

				// When the shield is gone, the beam is zeroed and removed whatever it had left.
				if(rest < 0 || _myShield <=0)
					myShieldGeneratorsBeams[lastButtonPressed] = 0;
				else  myShieldGeneratorsBeams[lastButtonPressed] -= damage;

				if(myShieldGeneratorsBeams[lastButtonPressed] <= 0 || _myShield <=0)
				{
					lastButtonPressed.DisableAndDontUpdateForThisObjectAnyMore(gameObject);
					myShieldGeneratorsBeams.Remove(lastButtonPressed);
				}

				// Only the overflow past this beam moves on to the next beam.
				if(rest < 0)
					ManagePowerShieldBuildeings(Mathf.Abs(rest));
			}
		}
	}

	/// <summary>
	/// Takes armor directly, skipping resistances. On reaching zero it sends a 1-point energy hit
	/// through PerformDamage so the destruction path there can run, then sets armor to exactly 0.
	/// </summary>
	public void RemoveArmor(float n)
	{
		_myArmor -= n;
		
		if(_myArmor <= 0)
		{
			PerformDamage(1,true, myBattleComponent);
			_myArmor = 0;
		}
		
		if(!armorSlider.gameObject.activeSelf)
			armorSlider.gameObject.SetActive(!TutorialManager.instance.active);

		armorSlider.value = _myArmor / armor;
		
		if(myBattleComponent.attacker)
			armorSliderFromMyButton.value = armorSlider.value;
	}

	/// <summary>
	/// Heals by a percentage of a queued damage amount (see Update), then refreshes both sliders.
	/// </summary>
	private void DelayLeecher(float leecherValue, float damage)
	{
		float _myLeecherValue = damage * (leecherValue / 100);
		
		_myArmor += _myLeecherValue;

		if(!armorSlider.gameObject.activeSelf)
			armorSlider.gameObject.SetActive(!TutorialManager.instance.active);
		
		armorSlider.value = _myArmor / armor;
		
		if(myBattleComponent.attacker)
			armorSliderFromMyButton.value = armorSlider.value;
	}

	/// <summary>
	/// Runs 0.1 s after a hit flash and turns materials back to white. It skips the tank shield and
	/// range plane objects and Unlit/Transparent materials, so their own colours are left alone.
	/// </summary>
	private IEnumerator getBackToWhiteColorsAfterHit()
	{
		yield return new WaitForSeconds(0.1f);

		if(_myBattleComponent == null)
			yield break;
			
		if(_myBattleComponent.mrs == null)
			yield break;

		foreach(MeshRenderer mr in _myBattleComponent.mrs)
		{
			if(mr != null)
			{
				if(mr.gameObject.name == "Tank_Skill_Shield(Clone)")
					continue;
				else if(mr.gameObject.name == "RangePlane(Clone)")
					continue;
				foreach(Material m in mr.materials)
				{
					if(m.shader.name == "Unlit/Transparent")
					{
						continue;
					}
					m.color = Color.white;
				}
			}
		}
	}
	
	/// <summary>
	/// Runs only when nothing is selected or the destroyed titan is the selection. It then picks
	/// the nearest titan still in the grid list and sends it the mouse-up message, moving selection
	/// to it.
	/// </summary>
	private void selectClossestTitanFromMe(GameObject titan)
	{
		if(MoveAndSelectComponent.SELECTED_OBJECT != null && MoveAndSelectComponent.SELECTED_OBJECT.obj != titan)
			return;

		// The starting minimum distance, so titans 777 units or more away are never chosen.
		float lessDist = 777;
		GameObject closestTitan = null;
		foreach(BattleObject t in ObjectCreationManager.ALL_TITANS_ON_GRID)
		{
			if(t != null && t.obj != null)
			{
				float dist = Vector3.Distance(t.transform.position, titan.transform.position);
				if(dist < lessDist)
				{
					lessDist = dist;
					closestTitan = t.obj;
				}
			}
		}

		if(closestTitan != null)
			closestTitan.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
	}
	
	float _countDamageTaken;
	Skill _damageSkill;
	/// <summary>
	/// Plays a titan's hurt sound and animation only when it has no shield. It runs at most once
	/// every 2.5 s, and only while the titan is neither attacking nor moving.
	/// </summary>
	void ImpactStuff()
	{
		if(_myObjectID == null)
			return;

		if(_myShield <= 0)
		{
			switch(_myObjectID.myID)
			{
			case 5:
				if(_countTimeToPlayImpactAnimation <= 0)
				{
					// The cooldown restarts even when the animation is skipped because the titan
					// is busy.
					_countTimeToPlayImpactAnimation = 2.5f;
					if (!myBattleComponent.checkIfAttacking() && !_myMoveComponent.moving){
						SoundManager.instance.playSound (Sounds.SID_TITAN_TANK_DAMAGE, false);
						_myTankAnimationControl.playAnimation (5, 1);
					}
				}
				break;
			case 11:
				if(_countTimeToPlayImpactAnimation <= 0)
				{
					_countTimeToPlayImpactAnimation = 2.5f;
					if (!myBattleComponent.checkIfAttacking() && !_myMoveComponent.moving){
						SoundManager.instance.playSound (Sounds.SID_TITAN_RANGED_DAMAGE, false);
						_myRangedAnimationControl.playAnimation(5, 1);
					}
				}
				break;
			case 12:
				if(_countTimeToPlayImpactAnimation <= 0)
				{
					_countTimeToPlayImpactAnimation = 2.5f;
					if (!myBattleComponent.checkIfAttacking() && !_myMoveComponent.moving){
						SoundManager.instance.playSound (Sounds.SID_TITAN_SUPPORT_DAMAGE, false);
						_mySupportAnimationControl.playAnimation (5, 1);
					}
				}
				break;
			}
		}
	}
	/// <summary>
	/// Damage pipeline: early exits, AI notification, resistance cut, hit flash by object ID,
	/// protection cut, then shield or armor. The armor path ends in the destruction sequence when
	/// armor reaches zero.
	/// </summary>
	public void PerformDamage(float damage, bool energyRangeAttack, BattleComponent currentAttackingObject, bool storeDamageTaken = false, bool rangeIsEnergyShoot = false, bool showFloatingNumber = true, bool isAI = false)
	{
		if (GlobalVariables.GAME_FINISHED)
			return;
		
		if(currentImmunity)
		{
			return;
		}
		if (inDropAction)
			return;
		if(isDead)
			return;

		bool impact = false;

		// The AI is told who hit it before any reduction or early return by ID.
		if(myTitanAIBaseComponent != null && currentAttackingObject != null)
		{
			myTitanAIBaseComponent.WasHit(currentAttackingObject.gameObject);
		}
		
		//RESISTENCIAS
		if(energyRangeAttack){
			// Resistance and the added resistance are percentages summed together. Example: 100
			// energy damage with 20 + 10 resistance loses 30, leaving 70.
			float aaa = damage * ((energyResistance + currentAddResistance) / 100);
			damage -= aaa;
		}else {
			float bbb = damage * ((balisticResistance + currentAddResistance) / 100);
			damage -= bbb;
		}
		
		#region TO CALC BAR
		bool isTitan = false;
		// The ID decides whether the hit counts. Listed defenses and door 7 count only when isAI
		// is false; titans 5, 11 and 12 also count when no AI component exists. Any other ID, or a
		// filtered AI hit, plays a ground explosion and deals no damage.
		switch(_myObjectID.myID)
		{
			case 1:
			case 2:
			case 3:
			case 4:
			case 8:
			case 9:
			case 13:
			case 14:
			case 15:
			case 17:
			case 18:
			case 19:
			case 20:
			case 21:
			case 22:
			case 23:
				// Turns every non-transparent material red, then restarts the coroutine that
				// returns them to white after 0.1 s.
				if(!isAI)
				{
					impact = true;

					StopCoroutine("getBackToWhiteColorsAfterHit");
					
					foreach(MeshRenderer mr in _myBattleComponent.mrs)
					{
						if(mr != null)
						{
							foreach(Material m in mr.materials)
							{
								if(m.shader.name == "Unlit/Transparent")
								{
									continue;
								}
								
								m.color = Color.red;
							}
						}
					}
					StartCoroutine("getBackToWhiteColorsAfterHit");
				}
				break;

			case 7:
				if(!isAI)
				{
					impact = true;
				}
				break;
				
			case 5:
			case 11:
			case 12:
				if(!isAI || myTitanAIBaseComponent == null)
				{
					isTitan = true;
					impact = true;

					StopCoroutine("getBackToWhiteColorsAfterHit");

					// If the first cached renderer is gone, the titan's shader list is rebuilt
					// first.
					if(_myBattleComponent.mrs.Length > 0 && _myBattleComponent.mrs[0] == null)
						_myBattleComponent.SetTheTitanShader();

					foreach(MeshRenderer mr in _myBattleComponent.mrs)
					{
						if(mr != null)
						{
							if(mr.gameObject.name == "Tank_Skill_Shield(Clone)")
								continue;
							else if(mr.gameObject.name == "RangePlane(Clone)")
								continue;
							foreach(Material m in mr.materials)
							{
								if(m.shader.name == "Unlit/Transparent")
								{
									continue;
								}
								m.color = Color.red;
							}
						}
					}
					StartCoroutine("getBackToWhiteColorsAfterHit");
				}
				break;
		}
		#endregion

		if(!impact)
		{
			SoundManager.instance.playSound (Sounds.SID_GROUND_EXPLOSION01, false);
			return;
		}

		#region INSTANTIATE FX

		// Energy shots use the energy hit effect; everything else uses the generic impact.
		GameObject _prefabAux = rangeIsEnergyShoot ? EffectsManager.instance.energyHit : EffectsManager.instance.impactFxPrefab;

		#endregion

		//PROTECCION
		damage -= (damage * (currentProtectionValue/100));
		
		// Damage has also been cut by currentProtectionValue percent here (70 with 50 protection
		// becomes 35). The shield takes the hit only if it can absorb all of it; a -1 shield never
		// can.
		if(_myShield >= damage)
		{
			_myShield -= damage;
			ManagePowerShieldBuildeings(damage);

			shieldSlider.value = _myShield / shield;
			
			impactOnShield();

			// With batching on, damage adds up and one effect and number appear at most every 0.5
			// s.
			if(storeDamageTaken)
			{
				_countDamageTaken += damage;

				if(_countTimeToShowDamage <= 0)
				{
					if(!GlobalVariables.Optimization.IS_IPAD_LOW)
						ObjectsInstantiator.LoadObject(_prefabAux, transform.position + (Vector3.up * 0.3f), _prefabAux.transform.rotation);

					if(_myBattleComponent.attacker)
						UIManager.instance.CreateFloatingNumberAboveTarget(transform, _countDamageTaken);

					_countDamageTaken = 0;
					_countTimeToShowDamage = 0.5f;
				}
			}
			else
			{
				if(!GlobalVariables.Optimization.IS_IPAD_LOW)
					ObjectsInstantiator.LoadObject(_prefabAux, transform.position + (Vector3.up * 0.3f), _prefabAux.transform.rotation);
				
				if(_myBattleComponent.attacker)
					UIManager.instance.CreateFloatingNumberAboveTarget(transform, damage);
			}
		}
		else
		{
			// Overflow: only the part the shield could not cover reaches armor. Example: 35 damage
			// against a 10-point shield leaves 25.
			float _realDamage = damage;
			
			if(!Mathf.Approximately(_myShield, -1))
			{
				_realDamage = damage - _myShield;
				_myShield = -1;
				ManagePowerShieldBuildeings(_myShield);
			}
			
			//PASSIVE ARMOR
			if(_passiveArmorSkill != null)
			{
				// Passive armor and lifeform reductions apply one after the other, not summed.
				// Example: 25 with 20% gives 20, then 10% gives 18.
				float _passiveArmorValue = _realDamage * (_passiveArmorSkill.value/100);
				_realDamage -= _passiveArmorValue;
			}

			if(myBattleComponent.lifeformTitanSkill != null)
			{
				float _passiveArmorValue = _realDamage * (myBattleComponent.lifeformTitanSkill.value/100);
				_realDamage -= _passiveArmorValue;
			}
			
			if(_realDamage < 0)
				_realDamage = 0;

			// The post-reduction amount is queued so Update can heal a share of it later.
			if(_myBattleComponent.leecherTitanSkill != null)
			{
				toAddArmor.Add(_realDamage);
			}
			_myArmor -= _realDamage;
			
			// In the tutorial with blockDamage, or in god mode outside it, attacking titans cannot
			// drop below 1 armor.
			if(isTitan && _myBattleComponent.attacker && ((TutorialManager.instance.active && blockDamage) || (!TutorialManager.instance.active && GlobalVariables.Cheat.GOD_MODE)))
			{
				_myArmor = Mathf.Max(_myArmor, 1);
			}
			
			// Any hit that reaches armor removes the whole shield, both the skill-based one and
			// generator-based ones.
			turnOffShieldSkill();
			turnOffShield();
			
			if(!armorSlider.gameObject.activeSelf)
				armorSlider.gameObject.SetActive(!TutorialManager.instance.active);

			armorSlider.value = _myArmor / armor;
			
			if(myBattleComponent.attacker)
				armorSliderFromMyButton.value = armorSlider.value;
			
			// The door ID also reports its remaining armor percentage. The impact sound plays when
			// switchStep returns false.
			if(_myObjectID.myID == 7 && !_myDoorControl.switchStep(_myArmor / armor * 100))
				SoundManager.instance.playSound (Sounds.SID_BIG_DOOR_IMPACT, false);

			if(Tools.IsTheIdDefense(_myObjectID.myID, false))
				SoundManager.instance.playSound (Sounds.SID_ENEMY_DAMAGE, false);
			
			if(storeDamageTaken)
			{
				_countDamageTaken += _realDamage;
				
				if(_countTimeToShowDamage <= 0)
				{
					if(!GlobalVariables.Optimization.IS_IPAD_LOW)
						ObjectsInstantiator.LoadObject(_prefabAux, transform.position + (Vector3.up * 0.3f), _prefabAux.transform.rotation);

					if(_myBattleComponent.attacker)
						UIManager.instance.CreateFloatingNumberAboveTarget(transform, _countDamageTaken);
					
					_countDamageTaken = 0;
					_countTimeToShowDamage = 0.5f;
				}
			}
			else
			{
				if(_myObjectID.myID == 7)
				{
					if(!GlobalVariables.Optimization.IS_IPAD_LOW)
						ObjectsInstantiator.LoadObject(_prefabAux, transform.position + (Vector3.up * 1.3f) + (Vector3.back * 0.5f), _prefabAux.transform.rotation);
				}
				else
				{
					if(!GlobalVariables.Optimization.IS_IPAD_LOW)
						ObjectsInstantiator.LoadObject(_prefabAux, transform.position + (Vector3.up * 0.3f), _prefabAux.transform.rotation);
				}

				if(_myBattleComponent.attacker && showFloatingNumber)
					UIManager.instance.CreateFloatingNumberAboveTarget(transform, _realDamage);
			}
			
			// Destruction sequence, run once; isDead stops repeats. The unit is recorded as
			// destroyed, removed from grid bookkeeping, and then handled by kind: titan, door, or
			// other defense.
			if(_myArmor <= 0 && !isDead)
			{
				_myArmor = 0;
				armorSlider.gameObject.SetActive(false);


				MegaManagerBattle.instance.destroyedDefenses.Add(_myObjectID.uniqueId);

				// Grid cells are found by rounding the world position.
				int _myX = Mathf.RoundToInt(transform.position.x);
                int _myZ = Mathf.RoundToInt(transform.position.z);

				// If the destroyed unit is selected, its range plane, attack arrows and drag
				// objects are cleared.
				if(MoveAndSelectComponent.SELECTED_OBJECT != null && MoveAndSelectComponent.SELECTED_OBJECT.obj == gameObject)
				{
					if(BattleComponent.MY_RANGE_PLANE != null)
						Destroy(BattleComponent.MY_RANGE_PLANE);
					
					UIManager.instance.ClearAttackArrows();
					
					_myDragControl.clearDragObjects();
				}

				if(transform.Find("mesh") && !transform.name.Contains("Md_Gate_1"))
					GridControl.instance.unregisterMeFromGrid(_myObjectID.myID, _myX, _myZ, this);

				ObjectCreationManager.ALL_OBJECTS_ON_GRID.Remove(gameObject);

				ObjectsInstantiator.LoadObject(EffectsManager.instance.groundHole, transform.position + (Vector3.up * 0.05f), EffectsManager.instance.groundHole.transform.rotation);



                // Turrets send a message to the attacker and increment two per-name statistics,
                // creating each entry at 1.
                if (GameDataManager.Instance.IsTurret(_myObjectID.myID))
				{

					SoundManager.instance.playSound (Sounds.SID_ENEMY_DESTROY, false);
					currentAttackingObject.SendMessage("addTurretDestoryed");
					
					CameraControl.instance.Shake(0.006f,0.07f,false);
					
					string aa = DefenseEditorManager.getDefenseNameBasedOnID(_myObjectID.myID);

					if(GlobalVariables.Statistics.TURRETS_DESTROYED_TOTAL.ContainsKey(aa))
                        GlobalVariables.Statistics.TURRETS_DESTROYED_TOTAL[aa]++;
					else GlobalVariables.Statistics.TURRETS_DESTROYED_TOTAL[aa] = 1;
					
					if(GlobalVariables.Statistics.DESTROYED_TURRETS_BY_TYPE.ContainsKey(aa))
						GlobalVariables.Statistics.DESTROYED_TURRETS_BY_TYPE[aa] ++;
					else GlobalVariables.Statistics.DESTROYED_TURRETS_BY_TYPE.Add(aa, 1);

					if(MoveTargetControl.instance.turretAttacked)
						MoveTargetControl.instance.turretAttacked2 = true;
					
					MoveTargetControl.instance.turretAttacked = true;
				}


				
				// When barriers are on, counted defenses and titans tell their defense slot they
				// are gone.
				if (GlobalVariables.BARRIERS_ON){
					if(Tools.IsTheIdDefenseToCountForSlotBarier(_myObjectID.myID) || _myObjectID.myID == 5 || _myObjectID.myID == 11 || _myObjectID.myID == 12){
						if(myDefenseSlotControl != null){
							myDefenseSlotControl.removeDefenseAndTestToDestroyBarier(gameObject);
						}
					}
				}
                if(_myObjectID.myID == 5)
					_myTankAnimationControl.playAnimation (4, 1);
                if(_myObjectID.myID == 11)
					_myRangedAnimationControl.playAnimation (4, 1);
				if(_myObjectID.myID == 12)
					_mySupportAnimationControl.playAnimation (4, 1);


				// Defending titans are destroyed. On a boss level outside PvP this also ends the
				// door's boss immunity. Attacking titans stay in the scene as dead: they stop, are
				// dropped from the titan list outside the tutorial, lose their skills, hand
				// selection to the nearest titan, and leave the grid.
				if(_myObjectID.myID == 5 || _myObjectID.myID == 11 || _myObjectID.myID == 12)
				{
					SoundManager.instance.playSound (Sounds.SID_GROUND_EXPLOSION01, false);
					if(!_myBattleComponent.attacker)
					{
						ObjectsInstantiator.LoadObject(EffectsManager.instance.turretExplotion, transform.position + (Vector3.up * 0.07f), EffectsManager.instance.turretExplotion.transform.rotation);
						
						_myMoveComponent.CleanAdjustedTiles();
						Destroy(gameObject);
						
						if(!MegaManagerBattle.instance.isPvP && GlobalVariables.ruinLevelGenerationData.isBoss)
						{
							CameraControl.instance.Shake(0.006f,0.2f,false);
							GridControl.instance.doorObject.GetComponent<DoorsControl>().EndBossImunity();
							ObjectsInstantiator.LoadObject(EffectsManager.instance.bigTurretExplotion, transform.position + (Vector3.up * 0.07f), EffectsManager.instance.bigTurretExplotion.transform.rotation);
						}

						GridControl.instance.CheckLastPVPTitan(_myObjectID.titanClass.uid);
					}
					else
					{
						isDead = true;
						
						if(armorSliderFromMyButton)
							armorSliderFromMyButton.value = 0;
						
						_myMoveComponent.stop();
						ObjectsInstantiator.LoadObject(EffectsManager.instance.explostionPrefab, transform.position + (Vector3.up * 0.07f), EffectsManager.instance.explostionPrefab.transform.rotation);

						if(!TutorialManager.instance.active){
							ObjectCreationManager.ALL_TITANS_ON_GRID.Remove(_myObjectID.myBattleObject);
							ObjectCreationManager.ALL_DESTROYED_TITANS.Add(gameObject);
						}
		
						_myPilotComponent.ResetSkills();
						if(TitansPilotComponent.CURRENT_SKILLS_PANEL_TITAN == gameObject)
						{
							TitanSelectButtonsManager.instance.hidePanelSkills();
						}

						selectClossestTitanFromMe(gameObject);
						
						transform.Find("mesh").GetComponent<DragControl>().clearDragObjects();
						_myMoveComponent.CleanAdjustedTiles(_myX, _myZ);
						GridControl.instance.unregisterMeFromGrid(_myObjectID.myID, _myX, _myZ, this);
						_myMoveComponent.myCollider.enabled = false;
						// The early return skips ImpactStuff for a titan that has just died.
						return;
					}
				}
				else if(_myObjectID.myID == 7)
				{
					// The door removes its battle component and mesh, explodes, and starts the end
					// sequence through DoorDestroyed. On ruin level 4 outside PvP and PvE events,
					// before map 4 is unlocked, it also opens a tutorial pilot popup.
					isDead = true;

					SoundManager.instance.playSound (Sounds.SID_BIG_DOOR_DESTROYED, false);
					
					Destroy(GetComponent<BattleComponent>());
					Destroy(transform.Find("mesh").gameObject);
					ObjectCreationManager.RemoveDefense(_myObjectID.myBattleObject, true);
					
					ObjectsInstantiator.LoadObject(EffectsManager.instance.bigTurretExplotion, transform.position + (Vector3.up * 0.07f), EffectsManager.instance.bigTurretExplotion.transform.rotation);
					CameraControl.instance.Shake(0.006f,0.2f,false);
					DoorDestroyed();

					if(GlobalVariables.Settings.vibration)
					{
						Handheld.Vibrate();
					}

					//second popup of level 4
					if(MegaManagerBattle.instance != null && !MegaManagerBattle.instance.isPvP && !MegaManagerBattle.instance.isPveEvent &&
					   GlobalVariables.ruinLevelGenerationData.levelId == 4 && !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(4)){
						TutorialManager.instance.pilotPopupControl.gameObject.SetActive(true);
						TutorialManager.instance.pilotPopupControl.Init(TutorialManager.TypingDelayBetweenChars, Vector2.left * 0.4f, "tid_tut_battle_04_02", string.Empty, null, TextAnchor.UpperRight, null, true, 0f, true, false, false);
					}

				}
				else
				{
					// Other defenses are removed and destroyed. Big ones end the door's boss
					// immunity. In destroy-all mode the immunity also ends once no energy
					// generators remain.
					if(BattleComponent.MY_RANGE_PLANE != null)
						UIManager.instance.RemoveAttackArrowForThisTile(_myX, _myZ);
					
					ObjectCreationManager.RemoveDefense(_myObjectID.myBattleObject, true);
					if(Tools.IsTheIdDefenseBig(_myObjectID.myID))
					{
						CameraControl.instance.Shake(0.006f,0.2f,false);
						GridControl.instance.doorObject.GetComponent<DoorsControl>().EndBossImunity();
						ObjectsInstantiator.LoadObject(EffectsManager.instance.bigTurretExplotion, transform.position + (Vector3.up * 0.07f), EffectsManager.instance.bigTurretExplotion.transform.rotation);
					}
					else
					{
						ObjectsInstantiator.LoadObject(EffectsManager.instance.turretExplotion, transform.position + (Vector3.up * 0.07f), EffectsManager.instance.turretExplotion.transform.rotation);
					}
					
					
					if(MegaManagerBattle.instance.destroyAllMode)
					{

						if(ObjectCreationManager.instance.GetNumberOfRemaningEnergyGeneratorsBlehYupii() == 0)
						{
							GridControl.instance.doorObject.GetComponent<DoorsControl>().EndBossImunity();
						}
					}
					Destroy(gameObject);
				}
			}
		}
		
		// Reached for every counted hit that does not kill an attacking titan; ImpactStuff itself
		// only acts when there is no shield.
		ImpactStuff();
	}

	/// <summary>
	/// In the tutorial, titans move to the door and the cinematic finishes after 2 s. Otherwise the
	/// normal end sequence starts.
	/// </summary>
	void DoorDestroyed()
	{
		EndSequenceManager.instance.moveAllTitansToDoorEntrance(TutorialManager.instance.active);
		
		if(TutorialManager.instance.active)
		{
			StartCoroutine(DelayedFinishCinematic());
		}
		else
		EndSequenceManager.instance.StartEndSequence(true, false);
	}
	
	IEnumerator DelayedFinishCinematic()
	{
		yield return new WaitForSeconds(2);
		
		FinishCinematic();
	}
	
	/// <summary>
	/// Registers this object to receive the command response and shows the loading panel. Its
	/// callback sets completed, which GoToHangarAfterCinematic waits for.
	/// </summary>
	void FinishCinematic()
	{
		TutorialManager.instance.FinishCinematic();
		
		CommandManager.Instance.waitForCommandResponse = this;
		UILoadingPanelControl.instance.callback = onCompletedLoadingScreen;
		UILoadingPanelControl.instance.showHide(true);
	}
	
	bool completed;
	void onCompletedLoadingScreen()
	{
		completed = true;
	}

	/// <summary>
	/// Retries itself every 0.5 s until the loading panel has finished. It then resets the player,
	/// unpauses, restores time scale to 1, and loads the tutorial hangar.
	/// </summary>
	public void GoToHangarAfterCinematic()
	{
		if(!completed)
		{
			Invoke("GoToHangarAfterCinematic", 0.5f);
			return;
		}
		
		PlayerManager.Instance.SetInitPlayer();
		
		TutorialManager.instance.panscan.SetActive (false);
		
		UILoadingPanelControl.SHOW_ON_LOAD = true;

		GlobalVariables.PAUSE = false;
		Time.timeScale = 1;
		
		ConnectionManager.Instance.LoadLevelWithIndicator("TutorialHangarScene");
	}

	/// <summary>
	/// While the player's damage boost has not reached its end timestamp, both DPS values are
	/// multiplied by it. Each call multiplies again, so calling twice applies the boost twice.
	/// </summary>
	public void AddBooster()
	{
		Debug.Log("Prev explosion: " + explosionDPS);
		Debug.Log("Prev energy: " + energyDPS);

		DamageBoost boost = PlayerManager.Instance.player.damageBoost;
		if(boost != null && Utils.GetTimestamp() < boost.end)
		{
			explosionDPS *= boost.GetBoost();
			energyDPS *= boost.GetBoost();
		}

		Debug.Log("Post explosion: " + explosionDPS);
		Debug.Log("Post energy: " + energyDPS);
	}
}
