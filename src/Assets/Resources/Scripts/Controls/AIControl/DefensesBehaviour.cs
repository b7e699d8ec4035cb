/*
 * Drives the per-type behaviour of a placed defensive structure, chosen by ObjectID.myID. Start
 * caches shoot dummies or invisible-tower materials and sets an initial shield or visibility.
 * UpdateAIAndTestToQuitUpdate is the per-tick entry point: it dispatches to a targeting or linking
 * routine for each tower type. Update also runs the laser-wall and power-building routines itself,
 * but only in the defense editor. The routines share _countTimeToUpdate, a throttle that Update
 * lowers every frame, and the lazily found activateLights object, which works as an "armed"
 * indicator. Beam and collider objects spawned for laser walls, power buildings and tesla towers
 * are torn down in disableThisDefense, which OnDestroy also calls.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public class DefensesBehaviour : MonoBehaviour
{
    /// <summary>
    /// Name of the child transform that findActiveLights looks up to get the armed-indicator
    /// object.
    /// </summary>
    private const string ActivateLightsKey = "Activate_Lights";

	/// <summary>
	/// These values are stored in powerBuildingEffectType and copied onto each spawned beam's
	/// powerBuildingType.
	/// </summary>
	public const int POWER_BUILDING_EFFECT_TYPE_ADD_DAMAGE = 0;
	public const int POWER_BUILDING_EFFECT_TYPE_ADD_SHIELD = 1;

	public int powerBuildingEffectType;
    /// <summary>
    /// Shoot dummy of the laser wall this wall beams to. Another wall compares it against its own
    /// shootDummy so that a pair of walls gets only one line.
    /// </summary>
    public Transform myLaserWallTarget;
    /// <summary>
    /// Point that beams start from. Start caches it for tesla towers, power buildings and laser
    /// walls; elsewhere it is fetched on demand.
    /// </summary>
    public Transform shootDummy;
    public ObjectID myObjectID;
    /// <summary>
    /// False while an invisible tower is hidden. Power buildings skip any defense whose flag is
    /// false.
    /// </summary>
    public bool visible = true;

    private BattleComponent _myBattleComponent;
    private StatsControl _myStatsControl;
    private MeshRenderer[] _myMeshRenderes;
    private Material[] _myMaterials;
    /// <summary>
    /// Throttle shared by the laser-wall, power-building and tesla routines. Its first value of 0.8
    /// delays their first scan by about 0.8 seconds after spawn.
    /// </summary>
    private float _countTimeToUpdate = 0.8f;
    /// <summary>
    /// Chooses the direction of the fade in Update: true drives _Cutoff toward 0, false drives it
    /// toward 1.
    /// </summary>
    private bool _showInvisibleTower;
    /// <summary>
    /// Current _Cutoff value written to every cached material, clamped to 0..1. It starts at 1, the
    /// value it settles at while the tower is hidden.
    /// </summary>
    private float _visibilityFactor = 1f;
    private bool _hasConnected;
    /// <summary>
    /// After each power-building scan this list is either null or non-empty. Outside the editor, a
    /// non-empty list makes later unforced calls return early.
    /// </summary>
    private List<Transform> _defensesInMyRange;
    /// <summary>
    /// Reused on every mortar shot and cleared first, so no new list is built per shot.
    /// </summary>
    private List<Transform> _mortarTargets = new List<Transform>();
    private GameObject _myLaserWallLine;
    private GameObject _myLaserWallLineCollider;
    private GameObject _myLine;
    /// <summary>
    /// Maps each powered defense transform to the beam object drawn to it. A rescan compares its
    /// keys against _defensesInMyRange to decide which beams to destroy.
    /// </summary>
    private ObmelorDictionary<Transform, GameObject> _myDefensesAndLines =
        new ObmelorDictionary<Transform, GameObject>();
    /// <summary>
    /// Defenses that a shield generator must not link to. Its scan compares them by object
    /// identity.
    /// </summary>
    public List<GameObject> shieldsDestroyedObjects = new List<GameObject>();
    /// <summary>
    /// The ActivateLightsKey child, switched on while the defense has a target or link. Routines
    /// find it again whenever it is still null.
    /// </summary>
    public GameObject activateLights;
    /// <summary>
    /// Looping generator sound started on first activation. Whether it is non-null decides if the
    /// shutdown sounds play when the links are torn down.
    /// </summary>
    private GameObject _audioPowerBuildig;
    /// <summary>
    /// Looping tesla sound. It is destroyed when the tower loses its target or is disabled.
    /// </summary>
    private GameObject _teslaAudioObj;

    /// <summary>
    /// Components are cached here so they are ready before Start, which reads myObjectID.myID at
    /// once.
    /// </summary>
    private void Awake()
    {
        myObjectID = GetComponent<ObjectID>();
        _myBattleComponent = GetComponent<BattleComponent>();
        _myStatsControl = GetComponent<StatsControl>();
    }


	// Use this for initialization
	private void Start ()
	{
		switch (myObjectID.myID)
		{
            case Globals.ID_TESLA_TOWER:
            case Globals.ID_POWER_BUILDING:
            case Globals.ID_POWER_BUILDING_SHIELD:
            case Globals.ID_LASER_WALL_ENEMY:
            case Globals.ID_TESLA_TOWER_UPGRADED_ATK:
            case Globals.ID_TESLA_TOWER_UPGRADED_SPEED:
			    // Types that draw beams need their origin point before their first update.
			    shootDummy = _myBattleComponent.GetShootDummy ();
			    break;
            case Globals.ID_INVISIBLE_TOWER:
            case Globals.ID_INVISIBLE_TOWER_UPGRADED:
                // Collects the material of every child renderer so Update can fade them all
                // through _Cutoff.
                _myMeshRenderes = transform.GetComponentsInChildren<MeshRenderer>();
                _myMaterials = new Material[_myMeshRenderes.Length];
                for (int i = 0; i < _myMaterials.Length; i++){
                    _myMaterials[i] = _myMeshRenderes[i].material;
			}
			// In play mode the tower starts hidden, which unregisters it from the grid. Outside
			// play mode it starts visible and registered.
			if (GlobalVariables.IN_PLAY_MODE){
				turnOnOfVisibility(false);
			} else {
	            turnOnOfVisibility(true);
			}
			break;
            case Globals.ID_WALLS_EXTERNAL:
                // External walls start with a shield of 250. The other arguments are passed
                // through unchanged.
                _myStatsControl.turnOnShield(250f, true, true, null);
                break;
		}

        this.findActiveLights();
	}

    /// <summary>
    /// Sets activateLights only when the object, its transform and the ActivateLightsKey child all
    /// exist. Mines never get the reference, even if they have the child.
    /// </summary>
    void findActiveLights()
    {
        Transform t = null;
        if (this.myObjectID == null ||
            this.transform == null ||
            (t = this.transform.Find(ActivateLightsKey)) == null)
        {
            return;
        }
        
        if (this.myObjectID.myID != Globals.ID_MINES)
            activateLights = t.gameObject;
    }

    // Called by other routines to save CPU time.
    // Let UpdateAI return early if AI is upgraded
    // to a special version for this tower type.
    public bool UpdateAIAndTestToQuitUpdate() {
        // Returns true for every ID listed here, including external walls and mines, which do no
        // work. The caller then skips its own update. Any other ID returns false. Outside the
        // editor, this is the only place laser walls and power buildings are updated, because
        // Update returns before its own dispatch.
        switch (myObjectID.myID) {
            case Globals.ID_WALLS_EXTERNAL:
                    return true;
            case Globals.ID_LASER_WALL_ENEMY:
                    updateLaserWallAI ();
                    return true;
            case Globals.ID_POWER_BUILDING:
            case Globals.ID_POWER_BUILDING_SHIELD:
                    updatePowerBuildingAI (false);
                    return true;
            case Globals.ID_MISSLE:
            case Globals.ID_MISSLE_UPGRADED:
                    updateMissleAI ();
                    return true;
				
            case Globals.ID_MORTAR:
            case Globals.ID_MORTAR_UPGRADED:
                    updateMortarAI ();
                    return true;
				
            case Globals.ID_CANNON:
            case Globals.ID_CANNON_UPGRADED:
					updateCannonAI ();
					return true;

            case Globals.ID_INVISIBLE_TOWER:
            case Globals.ID_INVISIBLE_TOWER_UPGRADED:
					updateInvisibleTowerAI ();
					return true;
            case Globals.ID_TESLA_TOWER:
            case Globals.ID_TESLA_TOWER_UPGRADED_ATK:
            case Globals.ID_TESLA_TOWER_UPGRADED_SPEED:
                    updateEnergyTowerAI();
                    return true;
            case Globals.ID_MINES:
                    return true;
        }
        return false;
    }

	/// <summary>
	/// Shows the invisible towers!
	/// </summary>
	public void show(){
		// Reveals the tower and re-registers it on the grid. It returns at once for types that
		// cached no renderers.
		turnOnOfVisibility(true);
	}

    /// <summary>
    /// Links this laser wall to the nearest reachable laser wall. Outside the editor, once a line
    /// exists it never rescans. In the editor it rescans on each throttle tick and replaces the old
    /// line and collider.
    /// </summary>
    private void updateLaserWallAI()
    {

        if (!GridControl.instance.isDefenseEditor && this._myLaserWallLine != null)
        {
            return;
        }

        // Clock
        if (this._countTimeToUpdate > 0)
        {
            return;
        }
        


		// blocked is set by the wait coroutine after disableLaserWallForSeconds. The block is
		// ignored while the tutorial is active.
		if (myObjectID.blocked && !TutorialManager.instance.active){
			return;
		}

        this._countTimeToUpdate = 0.2f;

        
		// Starting best distance. A candidate must also be within energy range, have no obstacle
		// in between and not be this wall.
		var shortestDistance = 777f;
		GameObject shortestDSoFaR = null;

        foreach (BattleObject obj in ObjectCreationManager.ALL_LASER_WALLS)
        {
            if (obj != null && obj.obj != null)
            {
                var distance = Tools.GetTileBasedDistance(obj.transform.position, this.transform.position);

                if (distance <= this._myBattleComponent.getCurrentEnergyRange() &&
                        distance < shortestDistance &&
                        !Tools.FindIfObstaclesBeetweenObjects(this.transform.position, obj.transform.position) &&
					 	(obj.obj != this.gameObject))
                {
                    shortestDistance = distance;
                    shortestDSoFaR = obj.obj;
                }
            }
        }
        
        
        // If the nearest wall already targets this wall's shoot dummy, no second line is drawn
        // back. Example: walls A and B are each other's nearest; A links to B first, then B skips
        // A.
        if (shortestDSoFaR != null && 
		    shortestDSoFaR.GetComponent<DefensesBehaviour>().myLaserWallTarget != shootDummy)
        {
			if (GridControl.instance.isDefenseEditor){
            	Destroy(this._myLaserWallLine);
			}

            // The partner's dummy is fetched on demand and stored on the partner if it was never
            // cached.
            var targetDummy = shortestDSoFaR.GetComponent<DefensesBehaviour>().shootDummy;
			if (!targetDummy){
				targetDummy = shortestDSoFaR.GetComponent<DefensesBehaviour>().shootDummy = shortestDSoFaR.GetComponent<BattleComponent>().GetShootDummy ();
			}
			myLaserWallTarget = targetDummy;
            // The laser line reuses the power-building DPS beam prefab, flagged as a laser wall
            // line and carrying this wall's energy DPS.
            this._myLaserWallLine = ObjectsInstantiator.LoadObject(EffectsManager.instance.linePowerBuildingDPS, this.transform.position, EffectsManager.instance.linePowerBuildingDPS.transform.rotation);
            var laserWallBeamControl = _myLaserWallLine.GetComponent<EnergyBeamControl>();
            laserWallBeamControl.lineForLaserWall = true;
			laserWallBeamControl.source = shootDummy;
			laserWallBeamControl.target = targetDummy;
			laserWallBeamControl.powerBuildingType = powerBuildingEffectType;
            laserWallBeamControl.valueForBeam = this._myBattleComponent.getCurrentEnergyDPS ();
			
			// Makes sure this wall's dummy exists before it is used for the collider length below.
			if (!shootDummy){
				shootDummy = this._myBattleComponent.GetShootDummy ();
			}

			if (GridControl.instance.isDefenseEditor){
                Destroy (this._myLaserWallLineCollider);
			}
            this._myLaserWallLineCollider = ObjectsInstantiator.LoadObject(EffectsManager.instance.lineLaserWallCollider, this.transform.position, EffectsManager.instance.lineLaserWallCollider.transform.rotation);
            // The collider sits at the midpoint of the two walls at height 0.5, faces this wall,
            // and is stretched along z to the dummy-to-dummy distance. Example: walls at x=0 and
            // x=4 on the same z give a center at x=2, and dummies 4 apart give a z scale of 4.
            _myLaserWallLineCollider.transform.position = new Vector3 ((this.transform.position.x + shortestDSoFaR.transform.position.x) / 2,
                0.5f, (this.transform.position.z + shortestDSoFaR.transform.position.z)/2);
            _myLaserWallLineCollider.transform.LookAt (new Vector3 (this.transform.position.x, 0.5f, this.transform.position.z));
            _myLaserWallLineCollider.transform.localScale = new Vector3 (_myLaserWallLineCollider.transform.localScale.x, _myLaserWallLineCollider.transform.localScale.y, Vector3.Distance (shootDummy.position, targetDummy.position));
            _myLaserWallLineCollider.GetComponent <LaserWallColliderControl> ().valueForBeam = this._myBattleComponent.getCurrentEnergyDPS ();
            laserWallBeamControl.colliderForLaserWall = _myLaserWallLineCollider;

            if (this.activateLights == null) {
                this.findActiveLights();
            }
			
			// The armed sound plays only when the lights go from off to on, not on every refresh.
			if (!activateLights.activeSelf){
				SoundManager.instance.playSound(Sounds.SID_TURRET_ARMED);
			}
			activateLights.SetActive (true);
		} else if (shortestDSoFaR == null && GridControl.instance.isDefenseEditor)
		{
            // In the editor, a wall with no reachable partner loses its line, its collider and its
            // lights.
            disableThisDefense ();
		}
    }

    /// <summary>
    /// Links this generator to every eligible defense in range with a beam and keeps the beam
    /// dictionary in step with the scan. force skips both early returns. turnOnOfVisibility uses it
    /// so generators pick up a tower that has just appeared.
    /// </summary>
    public void updatePowerBuildingAI(bool force = false)
    {
        // Outside the editor, once any defenses are linked, the scan stops until the list is
        // cleared to null.
        if (!GridControl.instance.isDefenseEditor && this._defensesInMyRange != null &&
		    this._defensesInMyRange.Count > 0 && !force)
        {
            return;
        }

        // Clock
        if (this._countTimeToUpdate > 0 && !force)
        {
            return;
        }
        // In the editor the interval triples to 0.6 seconds; in play mode it is 0.2 seconds.
        this._countTimeToUpdate = 0.2f * (GridControl.instance.isDefenseEditor ? 3f : 1f);
        this._defensesInMyRange = new List<Transform>();
		
        foreach (BattleObject obj in ObjectCreationManager.ALL_DEFENSES)
        {
            if (obj != null && obj.obj != null && (obj.obj != this.gameObject))
            {
                var objId = obj.objectId;
				var battleComponent = obj.battleComponent;
                
                // Only non-attacker, non-door defenses without a titan class can be powered.
                if (battleComponent != null && !battleComponent.attacker && !battleComponent.doors && objId.titanClass == null)
                {
                    var distance = Tools.GetTileBasedDistance(obj.transform.position, this.transform.position);

                    if (distance <= this._myBattleComponent.getCurrentEnergyRange() &&
                        !Tools.FindIfObstaclesBeetweenObjects(this.transform.position, obj.transform.position) &&
                        obj.defenseBehaviour.visible)
                    {
                        // register defense touched by this power building:
                        switch (myObjectID.myID)
                        {
                            case Globals.ID_POWER_BUILDING:
                            // A damage generator never powers other power buildings of either
                            // kind. For IDs other than these two cases, nothing is added.
                            if (obj.objectId.myID == Globals.ID_POWER_BUILDING || obj.objectId.myID == Globals.ID_POWER_BUILDING_SHIELD) {
                                continue;
                            }
                            this._defensesInMyRange.Add(obj.transform);
                                break;
                            // A shield generator may power other power buildings, but skips
                            // anything in shieldsDestroyedObjects.
                            case Globals.ID_POWER_BUILDING_SHIELD:
                                // Power buildings can't power up a shield that is destroyed.
                                var pic = false;
                                foreach (var shd in this.shieldsDestroyedObjects)
                                {
                                    if (shd == obj.obj)
                                    {
                                        pic = true;
                                        break;
                                    }
                                }
                                if (!pic) {
                                    this._defensesInMyRange.Add(obj.transform);
                                }
                                break;
                        }
                    }
                }
            }
        }

        // Collects keys that are not in the new scan or whose transform has been destroyed, so
        // their beams can be removed.
        var aux = new List<Transform>();
        // remove from dictionary the defenses that did not be founded in defense listing
        foreach (Transform k in this._myDefensesAndLines.Keys)
        {
            bool hasTheK = false;
            
            foreach (Transform def in this._defensesInMyRange)
            {
                if (k == def && k != null)
                {
                    hasTheK = true;
                    break;
                }
            }
            
            if (!hasTheK)
            {
                aux.Add(k);
            }
        }
        
        for (int i = 0; i < aux.Count; i++)
        {
            // Guards against a key already missing from the dictionary before its line is read.
            if (!this._myDefensesAndLines.ContainsKey(aux[i])) continue;
            
            var line = this._myDefensesAndLines[aux[i]];
            
            // The line is told to disable itself only while it still exists; Destroy and Remove
            // run either way.
            if (line)
                line.SendMessage ("disable");
            
            Destroy(line);
            this._myDefensesAndLines.Remove(aux[i]);
        }

        if (this._defensesInMyRange.Count > 0)
        {
            foreach (var objInRange in this._defensesInMyRange)
            {
                // Prevent the creation of more than 1 bonus beam to the shield and the generator.
                if (this._myDefensesAndLines.ContainsKey(objInRange)) continue;
                // Damage generators use the DPS beam prefab; shield generators use the shield beam
                // prefab.
                GameObject goForDPS = EffectsManager.instance.linePowerBuildingDPS;
                switch (myObjectID.myID)
                {
                    case Globals.ID_POWER_BUILDING:
                        goForDPS = EffectsManager.instance.linePowerBuildingDPS;
                        break;
                    case Globals.ID_POWER_BUILDING_SHIELD:
                        goForDPS = EffectsManager.instance.linePowerBuildingSHIELD;
                        break;
                }
                var goforBeam = ObjectsInstantiator.LoadObject(goForDPS, this.transform.position, goForDPS.transform.rotation);
                EnergyBeamControl myEnergyBeamControl = goforBeam.GetComponent<EnergyBeamControl>();
                myEnergyBeamControl.lineForPowertBuilding = true;
                myEnergyBeamControl.source = shootDummy;
                myEnergyBeamControl.target = objInRange;
                myEnergyBeamControl.sourceDefense = this;
                myEnergyBeamControl.powerBuildingType = this.powerBuildingEffectType;
		        // Power beams carry StatsControl.bonus, while laser and tesla beams carry the
		        // energy DPS.
		        myEnergyBeamControl.valueForBeam = this._myStatsControl.bonus;
                _myDefensesAndLines.Add(objInRange, goforBeam);
                this._hasConnected = true;
            }

            if (activateLights == null ){
                findActiveLights();
            }

			if (!activateLights.activeSelf){
                // The looping generator sound starts only on the first activation. Its reference
                // then marks that shutdown sounds are due.
                this._audioPowerBuildig = SoundManager.instance.playSound(Sounds.SID_GENERATOR_ACTIVE, true);
				SoundManager.instance.playSound(Sounds.SID_TURRET_ARMED);
			}
			activateLights.SetActive (true);
        }
        else if (GridControl.instance.isDefenseEditor)
        {
            activateLights.SetActive(false);
            if (this._myDefensesAndLines.Count > 0 && this._audioPowerBuildig != null)
            {
                aux = new List<Transform>();
                foreach (var kvp in this._myDefensesAndLines)
                {
                    if (kvp.Value != null && kvp.Key != null)
                    {
                        kvp.Value.SendMessage ("disable");
                        Destroy(kvp.Value);
                        aux.Add(kvp.Key);
                    }
                }
                foreach (Transform t in aux)
                {
                    Destroy(t.gameObject);
                }
                Destroy(this._audioPowerBuildig);
                SoundManager.instance.playSound(Sounds.SID_GENERATOR_SHUTDOWN);
                SoundManager.instance.playSound(Sounds.SID_ENEMY_DESTROY);
                this._defensesInMyRange = null;
            }
            else if (this._myDefensesAndLines.Count > 0)
            {
                aux = new List<Transform>();
                foreach (var kvp in this._myDefensesAndLines)
                {
                    if (kvp.Value != null && kvp.Key != null)
                    {
                        kvp.Value.SendMessage ("disable");
                        Destroy(kvp.Value);
                        aux.Add(kvp.Key);
                    }
                }
                foreach (Transform t in aux)
                {
                    Destroy(t.gameObject);
                }
            }
            else if (this._audioPowerBuildig != null)
            {
                Destroy(this._audioPowerBuildig);
                SoundManager.instance.playSound(Sounds.SID_GENERATOR_SHUTDOWN);
                SoundManager.instance.playSound(Sounds.SID_ENEMY_DESTROY);
                this._defensesInMyRange = null;
            }
        }
        
        // An empty result is stored as null; either way, the next unforced call scans again.
        if (this._defensesInMyRange != null && this._defensesInMyRange.Count == 0)
        {
            this._defensesInMyRange = null;
        }
    }

	/// <summary>
	/// Throttled to one scan per 0.2 seconds. It keeps a single reusable beam object, _myLine, and
	/// retargets it at each scan.
	/// </summary>
	private void updateEnergyTowerAI(){
      // Clock
        if (this._countTimeToUpdate > 0)
        {
            return;
        }

        this._countTimeToUpdate = 0.2f;
		
        var shortestDistance = 777f;
        GameObject shortestDSoFaR = null;

        // Taunt solving
        foreach (BattleObject obj in ObjectCreationManager.ALL_TITANS_ON_GRID){
            if (obj != null && obj.obj != null){
                var distance = Tools.GetTileBasedDistance(obj.transform.position, this.transform.position);
				var titanBattleComponent = obj.battleComponent;
				if (titanBattleComponent.tauntTitanSkill != null){
					if (	(distance <= titanBattleComponent.tauntTitanSkill.range) && 
					        (distance <= this._myBattleComponent.getCurrentEnergyRange()) &&
					 	!Tools.FindIfObstaclesBeetweenObjects(this.transform.position, obj.transform.position) &&
						!titanBattleComponent.Invisible){
						shortestDSoFaR = obj.obj;
						break;
					}
				}

                if ((distance <= this._myBattleComponent.getCurrentEnergyRange()) &&
					(distance < shortestDistance) &&
					 	!Tools.FindIfObstaclesBeetweenObjects(this.transform.position, obj.transform.position) &&
						!titanBattleComponent.Invisible)
                {
                    shortestDistance = distance;
                    shortestDSoFaR = obj.obj;
                }
            }
        }

        if (shortestDSoFaR != null)
        {
            if (_myLine == null){
                // Created only when no beam object exists, so repeated scans reuse it.
                _myLine = ObjectsInstantiator.LoadObject(EffectsManager.instance.teslaShot, this.transform.position, EffectsManager.instance.teslaShot.transform.rotation);
            }
            var energyBeamControl = _myLine.GetComponent<EnergyBeamControl>();
            energyBeamControl.source = shootDummy;
            energyBeamControl.target = shortestDSoFaR.transform;
            energyBeamControl.targetStatsControl = shortestDSoFaR.GetComponent<StatsControl> ();
            energyBeamControl.valueForBeam = this._myBattleComponent.getCurrentEnergyDPS();
            // Each hit deals the energy DPS over one second, repeating at the tower's cadency.
            energyBeamControl.damageTime = 1f;
            energyBeamControl.cooldown = this._myStatsControl.cadency;
			if (activateLights == null){
				findActiveLights();
			}
			if (!activateLights.activeSelf){
				
				SoundManager.instance.playSound(Sounds.SID_TURRET_ARMED);
				// The looping tesla sound starts together with the first lights-on.
				_teslaAudioObj = SoundManager.instance.playSound(Sounds.SID_TESLA_SHOT, true);
			}
			activateLights.SetActive (true);
        } else {
			// When the target is lost, the sound and beam are destroyed. Unity's null check then
			// treats _myLine as null, so the next target creates a new beam.
			if (_myLine != null){
				Destroy (this._teslaAudioObj);
				_myLine.SetActive (false);
				Destroy (_myLine);
				if (activateLights == null){
					findActiveLights();
				}
				activateLights.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Gated by canShootNow instead of the shared clock. Target choice follows the same
	/// taunt-first, then nearest rule as the tesla tower.
	/// </summary>
	private void updateInvisibleTowerAI(){
		if (!_myBattleComponent.canShootNow ()) {
			return;
		}
		var shortestDistance = 777f;
        GameObject shortestDSoFaR = null;

        // Taunt solving
        foreach (BattleObject obj in ObjectCreationManager.ALL_TITANS_ON_GRID) {
			if (obj != null && obj.obj != null) {
				var distance = Tools.GetTileBasedDistance (obj.transform.position, this.transform.position);
				var titanBattleComponent = obj.battleComponent;
				if (titanBattleComponent.tauntTitanSkill != null) {
					if ((distance <= titanBattleComponent.tauntTitanSkill.range) && 
					        (distance <= this._myBattleComponent.getCurrentEnergyRange ()) &&
					    !Tools.FindIfObstaclesBeetweenObjects (this.transform.position, obj.transform.position) &&
						!titanBattleComponent.Invisible) {
						shortestDSoFaR = obj.obj;
						break;
					}
				}
				
				if ((distance <= this._myBattleComponent.getCurrentEnergyRange ()) &&
				        (distance < shortestDistance) &&
				    !Tools.FindIfObstaclesBeetweenObjects (this.transform.position, obj.transform.position) &&
					!titanBattleComponent.Invisible) {
					shortestDistance = distance;
					shortestDSoFaR = obj.obj;
				}
			}
		}
		
        if (shortestDSoFaR != null)
        {
			// A target in range reveals the tower. Nothing in this routine hides it again.
			if (!this.visible){
				turnOnOfVisibility (true);
			}

			if (activateLights == null){
				findActiveLights();
			}
			if (!activateLights.activeSelf){
				
				SoundManager.instance.playSound(Sounds.SID_TURRET_ARMED);
				
			}
			activateLights.SetActive (true);
            _myBattleComponent.attackRange(shortestDSoFaR.transform);
        }
		else
		{
			if (activateLights == null){
				findActiveLights();
			}
			activateLights.SetActive(false);
		}
	}

	/// <summary>
	/// Returns at once unless Start cached renderers, so only invisible towers react. The flags,
	/// armor slider and collider all follow isOn. Hiding removes the tower from the grid and the
	/// defense list. Showing re-registers it and forces every power building to rescan, so it can
	/// be powered again. Grid cells come from rounding the position, for example x=3.6 gives cell
	/// 4.
	/// </summary>
	void turnOnOfVisibility (bool isOn){

        if (_myMeshRenderes == null) {
            return;
        }

		_showInvisibleTower = isOn;
        visible = isOn;
		_myStatsControl.turnOnOffArmorSlider(isOn);
        var intPositionX = Mathf.RoundToInt(transform.position.x);
        var intPositionZ = Mathf.RoundToInt(transform.position.z);

        // Expects a child named "mesh" that holds the BoxCollider used for hits.
        var boxCollider = transform.Find("mesh").GetComponent<BoxCollider>();
        boxCollider.enabled = isOn;

        if (!isOn)
		{
			GridControl.instance.unregisterMeFromGrid(myObjectID.myID,
					intPositionX, intPositionZ, _myStatsControl);
			ObjectCreationManager.RemoveDefense(myObjectID.myBattleObject, false);
        }
		else
		{
			GridControl.instance.registerMeOnGrid(myObjectID.myID, 
					gameObject, intPositionX, intPositionZ, false, _myStatsControl);
			ObjectCreationManager.AddDefense(myObjectID.myBattleObject, false);
			foreach (BattleObject obj in ObjectCreationManager.ALL_DEFENSES)
			{
				if (obj != null && obj.obj != null)
				{
					if (obj.objectId.myID == Globals.ID_POWER_BUILDING_SHIELD ||
						obj.objectId.myID == Globals.ID_POWER_BUILDING)
					{
						obj.defenseBehaviour.updatePowerBuildingAI(true);
					}
				}
			}
        }
	}
	
	// Update is called once per frame
	void Update ()
	{
        // Decremented every frame for all types and allowed to go below zero. The throttled
        // routines only check whether it is still above zero.
        _countTimeToUpdate -= Time.deltaTime;
		
		if (myObjectID.myID == Globals.ID_INVISIBLE_TOWER ||
		    myObjectID.myID == Globals.ID_INVISIBLE_TOWER_UPGRADED)
		{
			if (_showInvisibleTower)
			{
				// The fade moves 0.5 per second, so a full change from 1 to 0 takes two seconds.
				_visibilityFactor -= Time.deltaTime * 0.5f;
				if (_visibilityFactor <= 0)
				{
					_visibilityFactor = 0;
				}
				foreach (Material mat in _myMaterials)
				{
					mat.SetFloat ("_Cutoff", _visibilityFactor);
				}
			}
			else
			{
				_visibilityFactor += Time.deltaTime * 0.5f;
				if (_visibilityFactor >= 1)
				{
					_visibilityFactor = 1;
				}
				foreach (Material mat in _myMaterials)
				{
					mat.SetFloat ("_Cutoff", _visibilityFactor);
				}
			}
		}
		// In play mode the routines below are driven only through UpdateAIAndTestToQuitUpdate.
		if (!GridControl.instance.isDefenseEditor)
		{
			return;
		}

        switch (myObjectID.myID)
		{
			case Globals.ID_LASER_WALL_ENEMY:
				this.updateLaserWallAI ();
				break;
			case Globals.ID_POWER_BUILDING:
			case Globals.ID_POWER_BUILDING_SHIELD:
				this.updatePowerBuildingAI (false);
				break;
		}
    }

	/// <summary>
	/// Same taunt-first, then nearest selection as the tesla tower, gated by canShootNow. Fires a
	/// direct ranged attack at the chosen titan.
	/// </summary>
	private void updateCannonAI()
    {
        if (!_myBattleComponent.canShootNow ())
        {
            return;
        }

        var shortestDistance = 777f;
        GameObject shortestDSoFaR = null;

        // Taunt solving
        foreach (BattleObject obj in ObjectCreationManager.ALL_TITANS_ON_GRID)
        {
            if (obj != null && obj.obj != null){
                var distance = Tools.GetTileBasedDistance(obj.transform.position, this.transform.position);
				var titanBattleComponent = obj.battleComponent;
				if (titanBattleComponent.tauntTitanSkill != null){
					if (	(distance <= titanBattleComponent.tauntTitanSkill.range) && 
					        (distance <= this._myBattleComponent.getCurrentEnergyRange()) &&
					        !Tools.FindIfObstaclesBeetweenObjects(this.transform.position, obj.transform.position) && 
						    !titanBattleComponent.Invisible)
					{
						shortestDSoFaR = obj.obj;
						break;
					}
				}

                if ((distance <= this._myBattleComponent.getCurrentEnergyRange()) &&
					(distance < shortestDistance) && 
					!Tools.FindIfObstaclesBeetweenObjects(this.transform.position, obj.transform.position) && 
						!titanBattleComponent.Invisible)
                {
                    shortestDistance = distance;
                    shortestDSoFaR = obj.obj;
                }
            }
        }
		
        if (shortestDSoFaR != null)
        {
            _myBattleComponent.attackRange (shortestDSoFaR.transform);
			if (activateLights == null){
				findActiveLights();
			}
			if (!activateLights.activeSelf){
				
				SoundManager.instance.playSound(Sounds.SID_TURRET_ARMED);
				
			}
			activateLights.SetActive (true);
        }
		else
		{
			if (activateLights == null){
				findActiveLights();
			}
			activateLights.SetActive(false);
		}
    }
	
	/// <summary>
	/// Gathers every visible titan in range, with no obstacle check, as the missile targets. If a
	/// taunting titan is in range, the list is replaced by that titan repeated the same number of
	/// times.
	/// </summary>
	private void updateMissleAI()
    {
	
		if (!_myBattleComponent.canShootNow ())
        {
            return;
        }
		var distancesList = new List<Transform>();
        
		GameObject shortestDSoFaR = null;
        
		foreach (BattleObject obj in ObjectCreationManager.ALL_TITANS_ON_GRID)
        {
            if (obj != null && obj.obj != null)
            {
                var distance = Tools.GetTileBasedDistance(obj.transform.position, this.transform.position);
				var titanBattleComponent = obj.battleComponent;
                if ((distance <= this._myBattleComponent.getCurrentEnergyRange()) && (!titanBattleComponent.Invisible))
                {
                    distancesList.Add(obj.transform);
                }
            }
        }

		
		foreach (BattleObject obj in ObjectCreationManager.ALL_TITANS_ON_GRID)
        {
            if (obj != null && obj.obj != null){
                var distance = Tools.GetTileBasedDistance(obj.transform.position, this.transform.position);
				var titanBattleComponent = obj.battleComponent;
				if (titanBattleComponent.tauntTitanSkill != null){
					if (	(distance <= titanBattleComponent.tauntTitanSkill.range) && 
					        (!titanBattleComponent.Invisible) &&
					        (distance <= this._myBattleComponent.getCurrentEnergyRange()))
					{
						shortestDSoFaR = obj.obj;
						break;
					}
				}
            }
        }
		
		// Example: three titans in range and one of them taunting gives a list of three entries,
		// all pointing at the taunter. The taunter is itself in range, so the count is at least
		// one.
		if (shortestDSoFaR != null)
        {
			var lenght = distancesList.Count;
			distancesList = new List<Transform>();
			for (var i = 0; i < lenght; i++)
			{
				distancesList.Add(shortestDSoFaR.transform);
			}
			if (activateLights == null){
				findActiveLights();
			}
			if (!activateLights.activeSelf){
				
				SoundManager.instance.playSound(Sounds.SID_TURRET_ARMED);
				
			}
			activateLights.SetActive (true);
        }
		else
		{
			if (activateLights == null){
				findActiveLights();
			}
			activateLights.SetActive(false);
		}
		
		// Fires even when no titan is in range, passing an empty list.
		_myBattleComponent.attackParabolicProjectile (distancesList);
	}

	/// <summary>
	/// Picks a single target: a taunting titan first, otherwise the nearest visible titan in range,
	/// with no obstacle check. The reused list is cleared before each pick.
	/// </summary>
	private void updateMortarAI()
    {
		if (!_myBattleComponent.canShootNow ()) {
			return;
		}
		_mortarTargets.Clear ();
		
		var shortestDistance = 777f;
        GameObject shortestDSoFaR = null;
        
		for (int i = 0, c = ObjectCreationManager.ALL_TITANS_ON_GRID.Count; i < c; i++) {
			var obj = ObjectCreationManager.ALL_TITANS_ON_GRID [i];
			if (obj != null && obj.obj != null) {
				var distance = Tools.GetTileBasedDistance (obj.transform.position, this.transform.position);
				var titanBattleComponent = obj.battleComponent;
				if (titanBattleComponent.tauntTitanSkill != null) {
					if ((titanBattleComponent.tauntTitanSkill != null) &&
				             	!titanBattleComponent.Invisible &&
							(distance <= titanBattleComponent.tauntTitanSkill.range) &&
				             	(distance <= this._myBattleComponent.getCurrentEnergyRange())) {
						shortestDSoFaR = obj.obj;
						break;
					}
				}
				
				if ((distance <= this._myBattleComponent.getCurrentEnergyRange()) &&
					(distance < shortestDistance) && 
					(!titanBattleComponent.Invisible))
				{
					shortestDistance = distance;
					shortestDSoFaR = obj.obj;
				}
			}
		}
		
		if (shortestDSoFaR != null)
        {
            _mortarTargets.Add (shortestDSoFaR.transform);
            _myBattleComponent.attackParabolicProjectile (_mortarTargets);
			if (activateLights == null){
				findActiveLights();
			}
			if (!activateLights.activeSelf){
				
				SoundManager.instance.playSound(Sounds.SID_TURRET_ARMED);
				
			}
			activateLights.SetActive (true);
        }
		else
		{
			if (activateLights == null){
				findActiveLights();
			}
			// The lights are switched off only if they are currently on.
			if (activateLights.activeSelf){
				activateLights.SetActive (false);
			}
		}
	}
    
    /// <summary>
    /// Stopping the pending "wait" first means a second call restarts the block. Example: a call
    /// with 3 seconds and another with 2 seconds one second later leaves the wall unblocked 2
    /// seconds after the second call.
    /// </summary>
    public void disableLaserWallForSeconds(float delay)
    {
        this.StopCoroutine("wait");

		disableThisDefense ();

        this.StartCoroutine("wait", delay);
    }

    /// <summary>
    /// Only updateLaserWallAI checks blocked. It rescans after the delay because disableThisDefense
    /// destroyed the old line.
    /// </summary>
    private IEnumerator wait(float delay)
    {
        this.myObjectID.blocked = true;
        yield return new WaitForSeconds(delay);
        
		this.myObjectID.blocked = false;
    }

    /// <summary>
    /// Tears down the objects each type owns and switches the lights off. It returns early if Awake
    /// never found an ObjectID.
    /// </summary>
    public void disableThisDefense()
    {
        if (myObjectID == null)
        {
            return;
        }

        switch (myObjectID.myID)
        {
            case Globals.ID_LASER_WALL_ENEMY:
                Destroy(this._myLaserWallLine);
                Destroy(this._myLaserWallLineCollider);
                break;
            case Globals.ID_POWER_BUILDING:
            case Globals.ID_POWER_BUILDING_SHIELD:

                if (this._myDefensesAndLines != null)
                {
                    foreach (GameObject go in this._myDefensesAndLines.Values)
                    {
                        if (go != null)
                        {
                            go.SendMessage ("disable");
                            Destroy(go);
                        }
                    }
                }
                Destroy(this._audioPowerBuildig);

                // SoundManager is checked because this method also runs from OnDestroy.
                if (SoundManager.instance != null) {
				    SoundManager.instance.playSound(Sounds.SID_GENERATOR_SHUTDOWN);
				    SoundManager.instance.playSound(Sounds.SID_ENEMY_DESTROY);
                }
                // Clearing the list lets the next unforced power-building update scan again.
                this._defensesInMyRange = null;
                break;
            case Globals.ID_TESLA_TOWER:
            case Globals.ID_TESLA_TOWER_UPGRADED_ATK:
            case Globals.ID_TESLA_TOWER_UPGRADED_SPEED:
                Destroy(this._teslaAudioObj);
				if (this._myLine != null){
					this._myLine.SendMessage ("disable");
				}
                break;
            case Globals.ID_CANNON:
            case Globals.ID_MISSLE:
            case Globals.ID_MORTAR:
            case Globals.ID_MINES:
            case Globals.ID_INVISIBLE_TOWER:
            default:
                break;
        }

        if (activateLights == null){
            findActiveLights();
        }
        if (activateLights != null)
        {
            activateLights.SetActive(false);
        }
    }

	/// <summary>
	/// Runs the shared teardown, releases both looping sound objects and the mortar list, then
	/// clears the pass-through tile at this position.
	/// </summary>
	public void OnDestroy(){
        this.disableThisDefense();
        Destroy(this._audioPowerBuildig);
		Destroy(this._teslaAudioObj);
		if (this._mortarTargets != null) {
			this._mortarTargets.Clear ();
			this._mortarTargets = null;
		}
		if (transform != null)
        {
            Tools.CheckAndRemoveThisPassThroughTile(transform.position);
        }

	}
}
