// ObjectID.currentAction types as MoveAndSelectComponent names them
public static class ActionType {
	public const TaskManager.TitanActionType MOVE = TaskManager.TitanActionType.MOVE_TO_TILE;
}
