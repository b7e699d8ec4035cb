/*
 * Caches a selected titan object's transform and its battle, movement, id and stats components,
 * each fetched once at construction. A missing component stays null.
 */
using UnityEngine;

public class SelectedTitan
{
	public GameObject obj;
	public Transform transform;
	public BattleComponent battleComponent;
	public MoveAndSelectComponent moveAndSelectComponent;
	public ObjectID objectId;
	public StatsControl statsControl;

	public SelectedTitan(GameObject aObj)
	{
		obj = aObj;
		transform = aObj.transform;
		battleComponent = aObj.GetComponent<BattleComponent>();
		moveAndSelectComponent = aObj.GetComponent<MoveAndSelectComponent>();
		objectId = aObj.GetComponent<ObjectID>();
		statsControl = aObj.GetComponent<StatsControl>();
	}
}
