using UnityEngine;

// The collider along a laser wall line: burns the titans standing in it by valueForBeam a second.
public class LaserWallColliderControl : MonoBehaviour {
    public float valueForBeam;

    void OnTriggerStay(Collider other) {
        StatsControl s = other.GetComponent<StatsControl>();
        ObjectID id = other.GetComponent<ObjectID>();
        if (s != null && id != null && id.titanClass != null) s.PerformDamageFromEnergyTowmer(valueForBeam * Time.deltaTime);
    }
}
