/*
 * Init must run first, since until then _elapsed stays -1 and Update does nothing. Each frame the
 * position follows a quadratic Bezier curve. On landing, defenses (for an attacker's shot) or
 * titans less than one tile from b take damage once, and the object goes back to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

// A mortar or missile-rain projectile: flies a parabola (a, over c, to b) in the given time, then hits what stands on its landing tile.
public class ParabolicProjectileComponent : MonoBehaviour {
    public float damage;
    public BattleComponent shootingObject;
    public bool attacker, byAI;

    Vector3 _a, _c, _b;
    float _time, _elapsed = -1f;

    public void Init(float time, Vector3 a, Vector3 c, Vector3 b) {
        // A zero or negative time becomes 0.01 so the division in Update stays finite.
        _time = time > 0f ? time : 0.01f;
        _a = a; _c = c; _b = b;
        _elapsed = 0f;
        transform.position = a;
    }

    void Update() {
        if (_elapsed < 0f) return;
        _elapsed += Time.deltaTime;
        float t = Mathf.Clamp01(_elapsed / _time), u = 1f - t;
        // At t = 0.5 this gives 0.25a + 0.5c + 0.25b. It starts at a and ends at b.
        transform.position = _a * (u * u) + _c * (2f * u * t) + _b * (t * t);
        if (t < 1f) return;
        _elapsed = -1f;
        List<BattleObject> targets = attacker ? ObjectCreationManager.ALL_DEFENSES : ObjectCreationManager.ALL_TITANS_ON_GRID;
        foreach (BattleObject o in targets.ToArray()) {
            if (o != null && o.obj != null && o.statsControl != null && Tools.GetTileBasedDistance(o.obj.transform.position, _b) < 1f)
                o.statsControl.PerformDamageParabolicProjectile(damage, shootingObject, byAI);
        }
        PrefabsToGameObjectsPool.ReleaseObject(gameObject);
    }
}
