/*
 * Each frame the beam stretches between both ends and is destroyed as soon as either end is gone.
 * A power line hands its target a bonus once: a shield if the source defense has the power-shield
 * ID, otherwise extra DPS. OnDestroy takes that bonus back. A damage beam hits targetStatsControl
 * on a repeating timer.
 */
using UnityEngine;

// A beam from a defense to its target: a tesla shot (damages targetStatsControl every cooldown),
// a power building line (gives its target extra DPS or shield while it lasts) or a laser wall line.
public class EnergyBeamControl : MonoBehaviour {
    public Transform source, target;
    public StatsControl targetStatsControl;
    public DefensesBehaviour sourceDefense;
    public GameObject colliderForLaserWall;
    public bool lineForPowertBuilding, lineForLaserWall;
    public int powerBuildingType;
    public float valueForBeam, damageTime, cooldown;

    LineRenderer _line;
    GameObject _boosted;
    /// <summary>
    /// _boosted is the object currently holding this line's bonus, or null; _count is the time left
    /// until the next damage hit.
    /// </summary>
    float _count;

    void Awake() {
        _line = GetComponent<LineRenderer>();
    }

    void Update() {
        // Unity reports destroyed objects as null here, so the beam goes away with either end, and
        // OnDestroy then removes any bonus.
        if (source == null || target == null) {
            Destroy(gameObject);
            return;
        }
        if (_line != null) {
            _line.SetPosition(0, source.position);
            _line.SetPosition(1, target.position);
        }
        // The bonus is given once per object; after DisableAndDontUpdateForThisObjectAnyMore turns
        // the flag off, it is not given again.
        if (lineForPowertBuilding && _boosted == null && target.gameObject != null) {
            _boosted = target.gameObject;
            if (IsShieldLine()) {
                StatsControl s = _boosted.GetComponent<StatsControl>();
                if (s != null) s.turnOnShield(valueForBeam, true, true, this);
            } else {
                BattleComponent b = _boosted.GetComponent<BattleComponent>();
                if (b != null) b.setAddRangeDPSValue(valueForBeam, this);
            }
        }
        // _count starts at 0, so the first hit lands on the first frame. After that a hit lands
        // every cooldown, or every damageTime when cooldown is 0 or less. Each hit deals
        // valueForBeam × damageTime, for example 20 × 0.5 = 10.
        if (targetStatsControl != null && (_count -= Time.deltaTime) <= 0f) {
            _count = cooldown > 0f ? cooldown : damageTime;
            targetStatsControl.PerformDamageFromEnergyTowmer(valueForBeam * damageTime);
        }
    }

    bool IsShieldLine() {
        return sourceDefense != null && sourceDefense.myObjectID != null && sourceDefense.myObjectID.myID == Globals.ID_POWER_BUILDING_SHIELD;
    }

    // the boosted object used its bonus up: leave it alone from now on
    public void DisableAndDontUpdateForThisObjectAnyMore(GameObject obj) {
        if (_boosted == obj) {
            _boosted = null;
            lineForPowertBuilding = false;
        }
    }

    void OnDestroy() {
        // The laser wall's collider is destroyed along with the beam.
        if (colliderForLaserWall != null) Destroy(colliderForLaserWall);
        if (_boosted == null) return;
        // The bonus is undone the same way it was given: the shield is turned off, or the DPS
        // bonus is set back to 0.
        if (IsShieldLine()) {
            StatsControl s = _boosted.GetComponent<StatsControl>();
            if (s != null) s.turnOffShield(this);
        } else {
            BattleComponent b = _boosted.GetComponent<BattleComponent>();
            if (b != null) b.setAddRangeDPSValue(0f, this);
        }
    }
}
