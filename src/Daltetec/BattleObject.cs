/*
 * Wraps a GameObject and caches its battle-related components, fetched once in the constructor, so
 * callers can skip repeated GetComponent lookups.
 */
using UnityEngine;

public class BattleObject {

    public GameObject obj;
    public BattleComponent battleComponent;
    public StatsControl statsControl;
    public MoveAndSelectComponent moveAndSelectComponent;
    public ObjectID objectId;
    public DefensesBehaviour defenseBehaviour;
    public Transform transform;
    public TitansPilotComponent titansPilotComponent;

    public BattleObject(GameObject obj) {
        this.obj = obj;

        battleComponent = obj.GetComponent<BattleComponent>();
        statsControl = obj.GetComponent<StatsControl>();
        moveAndSelectComponent = obj.GetComponent<MoveAndSelectComponent>();
        objectId = obj.GetComponent<ObjectID>();
        defenseBehaviour = obj.GetComponent<DefensesBehaviour>();
        transform = obj.GetComponent<Transform>();
        titansPilotComponent = obj.GetComponent<TitansPilotComponent>();

        // The object must carry an ObjectID or this throws. Each new wrapper for the same object
        // overwrites this back-link, so the most recently built wrapper wins.
        objectId.myBattleObject = this;
    }

}
